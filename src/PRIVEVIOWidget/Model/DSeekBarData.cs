/*
 * Holds a seek bar's orientation and saves it in a PropertySeekBarData record. DImageSeekBarData
 * builds on it, chaining to these constructors and replacing this customData with its own record.
 */
using System.ComponentModel;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// A seek bar laid out horizontally, vertically or along an arc.
    /// </summary>
    public class DSeekBarData : SizableItemData
    {
        /// <summary>
        /// Protected, so the image seek bar can read and set it without raising events.
        /// </summary>
        protected DOrientation dOrientation;
        [CustomizedCategory("Appearance")]
        [DisplayName("Orientation")]
        public DOrientation orientation
        {
            get => dOrientation;
            set
            {
                // Raised while dOrientation still holds the old value.
                RaiseBeforePropertyChanged("orientation", isBackgroundTrigger);
                dOrientation = value;
                RaisePropertyChanged("orientation");
            }
        }

        public DSeekBarData()
        {
            InitDesignerName();
        }

        public DSeekBarData(string name)
        {
            AssignDesignerName(name);
        }

        public override PropertyData ConstructPropertyData()
        {
            var pd = base.ConstructPropertyData();

            PropertySeekBarData psd = new PropertySeekBarData();
            psd.orientation = dOrientation;
            pd.customData = psd;

            return pd;
        }

        public override void LoadPropertyData(PropertyData propertyData)
        {
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            // Any other kind of customData leaves the orientation unchanged.
            var psd = propertyData.customData as PropertySeekBarData;
            if (psd != null)
            {
                dOrientation = psd.orientation;
            }
        }
    }
}
