using System.Xml.Serialization;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Saved as &lt;property name="imageData"&gt;; the kind is the element's only attribute.
    /// </summary>
    [XmlRoot("property")]
    public class PropertyImageData
    {
        [XmlAttribute("name")]
        public string name = "imageData";

        /// <summary>
        /// Relative to the project file; empty when no image is chosen.
        /// </summary>
        public string image;
        public double rotationAngle;
        public double scaleX;
        public double scaleY;
        public ImageBlendMode blendMode;
        public byte opacity;
    }
}
