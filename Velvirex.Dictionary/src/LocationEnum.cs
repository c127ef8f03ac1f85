/*
 * Numbers Left, Right, Top and Bottom as 1 to 4; a default 0 matches none of them.
 */
namespace Velvirex.Dictionary
{
    public enum LocationEnum
    {
        Left = 1,
        Right = 2,
        Top = 3,
        Bottom = 4
    }
}
