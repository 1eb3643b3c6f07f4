/*
 * DScreen is a WPF canvas that acts as the top of the designer hierarchy. It keeps designer items
 * both as logical children in LogicChildItems and as visual Children, and routes each nested
 * descendant to its parent item, or, when that parent is not an actual container, to the item
 * above it in the widget tree. It tracks the current selection in CurrentSelection, and
 * AddToSelection, RemoveFromSelection and clicks on the empty canvas keep each item's
 * IsControlSelected flag in step with that list. A drop of a DragObject builds a data object and a
 * widget for the dragged WidgetType, sizes it and places it inside the screen bounds, and then
 * reports it through DControlAction.NotifyDControlCreated.
 */
using SolriTor.Operation;
using SolriTor.PRIVEVIOWidget.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    /// <summary>
    /// IsActualContainer starts as true, so items whose parent is this screen are placed directly
    /// in its Children.
    /// </summary>
    public class DScreen : Canvas, IDesignerItem, ITreeNodeProvider, INotifyPropertyChanged
    {
        #region IDesignerItem Members
        public IDesignerItem LogicParentItem { get; set; }
        public double ActualX { get; set; }
        public double ActualY { get; set; }
        /// <summary>
        /// Holds the logical children whose LogicParentItem was null when AddChildItem adopted
        /// them; items that already had a parent are placed visually but are not listed here.
        /// </summary>
        public ObservableCollection<IDesignerItem> LogicChildItems { get; set; } = new ObservableCollection<IDesignerItem>();
        public WidgetTreeNode LogicTreeNode { get; set; }

        private bool isSelctable = true;
        /// <summary>
        /// Only raises PropertyChanged; unlike DesignerItem, making the screen unselectable does
        /// not clear IsControlSelected, but OnDrop then refuses every drop.
        /// </summary>
        public bool IsSelectable
        {
            get { return isSelctable; }
            set
            {
                isSelctable = value;
                RaisePropertyChanged("IsSelectable");
            }
        }

        public bool IsControlSelected
        {
            get
            {
                return (bool)GetValue(IsControlSelectedProperty);
            }
            set
            {
                // Assigning true takes effect only while IsSelectable holds; any other assignment
                // stores false.
                if (IsSelectable && value)
                {
                    SetValue(IsControlSelectedProperty, true);
                    // The selection notice is sent only when Tag holds a DScreen, and only on
                    // selecting, not on deselecting.
                    if (this.Tag is DScreen)
                    {
                        DControlAction.NotifyDControlSelected(this, null);
                    }
                }
                else
                {
                    SetValue(IsControlSelectedProperty, false);
                }
            }
        }
        public bool IsActualContainer { get; set; } = true;

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        
        /// <summary>
        /// Registered without a change callback, so the IsControlSelected setter sends any
        /// notification itself.
        /// </summary>
        public static readonly DependencyProperty IsControlSelectedProperty =
            DependencyProperty.Register("IsControlSelected", typeof(bool), typeof(DScreen), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The metadata default is one collection object, so every DScreen that never assigns
        /// CurrentSelection reads and edits that same shared list.
        /// </summary>
        private static readonly DependencyProperty CurrentSelectionProperty =
           DependencyProperty.Register("CurrentSelection", typeof(ObservableCollection<Object>), typeof(DScreen), new FrameworkPropertyMetadata(new ObservableCollection<Object>()));
        public ObservableCollection<Object> CurrentSelection
        {
            get { return (ObservableCollection<Object>)GetValue(CurrentSelectionProperty); }
            set { SetValue(CurrentSelectionProperty, value); }
        }

        public DScreen()
        { }

        /// <summary>
        /// Any object becomes the DataContext; only a DScreenData also gets
        /// SetBackgroudTrigger(true), and other types, including null, pass through without error.
        /// </summary>
        public void AttachDataContext(object data)
        {
            this.DataContext = data;
            
            DScreenData screenData = this.DataContext as DScreenData;
            screenData?.SetBackgroudTrigger(true);
        }
        #region method

        /// <summary>
        /// An orphan child is adopted into LogicChildItems, while a child that already has a parent
        /// keeps it. UIElement children are then shown on this canvas and their descendants are
        /// routed depth-first; non-UIElement children are recorded only logically.
        /// </summary>
        public void AddChildItem(IDesignerItem child)
        {
            if (child.LogicParentItem == null)
            {
                child.LogicParentItem = this;
                LogicChildItems.Add(child);
            }
            if (child is UIElement)
            {
                SafeAdd(child as UIElement);
                AddChildrenToContainer(child, child.LogicChildItems);
            }
        }

        /// <summary>
        /// Takes the child and, recursively, every logical descendant out of Children, but detaches
        /// only the child itself; descendants keep their LogicParentItem links. Non-UIElement
        /// children are left untouched.
        /// </summary>
        public void RemoveChildItem(IDesignerItem child)
        {
            if (child is UIElement)
            {
                Children.Remove(child as UIElement);
                RemoveChildItems(child.LogicChildItems);
                LogicChildItems.Remove(child);
                child.LogicParentItem = null;
            }
        }

        public int GetMaxZIndex()
        {
            // Delegates to a GetMaxZIndex overload with the canvas control type.
            return this.GetMaxZIndex(DControlType.DCanvas);
        }

        /// <summary>
        /// Depth-first: each child is first placed using generalItem as the candidate container,
        /// then its own children recurse with that child as their candidate.
        /// </summary>
        private void AddChildrenToContainer(IDesignerItem generalItem, ObservableCollection<IDesignerItem> items)
        {
            foreach (var child in items)
            {
                AddChildToContainer(generalItem, child);
                AddChildrenToContainer(child, child.LogicChildItems);
            }
        }

        /// <summary>
        /// Adopts an orphan child under generalItem, then hands it to generalItem when that is an
        /// actual container, otherwise to the item that owns the parent node of generalItem's tree
        /// node.
        /// </summary>
        private void AddChildToContainer(IDesignerItem generalItem, IDesignerItem child)
        {
            if (child.LogicParentItem == null)
            {
                //find child's parent and add to child's parent items container
                child.LogicParentItem = generalItem;
                generalItem.LogicChildItems.SafeAdd(child);
            }

            if (generalItem.IsActualContainer)
            {
                generalItem.AddChildItem(child);
            }
            else
            {
                // is not actual container, so add to it's parent container
                IDesignerItem parent = (IDesignerItem)generalItem.LogicTreeNode.ParentNode.TreeNodeProvider;
                if (parent != null)
                {
                    parent.AddChildItem(child);
                }
            }
        }

        private void RemoveChildItems(ObservableCollection<IDesignerItem> items)
        {
            foreach (var child in items)
            {
                Children.Remove(child as UIElement);
                RemoveChildItems(child.LogicChildItems);
            }
        }

        /// <summary>
        /// Adding an element that already sits in this panel's Children throws, so the index check
        /// makes repeated AddChildItem calls for the same element harmless.
        /// </summary>
        private void SafeAdd(UIElement element)
        {
            if (Children.IndexOf(element) < 0)
            {
                Children.Add(element);
            }
        }

        /// <summary>
        /// Replaces rather than extends the selection: after the call it holds at most one item. A
        /// DTabView with a selected tab page selects that DTabViewItem instead of itself; a
        /// non-IDesignerItem argument just empties the selection.
        /// </summary>
        public void AddToSelection(object obj)
        {
            ClearSelection();
            if (obj is IDesignerItem)
            {
                IDesignerItem item = obj as IDesignerItem;
                if (item is DTabView)
                {
                    DTabView dTabView = obj as DTabView;
                    DTabViewItem dTabViewItem = dTabView.SelectedItem as DTabViewItem;
                    if (dTabViewItem != null)
                    {
                        dTabViewItem.IsControlSelected = true;
                        SafeAddCurrentSelection(dTabViewItem);
                    }
                    else
                    {
                        dTabView.IsControlSelected = true;
                        SafeAddCurrentSelection(dTabView);
                    }
                }
                else
                {
                    item.IsControlSelected = true;
                    SafeAddCurrentSelection(item);
                }
            }
            // The rebuilt data collection is returned but not kept here.
            UpdateSelectedItemData();
        }

        private void SafeAddCurrentSelection(object obj)
        {
            // Keeps each object in CurrentSelection at most once.
            if (CurrentSelection.IndexOf(obj) < 0)
            {
                CurrentSelection.Add(obj);
            }
        }

        /// <summary>
        /// Arguments that are not IDesignerItem leave the selection unchanged apart from the data
        /// rebuild.
        /// </summary>
        public void RemoveFromSelection(object obj)
        {
            if (obj is IDesignerItem)
            {
                IDesignerItem item = obj as IDesignerItem;
                item.IsControlSelected = false;
                CurrentSelection.Remove(item);
            }
            UpdateSelectedItemData();
        }

        private void ClearSelection()
        {
            // CurrentSelection is a settable dependency property and may hold null, in which case
            // there is nothing to clear.
            if (CurrentSelection == null)
            {
                return;
            }
            // Flags are cleared before the list so no item stays marked as selected after it
            // leaves CurrentSelection.
            for (int i = 0; i < CurrentSelection.Count; i++)
            {
                if (CurrentSelection[i] is IDesignerItem)
                {
                    ((IDesignerItem)CurrentSelection[i]).IsControlSelected = false;
                }
            }
            CurrentSelection.Clear();
        }
        #endregion

        #region event handler

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Adds nothing to the base behaviour.
            base.OnPreviewMouseDown(e);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Only a left press reacts. When the press lands on the bare canvas (Source is the
            // screen), every direct child that is an IDesignerItem is deselected and the event is
            // marked handled; presses bubbling up from a child skip that step but still refresh
            // the data and send the notice.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.Source == this)
                {
                    for (int i = 0; i < Children.Count; i++)
                    {
                        IDesignerItem item = this.Children[i] as IDesignerItem;
                        if (item != null)
                        {
                            item.IsControlSelected = false;
                            RemoveFromSelection(item);
                        }
                    }
                    e.Handled = true;
                }
                UpdateSelectedItemData();
                if (this.Tag is DScreen)
                {
                    DControlAction.NotifyDControlSelected(this, null);
                }
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            // A locked screen swallows the drop, so it creates nothing and does not propagate
            // further.
            if (!IsSelectable)
            {
                e.Handled = true;
                return;
            }

            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (dragObject != null)
            {
                String type = dragObject.TypeString;
                // Enum.Parse throws on a TypeString that names no WidgetType; a parsed type
                // without a case below leaves args null, which is still passed to
                // NotifyDControlCreated.
                WidgetType widgetType = (WidgetType)Enum.Parse(typeof(WidgetType), type);
                Point dropPosition = e.GetPosition(this);
                // The conversion to uint drops the fraction, so a desired width of 80.7 becomes
                // 80.
                uint width = (uint)dragObject.DesiredSize?.Width;
                uint height = (uint)dragObject.DesiredSize?.Height;

                DControlEventArgs args = null;
                switch (widgetType)
                {
                    case WidgetType.Text:
                        {
                            DTextData data = new DTextData() { text = "Text"};
                            InitSizableItemData(data, width, height, dragObject, dropPosition);
                            DText item = new DText();
                            item.AttachDataContext(data);
                            // Only the text widget gets a one-pixel border.
                            item.BorderThickness = new Thickness(1.0);
                            // Tag is passed as the parent; CreateDControlEventArgs redirects a
                            // DTabView parent to its selected page.
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;

                    case WidgetType.Button:
                        {
                            DButtonData data = new DButtonData() { text = "Button" };
                            InitSizableItemData(data, width, height, dragObject, dropPosition);
                            DButton item = new DButton();
                            item.AttachDataContext(data);
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;

                    case WidgetType.Image:
                        {
                            DImageData data = new DImageData();
                            InitSizableItemData(data, width, height, dragObject, dropPosition);
                            DImage item = new DImage();
                            item.AttachDataContext(data);
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;

                    case WidgetType.TabView:
                        {
                            // A tab view needs this screen to have a tree node, otherwise the drop
                            // is swallowed. Unlike the other types, it gets no drop position or
                            // drag size, and it is added to the screen through AddChildItem before
                            // the creation notice.
                            if (LogicTreeNode == null)
                            {
                                e.Handled = true;
                                return;
                            }
                            DTabViewData data = new DTabViewData();
                            DTabView item = new DTabView();
                            item.Background = new SolidColorBrush(Colors.AliceBlue); 
                            item.AttachDataContext(data);
                            this.AddChildItem(item);
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;

                    case WidgetType.Page:
                        {
                            DPageData data = new DPageData();
                            InitSizableItemData(data, width, height, dragObject, dropPosition);
                            DPage item = new DPage();
                            item.AttachDataContext(data);
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;

                    case WidgetType.Win :
                        {
                            DWinData data = new DWinData();
                            InitSizableItemData(data, width, height, dragObject, dropPosition);
                            DWin item = new DWin();
                            item.AttachDataContext(data);
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;

                    case WidgetType.SeekBar:
                        {
                            DSeekBarData data = new DSeekBarData();
                            InitSizableItemData(data, width, height, dragObject, dropPosition);
                            DSeekBar item = new DSeekBar();
                            // The seek bar's value is set before the data is attached.
                            item.Value = 4;
                            item.AttachDataContext(data);
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;

                    case WidgetType.ImageSeekBar:
                        {
                            DImageSeekBarData data = new DImageSeekBarData();
                            InitSizableItemData(data, width, height, dragObject, dropPosition);
                            DImageSeekBar item = new DImageSeekBar();
                            item.AttachDataContext(data);
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;

                    case WidgetType.Switch:
                        {
                            DSwitchData data = new DSwitchData();
                            InitSizableItemData(data, width, height, dragObject, dropPosition);
                            DSwitch item = new DSwitch();
                            item.AttachDataContext(data);
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;

                    // The position is clamped and the box takes the drag size like the others, but
                    // the arc's extent comes from the fixed values below; e.g. a clamped position
                    // of (100.6, 40) gives a centre of (125, 65).
                    case WidgetType.Arc:
                        {
                            DArcData data = new DArcData();
                            Point position = DropPosition(dragObject, dropPosition);
                            // Unlike InitSizableItemData, x and y keep their fractional part here;
                            // only the centre is truncated.
                            data.x = position.X;
                            data.y = position.Y;
                            data.w = width;
                            data.h = height;
                            data.centralX = (int)data.x + 25;
                            data.centralY = (int)data.y + 25;
                            data.radius = 50;
                            data.startDegree = 270;
                            data.endDegree = 90;

                            DArc item = new DArc();
                            item.AttachDataContext(data);
                            args = CreateDControlEventArgs(Tag, item);
                        }
                        break;
                }

                //notify dcontrol was created
                DControlAction.NotifyDControlCreated(this, args);
            }

            // Every path ends handled, so drops never bubble past the screen.
            e.Handled = true;
        }

        /// <summary>
        /// When the parent is a DTabView, the event names its selected page as parent so the new
        /// widget lands in the visible tab; any other parent, including null, is passed as it is.
        /// </summary>
        private DControlEventArgs CreateDControlEventArgs(object parent, object child)
        {
            DTabView tabParent = parent as DTabView;
            var controlParent = (tabParent != null) ? tabParent.GetSelectedItem() : parent;
            return new DControlEventArgs(controlParent, child);
        }

        #endregion
        /// <summary>
        /// Width and height come straight from the drag size, while x and y come from DropPosition
        /// truncated to int, e.g. 37.9 becomes 37.
        /// </summary>
        private void InitSizableItemData(SizableItemData data ,uint width, uint height, DragObject dragObject, Point position)
        {
            data.w = width;
            data.h = height;
            //adjust drop position
            Point newPosition = DropPosition(dragObject, position);
            data.x = (int)newPosition.X;
            data.y = (int)newPosition.Y;
        }

        /// <summary>
        /// Centres the dragged box on the pointer and clamps it inside Width and Height. Example
        /// with Width 800 and a drag width of 100: a pointer at 780 is past 750, so X is 700; a
        /// pointer at 400 gives 350; a pointer at 30 gives -20, raised to 0. An unset Width is NaN,
        /// so the first comparison is false and only the lower clamp applies.
        /// </summary>
        private Point DropPosition(DragObject dragObject, Point mouseDownPosition)
        {
            double dropWidth = (double)dragObject.DesiredSize?.Width;
            double dropHeight = (double)dragObject.DesiredSize?.Height;

            Point newPostion = new Point();
            if ((mouseDownPosition.X) > (this.Width - dropWidth / 2))
            {
                newPostion.X = this.Width - dropWidth;
            }
            else
            {
                newPostion.X = Math.Max(0, (mouseDownPosition.X - dropWidth / 2));
            }

            if ((mouseDownPosition.Y) > (this.Height - dropHeight / 2))
            {
                newPostion.Y = (this.Height - dropHeight);
            }
            else
            {
                newPostion.Y = Math.Max(0, (mouseDownPosition.Y - dropHeight / 2));
            }

            return newPostion;
        }

        /// <summary>
        /// Collects the DataContext of entries that are DesignerItem or DTabView and still flagged
        /// as selected; other Control types are skipped, and each DataContext taken must be a
        /// DesignerItemData.
        /// </summary>
        private ObservableCollection<DesignerItemData> UpdateSelectedItemData()
        {
            ObservableCollection<DesignerItemData> dataItems = new ObservableCollection<DesignerItemData>();
            
            foreach (Control item in CurrentSelection)
            {
                if (item is DesignerItem)
                {
                    if (((DesignerItem)item).IsControlSelected)
                    {
                        dataItems.Add((DesignerItemData)item.DataContext);
                    }
                }
                else if (item is DTabView)
                {
                    if (((DTabView)item).IsControlSelected)
                    {
                        dataItems.Add((DesignerItemData)item.DataContext);
                    }
                }
            }
            return dataItems;
        }
    }
}
