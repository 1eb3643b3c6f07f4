/*
 * Builds a check box for a bool property and keeps both sides in step: a data change updates the
 * box, and a click writes the value back.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Edits a bool with a check box.
    /// </summary>
    public class CheckBoxEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var checkBox = new CheckBox
            {
                IsChecked = (bool)propertyItem.Value,
                IsEnabled = !propertyItem.IsReadOnly,
                VerticalAlignment = VerticalAlignment.Center
            };
            propertyItem.ValueChanged += (sender, e) => checkBox.IsChecked = (bool)propertyItem.Value;
            // A null IsChecked counts as false, so the property only ever receives true or false.
            checkBox.Click += (sender, e) => propertyItem.SetValue(checkBox.IsChecked == true);

            return checkBox;
        }
    }
}
