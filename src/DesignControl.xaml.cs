/*
 * Hosts the screen designer. When the screen canvas loads, the control either rebuilds live
 * controls from the widget tree that the project XML parser fills into the shared
 * CommonUtil.WidgetTreeNodeMgr, or, if LoadXml does not return 0, creates an empty screen at the
 * configured resolution with a new root node. It then subscribes to the static DControlAction
 * events. Creations, removals, copies, selections and moves reported there are applied here to the
 * visual children and to the shared tree, and undo entries and the edit state are recorded. The
 * current tab view is navigated by arrow buttons or a sketch window over a grid of idx/idy
 * coordinates. The left and top screen margins grow when items reach negative coordinates.
 */
using SolriTor.General;
using SolriTor.GUIProject.Manager;
using SolriTor.Operation;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.PRIVEVIOWidget.Widget;
using SolriTor.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolriTor
{
    /// <summary>
    /// DesignControl.xaml 的交互逻辑
    /// </summary>
    public partial class DesignControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Base margin around the screen. It is the initial value of every side of ScreenMargin and
        /// the value UpdateScreenMargin falls back to for Left and Top when nothing sticks out.
        /// </summary>
        static double defaultMargin = 50;
        /// <summary>
        /// Only Left and Top are ever recomputed, by UpdateScreenMargin; Right and Bottom keep this
        /// starting value.
        /// </summary>
        private Thickness screenMargin = new Thickness(defaultMargin);
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the new thickness
        /// equals the old one.
        /// </summary>
        public System.Windows.Thickness ScreenMargin
        {
            get { return screenMargin; }
            set
            {
                screenMargin = value;
                RaisePropertyChanged("ScreenMargin");
            }
        }

        /// <summary>
        /// Extra room added together with defaultMargin when UpdateScreenMargin decides whether
        /// items extend past the left or top edge, and by how much.
        /// </summary>
        public double ArrowButtonWH = 20;

        /// <summary>
        /// The tab view the navigation buttons and sketch window act on, or null. CreateDControl
        /// and RecoverUIControl set it, and RemoveDControlCallback clears it. During recovery each
        /// tab view node overwrites it, so the last one recovered wins.
        /// </summary>
        private DTabView tabview;
        public DTabView TabView
        {
            get
            {
                return tabview;
            }
            set
            {
                tabview = value;
                RaisePropertyChanged("TabView");
            }
        }

        /// <summary>
        /// Bubbling event raised by ScreenDesignerCanvas_Loaded after the screen is built or
        /// restored and the DControlAction handlers are attached, so listeners can treat the
        /// designer as ready.
        /// </summary>
        public static readonly RoutedEvent DesignerRenderCompleteEvent = EventManager.RegisterRoutedEvent("DesignerRenderComplete", RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(DesignControl));
        public event RoutedEventHandler DesignerRenderComplete
        {
            add { AddHandler(DesignerRenderCompleteEvent, value); }
            remove { RemoveHandler(DesignerRenderCompleteEvent, value); }
        }

        /// <summary>
        /// Bubbling event carrying the old and new SelectedObject, raised from
        /// OnSelectedObjectChanged.
        /// </summary>
        public static readonly RoutedEvent SelectedObjectChangedEvent = EventManager.RegisterRoutedEvent("SelectedObjectChanged", RoutingStrategy.Bubble,
                        typeof(RoutedPropertyChangedEventHandler<object>), typeof(DesignControl));
        /// <summary>
        /// Holds what the designer treats as selected, usually the DataContext of a designer item
        /// or of the screen. Its change callback turns every change into the routed
        /// SelectedObjectChanged event.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(DesignControl),
                            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedObjectChanged)));
        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }
        public event RoutedPropertyChangedEventHandler<object> SelectedObjectChanged
        {
            add { AddHandler(SelectedObjectChangedEvent, value); }
            remove { RemoveHandler(SelectedObjectChangedEvent, value); }
        }

        /// <summary>
        /// Starts collapsed. It becomes Visible when a tab view is created or recovered, and
        /// Collapsed again when the tab view is removed.
        /// </summary>
        private Visibility tabViewButtonVisibility = Visibility.Collapsed;
        public Visibility TabViewButtonVisibility
        {
            get { return tabViewButtonVisibility; }
            set
            {
                tabViewButtonVisibility = value;
                RaisePropertyChanged("TabViewButtonVisibility");
            }
        }

        /// <summary>
        /// Set only by SelectedDControlCallback. Assignments to SelectedObject elsewhere (create,
        /// copy, tab navigation, load) leave it unchanged, so the two can refer to different items.
        /// </summary>
        private FrameworkElement selectedControl;
        public FrameworkElement SelectedControl
        {
            get { return selectedControl; }
            set
            {
                selectedControl = value;
                RaisePropertyChanged("SelectedControl");
            }
        }

        /// <summary>
        /// WPF calls this only when the effective value actually changes, so assigning the same
        /// object again raises nothing. Old and new values are wrapped in routed args and raised
        /// from the owning DesignControl, so ancestors can react to selection without binding to
        /// the property.
        /// </summary>
        public static void OnSelectedObjectChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = e.OldValue;
            var newValue = e.NewValue;
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue);
            args.RoutedEvent = SelectedObjectChangedEvent;

            ((DesignControl)sender).RaiseEvent(args);
        }


        /// <summary>
        /// The DScreen root canvas. It is assigned from the sender in ScreenDesignerCanvas_Loaded
        /// and is null before that, so UpdateImageControl, UpdateScreenMargin and RecoverUIControl
        /// depend on the canvas having loaded.
        /// </summary>
        public static readonly DependencyProperty DCanvasProperty =
            DependencyProperty.Register("DCanvas", typeof(DScreen), typeof(DesignControl), new FrameworkPropertyMetadata(null));
        public DScreen DCanvas
        {
            get
            {
                return (DScreen)GetValue(DCanvasProperty);
            }
            set
            {
                SetValue(DCanvasProperty, value);
            }
        }

        public static readonly DependencyProperty DCanvasContextProperty =
             DependencyProperty.Register("DCanvasContext", typeof(DScreenData), typeof(DesignControl), new FrameworkPropertyMetadata(null));
        public DScreenData DCanvasContext
        {
            get
            {
                return (DScreenData)GetValue(DCanvasContextProperty);
            }
            set
            {
                SetValue(DCanvasContextProperty, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises only when at least one handler is attached; the event is raised on the calling
        /// thread.
        /// </summary>
        void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private List<DFont> fontCollection;
        public List<DFont> FontCollection
        {
            get
            {
                return fontCollection;
            }
            set
            {
                fontCollection = value;
                RaisePropertyChanged("FontCollection");
            }
        }

        /// <summary>
        /// Created together with the control and attached to the designer at the end of the canvas
        /// load. ImgShowSketch_MouseDown may replace it or set it to null, which is why the other
        /// users check for null and IsLoaded first.
        /// </summary>
        private SketchWindow sketchWindow = new SketchWindow();

        public DesignControl()
        {
            InitializeComponent();
            tabViewButtonVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true when there is no tab view or it has no tabs. Otherwise it makes sure a
        /// loaded sketch window exists, creating and attaching a new one that is not shown if
        /// needed, and returns that sketch's IsTabIndexOK.
        /// </summary>
        public bool CheckTabViewIdXY()
        {
            if (TabView == null || TabView.LogicChildItems.Count == 0)
            {
                return true;
            }
            if (sketchWindow == null || !sketchWindow.IsLoaded)
            {
                sketchWindow = new SketchWindow();
                sketchWindow.AttachDesigner(this);
            }
            return sketchWindow.sketch.IsTabIndexOK;
        }

        /// <summary>
        /// Starts the refresh at the screen's tree node, so DCanvas must already be loaded.
        /// </summary>
        public void UpdateImageControl()
        {
            UpdateImageControl(DCanvas.LogicTreeNode);
        }

        /// <summary>
        /// Pre-order walk: a node's IUpdateImage data is refreshed before any of its children.
        /// Nodes whose data does not implement the interface are passed over, but their children
        /// are still visited.
        /// </summary>
        private void UpdateImageControl(WidgetTreeNode item)
        {
            if (item.NodeData is IUpdateImage)
            {
                (item.NodeData as IUpdateImage).UpdateImage();
            }

            foreach (var childitem in item.ChildNodes)
            {
                UpdateImageControl(childitem);
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
        }

        private void ScreenDesignerCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            // The sender is the DScreen whose Loaded event is wired to this handler; the zoom box
            // is given the same canvas.
            DCanvas = sender as DScreen;
            this.zoomBox.DesignerCanvas = this.DCanvas;
            // The parser writes into the shared static tree manager, so RecoverUIControl below
            // reads the tree it just filled.
            PRIVEVIOProjectXmlParser xmlParser = new PRIVEVIOProjectXmlParser(CommonUtil.WidgetTreeNodeMgr);
            bool readProjectMode = true;
            if (xmlParser != null)
            {
                string strSrcPath = PathManager.QueryRTKUIPath();
                // A return of 0 counts as a successful load. Any other value sends control to the
                // fresh-screen branch below.
                readProjectMode = xmlParser.LoadXml(strSrcPath) == 0;
                if (readProjectMode)
                {
                    ObservableCollection<WidgetTreeNode> childNodes = CommonUtil.WidgetTreeNodeMgr.RootNode.ChildNodes;
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    // Builds the controls first and then recomputes the margins, because the
                    // margin needs the ActualX and ActualY of the restored items.
                    RecoverUIControl(childNodes);
                    UpdateScreenMargin(DCanvas);
                    sw.Stop();
                    // The restored screen data overrides the configured resolution. This relies on
                    // RecoverUIControl having met a DScreen node and attached a DScreenData to the
                    // canvas.
                    CommonUtil.ResolutionW = (int)(DCanvas.DataContext as DScreenData).w;
                    CommonUtil.ResolutionH = (int)(DCanvas.DataContext as DScreenData).h;
                }
            }
            // New project: an empty screen sized from the current CommonUtil resolution becomes
            // the data context, and the root tree node is created from the canvas.
            if (!readProjectMode)
            {
                Size screenSize = new Size() { Width = CommonUtil.ResolutionW, Height = CommonUtil.ResolutionH };
                DScreenData data = new DScreenData((uint)screenSize.Width, (uint)screenSize.Height);
                this.DCanvas.AttachDataContext(data);
                CommonUtil.WidgetTreeNodeMgr.CreateRootNode(DCanvas);
            }

            // Each handler is removed before it is added. WPF can raise Loaded more than once, and
            // removing a delegate that is not subscribed does nothing, so each callback stays
            // attached at most once.
            DControlAction.CreateDControlEvent -= new EventHandler<DControlEventArgs>(this.CreateDControlCallback);
            DControlAction.CreateDControlEvent += new EventHandler<DControlEventArgs>(this.CreateDControlCallback);
            DControlAction.RemoveDControlEvent -= new EventHandler<DControlEventArgs>(this.RemoveDControlCallback);
            DControlAction.RemoveDControlEvent += new EventHandler<DControlEventArgs>(this.RemoveDControlCallback);

            DControlAction.SelectDControlEvent -= new EventHandler<EventArgs>(this.SelectedDControlCallback);
            DControlAction.SelectDControlEvent += new EventHandler<EventArgs>(this.SelectedDControlCallback);

            DControlAction.CopyDControlEvent -= new EventHandler<DControlEventArgs>(this.CopyDControlCallback);
            DControlAction.CopyDControlEvent += new EventHandler<DControlEventArgs>(this.CopyDControlCallback);

            DControlAction.DControlPositionChangedEvent -= new EventHandler<DControlPositionChangedEventArgs>(this.DControlPositionChangedCallback);
            DControlAction.DControlPositionChangedEvent += new EventHandler<DControlPositionChangedEventArgs>(this.DControlPositionChangedCallback);

            // Raised only after the handlers are attached, so listeners that start creating
            // controls are already served by the callbacks.
            base.RaiseEvent(new RoutedEventArgs(DesignControl.DesignerRenderCompleteEvent));

            sketchWindow.AttachDesigner(this);
            // The screen's own data is the initial selection, so anything bound to SelectedObject
            // starts on the screen.
            SelectedObject = DCanvas.DataContext;
        }

        private void Canvas_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The DControlAction events are static, so without this removal they would keep calling
        /// into a control that has left the tree. Loaded attaches them again.
        /// </summary>
        private void DesignerCanvas_Unloaded(object sender, RoutedEventArgs e)
        {
            DControlAction.CreateDControlEvent -= new EventHandler<DControlEventArgs>(this.CreateDControlCallback);
            DControlAction.RemoveDControlEvent -= new EventHandler<DControlEventArgs>(this.RemoveDControlCallback);
            DControlAction.SelectDControlEvent -= new EventHandler<EventArgs>(this.SelectedDControlCallback);
            DControlAction.CopyDControlEvent -= new EventHandler<DControlEventArgs>(this.CopyDControlCallback);
            DControlAction.DControlPositionChangedEvent -= new EventHandler<DControlPositionChangedEventArgs>(this.DControlPositionChangedCallback);
        }

        /// <summary>
        /// Null args are ignored. The new control is inserted by CreateDControl and its data
        /// becomes the selection. The undo entry is skipped for a DTabView because its first tab is
        /// created by CreateTab, which pushes its own selector entry. DItemOpType is left at its
        /// default here, while the removal path sets RemoveDItem.
        /// </summary>
        private void CreateDControlCallback(object sender, DControlEventArgs e)
        {
            if (e == null) { return; }

            CreateDControl((FrameworkElement)e.ParentControlObject, (FrameworkElement)e.ThisControlObject);
            this.SelectedObject = (e.ThisControlObject as FrameworkElement).DataContext;

            if (!(e.ThisControlObject is DTabView))
            {
                DItemUndoRedoObject itemUndoRedoObject = new DItemUndoRedoObject()
                {
                    CurrentItem = e.ThisControlObject,
                    ParentControl = e.ParentControlObject
                };
                DUndoRedo.Instance.PushToUndoStack(itemUndoRedoObject, true);
                RecordEditState.Instance.Edit();
            }
        }

        /// <summary>
        /// Dispatches on the parent type: DScreen, DTabViewItem, DPage or DWin. For any other
        /// parent the child is neither added to a parent nor given a tree node. In every branch the
        /// tree node is created before SetNewAddedControlLayerIndex, which reads the child's
        /// LogicTreeNode to store the layer index.
        /// </summary>
        private void CreateDControl(FrameworkElement parent, FrameworkElement child)
        {
            (child.DataContext as DesignerItemData)?.SetBackgroudTrigger(true);
            if (parent is DScreen)
            {
                var screen = (DScreen)parent;
                if (child is DTabView)
                {
                    TabViewButtonVisibility = Visibility.Visible;
                    TabView = (DTabView)child;
                    CommonUtil.WidgetTreeNodeMgr.CreateChildNode(screen, TabView);
                    SetNewAddedControlLayerIndex(screen, TabView);
                    TabView.SelectedIndex = CreateTab(0, 0);
                    (TabView.SelectedItem as DTabViewItem).IsControlSelected = true;
                }
                else
                {
                    var dataItem = (ITreeNodeProvider)child;
                    CommonUtil.WidgetTreeNodeMgr.CreateChildNode(screen, dataItem);
                    screen.AddChildItem((IDesignerItem)child);
                    SetNewAddedControlLayerIndex(screen, child);
                }
            }
            else if (parent is DTabViewItem)
            {
                var tabitem = (DTabViewItem)parent;
                // A child dropped on a tab item that is not the selected one is silently
                // discarded: no tree node, no visual child and no layer index.
                if (tabitem.IsSelected)
                {
                    var dataItem = (ITreeNodeProvider)child;
                    CommonUtil.WidgetTreeNodeMgr.CreateChildNode(tabitem, dataItem);
                    tabitem.AddChildItem((IDesignerItem)child);
                    SetNewAddedControlLayerIndex((IDesignerItem)parent, child);
                }
            }
            else if (parent is DPage)
            {
                var page = (DPage)parent;
                var dataItem = (ITreeNodeProvider)child;
                CommonUtil.WidgetTreeNodeMgr.CreateChildNode(page, dataItem);
                page.AddChildItem((IDesignerItem)child);
                SetNewAddedControlLayerIndex((IDesignerItem)parent, child);
            }
            else if (parent is DWin)
            {
                var win = (DWin)parent;
                var dataItem = (ITreeNodeProvider)child;
                CommonUtil.WidgetTreeNodeMgr.CreateChildNode(win, dataItem);
                win.AddChildItem((IDesignerItem)child);
                SetNewAddedControlLayerIndex((IDesignerItem)parent, child);
            }
        }

        /// <summary>
        /// Two paths. When the parent is a DTabView, the selected tab is removed, and the tab view
        /// itself goes away together with its last tab. Otherwise the item is removed from its
        /// parent. Both paths push an undo entry and mark the document edited.
        /// </summary>
        private void RemoveDControlCallback(object sender, DControlEventArgs e)
        {
            var dataItem = (ITreeNodeProvider)e.ThisControlObject;
            // Deleting the tab view itself clears the current tab view and hides the tab buttons
            // before the general removal below.
            if (e.ThisControlObject is DTabView)
            {
                TabView = null;
                TabViewButtonVisibility = Visibility.Collapsed;
            }

            IDesignerItem parent = e.ParentControlObject as IDesignerItem;
            IDesignerItem child = e.ThisControlObject as IDesignerItem;

            // The undo entry is built from the selected tab (currentTabItem) and captures its
            // PreviousSibling before any tree node is removed, so undo can put the tab back in the
            // same place.
            if (e.ParentControlObject is DTabView)
            {
                TabView = e.ParentControlObject as DTabView;
                DTabViewItem currentTabItem = TabView.SelectedItem as DTabViewItem;
                int selectIndex = TabView.SelectedIndex;
                DSelectorItemUndoRedoObject itemUndoRedoObject = new DSelectorItemUndoRedoObject()
                {
                    DSelectorItemOpType = DSelectorItemOperationType.RemoveDSelectorItem,
                    CurrentSelectorItem = currentTabItem,
                    CurrentSelector = TabView,
                    SelectorParent = TabView.LogicParentItem,
                    ItemOldPreviousSibling = currentTabItem.LogicTreeNode.PreviousSibling
                };
                DUndoRedo.Instance.PushToUndoStack(itemUndoRedoObject, true);
                TabView.RemoveChildItem(child);
                ((DesignerItemData)currentTabItem.DataContext).RemoveControlName();
                // When the last tab is gone, the tab view is detached from its logical parent and
                // from the tree, its name is released, the tab buttons are hidden, and an open
                // sketch window is closed because there is nothing left to sketch.
                if (TabView.LogicChildItems.Count == 0)
                {
                    TabView.LogicParentItem.RemoveChildItem(TabView);
                    CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(TabView.LogicTreeNode);
                    ((DesignerItemData)TabView.DataContext).RemoveControlName();
                    TabViewButtonVisibility = Visibility.Collapsed;
                    TabView = null;
                    if (sketchWindow != null && sketchWindow.IsVisible)
                    {
                        sketchWindow.Close();
                    }
                }
                else
                {
                    CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(currentTabItem.LogicTreeNode);
                    ((DesignerItemData)currentTabItem.DataContext).RemoveControlName();
                }
            }
            else
            {
                // The visual removal comes first. PreviousSibling is still read from the tree
                // node, which RemoveChildNode only detaches after the undo entry is pushed.
                parent.RemoveChildItem(child);
                DItemUndoRedoObject itemUndoRedoObject = new DItemUndoRedoObject()
                {
                    DItemOpType = DItemOperationType.RemoveDItem,
                    CurrentItem = e.ThisControlObject,
                    ParentControl = e.ParentControlObject,
                    OldPreviousSibling = child.LogicTreeNode.PreviousSibling
                };
                DUndoRedo.Instance.PushToUndoStack(itemUndoRedoObject, true);
                CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(dataItem.LogicTreeNode);
                ((DesignerItemData)((FrameworkElement)e.ThisControlObject).DataContext).RemoveControlName();
            }

            RecordEditState.Instance.Edit();
        }

        /// <summary>
        /// The selected element is the sender itself; the event args carry nothing. Both the data
        /// and the element are published for bindings.
        /// </summary>
        private void SelectedDControlCallback(object sender, EventArgs e)
        {      
            SelectedObject = ((FrameworkElement)sender).DataContext;
            SelectedControl = sender as FrameworkElement;
        }

        /// <summary>
        /// The clone must be a SizableItemData; any other result, including null, ends the copy
        /// with nothing created. The copy is shifted by 10 on both axes, so an original at (30, 40)
        /// gives a copy at (40, 50), and it gets a fresh designer name.
        /// </summary>
        private void CopyDControlCallback(object sender, DControlEventArgs e)
        {
            var copyItemData = ((e.ThisControlObject as FrameworkElement).DataContext as DesignerItemData).DeepClone() as SizableItemData;
            if (copyItemData == null)
            {
                return;
            }
            copyItemData.x = copyItemData.x + 10;
            copyItemData.y = copyItemData.y + 10;
            copyItemData.InitDesignerName();

            // The new control is built through the parameterless constructor of the original's
            // runtime type, then inserted under the original's parent through the same path as a
            // created control.
            var copyControlObj = Activator.CreateInstance(e.ThisControlObject.GetType()) as IDesignerItem;
            copyControlObj.AttachDataContext(copyItemData);

            this.CreateDControl((FrameworkElement)e.ParentControlObject, (FrameworkElement)copyControlObj);
            SelectedObject = (copyControlObj as FrameworkElement).DataContext;

            DItemUndoRedoObject itemUndoRedoObject = new DItemUndoRedoObject()
            {
                CurrentItem = copyControlObj,
                ParentControl = e.ParentControlObject
            };
            DUndoRedo.Instance.PushToUndoStack(itemUndoRedoObject, true);
            RecordEditState.Instance.Edit();
        }

        /// <summary>
        /// Any reported move recomputes the margins from the whole screen, not only from the moved
        /// item.
        /// </summary>
        private void DControlPositionChangedCallback(object sender, DControlPositionChangedEventArgs e)
        {
            UpdateScreenMargin(DCanvas);

        }

        /// <summary>
        /// Takes the smallest ActualX and ActualY over all descendants of the item, the item itself
        /// and its ancestors. If minX + defaultMargin + ArrowButtonWH is negative, the left margin
        /// becomes defaultMargin minus that sum. Example: minX = -100 gives -100 + 50 + 20 = -30,
        /// so Left = 50 + 30 = 80. minX = -60 gives +10, so Left stays 50. Top is computed the same
        /// way from minY.
        /// </summary>
        private void UpdateScreenMargin(IDesignerItem designerItem)
        {
            // Starting at MaxValue means any real coordinate lowers the minimum. FindAncestorMin
            // always includes the item itself, so a screen with no children still gives a finite
            // value.
            double minX = Double.MaxValue;
            double minY = Double.MaxValue;
            FindChildrenMin(designerItem.LogicChildItems, ref minX, true);
            FindChildrenMin(designerItem.LogicChildItems, ref minY, false);
            FindAncestorMin(designerItem, ref minX, true);
            FindAncestorMin(designerItem, ref minY, false);
            double left = this.ScreenMargin.Left;
            double top = this.ScreenMargin.Top;

            if (minX + defaultMargin + ArrowButtonWH < 0)
            {
                left = defaultMargin - (minX + defaultMargin + ArrowButtonWH);
            }
            else
            {
                left = defaultMargin;
            }
            if (minY + defaultMargin + ArrowButtonWH < 0)
            {
                top = defaultMargin - (minY + defaultMargin + ArrowButtonWH);
            }
            else
            {
                top = defaultMargin;
            }


            this.ScreenMargin = new Thickness(left, top, this.ScreenMargin.Right, this.ScreenMargin.Bottom);
        }

        /// <summary>
        /// Depth-first: it visits every item in the collection and then recurses into non-empty
        /// child collections, lowering val to the smallest ActualX (horizontal) or ActualY
        /// (vertical). Nested collections are checked for null, but the collection passed in at the
        /// top must not be null.
        /// </summary>
        private void FindChildrenMin(ObservableCollection<IDesignerItem> designerItems, ref double val, bool isHorizontal)
        {
            if (isHorizontal)
            {
                foreach (var designerItem in designerItems)
                {
                    val = Math.Min(designerItem.ActualX, val);
                    if (designerItem.LogicChildItems != null && designerItem.LogicChildItems.Count > 0)
                    {
                        FindChildrenMin(designerItem.LogicChildItems, ref val, isHorizontal);
                    }
                }
            }
            else
            {
                foreach (var designerItem in designerItems)
                {
                    val = Math.Min(designerItem.ActualY, val);
                    if (designerItem.LogicChildItems != null && designerItem.LogicChildItems.Count > 0)
                    {
                        FindChildrenMin(designerItem.LogicChildItems, ref val, isHorizontal);
                    }
                }
            }
        }

        /// <summary>
        /// Folds the item's own ActualX or ActualY into val and then climbs LogicParentItem until
        /// it reaches null.
        /// </summary>
        private void FindAncestorMin(IDesignerItem item, ref double val, bool isHorizontal)
        {
            if (isHorizontal)
            {
                val = Math.Min(item.ActualX, val);
                if (item.LogicParentItem != null)
                {
                    FindAncestorMin(item.LogicParentItem, ref val, isHorizontal);
                }
            }
            else
            {
                val = Math.Min(item.ActualY, val);
                if (item.LogicParentItem != null)
                {
                    FindAncestorMin(item.LogicParentItem, ref val, isHorizontal);
                }
            }
        }

        /// <summary>
        /// Recover UI control from XML
        /// </summary>
        private void RecoverUIControl(ObservableCollection<WidgetTreeNode> controlNodes)
        {
            // Pre-order rebuild: each node's control is created and registered as the node's
            // TreeNodeProvider before its children are visited, because each child adds itself to
            // its parent node's provider. Each branch turns the node's generic PropertyData into
            // the typed data class, builds the control, links it to the node, makes it
            // unselectable when the node is locked, applies the stored layer as ZIndex, and then
            // replaces the node's data with the typed object. Nodes of other widget types create
            // nothing, but their children are still visited.
            foreach (var controlNode in controlNodes)
            {
                // The screen node reuses the existing DCanvas instead of creating a control, and
                // is not added to any parent.
                if (controlNode.WidgetType == typeof(DScreen))
                {
                    DCanvas.LogicTreeNode = controlNode;
                    DCanvas.IsSelectable = !controlNode.IsLocked;
                    controlNode.SetTreeNodeProvider(DCanvas, typeof(DScreen));

                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DScreenData dScreenData = new DScreenData(propertyData.controlName);
                    dScreenData.LoadPropertyData(propertyData);
                    DCanvas.AttachDataContext(dScreenData);
                    Panel.SetZIndex(DCanvas, controlNode.ControlLayerIndex);
                    controlNode.SetNodeData(dScreenData);
                }
                else if (controlNode.WidgetType == typeof(DTabView))
                {
                    {
                        // The recovered tab view becomes the current TabView, so the tab buttons
                        // and sketch work on it.
                        TabViewButtonVisibility = Visibility.Visible;
                        PropertyData propertyData = (PropertyData)controlNode.NodeData;
                        DTabViewData dataItem = new DTabViewData(propertyData.controlName);

                        dataItem.LoadPropertyData(propertyData);
                        TabView = new DTabView(true);
                        TabView.LogicTreeNode = controlNode;
                        TabView.IsSelectable = !controlNode.IsLocked;
                        TabView.AttachDataContext(dataItem);

                        Panel.SetZIndex(TabView, controlNode.ControlLayerIndex);

                        controlNode.SetNodeData(dataItem);
                        controlNode.SetTreeNodeProvider(TabView, typeof(DTabView));

                        //add DataItem as direct child of LogicParentControl
                        ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(TabView);
                    }
                }
                else if (controlNode.WidgetType == typeof(DTabViewItem))
                {
                    // The parent node must be a DTabView node already materialized by the previous
                    // branch, since its TreeNodeProvider is cast to DTabView.
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    var tabViewObj = (DTabView)controlNode.ParentNode.TreeNodeProvider;
                    DTabViewData tabViewData = (DTabViewData)controlNode.ParentNode.NodeData;
                    var dataItem = new DTabViewItemData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DTabViewItem childItem = new DTabViewItem();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DTabViewItem));

                    tabViewObj.AddChildItem(childItem);
                    // Resetting SelectedIndex to 0 after each tab is added leaves the first tab
                    // selected once all tabs are restored.
                    tabViewObj.SelectedIndex = 0;
                }
                else if (controlNode.WidgetType == typeof(DImage))
                {
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DImageData dataItem = new DImageData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DImage childItem = new DImage();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DImage));

                    ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(childItem);
                }
                else if (controlNode.WidgetType == typeof(DSeekBar))
                {
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DSeekBarData dataItem = new DSeekBarData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DSeekBar childItem = new DSeekBar();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DSeekBar));

                    ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(childItem);
                }
                else if (controlNode.WidgetType == typeof(DImageSeekBar))
                {
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DImageSeekBarData dataItem = new DImageSeekBarData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DImageSeekBar childItem = new DImageSeekBar();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DImageSeekBar));

                    ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(childItem);
                }
                else if (controlNode.WidgetType == typeof(DButton))
                {
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DButtonData dataItem = new DButtonData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DButton childItem = new DButton();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DButton));

                    ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(childItem);
                }
                else if (controlNode.WidgetType == typeof(DText))
                {
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DTextData dataItem = new DTextData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DText childItem = new DText();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DText));

                    ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(childItem);
                }
                else if (controlNode.WidgetType == typeof(DSwitch))
                {
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DSwitchData dataItem = new DSwitchData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DSwitch childItem = new DSwitch();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DSwitch));

                    ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(childItem);
                }
                else if (controlNode.WidgetType == typeof(DArc))
                {
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DArcData dataItem = new DArcData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DArc childItem = new DArc();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DArc));

                    ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(childItem);
                }
                else if (controlNode.WidgetType == typeof(DPage))
                {
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DPageData dataItem = new DPageData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DPage childItem = new DPage();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DPage));

                    ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(childItem);
                }
                else if (controlNode.WidgetType == typeof(DWin))
                {
                    PropertyData propertyData = (PropertyData)controlNode.NodeData;
                    DWinData dataItem = new DWinData(propertyData.controlName);

                    dataItem.LoadPropertyData(propertyData);
                    DWin childItem = new DWin();
                    childItem.LogicTreeNode = controlNode;
                    childItem.IsSelectable = !controlNode.IsLocked;
                    childItem.AttachDataContext(dataItem);
                    Panel.SetZIndex(childItem, controlNode.ControlLayerIndex);

                    controlNode.SetNodeData(dataItem);
                    controlNode.SetTreeNodeProvider(childItem, typeof(DWin));

                    ((IDesignerItem)controlNode.ParentNode.TreeNodeProvider).AddChildItem(childItem);
                }


                // Children are handled only after this node's control exists and is registered on
                // the node.
                RecoverUIControl(controlNode.ChildNodes);
            }
        }

        /// <summary>
        /// Puts the new element at the parent's highest ZIndex, or one above it when the element is
        /// an actual container. Example: with a maximum of 3, a plain widget gets 3 and a container
        /// gets 4. The same index is written to the tree node, so the stored layer order matches
        /// the screen.
        /// </summary>
        private void SetNewAddedControlLayerIndex(IDesignerItem dItem, UIElement newElement)
        {
            int idx = dItem.GetMaxZIndex();
            if (((IDesignerItem)newElement).IsActualContainer)
            {
                idx++;
            }
            Panel.SetZIndex(newElement, idx);
            var item = ((ITreeNodeProvider)newElement).LogicTreeNode;
            CommonUtil.WidgetTreeNodeMgr.UpdateControlLayerIndex(item, idx);
        }


        /// <summary>
        /// Direction of the neighbour tab relative to the selected tab's idx/idy grid position.
        /// </summary>
        enum CreateTabOrientation
        {
            Left = 0,
            Right,
            Up,
            Down,
        }
        /// <summary>
        /// Each arrow button only forwards its direction to CreateAndAddTab.
        /// </summary>
        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            CreateAndAddTab(CreateTabOrientation.Left);
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            CreateAndAddTab(CreateTabOrientation.Up);
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            CreateAndAddTab(CreateTabOrientation.Right);
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            CreateAndAddTab(CreateTabOrientation.Down);
        }

        /// <summary>
        /// Silently does nothing without a tab view, a selected DTabViewItem, or DTabViewItemData
        /// on it.
        /// </summary>
        private void CreateAndAddTab(CreateTabOrientation orientation)
        {
            if (this.TabView == null)
            {
                return;
            }
            var currentTabItem = this.TabView.SelectedItem as DTabViewItem;
            if (currentTabItem == null)
            {
                return;
            }
            var tabItemData = currentTabItem.DataContext as DTabViewItemData;
            if (tabItemData == null)
            {
                return;
            }

            int nextIdx = 0;
            int nextIdy = 0;
            // Left/Right change idx by 1 and Up/Down change idy by 1. From (0,0), Up targets
            // (0,-1); negative coordinates are not rejected here.
            if (orientation == CreateTabOrientation.Left)
            {
                nextIdx = tabItemData.idx - 1;
                nextIdy = tabItemData.idy;
            }
            else if (orientation == CreateTabOrientation.Right)
            {
                nextIdx = tabItemData.idx + 1;
                nextIdy = tabItemData.idy;
            }
            else if (orientation == CreateTabOrientation.Up)
            {
                nextIdx = tabItemData.idx;
                nextIdy = tabItemData.idy - 1;
            }
            else if (orientation == CreateTabOrientation.Down)
            {
                nextIdx = tabItemData.idx;
                nextIdy = tabItemData.idy + 1;
            }

            int nextTabIndex = this.TabView.GetTabIndexBtIdxIdy(nextIdx, nextIdy);
            // A negative index means no tab exists at that coordinate. The user confirms with OK;
            // Cancel, which is also what closing the box returns, leaves everything unchanged.
            if (nextTabIndex < 0)
            {

                var msgResult = MessageBox.Show(string.Format("Do you want to create tab (idx:{0:d}, idy:{1:d})", nextIdx, nextIdy), "Information", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                if (msgResult == MessageBoxResult.Cancel)
                {
                    return;
                }
                this.TabView.SelectedIndex = CreateTab(nextIdx, nextIdy);
                (TabView.SelectedItem as DTabViewItem).IsControlSelected = true;
            }
            else
            {
                this.TabView.SelectedIndex = nextTabIndex;
            }
            // The selection follows the tab now shown, whether it was created or already existed.
            SelectedObject = (TabView.SelectedItem as DTabViewItem).DataContext;
        }
        /// <summary>
        /// Creates a tab at the given grid coordinate and returns the index from AddTab, which
        /// callers use as SelectedIndex. It also pushes an AddDSelectorItem undo entry and marks
        /// the document edited.
        /// </summary>
        private int CreateTab(int idx, int idy)
        {
            DTabViewItem childItem = new DTabViewItem();
            DTabViewItemData itemData = new DTabViewItemData();
            itemData.SetIdxIdy(idx, idy);
            childItem.AttachDataContext(itemData);

            var addResult = this.TabView.AddTab(childItem);
            DSelectorItemUndoRedoObject itemUndoRedoObject = new DSelectorItemUndoRedoObject()
            {
                DSelectorItemOpType = DSelectorItemOperationType.AddDSelectorItem,
                CurrentSelectorItem = childItem,
                CurrentSelector = TabView,
                SelectorParent = TabView.LogicParentItem,
                ItemOldPreviousSibling = childItem.LogicTreeNode?.PreviousSibling
            };
            DUndoRedo.Instance.PushToUndoStack(itemUndoRedoObject, true);
            RecordEditState.Instance.Edit();
            // The tree node and layer index are set up after AddTab, so the tab's tree node is
            // added only after the tab itself.
            CommonUtil.WidgetTreeNodeMgr.CreateChildNode(TabView, childItem);
            SetNewAddedControlLayerIndex(TabView, childItem);
            return addResult;
        }

        /// <summary>
        /// Maps the grid coordinate clicked in the sketch to a tab index, selects that tab and
        /// makes its data the selection.
        /// </summary>
        private void Sketch_ClickSketchTab(object sender, RoutedClickSketchTabEventArgs e)
        {
            var tabItemIndex = e.SelectedTab;
            int idx = TabView.GetTabIndexBtIdxIdy(tabItemIndex.IndexX, tabItemIndex.IndexY);
            TabView.SelectedIndex = idx;
            SelectedObject = (TabView.SelectedItem as DTabViewItem).DataContext;
        }

        /// <summary>
        /// Toggles the sketch window. The window made with the control is never shown, so it is not
        /// loaded and the first click replaces it with a new one. The new window is owned by the
        /// main window and placed 50 units from the bottom-right of the work area (for example, a
        /// 1920-wide work area and a 300-wide window give Left = 1570). A second click closes it
        /// and drops the reference.
        /// </summary>
        private void ImgShowSketch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sketchWindow == null || !sketchWindow.IsLoaded)
            {
                sketchWindow = new SketchWindow();
                sketchWindow.Owner = Application.Current.MainWindow;
                sketchWindow.AttachDesigner(this);
                sketchWindow.Left = SystemParameters.WorkArea.Width - sketchWindow.Width - 50;
                sketchWindow.Top = SystemParameters.WorkArea.Height - sketchWindow.Height - 50;
                sketchWindow.Show();
            }
            else
            {
                sketchWindow.Close();
                sketchWindow = null;
            }
        }

        private void DesignControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
