using System;

namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Flags to select which special values to allow in the numeric editors.
    /// </summary>
    [Flags]
    public enum AllowedSpecialValues
    {
        /// <summary>
        /// No special value is allowed.
        /// </summary>
        None = 0,
        /// <summary>
        /// Only Not-A-Number (NaN) is allowed.
        /// </summary>
        NaN = 0x1,
        /// <summary>
        /// Only positive infinity is allowed.
        /// </summary>
        PositiveInfinity = 0x2,
        /// <summary>
        /// Only negative infinity is allowed.
        /// </summary>
        NegativeInfinity = 0x4,
        /// <summary>
        /// Both positive and negative infinity are allowed.
        /// </summary>
        AnyInfinity = PositiveInfinity | NegativeInfinity,
        /// <summary>
        /// All special values (NaN, positive and negative infinity) are allowed.
        /// </summary>
        Any = AnyInfinity | NaN,
    }
}
