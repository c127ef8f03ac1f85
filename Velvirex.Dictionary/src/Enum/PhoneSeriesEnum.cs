/*
 * PHANTOM is 0 and DEFAULT is -1, so compare values with == rather than bit tests.
 */
using System;

namespace Velvirex.Dictionary.Enum
{
    /// <summary>
    /// 手机机型
    /// </summary>
    [Flags]
    public enum PhoneSeriesEnum
    {
        DEFAULT = -1,
        PHANTOM = 0b00000000,
        CAMON = 0b00000001,
        ZERO = 0b00001000
    }
}
