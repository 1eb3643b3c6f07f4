using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SolriTor.Utils
{
    public static class BitmapImageUtil
    {
        /// <summary>
        /// Returns null for a null or empty path. The file is read fully into memory and cached on
        /// load, so it is not held open. Freezing lets the image cross threads. UriSource, which
        /// callers read to save the path, is the full path, since WPF resolves no relative one.
        /// </summary>
        public static BitmapImage FreeLoadBitmapImage(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;

            BitmapImage bitmapImage;
            using (var stream = new MemoryStream(File.ReadAllBytes(filePath)))
            {
                bitmapImage = new BitmapImage();
                // Decodes to 100 pixels high; the width scales to keep the aspect ratio.
                bitmapImage.DecodePixelHeight = 100;
                bitmapImage.BeginInit();
                bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.UriSource = new Uri(Path.GetFullPath(filePath), UriKind.RelativeOrAbsolute);
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }

            return bitmapImage;
        }
    }
}
