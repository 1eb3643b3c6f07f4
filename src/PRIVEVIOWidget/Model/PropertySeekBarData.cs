using System.Xml.Serialization;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Saved as &lt;property name="seekBarData"&gt;; the kind is the element's only attribute.
    /// </summary>
    [XmlRoot("property")]
    public class PropertySeekBarData
    {
        [XmlAttribute("name")]
        public string name = "seekBarData";

        public DOrientation orientation;

        /// <summary>
        /// The arc, which has no kind of its own, keeps its values here too.
        /// </summary>
        public int centralX;
        public int centralY;
        public uint radius;
        public uint startDegree;
        public uint endDegree;
    }
}
