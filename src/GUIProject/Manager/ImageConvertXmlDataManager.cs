/*
 * Keeps the image conversion settings that are stored in the project's image.rtkres file, holding
 * them in one static ImageConvertXmlData instance. LoadImageConvertXmlData must run first, because
 * the other methods use that instance. Loading reads the file, or starts with empty data when the
 * file is missing or yields nothing, and then checks each image entry's setting name against the
 * loaded settings. Both update methods rebuild one list in memory and then rewrite the whole file
 * through SaveImageConvertXmlData.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.Utils.Xml;

namespace SolriTor.GUIProject.Manager
{
    public static class ImageConvertXmlDataManager
    {
        /// <summary>
        /// Replaces any image setting key that is blank or not found among the setting names.
        /// Update assigns it without checking that a setting with this name is present.
        /// </summary>
        public static string DefaultSettingName = "GlobalSetting";

        /// <summary>
        /// Stays null until LoadImageConvertXmlData runs. UpdateImageConfigDatas and the private
        /// helpers dereference it without a null check.
        /// </summary>
        public static ImageConvertXmlData ImageConvertXmlDataInstance = null;

        /**
         * load data
         * return 0 : success to load image.rtkres file
         * return 1 : success to load image.rtkres file, but some error occur in parsing it
         */
        public static int LoadImageConvertXmlData()
        {
            int code = 0;
            string imageSettingPath = PathManager.QueryPRIVEVIOImageSettingResFilePath();
            // A missing file, or a load that yields null, still returns 0, but with empty data in
            // place of the file's contents.
            if (File.Exists(imageSettingPath))
            {
                ImageConvertXmlDataInstance = SimpleXmlUtil.LoadXml<ImageConvertXmlData>(imageSettingPath);
                if (ImageConvertXmlDataInstance != null) 
                {
                    // CheckValidation may blank setting names in the loaded data, and nothing
                    // saves them here, so the file only changes at the next update.
                    code = CheckValidation() ? 0 : 1;
                }
                else 
                {
                    ImageConvertXmlDataInstance = new ImageConvertXmlData();
                }
            }
            else 
            {
                ImageConvertXmlDataInstance = new ImageConvertXmlData();
            }
            
            return code;         
        }

        //update image setting xml data
        public static void UpdateImageConfigDatas( Dictionary<string, ImageConvertSetting> imageConvertSettingMap)
        {
            // The incoming map replaces every stored setting. Because a dictionary holds each key
            // once, the stored names come out unique.
            ImageConvertXmlDataInstance.ImageConfigDatas.Clear();

            foreach (KeyValuePair<string, ImageConvertSetting> kvp in imageConvertSettingMap)
            {
                ImageConvertXmlDataInstance.ImageConfigDatas.Add(
                    new ImageConfigData
                    {
                        ImageSettingName = kvp.Key,
                        ImageConvertSetting = kvp.Value
                    });
            }

            SaveImageConvertXmlData();
        }

        //update from image convert setting info
        public static void UpdateImageConvertSettingInfo(ObservableCollection<ImageResInfo> collection)
        {
            // When no data is loaded, nothing is cleared or saved and the call does nothing.
            List<ImageConvertSettingInfo> settingInfos = ImageConvertXmlDataInstance?.ImageConvertSettingInfos;
            if (settingInfos != null)
            {
                //clear first 
                settingInfos.Clear();

                foreach (var item in collection)
                {
                    // Each entry carries its own nested ImageFile collection, and all of them are
                    // merged into one flat list of settings per image.
                    Update(item.ImageFile);
                }

                SaveImageConvertXmlData();
            }
        }

        private static void Update(ObservableCollection<ImageResInfo> collection)
        {
            foreach (var item in collection)
            {
                // Keys are checked against the current ImageConfigDatas, so call
                // UpdateImageConfigDatas first if setting names have changed. For example, a key
                // "Foo" with no matching setting, or a key "  ", is overwritten on the UI item
                // itself with "GlobalSetting".
                if (!IsSettingKeyExist(item.ImgConvertSettingKey) || item.ImgConvertSettingKey.Trim().Length == 0) 
                {
                    item.ImgConvertSettingKey = DefaultSettingName;
                }

                ImageConvertXmlDataInstance.ImageConvertSettingInfos.Add(
                    new ImageConvertSettingInfo
                    {
                        ImagePath = item.FolderOrImage,
                        ImageSettingName = item.ImgConvertSettingKey
                    });
            }
        }
        //check the setting name is present in ImageConfigDatas
        private static bool IsSettingKeyExist(string key)
        {
            // Matching is exact and case-sensitive, and the first match wins, so duplicate names
            // still count as present.
            ImageConfigData configData = ImageConvertXmlDataInstance.ImageConfigDatas
                                .Where(item => item.ImageSettingName == key)
                                .FirstOrDefault();
            if (configData != null)
                return true;
            else 
                return false;
        }

        //save current image setting data
        private static void SaveImageConvertXmlData()
        {
            string imageSettingPath = PathManager.QueryPRIVEVIOImageSettingResFilePath();
            SimpleXmlUtil.SaveXml<ImageConvertXmlData>(imageSettingPath, ImageConvertXmlDataInstance);       
        }

        private static bool CheckValidation()
        {
            bool checkResult = true;
            string imagePath = PathManager.QueryPRIVEVIOImgResFilePath();

            foreach(var info in ImageConvertXmlDataInstance.ImageConvertSettingInfos)
            {
                // Entries are joined with the Resources\image folder, and only those whose file
                // exists are checked; entries for missing files are left as they are.
                if (File.Exists(Path.Combine(imagePath, info.ImagePath)))
                {
                    ImageConfigData configData = ImageConvertXmlDataInstance.ImageConfigDatas
                                            .Where(item => item.ImageSettingName == info.ImageSettingName)
                                            .FirstOrDefault();
                    if (configData == null)
                    {
                        // The unknown setting name is cleared in memory only, and a result of
                        // false makes LoadImageConvertXmlData return 1.
                        info.ImageSettingName = string.Empty;
                        checkResult = false;
                    }  
                }

            }

            return checkResult;
        }
    }
}
