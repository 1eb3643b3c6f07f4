/*
 * Binding converter that passes every value through unchanged in the forward direction.
 */
using SolriTor.General;
using SolriTor.PRIVEVIOWidget;
using SolriTor.Utils;
using System;

using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SolriTor
{
    public class TestConverter : IValueConverter
    {
        #region IValueConverter Members

        public Object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return value;

        }


        /// <summary>
        /// Throws on every call, so a binding that writes a value back through this converter
        /// fails.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
