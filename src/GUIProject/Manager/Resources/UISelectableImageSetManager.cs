/*
 * Keeps one static, bindable list of selectable image sets, one DImageSet per image folder, each
 * storing the folder name and the image resource root it lives under. Sets are merged in from the
 * resource tree, added, removed or renamed by folder name, and dropped when their folder no longer
 * exists on disk.
 */
using SolriTor.GUIProject.Manager.UIExport;
using SolriTor.PRIVEVIOWidget.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SolriTor.GUIProject.Manager.Resources
{
    /// <summary>
    /// Selectable image set manager
    /// </summary>
    public class UISelectableImageSetManager
    {
        public static ObservableCollection<DImageSet> ImageSetCollection = new ObservableCollection<DImageSet>();

        public static void ClearCollection()
        {
            ImageSetCollection.Clear();
        }

        public static void RefreshCollection()
        {
            string rootPath = PathManager.QueryPRIVEVIOImgResFilePath();
            List<DImageSet> removeItem = new List<DImageSet>();
            foreach (var item in ImageSetCollection)
            {
                // Stale sets are gathered first and removed after the loop, since the collection
                // cannot change during enumeration.
                if (!Directory.Exists(Path.Combine(rootPath, item.ImageFolder)))
                {
                    removeItem.Add(item);
                }
            }
            foreach (var item in removeItem)
            {
                ImageSetCollection.Remove(item);
            }
        }

        public void AddImageSet(string imgFolderName)
        {
            // The root path is queried at call time, so each set records the root that was current
            // when it was added.
            ImageSetCollection.Add(new DImageSet()
            {
                 ImageFolder  = imgFolderName,
                 Path = PathManager.QueryPRIVEVIOImgResFilePath()
            });
        }

        public void RemoveImageSet(string imgFolderName)
        {
            var item = ImageSetCollection.Where(s => s.ImageFolder == imgFolderName).FirstOrDefault();
            if (item != null)
            {
                ImageSetCollection.Remove(item);
            }
        }

        public void ModifyImageFolderName(string oldFolderName,string newFolderName)
        {
            // Only the first set with the old name is renamed; an unknown name changes nothing.
            var item = ImageSetCollection.Where(s => s.ImageFolder == oldFolderName).FirstOrDefault();
            if (item != null)
            {
                item.ImageFolder = newFolderName;
            }
        }

        public static void LoadImages(ObservableCollection<ImageResInfo> infos)
        {
            foreach (var info in infos)
            {
                // Adds only folders that have no set yet, so repeated loads do not duplicate
                // entries.
                if (ImageSetCollection.Where(i => i.ImageFolder == info.FolderOrImage).Count() == 0)
                {
                    ImageSetCollection.Add(new DImageSet()
                    {
                        ImageFolder = info.FolderOrImage,
                        Path = PathManager.QueryPRIVEVIOImgResFilePath()
                    });
                }
            }
        }
    }
}
