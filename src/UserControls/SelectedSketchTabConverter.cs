/*
 * A one-way WPF binding converter that swaps a tab view item for the entry in its parent
 * DTabView's TabItemIndexCollection with the same IndexX and IndexY.
 */
using SolriTor.PRIVEVIOWidget.Widget;
using System;
using System.Linq;
using System.Windows.Data;

namespace SolriTor.UserControls
{
    public class SelectedSketchTabConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DTabViewItem item = value as DTabViewItem;
            if(item != null)
            {
                DTabView owner = item.LogicParentItem as DTabView;
                if(owner != null)
                {
                    // Both coordinates must match; FirstOrDefault yields null when no entry does.
                    return owner.TabItemIndexCollection.Where(t => t.IndexX == item.IndexX && t.IndexY == item.IndexY).FirstOrDefault();
                }
            }
            // When the parent is not a DTabView, the item itself is returned; when value is not a
            // DTabViewItem, item is null.
            return item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is refused, so bindings using this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
