namespace SolriTor.PropertyView
{
    /// <summary>
    /// Delegate for IsPropertyBrowsable event.
    /// </summary>
    /// <param name="sender">Source of the event.</param>
    /// <param name="e">Event data.</param>
    public delegate void IsPropertyBrowsableHandler(object sender, IsPropertyBrowsableArgs e);
}
