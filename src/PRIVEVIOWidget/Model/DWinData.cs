/*
 * Holds a window widget's hidden flag and carries it through the .rtkui PropertyData as a
 * PropertyWinData in customData, after the name and geometry that the base classes write and read.
 * Setting hidden from the grid tells undo listeners first while recording is on, then raises
 * PropertyChanged; loading writes the field directly.
 */
using System.ComponentModel;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// A window, a container of widgets that DWin shows or hides, content and all, by hidden.
    /// </summary>
    public class DWinData : SizableItemData
    {
        private DFlag dHidden = DFlag.False;
        [CustomizedCategory("Appearance")]
        [DisplayName("Hidden")]
        public DFlag hidden
        {
            get => dHidden;
            set
            {
                RaiseBeforePropertyChanged("hidden", isBackgroundTrigger);
                dHidden = value;
                RaisePropertyChanged("hidden");
            }
        }

        public DWinData()
        {
            // Takes a fresh name with the prefix Win, which InitDesignerName derives from the type
            // name DWinData.
            InitDesignerName();
        }

        public DWinData(string name)
        {
            AssignDesignerName(name);
        }

        public override PropertyData ConstructPropertyData()
        {
            var pd = base.ConstructPropertyData();

            PropertyWinData pwd = new PropertyWinData();
            pwd.hidden = dHidden;
            pd.customData = pwd;

            return pd;
        }

        public override void LoadPropertyData(PropertyData propertyData)
        {
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            var pwd = propertyData.customData as PropertyWinData;
            // Any other custom kind, or none, leaves hidden as it was, which is False for a new
            // window.
            if (pwd != null)
            {
                dHidden = pwd.hidden;
            }
        }
    }
}
