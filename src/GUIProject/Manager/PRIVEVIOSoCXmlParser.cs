/*
 * Exports the widget tree held by WidgetTreeNodeManager to an XML file. The file has an "app"
 * root, a script element pointing at the project's js file, and one element per widget, nested
 * like the tree. Each widget's public properties become attributes through reflection. Name, blend
 * mode, image, font, folder and hidden properties get special handling, and the rest are
 * range-checked against any RangeAttribute. The first error stops the export with a nonzero code,
 * usually after a message box, and then nothing is written to disk. LoadXml reads a file back only
 * to confirm its root.
 */
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;

namespace SolriTor.GUIProject.Manager
{
    public class PRIVEVIOSoCXmlParser : IXmlParser
    {
        private WidgetTreeNodeManager widgetTreeNodeManager;
        /// <summary>
        /// The lookup uses the exact runtime type, so a subclass of a listed type is not found and
        /// the export fails with code 1. Both seekbar types share the "seekbar" tag.
        /// </summary>
        private Dictionary<Type, string> dictControlTag = new Dictionary<Type, string>()
        {
            { typeof(DScreenData), "screen" },
            { typeof(DTabViewData), "tabview" },
            { typeof(DTabViewItemData), "tab" },
            { typeof(DImageData), "img" },
            { typeof(DSeekBarData), "seekbar" },
            { typeof(DImageSeekBarData), "seekbar" },
            { typeof(DButtonData), "icon" },
            { typeof(DTextData), "textbox" },
            { typeof(DSwitchData), "switch" },
            { typeof(DArcData), "arc" },
            { typeof(DPageData), "page" },
            { typeof(DWinData), "win" },
        };

        /// <summary>
        /// The manager's RootNode is read when UpdateXml runs, so the export reflects the tree at
        /// that moment.
        /// </summary>
        public PRIVEVIOSoCXmlParser(WidgetTreeNodeManager treeNodeManager)
        {
            this.widgetTreeNodeManager = treeNodeManager;
        }

        /// <summary>
        /// Returns 0 on success, otherwise the first nonzero code from the tree walk (1 for an
        /// unknown widget type, a missing image or an out-of-range value; 2 for an invalid font).
        /// The file is created only after the walk succeeds, so a failed export leaves any existing
        /// file untouched.
        /// </summary>
        public int UpdateXml(string xml)
        {
            int result = 0;
            XmlDocument doc = new XmlDocument();
            XmlDeclaration  xmlDec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(xmlDec);
            XmlElement rootElement = doc.CreateElement("app");
            StringBuilder sbInnerText = new StringBuilder();
            sbInnerText.Append(PathManager.ProjectName);
            sbInnerText.AppendLine();
            // The root's text is the project name followed by a newline; it is set before any
            // child is added, so it stays the root's first node.
            rootElement.InnerText = sbInnerText.ToString();
            doc.AppendChild(rootElement);

            XmlElement scriptElement = doc.CreateElement("script");
            // For a project folder "demo" and name "demo", the script attribute becomes
            // "app/demo/demo.js".
            scriptElement.SetAttribute("file", string.Format("app/{0}/{1}.js", PathManager.ProjectFolder, PathManager.ProjectName));
            scriptElement.InnerText = "";
            rootElement.AppendChild(scriptElement);

            // The children of the manager's hidden RootNode are exported, which means the visible
            // root made by CreateRootNode becomes the top widget element.
            result = UpdatePrivevioSocXml(doc, rootElement, widgetTreeNodeManager.RootNode.ChildNodes);
            if(result!=0)
            {
                return result;
            }

            // save the generated file
            FileStream fs = new FileStream(xml, FileMode.Create, FileAccess.Write);
            fs.SetLength(0);
            // NewLineOnAttributes puts each attribute on its own line, which keeps widgets with
            // many properties readable.
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true,
                NewLineOnAttributes = true,
                IndentChars = "  ",  //缩进格式
                Encoding = Encoding.UTF8,//设置编码格式
            };

            using (XmlWriter writer = XmlWriter.Create(fs, settings))
            {
                doc.WriteTo(writer);
            }
            fs.Close();
            return result;
        }

        /// <summary>
        /// Reads back a file written by UpdateXml: 0 loaded, 1 file missing, 2 no "app" root.
        /// </summary>
        public int LoadXml(string xml)
        {
            if (!File.Exists(xml))
            {
                return 1;
            }
            XmlDocument doc = new XmlDocument();
            // Malformed XML makes Load throw instead of producing a return code.
            doc.Load(xml);
            return doc.DocumentElement.Name == "app" ? 0 : 2;
        }

        /// <summary>
        /// Walks the tree depth first and appends each widget element to its parent before visiting
        /// its children. It returns on the first error, leaving the document half built; UpdateXml
        /// then discards it.
        /// </summary>
        private int UpdatePrivevioSocXml(XmlDocument document, XmlNode parentNode, ObservableCollection<WidgetTreeNode> controlNodes)
        {
            foreach (var treeNode in controlNodes)
            {
                DesignerItemData data = (DesignerItemData)treeNode.NodeData;
                var dataType = data.GetType();
                if (!dictControlTag.Keys.Contains(dataType))
                {
                    return 1;
                }
                XmlElement controlElement = document.CreateElement(dictControlTag[dataType]);
                // GetProperties returns every public property of the runtime type, inherited ones
                // included, and the attributes are written in that order.
                foreach (var property in dataType.GetProperties())
                {
                    if (property.Name == "className")
                    {
                        continue;
                    }
                    else if (property.Name == "Name")
                    {
                        StringBuilder sbInnerText = new StringBuilder();
                        // The widget's Name becomes the element's text, followed by a newline,
                        // rather than an attribute.
                        sbInnerText.Append(property.GetValue(data).ToString());
                        sbInnerText.AppendLine();
                        controlElement.InnerText = sbInnerText.ToString();
                    }
                    else if (property.Name == "blendMode")
                    {
                        // The stored ImageBlendModeShown value is cast to ImageBlendMode, so the
                        // attribute holds that enum's name for the same numeric value.
                        var val = (ImageBlendModeShown)property.GetValue(data);
                        controlElement.SetAttribute(property.Name, ((ImageBlendMode)val).ToString());
                    }
                    else if (property.Name == "picture" || property.Name == "highlightPicture" || property.Name == "file")
                    {
                        var val = property.GetValue(data) as BitmapImage;
                        string imagePath = string.Empty;
                        bool isExist = true;
                        // BitmapImage is a dispatcher-bound WPF object, so its UriSource is read
                        // and any message box is shown inside Dispatcher.Invoke. The lambda only
                        // records the result, and the return below acts on it.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            imagePath = val?.UriSource.LocalPath;
                            if ((val != null) && (imagePath.Length > 0))
                            {
                                string bitRootPath = Path.GetDirectoryName(imagePath);
                                if (!Directory.Exists(bitRootPath))
                                {
                                    System.Windows.MessageBox.Show(bitRootPath + " doesn't exist!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    isExist = false;
                                    return;
                                }
                                else if (!File.Exists(imagePath))
                                {
                                    System.Windows.MessageBox.Show(imagePath + " doesn't exist!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    isExist = false;
                                    return;
                                }
                            }
                        });
                        // A missing folder or file fails with 1; a null image is not an error and
                        // simply writes no attribute.
                        if (!isExist)
                        {
                            return 1;
                        }
                        if (val != null)
                        {
                            string bitName = Path.GetFileNameWithoutExtension(imagePath);
                            string binName = string.Format("{0}.bin", bitName);
                            string bitRootPath = Path.GetDirectoryName(imagePath);
                            // Only the last folder name of the image path is kept. For example,
                            // "C:\p\res\icons\play.png" becomes "app/demo/resource/icons/play.bin"
                            // for project folder "demo".
                            int index = bitRootPath.LastIndexOf("\\");
                            string bitSubfolderName = bitRootPath.Substring(index + 1, bitRootPath.Length - index - 1);
                            controlElement.SetAttribute(property.Name, string.Format("app/{0}/resource/{1}/{2}", PathManager.ProjectFolder, bitSubfolderName, binName));
                        }
                    }
                    else if (property.Name == "font")
                    {
                        var val = property.GetValue(data) as DFont;
                        if (val != null)
                        {
                            // A font is invalid when none is chosen or it has no entry in
                            // FontConvertManager. A button with empty text is exempt: it skips
                            // only the font attributes and goes on to its next property.
                            if (val.UserDefinedFont == null || !FontConvertManager.FontConvertSettings.ContainsKey(val.UserDefinedFont))
                            {
                                if (data is DButtonData && string.IsNullOrEmpty((data as DButtonData)?.text))
                                {
                                    continue;
                                }
                                Application.Current.Dispatcher.Invoke(delegate
                                {
                                    System.Windows.MessageBox.Show("Export error! please select a valid font setting for widget: " + data.Name + ".", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                });
                                return 2;
                            }

                            // fontSize comes from the widget's DFont, while a rasterized file name
                            // uses the conversion setting's size, so the two can differ.
                            controlElement.SetAttribute("fontSize", val.FontSize.ToString());
                            FontConvertSetting setting = FontConvertManager.FontConvertSettings[val.UserDefinedFont];
                            // A rasterized font points at a converted bin file. With fontName
                            // "arial.ttf", setting size 24 and render mode value 4, the path is
                            // "app/demo/resource/font/arial_size24_bits4_font.bin". Any other type
                            // references the font file by its stored name.
                            if (setting.fontType == FontType.Rasterized)
                            {
                                string fontFileName = Path.GetFileNameWithoutExtension(setting.fontName);
                                string fontPath = string.Format("app/{0}/resource/font/{1}_size{2:d}_bits{3:d}_font.bin",
                                                                PathManager.ProjectFolder,
                                                                fontFileName,
                                                                setting.fontSet.fontSize,
                                                                (int)setting.fontSet.renderMode);
                                controlElement.SetAttribute("font", fontPath);
                            }
                            else
                            {
                                controlElement.SetAttribute("font", "app/" + PathManager.ProjectFolder + "/resource/font/" + setting.fontName);
                            }
                        }
                    }
                    else if (property.Name == "folder")
                    {
                        var val = property.GetValue(data) as DImageSet;
                        // The folder attribute is written only for a non-empty image folder;
                        // otherwise it is omitted.
                        if ((val != null)&&(val.ImageFolder!=null)&&(val.ImageFolder.Length>0))
                        {
                            controlElement.SetAttribute(property.Name, string.Format("app/{0}/resource/{1}", PathManager.ProjectFolder, val.ImageFolder));
                        }
                    }
                    else if (property.Name == "hidden")
                    {
                        // This cast expects the property to hold a DFlag and throws for any other
                        // type.
                        var val = (DFlag)property.GetValue(data);
                        // The attribute is written only when the flag is True (DWin hides the
                        // window), and its value is the literal "hidden".
                        if(val == DFlag.True)
                        {
                            controlElement.SetAttribute(property.Name, "hidden");
                        }
                    }
                    else if (property.Name == "Error")
                    {
                        continue;
                    }
                    else if (property.GetMethod.GetParameters().Count() > 0)
                    {
                        // GetValue without index arguments would throw for an indexer, so such
                        // properties are skipped.
                        continue; //ignore indexer
                    }
                    else
                    {
                        // The remaining properties are written with ToString after the range
                        // check. A null value is written as an empty attribute.
                        object val = property.GetValue(data);
                        //boundary limit check
                        int ret = CheckRangeAttribute(data.Name, property, val);
                        if (ret != 0)
                        {
                            return ret;
                        }
                        if (val != null)
                        {
                            // GetAttribute returns an empty string for an absent attribute, so a
                            // value already set by an earlier branch (such as fontSize from the
                            // font branch) is not overwritten by a same-named property.
                            if(controlElement.GetAttribute(property.Name) == string.Empty)
                                controlElement.SetAttribute(property.Name, val.ToString());
                        }
                        else
                        {
                            controlElement.SetAttribute(property.Name, "");
                        }

                    }
                }
                // The element is attached before recursing, so the children's elements are nested
                // under it.
                parentNode.AppendChild(controlElement);
                int childResult = UpdatePrivevioSocXml(document, controlElement, treeNode.ChildNodes);
                if (childResult != 0)
                {
                    return childResult;
                }
            }
            return 0;
        }

        /// <summary>
        /// Only the first RangeAttribute on a property is applied; a property without one always
        /// passes.
        /// </summary>
        private int CheckRangeAttribute(string widgetName, PropertyInfo propertyInfo, object val)
        {
            if (propertyInfo.CustomAttributes != null
                && propertyInfo.CustomAttributes.Count() > 0)
            {
                var attrs = propertyInfo.GetCustomAttributes<RangeAttribute>().ToList();
                if (attrs.Count == 0)
                {
                    return 0;
                }
                return CheckValidation(widgetName, attrs[0], val);
            }
            return 0;
        }

        /// <summary>
        /// Checks by exact runtime type for uint, int, float and double, converting Minimum and
        /// Maximum to that type; any other type passes. The bounds are inclusive: with Range(0,
        /// 255), an int of 300 shows "Widget btn1: " plus the attribute's ErrorMessage and returns
        /// 1.
        /// </summary>
        private int CheckValidation(string widgetName, RangeAttribute rangeAttr, object curValue)
        {
            if (curValue.GetType() == typeof(uint))
            {
                uint curVal = (uint)curValue;
                if (curVal > Convert.ToUInt32(rangeAttr.Maximum)
                    || curVal < Convert.ToUInt32(rangeAttr.Minimum))
                {
                    System.Windows.MessageBox.Show("Widget " + widgetName + ": "+ rangeAttr.ErrorMessage, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return 1;
                }
            }
            else if(curValue.GetType() == typeof(int))
            {
                int curVal = (int)curValue;
                if (curVal > Convert.ToInt32(rangeAttr.Maximum)
                    || curVal < Convert.ToInt32(rangeAttr.Minimum))
                {
                    System.Windows.MessageBox.Show("Widget " + widgetName + ": " + rangeAttr.ErrorMessage, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return 1;
                }
            }
            else if (curValue.GetType() == typeof(float))
            {
                float curVal = (float)curValue;
                if (curVal > Convert.ToSingle(rangeAttr.Maximum)
                    || curVal < Convert.ToSingle(rangeAttr.Minimum))
                {
                    System.Windows.MessageBox.Show("Widget " + widgetName + ": " + rangeAttr.ErrorMessage, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return 1;
                }
            }
            else if (curValue.GetType() == typeof(double))
            {
                double curVal = (double)curValue;
                if (curVal > Convert.ToDouble(rangeAttr.Maximum)
                    || curVal < Convert.ToDouble(rangeAttr.Minimum))
                {
                    System.Windows.MessageBox.Show("Widget " + widgetName + ": " + rangeAttr.ErrorMessage, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return 1;
                }
            }
            return 0;
        }
    }
}
