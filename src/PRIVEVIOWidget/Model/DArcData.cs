/*
 * Holds an arc widget's centre, radius and start and end degrees for the property grid, and saves
 * them as seek bar data with arc orientation. Each setter announces the change before and after
 * storing it. Loading writes the fields directly, so reading a file raises no change events.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// An arc around (centralX, centralY), drawn from startDegree to endDegree.
    /// </summary>
    public class DArcData : SizableItemData
    {
        private int dCentralX;
        [CustomizedCategory("Layout")]
        [DisplayName("Center(X)")]
        public int centralX
        {
            get => dCentralX;
            set
            {
                // Called before the store, so a handler reading centralX still sees the old value.
                RaiseBeforePropertyChanged("centralX", isBackgroundTrigger);
                dCentralX = value;
                RaisePropertyChanged("centralX");
            }
        }

        private int dCentralY;
        [CustomizedCategory("Layout")]
        [DisplayName("Center(Y)")]
        public int centralY
        {
            get => dCentralY;
            set
            {
                RaiseBeforePropertyChanged("centralY", isBackgroundTrigger);
                dCentralY = value;
                RaisePropertyChanged("centralY");
            }
        }

        private uint dRadius;
        [CustomizedCategory("Layout")]
        [DisplayName("Radius")]
        public uint radius
        {
            get => dRadius;
            set
            {
                RaiseBeforePropertyChanged("radius", isBackgroundTrigger);
                dRadius = value;
                RaisePropertyChanged("radius");
            }
        }

        /// <summary>
        /// The 0 to 360 bound is declared through Range for validation; the setter itself stores
        /// whatever value it is given.
        /// </summary>
        private uint dStartDegree;
        [CustomizedCategory("Appearance")]
        [DisplayName("Start Degree")]
        [Range(0, 360, ErrorMessage = "The property \"Start Degree\" must be between 0 and 360.")]
        public uint startDegree
        {
            get => dStartDegree;
            set
            {
                RaiseBeforePropertyChanged("startDegree", isBackgroundTrigger);
                dStartDegree = value;
                RaisePropertyChanged("startDegree");
            }
        }

        private uint dEndDegree;
        [CustomizedCategory("Appearance")]
        [DisplayName("End Degree")]
        [Range(0, 360, ErrorMessage = "The property \"End Degree\" must be between 0 and 360.")]
        public uint endDegree
        {
            get => dEndDegree;
            set
            {
                RaiseBeforePropertyChanged("endDegree", isBackgroundTrigger);
                dEndDegree = value;
                RaisePropertyChanged("endDegree");
            }
        }

        /// <summary>
        /// The parameterless constructor names the arc through InitDesignerName; the other hands
        /// the given name to AssignDesignerName.
        /// </summary>
        public DArcData()
        {
            InitDesignerName();
        }

        public DArcData(string name)
        {
            AssignDesignerName(name);
        }

        /// <summary>
        /// The arc has no property kind of its own and is saved as seek bar data.
        /// </summary>
        public override PropertyData ConstructPropertyData()
        {
            var pd = base.ConstructPropertyData();

            PropertySeekBarData psd = new PropertySeekBarData();
            // Orientation is always written as arc, since the arc has no orientation property of
            // its own.
            psd.orientation = DOrientation.arc;
            psd.centralX = dCentralX;
            psd.centralY = dCentralY;
            psd.radius = dRadius;
            psd.startDegree = dStartDegree;
            psd.endDegree = dEndDegree;
            pd.customData = psd;

            return pd;
        }

        public override void LoadPropertyData(PropertyData propertyData)
        {
            // A null record leaves the arc as it is, without reaching the base load.
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            // When customData is not seek bar data, the five fields keep their current values; the
            // saved orientation is not read back, since an arc has none.
            var psd = propertyData.customData as PropertySeekBarData;
            if (psd != null)
            {
                dCentralX = psd.centralX;
                dCentralY = psd.centralY;
                dRadius = psd.radius;
                dStartDegree = psd.startDegree;
                dEndDegree = psd.endDegree;
            }
        }
    }
}
