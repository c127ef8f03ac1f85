/*
 * Carries one message as an integer Type plus a nullable, untyped Data payload.
 */
namespace Velvirex.Dictionary
{
    public class BleScoketModel
    {
        public int Type { get; set; }

        public object? Data { get; set; }

        public BleScoketModel() { }

        public BleScoketModel(int type, object? data)
        {
            Type = type;
            Data = data;
        }
    }
}
