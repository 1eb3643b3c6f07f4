using System.Xml.Serialization;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Saved as &lt;property name="winData"&gt;; the kind is the element's only attribute.
    /// </summary>
    [XmlRoot("property")]
    public class PropertyWinData
    {
        [XmlAttribute("name")]
        public string name = "winData";

        public DFlag hidden;
    }
}
