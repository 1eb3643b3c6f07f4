/*
 * Keeps a widget's position and size and saves them as the geometry element of its PropertyData.
 * Each setter tells DPropertyChangedEvent listeners, only while isBackgroundTrigger is set, before
 * the field changes, so an undo record can still read the old value; it then raises
 * PropertyChanged with the new one. ConstructPropertyData and LoadPropertyData each run the base
 * first, so the name is handled before the geometry, and subclasses add their own elements after.
 */
using System.ComponentModel;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// A widget placed and sized by the user: x and y relative to its logic parent, w and h.
    /// </summary>
    public class SizableItemData : DesignerItemData
    {
        private double dX;
        [CustomizedCategory("Layout")]
        [DisplayName("Position(X)")]
        public double x
        {
            get => dX;
            set
            {
                RaiseBeforePropertyChanged("x", isBackgroundTrigger);
                dX = value;
                RaisePropertyChanged("x");
            }
        }

        private double dY;
        [CustomizedCategory("Layout")]
        [DisplayName("Position(Y)")]
        public double y
        {
            get => dY;
            set
            {
                RaiseBeforePropertyChanged("y", isBackgroundTrigger);
                dY = value;
                RaisePropertyChanged("y");
            }
        }

        private uint dW;
        [CustomizedCategory("Layout")]
        [DisplayName("Size(Width)")]
        public uint w
        {
            get => dW;
            set
            {
                RaiseBeforePropertyChanged("w", isBackgroundTrigger);
                dW = value;
                RaisePropertyChanged("w");
            }
        }

        private uint dH;
        [CustomizedCategory("Layout")]
        [DisplayName("Size(Height)")]
        public uint h
        {
            get => dH;
            set
            {
                RaiseBeforePropertyChanged("h", isBackgroundTrigger);
                dH = value;
                RaisePropertyChanged("h");
            }
        }

        /// <summary>
        /// Position and size are saved as geometry data.
        /// </summary>
        public override PropertyData ConstructPropertyData()
        {
            // The base supplies a PropertyData with controlName already set to Name.
            var pd = base.ConstructPropertyData();

            PropertyGeometryData pgd = new PropertyGeometryData();
            pgd.x = dX;
            pgd.y = dY;
            pgd.width = dW;
            pgd.height = dH;
            pd.geometryData = pgd;

            return pd;
        }

        /// <summary>
        /// Writes the fields directly, so loading records nothing for undo.
        /// </summary>
        public override void LoadPropertyData(PropertyData propertyData)
        {
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            var pgd = propertyData.geometryData;
            // Data without a geometry element leaves the current position and size untouched.
            if (pgd != null)
            {
                // No PropertyChanged is raised either, so anything bound to x, y, w or h is not
                // told of these values by this method.
                dX = pgd.x;
                dY = pgd.y;
                dW = pgd.width;
                dH = pgd.height;
            }
        }
    }
}
