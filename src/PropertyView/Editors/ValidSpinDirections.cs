using System;

namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Flags which spin directions a numeric editor should support.
    /// </summary>
    [Flags]
    public enum ValidSpinDirections
    {
        /// <summary>
        /// None of the directions are valid. Used to disable spinning entirely.
        /// </summary>
        None = 0,
        /// <summary>
        /// Increase direction is valid. Usually used for IncreaseValue property implementation.
        /// </summary>
        Increase = 1,
        /// <summary>
        /// Decrease direction is valid. Usually used for DecreaseValue property implementation.
        /// </summary>
        Decrease = 2,
    }
}
