using System.Windows;
using System.Windows.Controls;

namespace SolriTor.ToolBox
{
    /// <summary>
    /// Lists the widgets of the current part (a List of ToolBoxItemData as ItemsSource); each one
    /// is shown in a ToolBoxItem, which starts the drag onto the screen.
    /// </summary>
    public class ToolBox : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ToolBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ToolBoxItem;
        }
    }
}
