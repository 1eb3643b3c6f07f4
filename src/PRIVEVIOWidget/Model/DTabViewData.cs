/*
 * Holds a tab view's size and page transition mode for the designer. Width and height can only be
 * set from inside the class: UpdateSize sets them with change notifications, SetRect sets them
 * silently, and LoadPropertyData restores them from the geometry data that ConstructPropertyData
 * writes.
 */
using System.ComponentModel;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    public class DTabViewData : DesignerItemData
    {
        [CustomizedCategory("Layout")]
        [DisplayName("Size(Width)")]
        public uint w { get; private set; }

        [CustomizedCategory("Layout")]
        [DisplayName("Size(Height)")]
        public uint h { get; private set; }

        TransitionMode transitionMode;
        [CustomizedCategory("Animition")]
        [DisplayName("Transition")]
        [PropertyDataHide(PropertyCategory.PropertyTransitionMode)]
        public TransitionMode transition
        {
            get => transitionMode;
            set
            {
                RaiseBeforePropertyChanged("transition", isBackgroundTrigger);
                transitionMode = value;
                RaisePropertyChanged("transition");
            }
        }

        public DTabViewData()
        {
            // Both constructors register the hide attribute for transition under
            // PropertyTransitionMode before the designer name is set.
            WidgetPropertyUtil.AddHideAttriute(this, "transition", PropertyCategory.PropertyTransitionMode);

            InitDesignerName();
        }

        public DTabViewData(string name)
        {
            WidgetPropertyUtil.AddHideAttriute(this, "transition", PropertyCategory.PropertyTransitionMode);

            AssignDesignerName(name);
        }

        public void UpdateSize(uint width, uint height)
        {
            // Each dimension is announced right after it is assigned, so a listener on w still
            // sees the old h.
            w = width;
            RaisePropertyChanged("w");
            h = height;
            RaisePropertyChanged("h");
        }

        public override void SetRect(uint width, uint height)
        {
            // Unlike UpdateSize, no change notification is raised here.
            w = width;
            h = height;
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

            // Without geometry data the current size is kept.
            var pgd = propertyData.geometryData;
            if (pgd != null)
            {
                w = pgd.width;
                h = pgd.height;
            }
        }
    }
}
