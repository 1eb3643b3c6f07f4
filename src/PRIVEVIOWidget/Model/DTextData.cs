/*
 * Adds font color and display mode to the text widget data. It saves the text, color, mode and the
 * font's UserDefinedFont value into the text data slot. On load the font is matched back to an
 * entry in the selectable font collection by that value.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SolriTor.PropertyView.Attributes;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.PRIVEVIOWidget;
using System.Linq;

namespace SolriTor.PRIVEVIOWidget.Model
{
    public class DTextData : DTextClassData
    {
        /// <summary>
        /// The default has eight hex digits after '#', the RGBA form the attribute below requires,
        /// with all channels at ff.
        /// </summary>
        private string dColor = "#ffffffff";
        [CustomizedCategory("Appearance")]
        [DisplayName("Font Color(RGBA)")]
        [RegularExpression("#[0-9a-fA-F]{8}", ErrorMessage = "Font Color(RGBA) format error.")]
        public string color
        {
            get => dColor;
            set
            {
                RaiseBeforePropertyChanged("color", isBackgroundTrigger);
                dColor = value;
                RaisePropertyChanged("color");
            }
        }

        TextMode textMode;
        [CustomizedCategory("Appearance")]
        [DisplayName("Display Mode")]
        public TextMode mode
        {
            get => textMode;
            set
            {
                RaiseBeforePropertyChanged("mode", isBackgroundTrigger);
                textMode = value;
                RaisePropertyChanged("mode");
            }
        }

        public DTextData()
        {
            InitDesignerName();
        }

        public DTextData(string name)
        {
            AssignDesignerName(name);
        }

        public override PropertyData ConstructPropertyData()
        {
            var pd = base.ConstructPropertyData();
            PropertyTextData ptd = new PropertyTextData();
            ptd.text = text;
            ptd.fontColor = dColor;
            ptd.mode = textMode;
            ptd.font = dFont?.UserDefinedFont;
            pd.textData = ptd;

            return pd;
        }

        public override void LoadPropertyData(PropertyData propertyData)
        {
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            var tData = propertyData.textData;
            if (tData != null)
            {
                text = tData.text;
                // Color and mode are written to their fields, so they raise no change
                // notifications, and the color is not checked against the pattern.
                dColor = tData.fontColor;
                textMode = tData.mode;
                // The first font whose UserDefinedFont equals the saved value is reused. If none
                // matches, a new DFont is made, and either way it is attached to this text data.
                dFont = UISelectableFontManager.FontCollection.Where(s => s.UserDefinedFont == tData.font).FirstOrDefault() ?? new DFont();
                dFont.AttachTextData(this);
            }
        }
    }
}
