using System;

namespace Velvirex.Dictionary.Enum
{
    /// <summary>
    /// 手机型号
    /// </summary>
    [Flags]
    public enum PhoneModelsEnum
    {
        /// <summary>
        /// The values 0 to 6 are consecutive numbers rather than single bits, so ORing two members
        /// can produce a third. For example, 1 | 2 = 3, which is PHANTOM_X2_Pro_5G.
        /// </summary>
        DEFAULT = -1,
        /// <summary>
        /// V系列
        /// </summary>
        PHANTOM_V_Fold = 0b00000000,
        /// <summary>
        /// V瑜伽5G-26
        /// </summary>
        PHANTOM_V_YOGA_5G = 0b00000001,
        /// <summary>
        /// V瑜伽5G-25
        /// </summary>
        PHANTOM_X2_5G = 0b00000010,
        /// <summary>
        /// V瑜伽5G-25p
        /// </summary>
        PHANTOM_X2_Pro_5G = 0b00000011,
        /// <summary>
        /// Camon系列
        /// </summary>
        CAMON_19 = 0b00000100,
        /// <summary>
        /// Camon系列
        /// </summary>
        X6815C = 0b00000101,
        /// <summary>
        /// Camon系列
        /// </summary>
        X6815D = 0b00000110
    }
}
