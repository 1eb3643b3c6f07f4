/*
 * Checks widget data models without the designer UI. Property data is saved and read back with the
 * XML serialization the project parser uses, and new widgets must get distinct designer names. The
 * widget tree must keep sibling order through inserts, removals and undo, and container lookup
 * follows the chain of logic parents. On load, fonts and image folders are matched back to the
 * very objects in the static selectable collections, so tests add their entries there first and
 * remove them at the end.
 */
using System.Collections.ObjectModel;
using System.Text;
using System.Xml;
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.PRIVEVIOWidget.Widget;
using SolriTor.Utils.Xml;
using Xunit;

namespace SolriTor.Tests
{
    public class WidgetModelTests
    {
        /// <summary>
        /// Writes a widget's properties and reads them back as PRIVEVIOProjectXmlParser does
        /// (GeneratePropertyData, ExtractPropertyData); the parser itself names the WPF controls.
        /// </summary>
        private static PropertyData SaveAndLoad(PropertyData saved)
        {
            // Each part is serialized on its own and only when present; custom data is chosen by
            // its runtime type, so at most one custom fragment is written.
            StringBuilder strBuilder = new StringBuilder();
            if (saved.geometryData != null)
                strBuilder.Append(XmlSerializeHelper.XmlSerializeExt<PropertyGeometryData>(saved.geometryData));
            if (saved.textData != null)
                strBuilder.Append(XmlSerializeHelper.XmlSerializeExt<PropertyTextData>(saved.textData));
            if (saved.customData is PropertySeekBarData seekBarData)
                strBuilder.Append(XmlSerializeHelper.XmlSerializeExt(seekBarData));
            if (saved.customData is PropertyImageSeekBarData imageSeekBarData)
                strBuilder.Append(XmlSerializeHelper.XmlSerializeExt(imageSeekBarData));
            if (saved.customData is PropertyTabData tabData)
                strBuilder.Append(XmlSerializeHelper.XmlSerializeExt(tabData));
            if (saved.customData is PropertyWinData winData)
                strBuilder.Append(XmlSerializeHelper.XmlSerializeExt(winData));
            XmlDocument doc = new XmlDocument();
            XmlElement widget = doc.CreateElement("widget");
            doc.AppendChild(widget);
            // The fragments are several sibling elements with no root of their own; setting
            // InnerXml on a single widget element parses them as its children.
            widget.InnerXml = strBuilder.ToString();

            // The control name is copied across directly, since it is not part of the serialized
            // fragments.
            PropertyData loaded = new PropertyData { controlName = saved.controlName };
            foreach (XmlElement node in widget.ChildNodes)
            {
                // The value of each node's first attribute picks the type to read, for example
                // "geometry" gives PropertyGeometryData. Nodes with any other value are skipped.
                switch (node.GetAttribute(node.Attributes[0].Name))
                {
                    case "geometry":
                        loaded.geometryData = XmlSerializeHelper.DeSerializer<PropertyGeometryData>(node.OuterXml);
                        break;
                    case "text":
                        loaded.textData = XmlSerializeHelper.DeSerializer<PropertyTextData>(node.OuterXml);
                        break;
                    case "seekBarData":
                        loaded.customData = XmlSerializeHelper.DeSerializer<PropertySeekBarData>(node.OuterXml);
                        break;
                    case "imageSeekBarData":
                        loaded.customData = XmlSerializeHelper.DeSerializer<PropertyImageSeekBarData>(node.OuterXml);
                        break;
                    case "tabData":
                        loaded.customData = XmlSerializeHelper.DeSerializer<PropertyTabData>(node.OuterXml);
                        break;
                    case "winData":
                        loaded.customData = XmlSerializeHelper.DeSerializer<PropertyWinData>(node.OuterXml);
                        break;
                }
            }
            return loaded;
        }

        [Fact]
        public void TextWidgetSurvivesSaveAndLoad()
        {
            DFont font = new DFont { UserDefinedFont = "Font_24" };
            // The font is put into the shared collection so that loading can find it; Assert.Same
            // below expects that same instance back, not a copy.
            UISelectableFontManager.FontCollection.Add(font);
            // x = 12.5 checks that the position is stored as a double and not rounded.
            DTextData data = new DTextData { text = "Hello", color = "#ff0000ff", mode = TextMode.horizontalscroll, font = font, x = 12.5, y = 30, w = 100, h = 40 };

            PropertyData loadedData = SaveAndLoad(data.ConstructPropertyData());
            // The new data object is built under the saved control name, before its properties are
            // loaded into it.
            DTextData loaded = new DTextData(loadedData.controlName);
            loaded.LoadPropertyData(loadedData);

            Assert.Equal(data.Name, loaded.Name);
            Assert.Equal("Hello", loaded.text);
            Assert.Equal("#ff0000ff", loaded.color);
            Assert.Equal(TextMode.horizontalscroll, loaded.mode);
            Assert.Same(font, loaded.font);
            Assert.Equal(new double[] { 12.5, 30, 100, 40 }, new double[] { loaded.x, loaded.y, loaded.w, loaded.h });
            // The font is removed so later tests do not find it in the shared collection.
            UISelectableFontManager.FontCollection.Remove(font);
        }

        /// <summary>
        /// The kinds of their own: the arc, which has none, is kept in seekBarData; the image seek
        /// bar finds its folder again by name; a tab keeps its indices and a window its flag.
        /// </summary>
        [Fact]
        public void CustomWidgetDataSurvivesSaveAndLoad()
        {
            DImageSet folder = new DImageSet { ImageFolder = "bars" };
            // The image set is registered so the seek bar's folder can be matched back to this
            // object on load.
            UISelectableImageSetManager.ImageSetCollection.Add(folder);
            // Negative centre and position values and a start degree above the end degree must all
            // round-trip unchanged.
            DArcData arc = new DArcData { centralX = 35, centralY = -5, radius = 50, startDegree = 270, endDegree = 90, x = 10, y = -30, w = 100, h = 60 };
            DImageSeekBarData bar = new DImageSeekBarData { orientation = DOrientation.vertical, folder = folder, h = 80 };
            DTabViewItemData tab = new DTabViewItemData();
            // The tab's indices are set through SetIdxIdy, -1 and 2.
            tab.SetIdxIdy(-1, 2);
            DWinData win = new DWinData { hidden = DFlag.True, y = 7 };

            DArcData arcLoaded = new DArcData(arc.Name);
            arcLoaded.LoadPropertyData(SaveAndLoad(arc.ConstructPropertyData()));
            DImageSeekBarData barLoaded = new DImageSeekBarData(bar.Name);
            barLoaded.LoadPropertyData(SaveAndLoad(bar.ConstructPropertyData()));
            DTabViewItemData tabLoaded = new DTabViewItemData(tab.Name);
            tabLoaded.LoadPropertyData(SaveAndLoad(tab.ConstructPropertyData()));
            DWinData winLoaded = new DWinData(win.Name);
            winLoaded.LoadPropertyData(SaveAndLoad(win.ConstructPropertyData()));

            Assert.Equal(new double[] { 35, -5, 50, 270, 90, 10, -30, 100, 60 }, new double[] { arcLoaded.centralX, arcLoaded.centralY, arcLoaded.radius, arcLoaded.startDegree, arcLoaded.endDegree, arcLoaded.x, arcLoaded.y, arcLoaded.w, arcLoaded.h });
            Assert.Equal(DOrientation.vertical, barLoaded.orientation);
            Assert.Same(folder, barLoaded.folder);
            // The seek bar's height is compared as an unsigned value.
            Assert.Equal(80u, barLoaded.h);
            Assert.Equal(new[] { -1, 2 }, new[] { tabLoaded.idx, tabLoaded.idy });
            Assert.Equal(DFlag.True, winLoaded.hidden);
            Assert.Equal(7, winLoaded.y);
            UISelectableImageSetManager.ImageSetCollection.Remove(folder);
        }

        [Fact]
        public void NewWidgetsGetUniqueNamesAndRemovedNamesAreFree()
        {
            DTextData first = new DTextData();
            DTextData second = new DTextData();
            Assert.NotEqual(first.Name, second.Name);

            // A pasted copy gets its own name and none of the original's listeners.
            bool originalRecorded = false;
            second.DPropertyChangedEvent += (s, e) => originalRecorded = true;
            // The clone gets a designer name of its own and its change trigger is switched on. Its
            // x is then changed, and the handler attached to second must not run.
            SizableItemData copy = (SizableItemData)second.DeepClone();
            copy.InitDesignerName();
            copy.SetBackgroudTrigger(true);
            copy.x = 10;
            Assert.NotEqual(second.Name, copy.Name);
            Assert.NotEqual(first.Name, copy.Name);
            Assert.False(originalRecorded);

            // After a name is released, the next new widget takes that same name again.
            first.RemoveControlName();
            Assert.Equal(first.Name, new DTextData().Name);
        }

        [Fact]
        public void TreeNodesKeepTheirPlaceThroughInsertRemoveAndUndo()
        {
            WidgetTreeNodeManager manager = new WidgetTreeNodeManager();
            // A node created with a null parent is the root of this tree.
            WidgetTreeNode parent = manager.CreateNode(null);
            WidgetTreeNode a = manager.CreateNode(parent);
            WidgetTreeNode c = manager.CreateNode(parent);
            // Index 1 places b between a and c; index 9 is past the end, and d is appended last.
            WidgetTreeNode b = manager.CreateNode(parent, 1);
            WidgetTreeNode d = manager.CreateNode(parent, 9);
            Assert.Equal(new[] { a, b, c, d }, parent.ChildNodes);
            Assert.Null(a.PreviousSibling);
            Assert.Null(d.NextSibling);
            Assert.Same(c, b.NextSibling);

            // Delete, then undo: the node goes back after the sibling it had.
            WidgetTreeNode oldPrevious = c.PreviousSibling;
            manager.RemoveChildNode(c);
            Assert.Null(c.ParentNode);
            Assert.Same(b, d.PreviousSibling);
            // Undo reinserts c after the sibling it had, which puts it back in its old place.
            manager.InsertNode(parent, c, oldPrevious);
            Assert.Equal(new[] { a, b, c, d }, parent.ChildNodes);

            // A node that had no previous sibling goes back first.
            manager.RemoveChildNode(a);
            // A null previous sibling reinserts a at the front.
            manager.InsertNode(parent, a, null);
            Assert.Equal(new[] { a, b, c, d }, parent.ChildNodes);
            Assert.Same(parent, a.ParentNode);

            // A drop after the node itself leaves it where it is.
            manager.MoveTreeNode(b, b, false);
            Assert.Equal(new[] { a, b, c, d }, parent.ChildNodes);
        }

        /// <summary>
        /// A widget in the logic tree, without the WPF control around it.
        /// </summary>
        private class Item : IDesignerItem
        {
            public IDesignerItem LogicParentItem { get; set; }
            public ObservableCollection<IDesignerItem> LogicChildItems { get; set; } = new ObservableCollection<IDesignerItem>();
            public double ActualX { get; set; }
            public double ActualY { get; set; }
            public bool IsSelectable { get; set; }
            public bool IsControlSelected { get; set; }
            public bool IsActualContainer { get; set; }
            public WidgetTreeNode LogicTreeNode { get; set; }
            /// <summary>
            /// The add, remove, z-index and data-context members do nothing; these tests set only
            /// LogicParentItem and IsActualContainer.
            /// </summary>
            public void AddChildItem(IDesignerItem child) { }
            public void RemoveChildItem(IDesignerItem child) { }
            public int GetMaxZIndex() { return 0; }
            public void AttachDataContext(object data) { }
        }

        /// <summary>
        /// A widget is drawn on its nearest logic ancestor that is an actual container; with none
        /// above it there is no container.
        /// </summary>
        [Fact]
        public void ActualContainerIsTheNearestContainerAbove()
        {
            Item screen = new Item { IsActualContainer = true };
            Item image = new Item { LogicParentItem = screen };
            // image is not a container, since IsActualContainer defaults to false, so the search
            // from text passes it and stops at screen.
            Item text = new Item { LogicParentItem = image };
            Assert.Same(screen, text.FindActualContainer());

            // Once screen is no longer a container, nothing above text is one, and the lookup
            // answers null.
            screen.IsActualContainer = false;
            Assert.Null(text.FindActualContainer());
        }
    }
}
