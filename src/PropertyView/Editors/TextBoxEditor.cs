using System.Windows;

namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Edits strings and numbers as text.
    /// </summary>
    public class TextBoxEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            return new PropertyTextBox(propertyItem);
        }
    }
}
