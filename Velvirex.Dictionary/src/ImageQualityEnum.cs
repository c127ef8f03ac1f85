/*
 * Codes start at 1, so a default 0 matches neither High nor Normal.
 */
namespace Velvirex.Dictionary
{
    /// <summary>
    /// PC端支持投屏的最大Video质量
    /// </summary>
    public enum ImageQualityEnum
    {
        High = 1,
        Normal= 2
    }
}
