namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// One widget's values as the .rtkui file keeps them: its name, then a geometry, a text and
    /// one custom property element.
    /// </summary>
    public class PropertyData
    {
        public string controlName;

        public PropertyGeometryData geometryData;

        public PropertyTextData textData;

        /// <summary>
        /// One of the custom kinds: PropertyButtonData, PropertyImageData, PropertyTabData,
        /// PropertySeekBarData, PropertyImageSeekBarData, PropertySwitchData, PropertyWinData.
        /// </summary>
        public object customData;
    }
}
