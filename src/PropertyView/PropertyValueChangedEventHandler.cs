namespace SolriTor.PropertyView
{
    /// <summary>
    /// Delegate for the PropertyValueChanged event.
    /// </summary>
    public delegate void PropertyValueChangedEventHandler(object sender, PropertyValueChangedEventArgs e);
}
