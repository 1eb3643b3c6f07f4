using System;
using System.IO;

namespace SolriTor.Utils
{
    public static class PathUtil
    {
        /// <summary>
        /// Both paths must be absolute, or Uri throws. Example: base c:\p\a.json with obj
        /// c:\p\img\x.png gives img/x.png. The result is unescaped, so it names the real file.
        /// </summary>
        public static string PathConvertToRelative(string objPath, string basePath)
        {
            if (objPath == null)
            {
                return string.Empty;
            }
            
            Uri baseUri = new Uri(basePath);

            Uri objUri = new Uri(objPath);
            string relativeStr = baseUri.MakeRelativeUri(objUri).ToString();
            return Uri.UnescapeDataString(relativeStr);
        }


        public static string PathConvertToAbsolute(string imgPath, string basePath)
        {
            if (imgPath == null)
            {
                return string.Empty;
            }

            // basePath may be a file, in which case its folder is used. Example: c:\p\a.json with
            // img\x.png gives c:\p\img\x.png.
            if (!Directory.Exists(basePath))
            {
                basePath = Path.GetDirectoryName(basePath);
            }

            return Path.Combine(basePath, imgPath);
        }
    }
}
