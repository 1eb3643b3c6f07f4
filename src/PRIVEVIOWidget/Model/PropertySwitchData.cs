using System.Xml.Serialization;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Saved as &lt;property name="switchData"&gt;; the kind is the element's only attribute.
    /// </summary>
    [XmlRoot("property")]
    public class PropertySwitchData
    {
        [XmlAttribute("name")]
        public string name = "switchData";

        /// <summary>
        /// Image paths relative to the project file.
        /// </summary>
        public string picture;
        public string highlightPicture;
    }
}
