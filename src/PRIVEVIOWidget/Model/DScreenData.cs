/*
 * Holds the root screen's width and height, which change only through ModifyWidth and
 * ModifyHeight, and saves them as geometry data rather than custom data.
 */
using System.ComponentModel;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// The chip's screen, the root of the design. Its size follows the project's resolution and
    /// is not edited in the property grid.
    /// </summary>
    public class DScreenData : DesignerItemData
    {
        [CustomizedCategory("Layout")]
        [DisplayName("Size(Width)")]
        public uint w { get; private set; }

        [CustomizedCategory("Layout")]
        [DisplayName("Size(Height)")]
        public uint h { get; private set; }

        /// <summary>
        /// Sets the size before naming; the named constructor leaves both at 0 until a load fills
        /// them.
        /// </summary>
        public DScreenData(uint w, uint h)
        {
            this.w = w;
            this.h = h;

            InitDesignerName();
        }

        public DScreenData(string name)
        {
            AssignDesignerName(name);
        }

        /// <summary>
        /// Only the after-change event is raised here, unlike the item setters that also announce
        /// the change beforehand. In C#'s default unchecked context a negative width wraps, so -1
        /// becomes 4294967295.
        /// </summary>
        public void ModifyWidth(int width)
        {
            w = (uint)width;
            RaisePropertyChanged("w");
        }

        public void ModifyHeight(int height)
        {
            h = (uint)height;
            RaisePropertyChanged("h");
        }

        public override PropertyData ConstructPropertyData()
        {
            var pd = base.ConstructPropertyData();

            PropertyGeometryData pgd = new PropertyGeometryData();
            pgd.width = w;
            pgd.height = h;
            pd.geometryData = pgd;

            return pd;
        }

        public override void LoadPropertyData(PropertyData propertyData)
        {
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            var pgd = propertyData.geometryData;
            // Without geometry data the size is left as it was.
            if (pgd != null)
            {
                w = pgd.width;
                h = pgd.height;
            }
        }
    }
}
