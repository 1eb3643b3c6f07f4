using System.Xml.Serialization;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Saved as &lt;property name="text"&gt;; the kind is the element's only attribute.
    /// </summary>
    [XmlRoot("property")]
    public class PropertyTextData
    {
        [XmlAttribute("name")]
        public string name = "text";

        public string text;
        public string fontColor;
        public TextMode mode;

        /// <summary>
        /// The UserDefinedFont of the font.
        /// </summary>
        public string font;
    }
}
