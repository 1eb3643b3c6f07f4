/*
 * DesignerItem is the WPF ContentControl base for widgets on the design surface. Its position is
 * copied from Canvas Left and Top into ActualX and ActualY on each render, and every change to
 * those sends a position notice; width and height are two-way bound to the data's w and h. Mouse
 * presses, routed through the parent DScreen, decide selection; arrow keys move a selected item
 * through its data's x and y, and becoming selected sends a notice and marks an enclosing tab
 * page. Edits to the bound data go onto the undo stack, and adding or removing children walks the
 * logical tree up to a real container.
 */
using SolriTor.Operation;
using SolriTor.PRIVEVIOWidget.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    public class DesignerItem : ContentControl, IDesignerItem, ITreeNodeProvider, INotifyPropertyChanged
    {
        protected EventHandler<EventArgs> ActualXYChangedEvent;
        private IDesignerItem logicParentItem;

        /// <summary>
        /// WPF calls this callback only when the value actually changes, so re-rendering at the
        /// same place sends no notice.
        /// </summary>
        public static readonly DependencyProperty ActualXProperty =
            DependencyProperty.Register("ActualX", typeof(double),
            typeof(DesignerItem), new FrameworkPropertyMetadata(0.0, (o, e) =>
            {
                DControlAction.NotifyDControlPositionChanged(o, new DControlPositionChangedEventArgs(o as IDesignerItem));
            }));

        public static readonly DependencyProperty ActualYProperty =
            DependencyProperty.Register("ActualY", typeof(double),
            typeof(DesignerItem), new FrameworkPropertyMetadata(0.0, (o, e) =>
            {
                DControlAction.NotifyDControlPositionChanged(o, new DControlPositionChangedEventArgs(o as IDesignerItem));
            }));

        /// <summary>
        /// The change callback, not the setter, reports selection, so assignments that leave the
        /// value unchanged notify nothing.
        /// </summary>
        public static readonly DependencyProperty IsControlSelectedProperty =
            DependencyProperty.Register("IsControlSelected", typeof(bool),
            typeof(DesignerItem), new FrameworkPropertyMetadata(false,
                new PropertyChangedCallback(IsControlSelectedChanged)));

        /// <summary>
        /// Makes the control look up a theme style keyed by the DesignerItem type; subclasses
        /// inherit this key unless they override it themselves.
        /// </summary>
        static DesignerItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DesignerItem), new FrameworkPropertyMetadata(typeof(DesignerItem)));
        }

        #region ITreeNodeProvider Members

        public WidgetTreeNode LogicTreeNode { get; set; }
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public IDesignerItem LogicParentItem
        {
            get { return logicParentItem; }
            set
            {
                logicParentItem = value;
                RaisePropertyChanged("LogicParentItem");
            }
        }

        #endregion

        #region IDesignerItem Members

        public ObservableCollection<IDesignerItem> LogicChildItems { get; set; } = new ObservableCollection<IDesignerItem>();
        public double ActualX
        {
            get
            {
                return (double)GetValue(ActualXProperty);
            }
            set
            {
                SetValue(ActualXProperty, value);
            }
        }
        public double ActualY
        {
            get
            {
                return (double)GetValue(ActualYProperty);
            }
            set
            {
                SetValue(ActualYProperty, value);
            }
        }
        private bool isSelctable = true;
        /// <summary>
        /// Making an item unselectable (locking it) also deselects it; making it selectable leaves
        /// its selection as it is, so items loaded from the file start unselected.
        /// </summary>
        public bool IsSelectable
        {
            get { return isSelctable; }
            set
            {
                isSelctable = value;
                IsControlSelected = IsControlSelected && value;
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
                // The same gate as on DScreen: true is stored only while IsSelectable holds, and
                // any other assignment stores false.
                if (IsSelectable && value)
                {
                    SetValue(IsControlSelectedProperty, true);
                }
                else
                {
                    SetValue(IsControlSelectedProperty, false);
                }
            }
        }

        /// <summary>
        /// Defaults to false, so AddChildToContainer hands children of a plain item to the item
        /// above it in the widget tree.
        /// </summary>
        public virtual bool IsActualContainer { get; set; }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// data must be a DesignerItemData with x, y, w and h, to which the position and size are
        /// bound. Each call subscribes again, so call it once per data object or every edit is
        /// pushed more than once.
        /// </summary>
        public void AttachDataContext(object data)
        {
            // DataContext is set before the bindings so that w and h resolve against the new data.
            this.DataContext = data;
            DragThumb.ReBinding(this);
            SetBinding(WidthProperty, new Binding("w") { Mode = BindingMode.TwoWay });
            SetBinding(HeightProperty, new Binding("h") { Mode = BindingMode.TwoWay });

            DesignerItemData designerData = this.DataContext as DesignerItemData;
            designerData.SetBackgroudTrigger(true);
            designerData.DPropertyChangedEvent += DesignerData_DPropertyChangedEvent;
        }

        /// <summary>
        /// Records the property's value before the change as one undo entry and marks the document
        /// edited.
        /// </summary>
        private void DesignerData_DPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            Dictionary<string, object> nameValuePairs = new Dictionary<string, object>();
            // One entry, keyed by the changed property name; a DataContext that is not
            // DesignerItemData records null as the value.
            nameValuePairs.Add(e.PropertyName, (this.DataContext as DesignerItemData)?.GetPropertyValue(e.PropertyName));

            DPropertyChangedObject propertyOb = new DPropertyChangedObject()
            {
                Control = this,
                PropertyNameValuePairs = nameValuePairs
            };

            DUndoRedo.Instance.PushToUndoStack(propertyOb, true);
            RecordEditState.Instance.Edit();
        }

        public int GetMaxZIndex()
        {
            // Delegates to a GetMaxZIndex overload with the item control type.
            return this.GetMaxZIndex(DControlType.DItem);
        }

        #region event handler

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The base OnRender is not called. ActualX and ActualY follow Canvas Left and Top only
            // when a render pass runs, and they become NaN while those are unset.
            ActualX = Canvas.GetLeft(this);
            ActualY = Canvas.GetTop(this);
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Only a selected item reacts to arrow keys; other keys and data types other than
            // SizableItemData pass on unhandled.
            if (IsControlSelected == false)
            {
                return;
            }

            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                SizableItemData dData = this.DataContext as SizableItemData;
                if (dData != null)
                {
                    // The stored value is unboxed as double, and each press moves by one unit
                    // through the data object, e.g. x 120 with Left becomes 119, and the bound
                    // position follows.
                    double x = (double)dData.GetPropertyValue("x");
                    double xValue = (e.Key == Key.Left) ? x - 1 : x + 1;

                    dData.SetPropertyValue("x", xValue);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                SizableItemData dData = this.DataContext as SizableItemData;
                if (dData != null)
                {
                    double y = (double)dData.GetPropertyValue("y");
                    double yValue = (e.Key == Key.Up) ? y - 1 : y + 1;

                    dData.SetPropertyValue("y", yValue);
                    e.Handled = true;
                }
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // Only reacts when the visual parent is a DScreen. Shift or Ctrl toggles, but
            // AddToSelection clears first, so toggling an item on replaces the selection; a plain
            // left press selects an unselected item, and pressing an item that is already selected
            // keeps the selection.
            DScreen drawingCanvas = VisualTreeHelper.GetParent(this) as DScreen;
            if (drawingCanvas != null)
            {
                if ((Keyboard.Modifiers & (ModifierKeys.Shift | ModifierKeys.Control)) != ModifierKeys.None)
                {
                    if (IsControlSelected)
                    {
                        drawingCanvas.RemoveFromSelection(this);
                    }
                    else
                    {
                        drawingCanvas.AddToSelection(this);
                    }
                }
                else if (!IsControlSelected)
                {
                    if (Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        drawingCanvas.AddToSelection(this);
                    }
                }
                // Focus is needed so that OnPreviewKeyDown receives the arrow keys.
                this.Focus();
            }
            // Leaves the press unhandled so it still reaches DScreen.OnMouseDown, where a Source
            // other than the screen skips the deselect-all step.
            e.Handled = false;
        }

        private static void IsControlSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true marks the nearest DTabViewItem ancestor and sends the
            // selection notice; deselecting leaves HasChildSelected as it is.
            DTabViewItem tabViewItem = (FindSpecificParent(d as IDesignerItem, typeof(DTabViewItem))) as DTabViewItem;

            if(tabViewItem != null)
            {
                if((bool)e.NewValue)
                    tabViewItem.HasChildSelected = true;
            }

            if ((bool)e.NewValue)
            {
                DControlAction.NotifyDControlSelected(d, null);
            }
        }
        #endregion
        
        #region method

        /// <summary>
        /// Routes the child through AddChildToContainer with this item as the candidate container,
        /// then routes the child's own descendants depth-first.
        /// </summary>
        public virtual void AddChildItem(IDesignerItem child)
        {
            //add child
            AddChildToContainer(this, child);
            //find child's child and add to ui container
            AddChildrenToContainer(child, child.LogicChildItems);
        }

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
                IDesignerItem parent = (IDesignerItem)(generalItem.LogicTreeNode.ParentNode.TreeNodeProvider);
                if (parent != null)
                {
                    parent.AddChildItem(child);
                }
            }
        }

        private void AddChildrenToContainer(IDesignerItem generalItem, ObservableCollection<IDesignerItem> children)
        {
            foreach (var child in children)
            {
                AddChildToContainer(generalItem, child);
                AddChildrenToContainer(child, child.LogicChildItems);
            }
        }

        public virtual void RemoveChildItem(IDesignerItem child)
        {
            // Asks this item's logical parent to remove the child (a DScreen parent drops the
            // child's visuals and their descendants), then detaches the child here; with no
            // parent, only the logical link is cut.
            RemoveChildFromContainer(this, child);
            child.LogicParentItem = null;
            LogicChildItems.Remove(child);
        }

        private void RemoveChildFromContainer(IDesignerItem generalItem, IDesignerItem child)
        {
            IDesignerItem targetItem = generalItem.LogicParentItem;
            if (targetItem != null)
            {
                targetItem.RemoveChildItem(child);
            }
        }

        /// <summary>
        /// Walks up LogicParentItem links and matches the exact type, so subclasses of the type do
        /// not match; it returns null once it passes the root.
        /// </summary>
        private static IDesignerItem FindSpecificParent(IDesignerItem item, Type type)
        {
            IDesignerItem parent = item.LogicParentItem;
            if (parent == null)
                return null;
            if (parent.GetType() == type)
                return parent;
            return FindSpecificParent(parent, type);
        }

        #endregion
    }
}
