using System;

namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Event data of InputValidationErrorEventHandler: why the input was refused.
    /// </summary>
    public class InputValidationErrorEventArgs : EventArgs
    {
        public InputValidationErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>
        /// The exception the conversion or the validation of the input threw.
        /// </summary>
        public Exception Exception { get; }
    }
}
