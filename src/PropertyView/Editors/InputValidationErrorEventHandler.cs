namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Delgate used to notify the host <see cref="PropertyGrid"/> that the user input can not be converted into a valid type for the editor and we should not allow loss of focus.
    /// </summary>
    /// <param name="sender">Editor raising the event.</param>
    /// <param name="e">Event data, contains the exception generated during the input conversion.</param>
    public delegate void InputValidationErrorEventHandler(object sender, InputValidationErrorEventArgs e);
}
