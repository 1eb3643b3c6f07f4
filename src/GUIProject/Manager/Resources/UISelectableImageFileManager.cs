/*
 * Keeps one static, bindable list of selectable image files as paths relative to the image
 * resource root, such as folder\file.png. Entries are merged in from the resource tree, added or
 * removed one at a time, renamed with their folder, and pruned when their file has gone from disk.
 */
using SolriTor.GUIProject.Manager.UIExport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SolriTor.GUIProject.Manager.Resources
{
    /// <summary>
    /// Selectable image file manager
    /// </summary>
    public class UISelectableImageFileManager
    {
        public static ObservableCollection<string> ImageFileCollection = new ObservableCollection<string>();

        public static void ClearCollection()
        {
            ImageFileCollection.Clear();
        }

        public static void RefreshCollection()
        {
            string rootPath = PathManager.QueryPRIVEVIOImgResFilePath();
            List<string> removeImgFiles = new List<string>();
            // Stale paths are collected first and removed afterwards, because the collection
            // cannot change while it is being enumerated.
            foreach (var item in ImageFileCollection)
            {
                if (!File.Exists(Path.Combine(rootPath, item)))
                {
                    removeImgFiles.Add(item);
                }
            }
            foreach (var item in removeImgFiles)
            {
                ImageFileCollection.Remove(item);
            }
        }

        public void AddImage(string file, bool isReplace)
        {
            // A present file with isReplace moves to the end of the list; without it nothing
            // changes.
            if (ImageFileCollection.IndexOf(file) >= 0)
            {
                if (isReplace)
                {
                    ImageFileCollection.Remove(file);
                    ImageFileCollection.Add(file);
                }
            }
            else
            {
                ImageFileCollection.Add(file);
            }
        }

        public void RemoveImage(string file)
        {
            ImageFileCollection.Remove(file);
        }

        public void ModifyImageFolderName(string oldImgFolderName, string newImgFolderName)
        {
            // Lists the files under the new folder name on disk, so the folder must already be
            // renamed there before this runs.
            string[] files = Directory.GetFiles(Path.Combine(PathManager.QueryPRIVEVIOImgResFilePath(), newImgFolderName));
            var imgFileNames = files.Select(s => Path.GetFileName(s));
            foreach (var file in imgFileNames)
            {
                string oldPath = oldImgFolderName + "\\" + file;
                int index = ImageFileCollection.IndexOf(oldPath);
                ImageFileCollection.Remove(oldPath);
                string newPath = newImgFolderName + "\\" + file;
                // Renamed entries are appended at the end rather than kept at their old position.
                ImageFileCollection.Add(newPath);
            }
        }

        public static void LoadImages(ObservableCollection<ImageResInfo> infos)
        {
            // Merges without clearing first, skipping paths already present.
            foreach (var info in infos)
            {
                foreach (var item in info.ImageFile)
                {
                    if (ImageFileCollection.IndexOf(item.FolderOrImage) < 0)
                    {
                        ImageFileCollection.Add(item.FolderOrImage);
                    }
                }
            }
        }
    }
}
