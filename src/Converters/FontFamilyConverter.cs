/*
 * Turns a font file path into a WPF font family reference that loads the font straight from that
 * file, using the file's en-US Win32 family name. A missing file, or any exception while reading
 * the font, returns Binding.DoNothing so the bound target keeps its current value; conversion back
 * is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Data;
using System.Windows.Media;

namespace SolriTor.Converters
{
    public class FontFamilyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string fontPath = (string)value;
            if (File.Exists(fontPath))
            {
                try
                {
                    GlyphTypeface gt = new GlyphTypeface(new Uri(fontPath, UriKind.RelativeOrAbsolute));
                    var familyName = gt.Win32FamilyNames[new CultureInfo("en-us")];
                    //HACK: 暫停0.1秒,讓其他ocx使用font能確認目前FontTag是對應到哪一顆ocx,不然會對應錯誤
                    Thread.Sleep(100);
                    string directoryName = Path.GetDirectoryName(fontPath);
                    // For C:\Fonts\a.ttf with family Foo this yields C:\Fonts\#Foo.
                    return string.Format("{0}\\#{1}", directoryName, familyName);
                }
                catch
                {
                    return Binding.DoNothing;
                }
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
