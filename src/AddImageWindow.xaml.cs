/*
 * Manages the image resource tree: folders directly under the image resource directory, each
 * holding PNG or JPG files. Each button click or rename changes the directory on disk, the shared
 * tree collection through LocalImageResManager, and the selectable image and image-set managers
 * together, so the tree, the disk and the selection lists stay aligned. folderNameList is the
 * window's own record of taken folder names; it is filled at construction and kept in step by
 * create, remove and rename. IsRemoveImage tells the caller after closing whether a removal ran.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolriTor.General;
using SolriTor.Utils;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.GUIProject.Manager;
using SolriTor.UserControls;

namespace SolriTor
{
    /// <summary>
    /// AddImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddImageWindow : Window
    {
        /// <summary>
        /// Set to true at the end of each remove click that is not declined at the folder prompt,
        /// and never set back to false after construction.
        /// </summary>
        public bool IsRemoveImage
        {
            get;
            private set;
        }
        /// <summary>
        /// Kept in step with every image file that is added, overwritten or removed. Entries are
        /// keyed by the relative folder-and-file path built with Path.Combine.
        /// </summary>
        private UISelectableImageFileManager imageFileMgr = new UISelectableImageFileManager();
        /// <summary>
        /// Holds one image set per folder name; sets are added, removed and renamed together with
        /// the folders.
        /// </summary>
        private UISelectableImageSetManager imageSetManager = new UISelectableImageSetManager();
        private LocalImageResManager localImageResMgr;
        /// <summary>
        /// Lookups use List.IndexOf, so names are compared case-sensitively.
        /// </summary>
        private List<string> folderNameList = new List<string>();

        private static string defaultFolderPrefix = "new_folder";
        /// <summary>
        /// Root directory for all folders; every folder and file path in this window is combined
        /// onto it.
        /// </summary>
        private string imageResFolder = string.Empty;

        public AddImageWindow(LocalImageResManager mgr)
        {
            InitializeComponent();
            IsRemoveImage = false;
            localImageResMgr = mgr;
            imageResFolder = PathManager.QueryPRIVEVIOImgResFilePath();
            // The tree is bound to the shared static collection, so changes to that collection
            // show up without a manual refresh.
            this.tvImageResource.ItemsSource = LocalImageResManager.ImageResCollection;
            // Every folder name is tracked at load. This list drives both auto-numbering and the
            // duplicate check on rename.
            folderNameList.AddRange((from info in LocalImageResManager.ImageResCollection
                                    select info.FolderOrImage).ToArray());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting the first top-level entry gives the add-image button a target right away;
            // with an empty collection nothing is selected.
            if (LocalImageResManager.ImageResCollection.Count > 0)
            {
                SelectTreeViewItem(tvImageResource, LocalImageResManager.ImageResCollection, LocalImageResManager.ImageResCollection[0].FolderOrImage);
            }
        }

        private void BtnCreateFolder_Click(object sender, RoutedEventArgs e)
        {
            // Picks the first free name of the form prefix, prefix2, prefix3 and so on. The plain
            // prefix counts as number 1, so a "1" suffix is never produced. Example: with
            // new_folder and new_folder2 taken, the loop tries new_folder2 and then settles on
            // new_folder3.
            string folderpPrefix = defaultFolderPrefix;
            string foldername = folderpPrefix;
            int prefixNum = 1;
            while (folderNameList.IndexOf(foldername) >= 0)
            {
                prefixNum++;
                foldername = string.Format("{0}{1:d}", folderpPrefix, prefixNum);
            }
            // The name is reserved before the disk check. When a directory of that name already
            // exists on disk, the method returns with the name marked as taken and no tree entry
            // added.
            folderNameList.Add(foldername);
            string targetPath = Path.Combine(imageResFolder, foldername);
            if (Directory.Exists(targetPath))
            {
                return;
            }
            Directory.CreateDirectory(targetPath);
            // The new folder starts in edit mode with an empty file list.
            var iinfo = new ImageResInfo
            {
                IsInEditMode = true,
                FolderOrImage = foldername,
                ImageFile = new ObservableCollection<ImageResInfo>()
            };
            localImageResMgr.AddImageResInfo(iinfo);
            imageSetManager.AddImageSet(foldername);
            // Selecting the new node makes it the target of the next add-image click.
            SelectTreeViewItem(tvImageResource, LocalImageResManager.ImageResCollection, foldername);
        }

        /// <summary>
        /// Looks only at the direct children of the given collection and stops at the first node
        /// whose text matches. The layout is updated first, so a node added just before has its
        /// container.
        /// </summary>
        private void SelectTreeViewItem(ItemsControl itemsControl, ObservableCollection<ImageResInfo> treeNodes, string obj)
        {
            if (itemsControl == null)
            {
                return;
            }
            for (int i = 0; i < treeNodes.Count; i++)
            {
                if (obj == treeNodes[i].FolderOrImage)
                {
                    itemsControl.UpdateLayout();
                    // ContainerFromItem returns null when no container exists for the item, and in
                    // that case nothing is selected.
                    TreeViewItem knownTvitem = (TreeViewItem)itemsControl.ItemContainerGenerator.ContainerFromItem(treeNodes[i]);
                    if (knownTvitem != null)
                    {
                        knownTvitem.IsSelected = true;
                    }
                    break;
                }
            }
        }

        private void BtnAddImage_Click(object sender, RoutedEventArgs e)
        {
            ImageResInfo iinfo = this.tvImageResource.SelectedItem as ImageResInfo;
            if(iinfo == null)
            {
                return;
            }
            // The selection may be a folder or an image; GetImageDirInfo supplies the folder entry
            // that new files go into.
            ImageResInfo info = localImageResMgr.GetImageDirInfo(iinfo);
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "(*.png)|*.png|(*.jpg)|*.jpg";
            dlg.Multiselect = true;
            if (dlg.ShowDialog() == true)
            {
                foreach (var filename in dlg.FileNames)
                {
                    var destImgName = Path.GetFileName(filename);
                    // Each file is checked again by its lower-cased extension, so A.PNG passes and
                    // anything that is not .png or .jpg is skipped without a message.
                    var extension = Path.GetExtension(filename).ToLowerInvariant();
                    if (extension != ".png" && extension != ".jpg")
                    {
                        continue;
                    }
                    // destPath is relative (folder, then file name) and becomes both the entry's
                    // FolderOrImage and the key given to imageFileMgr; path is its absolute
                    // location under imageResFolder. Example: folder icons with file a.png gives
                    // icons\a.png.
                    string destPath = Path.Combine(info.FolderOrImage, destImgName);
                    string path = Path.Combine(imageResFolder, destPath);
                    // An existing target prompts before being overwritten; answering No skips that
                    // file and leaves the disk and all lists unchanged.
                    if (File.Exists(path))
                    {
                        if (MessageBox.Show(string.Format("The file {0} exits, do you want to cover it?", path), "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            File.Copy(filename, path, true);
                            // Removing and re-adding the same entry raises change events on the
                            // observable collection and moves the entry to the end of the list.
                            // The entry is matched without letter case, as the file system does; a
                            // file on disk with no entry gets a new one.
                            var imageInfo = info.ImageFile.Where(s => string.Equals(s.FolderOrImage, destPath, StringComparison.OrdinalIgnoreCase)).FirstOrDefault()
                                ?? new ImageResInfo { FolderOrImage = destPath, IsInEditMode = false, IsEditable = false };
                            info.ImageFile.Remove(imageInfo);
                            info.ImageFile.Add(imageInfo);
                            imageFileMgr.AddImage(imageInfo.FolderOrImage, true);
                        }
                    }
                    else
                    {
                        File.Copy(filename, path);
                        // A fresh copy gets a new entry, neither editable nor in edit mode,
                        // appended to the folder's file list.
                        info.ImageFile.Add(new ImageResInfo { FolderOrImage = destPath, IsInEditMode = false, IsEditable = false });
                        imageFileMgr.AddImage(destPath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the item itself when it sits directly in the collection; otherwise it searches
        /// depth first and returns the top-level item whose subtree holds it, or null. Example: for
        /// image a inside top-level folder F, IndexOf fails, the recursion into F.ImageFile finds
        /// a, and F is returned.
        /// </summary>
        private ImageResInfo GetContainer(ObservableCollection<ImageResInfo> collection, ImageResInfo imageResource)
        {
            if (collection == null)
            {
                return null;
            }
            int index = collection.IndexOf(imageResource);
            if (index >= 0)
            {
                return collection[index];
            }
            foreach (ImageResInfo iinfo in collection)
            {
                if (this.GetContainer(iinfo.ImageFile, imageResource) != null)
                {
                    return iinfo;
                }
            }
            return null;
        }

        private void BtnRemoveImage_Click(object sender, RoutedEventArgs e)
        {
            ImageResInfo info = this.tvImageResource.SelectedItem as ImageResInfo;
            // CheckIsFolderInfo picks the branch: a folder is removed together with all its files,
            // and anything else is treated as a single image.
            if (localImageResMgr.CheckIsFolderInfo(info))
            {
                //移除文件夹
                if (MessageBox.Show("Do you want to remove the image foler?", "Information", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                {
                    return;
                }
                // Each file's selectable entry is dropped first, because the directory below is
                // deleted recursively along with every file in it.
                foreach (ImageResInfo iinfo in info.ImageFile)
                {
                    imageFileMgr.RemoveImage(iinfo.FolderOrImage);
                }
                localImageResMgr.RemoveImageResInfo(info);
                imageSetManager.RemoveImageSet(info.FolderOrImage);
                Directory.Delete(Path.Combine(imageResFolder, info.FolderOrImage), true);     //删除文件夹
                // Releasing the name lets a later create or rename reuse it.
                folderNameList.Remove(info.FolderOrImage);
            }
            else
            {
                ImageResInfo foldIinfo = localImageResMgr.GetImageDirInfo(info);
                if (foldIinfo != null)
                {
                    // A single image is removed without confirmation, using the relative path
                    // stored in its entry.
                    File.Delete(Path.Combine(imageResFolder, info.FolderOrImage));
                    imageFileMgr.RemoveImage(info.FolderOrImage);
                    foldIinfo.ImageFile.Remove(info);                                        //删除一个图
                }
            }
            IsRemoveImage = true;
            info = null;
        }

        private void EditableTextBlock_TextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            var tb = sender as EditableTextBlock;
            // The trimmed text is what the rest of the handler uses; a blank name puts the old
            // text back.
            var newText = e.NewValue.Trim();
            if (newText.Length == 0)
            {
                // The handler is detached while Text is set so that the restoring assignment does
                // not re-enter this method; the same pattern repeats below.
                tb.TextChanged -= new RoutedPropertyChangedEventHandler<string>(EditableTextBlock_TextChanged);
                tb.Text = e.OldValue;
                tb.TextChanged += new RoutedPropertyChangedEventHandler<string>(EditableTextBlock_TextChanged);
                return;
            }
            // A name containing a backslash returns here, before any change to the list, the
            // directory or the managers.
            if(e.NewValue.IndexOf("\\") >= 0)
            {
                return;
            }
            // The trimmed value is compared, as it is what gets stored.
            if(folderNameList.IndexOf(newText) >= 0)
            {
                MessageBox.Show(string.Format("Folder {0} already exists!", newText), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                tb.TextChanged -= new RoutedPropertyChangedEventHandler<string>(EditableTextBlock_TextChanged);
                tb.Text = e.OldValue;
                tb.TextChanged += new RoutedPropertyChangedEventHandler<string>(EditableTextBlock_TextChanged);
                return;
            }
            tb.TextChanged -= new RoutedPropertyChangedEventHandler<string>(EditableTextBlock_TextChanged);
            tb.Text = newText;
            tb.TextChanged += new RoutedPropertyChangedEventHandler<string>(EditableTextBlock_TextChanged);

            // The name list is updated first, then the directory on disk, and then each of the
            // three managers is given the old and new names.
            folderNameList.Add(newText);
            folderNameList.Remove(e.OldValue);
            UpdateFolderName(e.OldValue, newText);
            localImageResMgr.ModifyImageFolderName(e.OldValue, newText);
            imageSetManager.ModifyImageFolderName(e.OldValue, newText);
            imageFileMgr.ModifyImageFolderName(e.OldValue, newText);
        }

        /// <summary>
        /// Moves the directory only when the old one exists and the new one does not; otherwise it
        /// returns quietly and the caller's manager renames still go ahead.
        /// </summary>
        private void UpdateFolderName(string oldName, string newName)
        {
            string oldPath = Path.Combine(imageResFolder, oldName);
            string newPath = Path.Combine(imageResFolder, newName);
            if (!Directory.Exists(oldPath))
            {
                return;
            }
            if (Directory.Exists(newPath))
            {
                return;
            }
            Directory.Move(oldPath, newPath);
        }
    }
}
