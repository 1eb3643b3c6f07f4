/*
 * Serializable containers for saved font settings: the list is written as repeated FontConfigData
 * elements, each with its name as an attribute and its conversion settings as a child element.
 */
using SolriTor.GUIProject.Manager;
using SolriTor.PRIVEVIOWidget.Model;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolriTor.GUIProject.Model.FontSetting
{
    /// <summary>
    /// 保存字库配置数据
    /// </summary>
    public class FontConfigXmlData
    {
		[XmlElement("FontConfigData")]
		public List<FontConfigData> FontConfigDatas;
    }

	public class FontConfigData
	{
		[XmlAttribute("FontSettingName")]
		public string FontSettingName;

		[XmlElement("FontConvertSetting")]
		public FontConvertSetting FontConvertSetting;
	}
}
