/*
 * Small collection helpers and two value converters. FindIndex scans an ObservableCollection of
 * tab items or designer items and compares each entry with ==. SafeAdd uses FindIndex so that an
 * item already present is not added again. The converters pass values through unchanged;
 * TestConverter1 refuses conversion back.
 */
using System;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    public static class Extention
    {
        /// <summary>
        /// Linear scan; returns the first matching index, or -1 when the item is absent or the
        /// collection is empty.
        /// </summary>
        public static int FindIndex(this System.Collections.ObjectModel.ObservableCollection<DTabViewItem> obs, DTabViewItem item)
        {
            for (int i = 0; i < obs.Count; i++)
            {
                if (item == obs[i])
                {
                    return i;
                }
            }
            return -1;
        }
        public static int FindIndex(this System.Collections.ObjectModel.ObservableCollection<IDesignerItem> obs, IDesignerItem item)
        {
            for (int i = 0; i < obs.Count; i++)
            {
                if (item == obs[i])
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Duplicate adds are ignored: with [A, B], SafeAdd(A) finds index 0 and returns;
        /// SafeAdd(C) appends at index 2.
        /// </summary>
        public static void SafeAdd(this System.Collections.ObjectModel.ObservableCollection<IDesignerItem> obs, IDesignerItem item)
        {
            int index = FindIndex(obs, item);
            if (index >= 0)
            {
                return;
            }
            obs.Add(item);
        }

    }

    /// <summary>
    /// Identity converter in both directions, so a binding through it behaves as if it had no
    /// converter.
    /// </summary>
    public class TestConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
    
    
    public class TestConverter1 : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a TwoWay binding through this converter throws on write-back.
            throw new NotSupportedException();
        }
    }


}
