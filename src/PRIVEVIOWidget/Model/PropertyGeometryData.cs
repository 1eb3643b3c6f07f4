using System.Xml.Serialization;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Saved as &lt;property name="geometry"&gt;; the kind is the element's only attribute.
    /// </summary>
    [XmlRoot("property")]
    public class PropertyGeometryData
    {
        [XmlAttribute("name")]
        public string name = "geometry";

        public double x;
        public double y;
        public uint width;
        public uint height;
    }
}
