/*
 * Codes start at 1, so a default 0 matches neither 60 nor 30.
 */
namespace Velvirex.Dictionary
{
    /// <summary>
    /// PC端支持投屏的最大FPS
    /// </summary>
    public enum FrameRateEnum
    {
        Frame60 = 1,
        Frame30 = 2
    }
}
