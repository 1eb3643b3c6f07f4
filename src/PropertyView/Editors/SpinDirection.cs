namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Enumerates the spin directions.
    /// </summary>
    public enum SpinDirection
    {
        /// <summary>
        /// Increase the value.
        /// </summary>
        Increase,
        /// <summary>
        /// Decrease the value.
        /// </summary>
        Decrease,
    }
}
