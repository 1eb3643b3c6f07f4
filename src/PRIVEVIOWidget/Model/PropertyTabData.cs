using System.Xml.Serialization;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Saved as &lt;property name="tabData"&gt;; the kind is the element's only attribute.
    /// </summary>
    [XmlRoot("property")]
    public class PropertyTabData
    {
        [XmlAttribute("name")]
        public string name = "tabData";

        public int idX;
        public int idY;
    }
}
