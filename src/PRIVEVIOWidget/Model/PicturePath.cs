using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolriTor.GUIProject.Manager;
using SolriTor.Utils;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// How the button and switch pictures are kept in the .rtkui file: by their paths relative to
    /// the project file, empty for no picture.
    /// </summary>
    internal static class PicturePath
    {
        public static string ToRelative(ImageSource picture)
        {
            return PathUtil.PathConvertToRelative((picture as BitmapImage)?.UriSource.LocalPath, PathManager.QueryPRIVEVIOPrjPath());
        }

        /// <summary>
        /// A picture whose file is gone stays empty.
        /// </summary>
        public static ImageSource Load(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
                return null;

            var sFilePath = PathUtil.PathConvertToAbsolute(relativePath, PathManager.QueryPRIVEVIOPrjPath());
            return File.Exists(sFilePath) ? BitmapImageUtil.FreeLoadBitmapImage(sFilePath) : null;
        }
    }
}
