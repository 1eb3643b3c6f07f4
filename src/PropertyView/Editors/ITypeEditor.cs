namespace SolriTor.PropertyView.Editors
{
    using System.Windows;

    /// <summary>
    /// Interface that must be implemented by all the editors.
    /// </summary>
    public interface ITypeEditor
    {
        /// <summary>
        /// Resolves an editor for the specified View.
        /// The <see cref="FrameworkElement"/> returned will be used as <see cref="PropertyItem.Editor"/>
        /// property of a PropertyItem.
        /// </summary>
        /// <param name="propertyItem">The property definition.</param>
        FrameworkElement ResolveEditor(PropertyItem propertyItem);
    }
}
