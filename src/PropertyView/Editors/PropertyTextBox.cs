/*
 * Typed text reaches the data only through PropertyItem.SetValueFromText, which converts,
 * validates and sets it, and the box follows later changes through ValueChanged. A failed commit
 * doesn't throw; it raises InputValidationError with the exception instead.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Shows a property's value as text and sets it when the text is committed, by Enter or by
    /// leaving the box. Refused text is put back to the current value.
    /// </summary>
    public class PropertyTextBox : TextBox, IValidateInput
    {
        private readonly PropertyItem propertyItem;

        public event InputValidationErrorEventHandler InputValidationError;

        public PropertyTextBox(PropertyItem propertyItem)
        {
            this.propertyItem = propertyItem;
            // The box can't be typed in when the property has no setter or its converter can't
            // read text, so CommitInput returns true at once.
            IsReadOnly = propertyItem.IsReadOnly || !propertyItem.CanConvertFromText;
            Text = propertyItem.ValueText;
            propertyItem.ValueChanged += (sender, e) => Text = propertyItem.ValueText;
        }

        public bool CommitInput()
        {
            // Unchanged text sets nothing, so just leaving the box doesn't touch the data.
            if (IsReadOnly || Text == propertyItem.ValueText)
                return true;

            try
            {
                propertyItem.SetValueFromText(Text);
                return true;
            }
            catch (Exception ex)
            {
                Text = propertyItem.ValueText;
                InputValidationError?.Invoke(this, new InputValidationErrorEventArgs(ex));
                return false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitInput();
                // Marked handled, so the base TextBox never sees the Enter key.
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            CommitInput();
        }
    }
}
