using Velvirex.Helper;

namespace SharedClass
{
    public static class Json
    {
        public static T ToObject<T>(string json)
        {
            return json.Deserialize<T>();
        }
    }
}
