/*
 * Keeps a shared static map of named image conversion settings and converts single image files
 * through the native ImageConvert.dll. LoadImageConvertSettings fills the map once from already
 * parsed XML data, and InitImageConvertManager clears it for a reload. ImageConvert checks the
 * source, creates the output folder and hands both paths and a setting to the native Convert.
 */
using SolriTor.General;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.Utils;
using SolriTor.Utils.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SolriTor.GUIProject.Manager
{
    public static class ImageConvertManager
    {
        public static Dictionary<string, ImageConvertSetting> ImageConvertSettingMap = new Dictionary<string, ImageConvertSetting>();
        /// <summary>
        /// Set only when loading yields no settings; otherwise it keeps its earlier value, null at
        /// first.
        /// </summary>
        public static ImageConvertSetting DefaultSetting;

        /// <summary>
        /// The relative DLL path is resolved when the first call loads the library, so a missing
        /// DLL shows up then as a DllNotFoundException.
        /// </summary>
        [DllImport(@"Helper\Convert_Tools\ImageConvert.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Convert(string srcImageFile, string dstImageFile, ImageConvertSetting convertSetting);

        public static void InitImageConvertManager()
        {
            ImageConvertSettingMap.Clear();
        }

        /// <summary>
        /// Always returns 0, FontConvertManager's OK. Entries come from imageConvertXmlData, but
        /// only when the settings file also exists on disk; a repeated ImageSettingName keeps the
        /// later entry.
        /// </summary>
        public static int LoadImageConvertSettings(ImageConvertXmlData imageConvertXmlData)
        {
            int ret = (int)FontConvertManager.ConvertStatus.OK;
            if (ImageConvertSettingMap.Count == 0)
            {
                if (File.Exists(PathManager.QueryPRIVEVIOImageSettingResFilePath()) && imageConvertXmlData != null)
                {
                    foreach (var imageConfigData in imageConvertXmlData.ImageConfigDatas)
                    {
                        ImageConvertSettingMap[imageConfigData.ImageSettingName] = imageConfigData.ImageConvertSetting;
                    }
                }

                // When nothing was loaded, a built-in RGB565 RLE setting is stored under the
                // default name, so the map ends with at least one entry.
                if (ImageConvertSettingMap.Count == 0)
                {
                    DefaultSetting = new ImageConvertSetting()
                    {
                        colorHeadFlag = true,
                        bigEndianFlag = false,
                        compressFlag = true,
                        scanMode = ScanMode.Horizontal,
                        colorMode = ColorSpace.RGB565,
                        compressSetting = new CompressSetting()
                        {
                            compressMode = CompressMode.RLE,
                            rleLevel = RLELevel.Level1,
                            rleRunLength1 = RLERunLength1.Byte_1,
                            rleRunLength2 = RLERunLength2.Byte_1
                        }
                    };
                    ImageConvertSettingMap[ImageConvertXmlDataManager.DefaultSettingName] = DefaultSetting;
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Returns 1 for a missing source file; otherwise returns whatever the native Convert
        /// returns.
        /// </summary>
        public static int ImageConvert(string sourceImageFile, string outputImageFile, ImageConvertSetting convertSetting)
        {
            if (!File.Exists(sourceImageFile))
            {
                return 1;
            }
            // GetDirectoryName returns empty for a bare file name, which names the working
            // directory and needs no creating.
            string outputPath = Path.GetDirectoryName(outputImageFile);
            if (outputPath != string.Empty && !Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            return Convert(sourceImageFile, outputImageFile,convertSetting);
        }

        private static void SaveConvertSetting(object convertSetting)
        {
            JSonHelper.SerializeToFile(convertSetting, "config.json");
        }
    }
}
