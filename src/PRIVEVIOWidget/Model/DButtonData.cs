/*
 * Holds a button's picture and highlight picture on top of its text data, and saves and loads them
 * through PicturePath alongside what the text base records. Setters announce each change before
 * and after the store. Loading sets the fields directly and raises no events.
 */
using System.ComponentModel;
using System.Windows.Media;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// A button with a text, a picture and a highlight picture.
    /// </summary>
    public class DButtonData : DTextClassData
    {
        private ImageSource dPicture;
        [CustomizedCategory("Appearance")]
        [DisplayName("Picture")]
        public ImageSource picture
        {
            get => dPicture;
            set
            {
                // Raised while dPicture still holds the old picture.
                RaiseBeforePropertyChanged("picture", isBackgroundTrigger);
                dPicture = value;
                RaisePropertyChanged("picture");
            }
        }

        private ImageSource dHighlightPicture;
        [CustomizedCategory("Appearance")]
        [DisplayName("Highlight Picture")]
        public ImageSource highlightPicture
        {
            get => dHighlightPicture;
            set
            {
                RaiseBeforePropertyChanged("highlightPicture", isBackgroundTrigger);
                dHighlightPicture = value;
                RaisePropertyChanged("highlightPicture");
            }
        }

        public DButtonData()
        {
            InitDesignerName();
        }

        public DButtonData(string name)
        {
            AssignDesignerName(name);
        }

        /// <summary>
        /// The pictures are saved by their paths relative to the project file.
        /// </summary>
        public override PropertyData ConstructPropertyData()
        {
            // The base fills the shared record first; this layer only adds its own customData.
            var pd = base.ConstructPropertyData();

            PropertyButtonData pData = new PropertyButtonData();
            pData.picture = PicturePath.ToRelative(dPicture);
            pData.highlightPicture = PicturePath.ToRelative(dHighlightPicture);
            pd.customData = pData;

            return pd;
        }

        public override void LoadPropertyData(PropertyData propertyData)
        {
            // A null record changes nothing, not even the text part.
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            // Other kinds of customData leave both pictures as they were; a button record replaces
            // both, whatever PicturePath.Load returns for each path.
            var pData = propertyData.customData as PropertyButtonData;
            if (pData != null)
            {
                dPicture = PicturePath.Load(pData.picture);
                dHighlightPicture = PicturePath.Load(pData.highlightPicture);
            }
        }
    }
}
