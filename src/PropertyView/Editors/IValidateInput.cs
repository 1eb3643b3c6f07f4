namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Interface that must be implemented by any editor that needs to implement input validation.
    /// The <see cref="PropertyGrid"/> will look for this interface when deciding if it even make sense to calculate the <see cref="PropertyGrid.HasValidationError"/> property.
    /// </summary>
    public interface IValidateInput
    {
        /// <summary>
        /// If an input validation error occurs the editor must raise this event.
        /// </summary>
        event InputValidationErrorEventHandler InputValidationError;

        /// <summary>
        /// Sets the value directly from the input text, bypassing mouse and arrow keys modifications.
        /// This method is also called before sending the value to the <see cref="CollectionView"/> in order to be sure that the value
        /// is what ever the user is seeing.
        /// </summary>
        /// <returns>Flag that says if the operation was successfull. If the operation fails the <see cref="InputValidationError"/> event is rised.</returns>
        /// <remarks>The actual implementation varies depending on the editor used.</remarks>
        /// <example>
        /// In the <see cref="NumericUpDown{T}"/> editor the <see cref="NumericUpDown{T}.TextBox"/> will contain a value that will be parsed as the type specified in the Type var.
        /// If the conversion returned by the parser returns a not a valid value the editor will not commit the input and will prevent focus loss by raising the InputValidationError handler.
        /// </example>
        bool CommitInput();
    }
}
