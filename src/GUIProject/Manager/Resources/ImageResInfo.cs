/*
 * Bindable item for the image resource tree, holding a folder or image name, edit flags, the name
 * of its image conversion setting and its child items.
 */
using SolriTor.PRIVEVIOWidget.Model;
using System.Collections.ObjectModel;

namespace SolriTor.GUIProject.Manager.Resources
{
    public class ImageResInfo: ObservableObject
    {
        private string folderOrImage = string.Empty;

        public string FolderOrImage
        {
            get 
            { 
                return folderOrImage;
            }
            set 
            {
                folderOrImage = value;
                // Only FolderOrImage raises change notification; the other properties, including a
                // replaced ImageFile, do not notify bindings when set.
                RaisePropertyChanged("FolderOrImage");
            }
        }

        public bool IsInEditMode 
        { 
            get; 
            set;
        }
        public bool IsEditable { get; set; } = true;
        public string ImgConvertSettingKey { get; set; } = string.Empty;


        public ObservableCollection<ImageResInfo> ImageFile
        {
            get;
            set;
        }
    }
}
