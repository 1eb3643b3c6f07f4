using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SolriTor.PRIVEVIOWidget.Widget;

namespace SolriTor.PRIVEVIOWidget.Converter
{
    /// <summary>
    /// Turns a widget's x (or y) into its Canvas.Left (or Top) and back. The values are the
    /// coordinate, the LogicParentItem, its ActualX (or ActualY) and the item. The coordinate is
    /// relative to the logic parent, and the item is drawn on the nearest actual container: inside
    /// a container (or with no parent yet) the two are the same, under any other parent the
    /// parent's position is added, e.g. x 10 under an image at 100 gives 110.
    /// </summary>
    public class LocationMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// The parent's position from the last Convert, which ConvertBack takes off again; so each
        /// two-way binding needs its own converter.
        /// </summary>
        private double parentOffset;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is double))
            {
                return DependencyProperty.UnsetValue;
            }
            IDesignerItem parent = values[1] as IDesignerItem;
            parentOffset = 0;
            if (parent != null && !parent.IsActualContainer && values[2] is double parentPosition && !double.IsNaN(parentPosition))
            {
                parentOffset = parentPosition;
            }
            return (double)values[0] + parentOffset;
        }

        /// <summary>
        /// Only the coordinate is written back; the parent and the item are read-only inputs.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { (double)value - parentOffset, Binding.DoNothing, Binding.DoNothing, Binding.DoNothing };
        }
    }
}
