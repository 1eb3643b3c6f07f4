namespace SolriTor.PropertyView
{
    /// <summary>
    /// Determines where the PropertyDescriptior name is shown.
    /// </summary>
    public enum TitlePlacementType
    {
        /// <summary>
        /// The PropertyDescriptor is shown on the left side of the control
        /// </summary>
        Left,

        /// <summary>
        /// The PropertyDescriptor is shown above the control.
        /// </summary>
        Top,
    }
}
