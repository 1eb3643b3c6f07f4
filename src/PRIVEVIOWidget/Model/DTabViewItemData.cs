/*
 * Holds a tab page's grid position as X and Y indices and saves them as a PropertyTabData in the
 * custom data slot. Unlike the other widget data here, the index setters raise only the
 * after-change notification, with no before-change call.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    public class DTabViewItemData : DesignerItemData
    {
        /// <summary>
        /// The range of -50 to 50 is declared for the property view only; the setter accepts any
        /// int.
        /// </summary>
        [CustomizedCategory("Layout")]
        [DisplayName("Index(X-Axis)")]
        [Range(-50, 50, ErrorMessage = "The property \"Index(X-Axis)\" must be between -50 and 50.")]
        public int idx
        {
            get => indexX;
            set
            {
                indexX = value;
                RaisePropertyChanged("idx");
            }
        }
        [CustomizedCategory("Layout")]
        [DisplayName("Index(Y-Axis)")]
        [Range(-50, 50, ErrorMessage = "The property \"Index(Y-Axis)\" must be between -50 and 50.")]
        public int idy
        {
            get => indexY;
            set
            {
                indexY = value;
                RaisePropertyChanged("idy");
            }
        }

        private int indexX;
        private int indexY;

        public DTabViewItemData()
        {
            InitDesignerName();
        }

        public DTabViewItemData(string name)
        {
            AssignDesignerName(name);
        }

        public void SetIdxIdy(int idx, int idy)
        {
            // Goes through the properties, so one notification is raised for idx and then one for
            // idy.
            this.idx = idx;
            this.idy = idy;
        }

        public override void SetRect(uint width, uint height)
        {
            base.SetRect(width, height);
        }

        public override PropertyData ConstructPropertyData()
        {
            var pd = base.ConstructPropertyData();

            PropertyTabData ptd = new PropertyTabData();
            ptd.idX = idx;
            ptd.idY = idy;

            pd.customData = ptd;

            return pd;
        }

        public override void LoadPropertyData(PropertyData propertyData)
        {
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            // Custom data of any other type is ignored, leaving the indices unchanged. When it is
            // present the indices are set through the properties, so loading raises change
            // notifications.
            var ptd = propertyData.customData as PropertyTabData;
            if (ptd != null)
            {
                idx = ptd.idX;
                idy = ptd.idY;
            }
        }
    }
}
