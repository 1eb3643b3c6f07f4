using System.ComponentModel;
using System.Linq;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// A seek bar drawn with the images of one image folder. The chip knows it as a seek bar.
    /// </summary>
    public class DImageSeekBarData : DSeekBarData
    {
        /// <summary>
        /// One of UISelectableImageSetManager.ImageSetCollection, or null while none is chosen.
        /// </summary>
        private DImageSet dFolder;
        [CustomizedCategory("Appearance")]
        [DisplayName("Image Folder")]
        public DImageSet folder
        {
            get => dFolder;
            set
            {
                RaiseBeforePropertyChanged("folder", isBackgroundTrigger);
                dFolder = value;
                RaisePropertyChanged("folder");
            }
        }

        public DImageSeekBarData()
        {
        }

        public DImageSeekBarData(string name) : base(name)
        {
        }

        /// <summary>
        /// The image set is saved by its folder name, in place of the seek bar's own kind.
        /// </summary>
        public override PropertyData ConstructPropertyData()
        {
            var pd = base.ConstructPropertyData();

            PropertyImageSeekBarData pisd = new PropertyImageSeekBarData();
            pisd.orientation = dOrientation;
            pisd.folder = dFolder?.ImageFolder;
            pd.customData = pisd;

            return pd;
        }

        /// <summary>
        /// A saved folder that is no longer listed leaves no folder chosen.
        /// </summary>
        public override void LoadPropertyData(PropertyData propertyData)
        {
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            var pisd = propertyData.customData as PropertyImageSeekBarData;
            if (pisd != null)
            {
                dOrientation = pisd.orientation;
                dFolder = UISelectableImageSetManager.ImageSetCollection.Where(s => s.ImageFolder == pisd.folder).FirstOrDefault();
            }
        }
    }
}
