using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolriTor.GUIProject.Model
{
    [XmlRoot("GUIProject")]
    public class ProjectXmlModel
    {
        [XmlElement("IsNoXmlMode")]
        public bool isNoXmlMode;

        [XmlAttribute("ToolsVersion")]
        public string toolsVersion { get; set; }

        [XmlAttribute("CopyRight")]
        public string copyRight { get; set; }

        /// <summary>
        /// The PartNumber attribute maps to chipType.
        /// </summary>
        [XmlAttribute("PartNumber")]
        public int chipType { get; set; }

        [XmlElement("ResourceGroup")]
        public ResourceGroup resourceGroup { get; set; } 

        [XmlElement("UIGroup")]
        public UIGroup uiGroup { get; set; }

        [XmlElement("ExportSetting")]
        public ExportSetting exportSetting { get; set; }
    }


    public class ResourceGroup
    {
        [XmlElement("FontSetting")]
        public List<string> FontSettings { get; set; }

        [XmlElement("ImageSetting")]
        public List<string> ImageSettings { get; set; }
    }

    public class UIGroup
    {
        [XmlElement("UIItem")]
        public List<string> UIItems { get; set; }
    }

    public class ExportSetting
    {
        /// <summary>
        /// The offset is written as an element named UIItem, the same name UIGroup uses for its
        /// entries.
        /// </summary>
        [XmlElement("UIItem")]
        public UInt32 UserDataOffset { get; set; }
    }
}
