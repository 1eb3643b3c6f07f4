using System.ComponentModel;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// How an image widget is blended onto the screen. Opacity is kept and saved, and is fully
    /// opaque unless a file says otherwise.
    /// </summary>
    public class DImageBaseData : SizableItemData
    {
        protected ImageBlendModeShown dBlendMode;
        protected byte dOpacity = 255;

        [CustomizedCategory("Appearance")]
        [DisplayName("Blend Mode")]
        public ImageBlendModeShown blendMode
        {
            get => dBlendMode;
            set
            {
                RaiseBeforePropertyChanged("blendMode", isBackgroundTrigger);
                dBlendMode = value;
                RaisePropertyChanged("blendMode");
            }
        }
    }
}
