/*
 * Writes the widget tree held by WidgetTreeNodeManager to a project XML file and rebuilds the tree
 * from one. To save, UpdateXml creates a document with a <ui version="1.0"> root, and
 * UpdatePrjectXml walks the tree depth-first, writing one <widget> per node with class, name,
 * layer and isLocked attributes followed by its serialized <property> elements. To load, LoadXml
 * checks the file and its first widget, and GenerateTreeNode recreates nodes through the manager,
 * with ExtractPropertyData deserializing each property by its kind. During a load, missing image
 * files are collected in removedImageList and reported in one message box at the end. The two
 * dictionaries translate between class strings and widget types and must stay inverses of each
 * other.
 */
using SolriTor.GUIProject.Manager;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.Utils;
using SolriTor.Utils.Xml;
using SolriTor.PRIVEVIOWidget.Widget;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Windows.Controls.Primitives;

namespace SolriTor.PRIVEVIOWidget.Model
{
    public class PRIVEVIOProjectXmlParser : IXmlParser
    {
        /// <summary>
        /// The root tag and version are written on save, but LoadXml checks neither.
        /// </summary>
        private const string rootXmlTag = "ui";
        private const string uiXmlVersion = "1.0";
        private const string uiXmlVersionAttribute = "version";
        private const string classAttribute = "class";
        private const string nameAttribute = "name";
        private const string layerAttribute = "layer";
        private const string lockedAttribute = "isLocked";
        private const string controlXmlTag = "widget";
        private const string controlPropetyXmlTag = "property";

        private const string pGeometryAttribute = "geometry";
        private const string pTextAttribute = "text";
        private const string pButtonDataAttribute = "buttonData";
        private const string pImageDataAttribute = "imageData";
        private const string pTabDataAttribute = "tabData";
        private const string pSeekBarDataAttribute = "seekBarData";
        private const string pImageSeekBarDataAttribute = "imageSeekBarData";
        private const string pSwitchDataAttribute = "switchData";
        private const string pWinDataAttribute = "winData";


        private XmlDocument projectUIXmlDoc = new XmlDocument();

        /// <summary>
        /// Used on load. A class string that is not a key here stops GenerateTreeNode with 1, which
        /// LoadXml turns into code 4.
        /// </summary>
        private Dictionary<string, Type> dictControlStrType = new Dictionary<string, Type>
        {
            { WidgetType.Screen.ToString(), typeof(DScreen)},
            { WidgetType.TabView.ToString(), typeof(DTabView)},
            { WidgetType.Tab.ToString(), typeof(DTabViewItem) },
            { WidgetType.Image.ToString(), typeof(DImage)},
            { WidgetType.SeekBar.ToString(), typeof(DSeekBar)},
            { WidgetType.ImageSeekBar.ToString(), typeof(DImageSeekBar)},
            { WidgetType.Button.ToString(), typeof(DButton)},
            { WidgetType.Text.ToString(), typeof(DText)},
            { WidgetType.Switch.ToString(), typeof(DSwitch)},
            { WidgetType.Arc.ToString(), typeof(DArc)},
            { WidgetType.Page.ToString(), typeof(DPage)},
            { WidgetType.Win.ToString(), typeof(DWin)}
        };

        /// <summary>
        /// Used on save. A tree node whose type is missing here makes the lookup in UpdatePrjectXml
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, string> dictControlTypeStr = new Dictionary<Type, string>
        {
            { typeof(DScreen), WidgetType.Screen.ToString()},
            { typeof(DTabView), WidgetType.TabView.ToString()},
            { typeof(DTabViewItem), WidgetType.Tab.ToString() },
            { typeof(DImage), WidgetType.Image.ToString()},
            { typeof(DSeekBar), WidgetType.SeekBar.ToString()},
            { typeof(DImageSeekBar), WidgetType.ImageSeekBar.ToString()},
            { typeof(DButton), WidgetType.Button.ToString()},
            { typeof(DText), WidgetType.Text.ToString()},
            { typeof(DSwitch), WidgetType.Switch.ToString()},
            { typeof(DArc), WidgetType.Arc.ToString()},
            { typeof(DPage), WidgetType.Page.ToString()},
            { typeof(DWin), WidgetType.Win.ToString()}
        };

        private WidgetTreeNodeManager widgetTreeNodeManager;
        /// <summary>
        /// Holds absolute paths of missing image files for the current load. LoadXml clears it
        /// first, so the warning lists only files from that load.
        /// </summary>
        private List<string> removedImageList = new List<string>();
        public PRIVEVIOProjectXmlParser(WidgetTreeNodeManager treeNodeManager)
        {
            this.widgetTreeNodeManager = treeNodeManager;
        }

        /// <summary>
        /// The argument is the output file path. Output is built in a fresh document rather than
        /// projectUIXmlDoc, and the method always returns 0 unless it throws.
        /// </summary>
        public int UpdateXml(string xml)
        {
            XmlDocument tempXmlDoc = new XmlDocument();

            XmlDeclaration xmldecl;
            xmldecl = tempXmlDoc.CreateXmlDeclaration(uiXmlVersion, "utf-8", null);
            tempXmlDoc.AppendChild(xmldecl);

            XmlElement uiRoot = tempXmlDoc.CreateElement(rootXmlTag);
            uiRoot.SetAttribute(uiXmlVersionAttribute, uiXmlVersion);
            tempXmlDoc.AppendChild(uiRoot);

            // The manager's RootNode gets no element of its own; its children become the top-level
            // <widget> elements under <ui>.
            this.UpdatePrjectXml(tempXmlDoc, uiRoot, widgetTreeNodeManager.RootNode.ChildNodes);

            // FileMode.Create already truncates an existing file, so the file holds only the newly
            // written document.
            FileStream fs = new FileStream(xml, FileMode.Create, FileAccess.Write);
            fs.SetLength(0);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CloseOutput = true;
            using (XmlWriter writer = XmlWriter.Create(fs, settings))
            {
                tempXmlDoc.WriteTo(writer);
            }

            // Disposing the XmlWriter already closes the underlying stream (CloseOutput), also when
            // writing throws, so this Close is a second close.
            fs.Close();

            return 0;
        }

        /// <summary>
        /// Returns 1 when the file is missing, 2 when the root has no child nodes, 3 when the first
        /// child's class is not "Screen", 4 when an unknown widget class is found, and 0 otherwise.
        /// A malformed file makes XmlDocument.Load throw, and nothing here catches it. Nodes
        /// created before code 4 stay in the manager, and the image warning is still shown.
        /// </summary>
        public int LoadXml(string prjFile)
        {
            removedImageList.Clear();
            var code = 0;

            if (!File.Exists(prjFile))
            {
                return 1;
            }

            projectUIXmlDoc.Load(prjFile);
            XmlElement uiRoot = projectUIXmlDoc.DocumentElement;
            XmlNodeList xmlNodeList = uiRoot.ChildNodes;

            if (xmlNodeList.Count == 0)
            {
                return 2;
            }
            // Only the first child is checked, and its class must be exactly "Screen"; later
            // top-level widgets may have any known class.
            if (((XmlElement)xmlNodeList[0]).GetAttribute(classAttribute) != "Screen")
            {
                return 3;
            }

            List<XmlElement> curPropertyNodeList = null;
            List<XmlElement> childWidgetNodeList = null;

            // Only the widget children of <ui> are passed on; root-level property elements take no
            // part in building the tree.
            this.ExtractControlNode(uiRoot, out curPropertyNodeList, out childWidgetNodeList);
            if (GenerateTreeNode(childWidgetNodeList, null) != 0)
            {
                code = 4;
            }

            //check image file warning occur
            int size = removedImageList.Count;
            if (size > 0)
            {
                StringBuilder strBuilder = new StringBuilder();
                // With one missing file the header reads "image file doesn't exist:", and with
                // three it reads "image files don't exist:".
                string wording = size > 1 ? "s don't" : " doesn't";
                strBuilder.Append("Warning! The following image file" + wording +" exist:");
                strBuilder.AppendLine();

                for (int i = 0; i < size; i++)
                {
                    // Slashes become backslashes only in the displayed text; the stored paths stay
                    // unchanged.
                    strBuilder.Append(removedImageList[i].Replace("/","\\"));
                    if (i < size - 1)
                    {
                        strBuilder.AppendLine();
                    }
                }

                // The message box is modal, so LoadXml returns its code only after the user closes
                // it.
                MessageBox.Show(strBuilder.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);

            }

            return code;
        }

        /// <summary>
        /// Pre-order recursion: each element is appended to its parent before its properties and
        /// children are added, so sibling order follows ChildNodes. isLocked is written as the
        /// negation of IsSelectable, and bool.ToString gives "True" or "False", which bool.TryParse
        /// reads back on load.
        /// </summary>
        private void UpdatePrjectXml(XmlDocument document, XmlNode parentNode, ObservableCollection<WidgetTreeNode> controlNodes)
        {
            foreach(WidgetTreeNode controlNode in controlNodes)
            {
                Type controlType = controlNode.WidgetType;
                DesignerItemData data = (DesignerItemData)controlNode.NodeData;
                XmlElement newControlNode = document.CreateElement(controlXmlTag);
                newControlNode.SetAttribute(classAttribute, dictControlTypeStr[controlType]);
                newControlNode.SetAttribute(nameAttribute, data.Name);
                newControlNode.SetAttribute(layerAttribute, controlNode.ControlLayerIndex.ToString());
                newControlNode.SetAttribute(lockedAttribute, (!(controlNode.TreeNodeProvider as IDesignerItem).IsSelectable).ToString());
                parentNode.AppendChild(newControlNode);

                string propertyInnerXml = GeneratePropertyData(data);
                // InnerXml parses the joined property fragments and replaces any content. Because
                // this happens before the recursive call, property elements always come before
                // child <widget> elements.
                newControlNode.InnerXml = propertyInnerXml;

                this.UpdatePrjectXml(document, newControlNode, controlNode.ChildNodes);
            }

        }

        /// <summary>
        /// Dispatch runs on the runtime type, and "is" also matches subclasses, so the order of the
        /// checks decides which ConstructPropertyData runs for a derived data type. Data of any
        /// other type gives an empty string, which leaves a widget element with no properties.
        /// </summary>
        private string GeneratePropertyData(DesignerItemData data)
        {
            if(data is DScreenData)
            {
                PropertyData propetyData = (data as DScreenData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }

            if (data is DTabViewData)
            {
                PropertyData propetyData = (data as DTabViewData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }

            if (data is DTabViewItemData)
            {
                PropertyData propetyData = (data as DTabViewItemData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }


            if (data is DButtonData)
            {
                PropertyData propetyData = (data as DButtonData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }

            if (data is DTextData)
            {
                PropertyData propetyData = (data as DTextData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }

           if (data is DImageData)
            {
                PropertyData propetyData = (data as DImageData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }

            if (data is DSeekBarData)
            {
                PropertyData propetyData = (data as DSeekBarData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }

            if (data is DImageSeekBarData)
            {
                PropertyData propetyData = (data as DImageSeekBarData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }
            if (data is DSwitchData)
            {
                PropertyData propetyData = (data as DSwitchData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }
            if (data is DArcData)
            {
                PropertyData propetyData = (data as DArcData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }

            if (data is DPageData)
            {
                PropertyData propetyData = (data as DPageData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }

            if (data is DWinData)
            {
                PropertyData propetyData = (data as DWinData).ConstructPropertyData();
                return GeneratePropertyData(propetyData);
            }

            return string.Empty;
        }

        /// <summary>
        /// Fragments are appended as geometry, then text, then custom data. Custom data is matched
        /// by exact type, so a subclass, or any custom type not listed here, is left out of the
        /// output and will be missing after a reload.
        /// </summary>
        private string GeneratePropertyData(PropertyData propertyData)
        {
            StringBuilder strBuilder = new StringBuilder();
            if (propertyData.geometryData != null)
            {
                string geometryDataStr = XmlSerializeHelper.XmlSerializeExt<PropertyGeometryData>(propertyData.geometryData);
                strBuilder.Append(geometryDataStr);
            }

            if (propertyData.textData != null)
            {
                string textDataStr = XmlSerializeHelper.XmlSerializeExt<PropertyTextData>(propertyData.textData);
                strBuilder.Append(textDataStr);
            }

            if (propertyData.customData != null)
            {
                Type customDataType = propertyData.customData.GetType();
                if (customDataType == typeof(PropertyButtonData))
                {
                    string theDataStr = XmlSerializeHelper.XmlSerializeExt<PropertyButtonData>(propertyData.customData as PropertyButtonData);
                    strBuilder.Append(theDataStr);
                }
                else if (customDataType == typeof(PropertyImageData))
                {
                    string theDataStr = XmlSerializeHelper.XmlSerializeExt<PropertyImageData>(propertyData.customData as PropertyImageData);
                    strBuilder.Append(theDataStr);
                }
                else if (customDataType == typeof(PropertySeekBarData))
                {
                    string theDataStr = XmlSerializeHelper.XmlSerializeExt<PropertySeekBarData>(propertyData.customData as PropertySeekBarData);
                    strBuilder.Append(theDataStr);
                }
                else if (customDataType == typeof(PropertyImageSeekBarData))
                {
                    string theDataStr = XmlSerializeHelper.XmlSerializeExt<PropertyImageSeekBarData>(propertyData.customData as PropertyImageSeekBarData);
                    strBuilder.Append(theDataStr);
                }
                else if (customDataType == typeof(PropertyTabData))
                {
                    string theDataStr = XmlSerializeHelper.XmlSerializeExt<PropertyTabData>(propertyData.customData as PropertyTabData);
                    strBuilder.Append(theDataStr);
                }

                else if (customDataType == typeof(PropertySwitchData))
                {
                    string theDataStr = XmlSerializeHelper.XmlSerializeExt<PropertySwitchData>(propertyData.customData as PropertySwitchData);
                    strBuilder.Append(theDataStr);
                }

                else if (customDataType == typeof(PropertyWinData))
                {
                    string theDataStr = XmlSerializeHelper.XmlSerializeExt<PropertyWinData>(propertyData.customData as PropertyWinData);
                    strBuilder.Append(theDataStr);
                }
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Depth-first. Each element's tree node is created before its class is checked. On an
        /// unknown class the method returns 1 at once, so that node gets no type or data, and the
        /// remaining siblings and ancestors' siblings are not built. A nonzero code from a child is
        /// passed straight up.
        /// </summary>
        private int GenerateTreeNode(List<XmlElement> nodeList, WidgetTreeNode parentNode)
        {
            List<XmlElement> childPropertyNodes;
            List<XmlElement> childControlNodes;

            foreach (XmlElement childWidgetNode in nodeList)
            {
                this.ExtractControlNode(childWidgetNode, out childPropertyNodes, out childControlNodes);

                WidgetTreeNode childTreeNode = null;
                if (parentNode == null)
                {
                    // Only top-level widgets, reached with a null parent, go through
                    // CreateRootNode; every nested widget is created under its parent node.
                    childTreeNode = widgetTreeNodeManager.CreateRootNode(null);
                }
                else
                {
                    childTreeNode = widgetTreeNodeManager.CreateNode(parentNode);
                }

                string childControlType = childWidgetNode.GetAttribute(classAttribute);
                String childControlName = childWidgetNode.GetAttribute(nameAttribute);
                String childLayerAttr = childWidgetNode.GetAttribute(layerAttribute);
                int layerAttrInt = 0;
                // TryParse yields 0 when parsing fails, so a missing layer attribute, which
                // GetAttribute returns as "", or a value such as "x" gives layer 0.
                int.TryParse(childLayerAttr, out layerAttrInt);
                childTreeNode.ControlLayerIndex = layerAttrInt;

                PropertyData data = new PropertyData();
                data.controlName = childControlName;

                if (dictControlStrType.Keys.Contains(childControlType))
                {
                    childTreeNode.SetControlType(dictControlStrType[childControlType]);
                    // Properties are read only for known classes, and a widget without property
                    // elements keeps a PropertyData holding just its name.
                    if (childPropertyNodes.Count > 0)
                    {
                        ExtractPropertyData(data, childPropertyNodes);
                    }
                }
                else
                {
                    return 1;
                }

                childTreeNode.SetNodeData(data);

                bool isLockedBool = false;
                // Parsing ignores case, so "True" or "true" locks the node, while a missing or
                // unreadable attribute leaves it unlocked.
                bool.TryParse(childWidgetNode.GetAttribute(lockedAttribute), out isLockedBool);
                childTreeNode.IsLocked = isLockedBool;

                //for current node, we have extract it's widget and property node
                int code = GenerateTreeNode(childControlNodes, childTreeNode);
                if (code != 0)
                {
                    return code;
                }
            }

            return 0;
        }

        /// <summary>
        /// Looks only at direct children and sorts them by exact tag name. Text, comments and any
        /// other tags are ignored, and document order is kept in both lists.
        /// </summary>
        private void ExtractControlNode(XmlNode parentNode, out List<XmlElement> parentPropertyNodes, out List<XmlElement> childControlNodes)
        {
            XmlNodeList childNodeList = parentNode.ChildNodes;
            parentPropertyNodes = new List<XmlElement>();
            childControlNodes = new List<XmlElement>();
            foreach (XmlNode childXmlNode in childNodeList)
            {
                if (childXmlNode.Name == controlXmlTag)
                {
                    XmlElement childTag = (XmlElement)childXmlNode;
                    childControlNodes.Add(childTag);
                }
                else if (childXmlNode.Name == controlPropetyXmlTag)
                {
                    XmlElement childPropertyTag = (XmlElement)childXmlNode;
                    parentPropertyNodes.Add(childPropertyTag);
                }
            }
        }

        /// <summary>
        /// The kind is taken from the value of the first attribute, whatever that attribute is
        /// called, so every property element must have at least one attribute, with the kind first.
        /// Unknown kinds are skipped, and for the custom kinds a later element overwrites an
        /// earlier one's customData, so the last one wins. The whole element's OuterXml is
        /// deserialized into the matching type.
        /// </summary>
        private void ExtractPropertyData(PropertyData propertyData, List<XmlElement> propertyNodes)
        {
            foreach (XmlElement node in propertyNodes)
            {
                string nodeAttr = node.GetAttribute(node.Attributes[0].Name);
                switch (nodeAttr)
                {
                    case pGeometryAttribute:
                        PropertyGeometryData geometryData = XmlSerializeHelper.DeSerializer<PropertyGeometryData>(node.OuterXml);
                        propertyData.geometryData = geometryData;
                        break;

                    case pTextAttribute:
                        PropertyTextData textData = XmlSerializeHelper.DeSerializer<PropertyTextData>(node.OuterXml);
                        propertyData.textData = textData;
                        break;

                    case pButtonDataAttribute:
                        PropertyButtonData buttonDataInstance = XmlSerializeHelper.DeSerializer<PropertyButtonData>(node.OuterXml);
                        propertyData.customData = buttonDataInstance;
                        break;

                    case pImageDataAttribute:
                        PropertyImageData imageData = XmlSerializeHelper.DeSerializer<PropertyImageData>(node.OuterXml);
                        propertyData.customData = imageData;

                        //check image file existed, may be deleted
                        CheckImageFileExist(imageData.image);

                        break;

                    case pTabDataAttribute:
                        PropertyTabData tabData = XmlSerializeHelper.DeSerializer<PropertyTabData>(node.OuterXml);
                        propertyData.customData = tabData;
                        break;

                    case pSeekBarDataAttribute:
                        PropertySeekBarData seekBarData = XmlSerializeHelper.DeSerializer<PropertySeekBarData>(node.OuterXml);
                        propertyData.customData = seekBarData;
                        break;

                    case pImageSeekBarDataAttribute:
                        PropertyImageSeekBarData imageSeekbarData = XmlSerializeHelper.DeSerializer<PropertyImageSeekBarData>(node.OuterXml);
                        // Only this kind falls back to a default instance when deserializing
                        // yields null; for the other kinds, null is stored and later skipped by
                        // GeneratePropertyData.
                        if(imageSeekbarData == null)
                        {
                            imageSeekbarData = new PropertyImageSeekBarData();
                        }
                        propertyData.customData = imageSeekbarData;
                        break;

                    case pSwitchDataAttribute:
                        PropertySwitchData switchData = XmlSerializeHelper.DeSerializer<PropertySwitchData>(node.OuterXml);
                        propertyData.customData = switchData;
                        break;

                    case pWinDataAttribute:
                        PropertyWinData winData = XmlSerializeHelper.DeSerializer<PropertyWinData>(node.OuterXml);
                        propertyData.customData = winData;
                        break;
                }
            }
        }

        /// <summary>
        /// An empty path is skipped. Other paths are resolved against the project file's path and
        /// recorded as absolute paths. The list does not drop duplicates, so an image missing from
        /// two widgets is listed twice.
        /// </summary>
        private void CheckImageFileExist(string relativePath)
        {
            if(relativePath.Length == 0)
            {
                return;
            }

            string projFilePath = PathManager.QueryPRIVEVIOPrjPath();
            string absolutePath = PathUtil.PathConvertToAbsolute(relativePath, projFilePath);

            if (!File.Exists(absolutePath))
            {
                removedImageList.Add(absolutePath);
            }
        }

    }
}
