/*
 * Routed event arguments that carry a TabItemIndex, set by the constructor and writable later
 * through SelectedTab.
 */
using SolriTor.PRIVEVIOWidget.Widget;
using System.Windows;

namespace SolriTor
{
    public class RoutedClickSketchTabEventArgs : RoutedEventArgs
    {
        public TabItemIndex SelectedTab { get; set; }

        public RoutedClickSketchTabEventArgs(TabItemIndex itemIndex)
        {
            this.SelectedTab = itemIndex;
        }
    }

   
}
