/*
 * Holds a two-level tree of the project's image resources: one entry per folder under the image
 * resource root, each listing its files as folder\file paths with the name of their image convert
 * setting. The tree lives in one static collection, so every instance reads and edits the same
 * data, and constructing a new instance empties it. LoadLocalImageRes rebuilds the tree from disk;
 * the other methods look up entries or keep folder names and setting keys consistent after renames
 * and removals.
 */
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Manager.UIExport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
namespace SolriTor.GUIProject.Manager.Resources
{
    /// <summary>
    /// Local image Res manager
    /// </summary>
    public class LocalImageResManager
    {
        /// <summary>
        /// Shared by all instances; top-level items are folders, and their ImageFile children are
        /// files.
        /// </summary>
        public static ObservableCollection<ImageResInfo> ImageResCollection = new ObservableCollection<ImageResInfo>();

        public LocalImageResManager()
        {
            ImageResCollection.Clear();
        }

        /// <summary>
        /// Only top-level entries count, so a file entry yields false even when it is present under
        /// a folder.
        /// </summary>
        public bool CheckIsFolderInfo(ImageResInfo info)
        {
            if (ImageResCollection.IndexOf(info) < 0)
            {
                return false;
            }
            return true;
        }

        public void AddImageResInfo(ImageResInfo info)
        {
            ImageResCollection.Add(info);
        }

        public void RemoveImageResInfo(ImageResInfo info)
        {
            ImageResCollection.Remove(info);
        }

        public ImageResInfo GetImageDirInfo(ImageResInfo fileOrDirInfo)
        {
            return GetImageDirInfo(ImageResCollection, fileOrDirInfo);
        }

        /// <summary>
        /// Expects the folder entry to already carry newFolderName; only each child path's prefix
        /// is rewritten here.
        /// </summary>
        public void ModifyImageFolderName(string oldFolderName, string newFolderName)
        {
            ImageResInfo imgFolderInfo = ImageResCollection.Where(s => s.FolderOrImage == newFolderName).FirstOrDefault();
            // Escaping makes dots and other characters in the folder name match literally;
            // replacing only the first occurrence rewrites the prefix, so renaming Icons to Ui
            // turns Icons\Icons.png into Ui\Icons.png.
            Regex regex = new Regex(Regex.Escape(oldFolderName));
            foreach (var imgFileInfo in imgFolderInfo.ImageFile)
            {
                imgFileInfo.FolderOrImage = regex.Replace(imgFileInfo.FolderOrImage, newFolderName, 1);
            }
        }

        public void ModifyImageSettingKey(string oldImgSettingKey, string newImgSettingKey)
        {
            foreach (var item in ImageResCollection)
            {
                var query = item.ImageFile.Where(imgFileInfo => imgFileInfo.ImgConvertSettingKey == oldImgSettingKey);
                foreach (var imgFileInfo in query)
                {
                    imgFileInfo.ImgConvertSettingKey = newImgSettingKey;
                }
            }
        }

        public void RemoveImageSettingKey(string removedKey)
        {
            foreach (var item in ImageResCollection)
            {
                foreach (var imgFileInfo in item.ImageFile)
                {
                    if (imgFileInfo.ImgConvertSettingKey == removedKey)
                    {
                        // Files whose setting was removed fall back to the default setting rather
                        // than keeping a key that no longer exists.
                        imgFileInfo.ImgConvertSettingKey = ImageConvertXmlDataManager.DefaultSettingName;
                    }
                }
            }
        }

        public bool IsImageSettingKeyUsed(string key)
        {
            bool state = false;
            // Scans every file with no early exit; the result is true if at least one file uses
            // the key.
            foreach (var item in ImageResCollection)
            {
                foreach (var imgFileInfo in item.ImageFile)
                {
                    if (imgFileInfo.ImgConvertSettingKey == key)
                    {
                        state = true;
                    }
                }
            }
            return state;
        }

        public void LoadLocalImageRes(ImageConvertXmlData imageConvertXmlData)
        {
            ImageResCollection.Clear();

            string privevioResFolder = PathManager.QueryPRIVEVIOImgResFilePath();
            if (!Directory.Exists(privevioResFolder))
            {
                return;
            }

            // Every nested folder at any depth becomes its own flat top-level entry named only by
            // its last path segment, so root\A\B yields entries A and B.
            string[] imgFolders = Directory.GetDirectories(privevioResFolder, "*", SearchOption.AllDirectories);
            foreach (var imgFolder in imgFolders)
            {
                // Only the folder's direct files are listed, with any extension.
                string[] imgFiles = Directory.GetFiles(imgFolder, "*.*");

                // Takes the text after the last backslash, e.g. root\A\B gives B.
                int dirIndex = imgFolder.LastIndexOf("\\");
                string folderName = imgFolder.Substring(dirIndex + 1, imgFolder.Length - dirIndex - 1);

                //Wraps the directory information
                ImageResInfo imageFolderInfo = new ImageResInfo();
                imageFolderInfo.FolderOrImage = folderName;
                imageFolderInfo.ImageFile = new ObservableCollection<ImageResInfo>();
                foreach (var imgFile in imgFiles)
                {
                    string imgFileName = Path.GetFileName(imgFile);
                    string fullImgFileName = string.Format("{0}\\{1}", folderName, imgFileName);
                    ImageResInfo nestedResInfo = new ImageResInfo();
                    nestedResInfo.FolderOrImage = fullImgFileName;
                    nestedResInfo.IsEditable = false;
                    imageFolderInfo.ImageFile.Add(nestedResInfo);

                    //Loads the image convert setting
                    if (imageConvertXmlData != null)
                    {
                        if (imageConvertXmlData.ImageConvertSettingInfos?.Count > 0)
                        {
                            // Settings are matched by exact path such as B\x.png; files without a
                            // match get no setting key assigned here.
                            var settingInfo = imageConvertXmlData.ImageConvertSettingInfos.Where(item => item.ImagePath == nestedResInfo.FolderOrImage).FirstOrDefault();
                            if (settingInfo != null)
                            {
                                nestedResInfo.ImgConvertSettingKey = settingInfo.ImageSettingName;
                            }
                        }
                    }
                }
                ImageResCollection.Add(imageFolderInfo);
            }
        }

        /// <summary>
        /// Returns the item itself if it is directly in the collection; otherwise searches each
        /// folder's children recursively and returns the top-level folder containing it, or null
        /// when nothing is found or a child list is null.
        /// </summary>
        private ImageResInfo GetImageDirInfo(ObservableCollection<ImageResInfo> collection, ImageResInfo fileOrDirInfo)
        {
            if (collection == null)
            {
                return null;
            }
            int index = collection.IndexOf(fileOrDirInfo);
            if (index >= 0)
            {
                return collection[index];
            }
            foreach (var folder in collection)
            {
                var foundInfo = GetImageDirInfo(folder.ImageFile, fileOrDirInfo);
                if (foundInfo != null)
                {
                    return folder;
                }
            }
            return null;
        }
    }
}
