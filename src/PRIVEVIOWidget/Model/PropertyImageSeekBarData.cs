using System.Xml.Serialization;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Saved as &lt;property name="imageSeekBarData"&gt;; the kind is the element's only attribute.
    /// </summary>
    [XmlRoot("property")]
    public class PropertyImageSeekBarData
    {
        [XmlAttribute("name")]
        public string name = "imageSeekBarData";

        public DOrientation orientation;

        /// <summary>
        /// The ImageFolder of the image set.
        /// </summary>
        public string folder;
    }
}
