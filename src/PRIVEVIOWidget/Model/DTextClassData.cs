using System.ComponentModel;
using System.Linq;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.PropertyView.Attributes;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// A widget that shows a text in one of the project's fonts.
    /// </summary>
    public class DTextClassData : SizableItemData, ITextData
    {
        private string dText;
        [CustomizedCategory("Appearance")]
        [DisplayName("Text")]
        public string text
        {
            get => dText;
            set
            {
                RaiseBeforePropertyChanged("text", isBackgroundTrigger);
                dText = value;
                RaisePropertyChanged("text");
            }
        }

        /// <summary>
        /// One of UISelectableFontManager.FontCollection, or null while none is chosen.
        /// </summary>
        protected DFont dFont;
        [CustomizedCategory("Appearance")]
        [DisplayName("Font")]
        public DFont font
        {
            get => dFont;
            set
            {
                RaiseBeforePropertyChanged("font", isBackgroundTrigger);
                dFont = value;
                dFont?.AttachTextData(this);
                RaisePropertyChanged("font");
            }
        }

        public override DesignerItemData DeepClone()
        {
            var clone = (DTextClassData)base.DeepClone();
            clone.dFont?.AttachTextData(clone);
            return clone;
        }

        /// <summary>
        /// The font is saved by its UserDefinedFont.
        /// </summary>
        public override PropertyData ConstructPropertyData()
        {
            var pd = base.ConstructPropertyData();
            PropertyTextData ptd = new PropertyTextData();
            ptd.text = dText;
            ptd.font = dFont?.UserDefinedFont;
            pd.textData = ptd;

            return pd;
        }

        /// <summary>
        /// A saved font name that no font setting has any more gives a new, empty DFont.
        /// </summary>
        public override void LoadPropertyData(PropertyData propertyData)
        {
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            var tData = propertyData.textData;
            if (tData != null)
            {
                dText = tData.text;
                dFont = UISelectableFontManager.FontCollection.Where(s => s.UserDefinedFont == tData.font).FirstOrDefault() ?? new DFont();
                dFont.AttachTextData(this);
            }
        }
    }
}
