namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Delegate used to notify the <see cref="PropertyGrid"/> to move the focus to the next element,
    /// usually raised when the user presses the TAB key and we need to move the focus back to the PropertyGrid so the normal behavior of moving the focus to the next control kicks in.
    /// </summary>
    /// <param name="sender">Editor raising the event.</param>
    /// <param name="e">Event data.</param>
    public delegate void QueryMoveFocusEventHandler(object sender, QueryMoveFocusEventArgs e);
}
