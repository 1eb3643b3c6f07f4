using System.Xml.Serialization;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Saved as &lt;property name="buttonData"&gt;; the kind is the element's only attribute.
    /// </summary>
    [XmlRoot("property")]
    public class PropertyButtonData
    {
        [XmlAttribute("name")]
        public string name = "buttonData";

        /// <summary>
        /// Image paths relative to the project file.
        /// </summary>
        public string picture;
        public string highlightPicture;
    }
}
