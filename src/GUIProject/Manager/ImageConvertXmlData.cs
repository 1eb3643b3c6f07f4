/*
 * XML serialization shapes for image conversion settings: a root that holds named settings and a
 * list pairing image paths with setting names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolriTor.GUIProject.Manager
{
    public class ImageConvertXmlData
    {

        /// <summary>
        /// Serialized under the element name FontConfigData, one element per list entry with no
        /// wrapping element.
        /// </summary>
        [XmlElement("FontConfigData")]
        public List<ImageConfigData> ImageConfigDatas = new List<ImageConfigData>();

        [XmlElement("ImageConvertSettingInfo")]
        public List<ImageConvertSettingInfo> ImageConvertSettingInfos = new List<ImageConvertSettingInfo>();
    }

    public class ImageConfigData
    {
        [XmlAttribute("ImageSettingName")]
        public string ImageSettingName;
        [XmlElement("ImageConvertSetting")]
        public ImageConvertSetting ImageConvertSetting;
    }

    public class ImageConvertSettingInfo
    {
        [XmlAttribute("ImagePath")]
        public string ImagePath;
        [XmlAttribute("ImageSettingName")]
        public string ImageSettingName;
    }
}
