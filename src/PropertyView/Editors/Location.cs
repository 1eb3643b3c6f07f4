namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Denotes a location horizontally.
    /// </summary>
    public enum Location
    {
        /// <summary>
        /// Located left.
        /// </summary>
        Left,
        /// <summary>
        /// Located right.
        /// </summary>
        Right,
    }
}
