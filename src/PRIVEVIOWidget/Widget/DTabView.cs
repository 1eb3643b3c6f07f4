/*
 * A designer tab control whose tabs are DTabViewItem objects held in LogicChildItems, which is
 * also its ItemsSource. The content of every tab is drawn on one shared Canvas, Container, taken
 * from the template part PART_ContentPanel. Children that arrive before the template is applied
 * wait in tempSavedTab until OnApplyTemplate. When the selected tab changes, the old tab's
 * children are taken off Container and the new tab's children are put on it, so only the selected
 * tab's content is shown. A DTabViewItem keeps its own logical children and places them visually
 * only while it is selected. Its IndexX and IndexY are bound two-way to idx and idy of its data
 * and copied into a shared TabItemIndex.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    ///////////////////////////////////////////////////////////////////////////

    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(DTabViewItem))]
    public class DTabView : TabControl, IDesignerItem, ITreeNodeProvider, IActualContainer, ISelector, INotifyPropertyChanged
    {
        public new event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public IDesignerItem LogicParentItem { get; set; }

        public double ActualX { get; set; }
        public double ActualY { get; set; }
        public WidgetTreeNode LogicTreeNode { get; set; }

        /// <summary>
        /// Doubles as ItemsSource, so each DTabViewItem added here becomes a tab.
        /// IsItemItsOwnContainerOverride makes the item itself the container, so no wrapper is
        /// created for it.
        /// </summary>
        public ObservableCollection<IDesignerItem> LogicChildItems { get; set; } = new ObservableCollection<IDesignerItem>();
        /// <summary>
        /// Holds the same TabItemIndex instances as each tab's IndexXY. Remove in RemoveChildItem
        /// therefore matches them by reference.
        /// </summary>
        public ObservableCollection<TabItemIndex> TabItemIndexCollection { get; set; } = new ObservableCollection<TabItemIndex>();
        /// <summary>
        /// True makes this view an actual container. SafeAddItems and
        /// DTabViewItem.FindActualContainer read this flag when they decide which element holds
        /// visual children.
        /// </summary>
        public bool IsActualContainer { get; set; } = true;
        
        /// <summary>
        /// IsSelectable defaults to true; IsControlSelected and CurrentTab have no metadata, so
        /// they default to false and null.
        /// </summary>
        public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(DTabView), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty IsControlSelectedProperty = DependencyProperty.Register("IsControlSelected", typeof(bool), typeof(DTabView));
        public static readonly DependencyProperty CurrentTabProperty = DependencyProperty.Register("CurrentTab", typeof(object), typeof(DTabView));


        public new bool IsSelectable
        {
            get
            {
                return (bool)GetValue(IsSelectableProperty);
            }
            set
            {
                SetValue(IsSelectableProperty, value);
            }
        }

        public new bool IsControlSelected
        {
            get
            {
                return (bool)GetValue(IsControlSelectedProperty);
            }
            set
            {
                // A request for true is stored only when IsSelectable is set; any other request
                // stores false. NotifyDControlSelected runs on every accepted true, even when the
                // value was already true. Calling SetValue directly skips both this check and the
                // notification.
                if (IsSelectable && value)
                {
                    SetValue(IsControlSelectedProperty, true);
                    Operation.DControlAction.NotifyDControlSelected(this, null);
                }
                else
                {
                    SetValue(IsControlSelectedProperty, false);
                }
            }
        }

        public object CurrentTab
        {
            get
            {
                // OnSelectionChanged sets this from SelectedItem. The getter casts to
                // DTabViewItem, so the stored value is expected to be a tab or null.
                return (DTabViewItem)GetValue(CurrentTabProperty);
            }
            set
            {
                SetValue(CurrentTabProperty, value);
            }
        }

        // Container stores other UI element including tabs.
        public Canvas Container { get; set; }

        // Saves the precreated tabs not attached into Container.
        private List<IDesignerItem> tempSavedTab = new List<IDesignerItem>();
        /// <summary>
        /// Binding ItemsSource to LogicChildItems makes the tab strip follow that collection as it
        /// changes.
        /// </summary>
        public DTabView()
        {
            ItemsSource = LogicChildItems;
        }

        public DTabView(bool isCodeGenerated)
        {
            ItemsSource = LogicChildItems;
        }

        public void AttachDataContext(object data)
        {
            // DataContext is always assigned; only a DTabViewData also gets
            // SetBackgroudTrigger(true).
            DataContext = data;
            (DataContext as Model.DTabViewData)?.SetBackgroudTrigger(true);
        }

        static DTabView()
        {
            // Makes the theme style keyed on DTabView apply. OnApplyTemplate looks for
            // PART_ContentPanel in that template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DTabView), new FrameworkPropertyMetadata(typeof(DTabView)));
        }

        public int GetTabNumber()
        {
            return LogicChildItems.Count();
        }

        public void SetSelectedItem(DTabViewItem item)
        {
            // IndexOf returns -1 for an item that is not one of these tabs. This sets
            // SelectedIndex to -1, which leaves the control with no selection.
            SelectedIndex = LogicChildItems.IndexOf(item);
        }

        public DTabViewItem GetSelectedItem()
        {
            // With no selection, SelectedIndex is -1, so this returns null instead of indexing.
            if (SelectedIndex < 0 || SelectedIndex >= LogicChildItems.Count)
            {
                return null;
            }
            return (DTabViewItem)LogicChildItems[SelectedIndex];
        }

        /// <summary>
        /// Linear scan over the tabs in order. For tabs whose data holds (0,0) and (1,0), a query
        /// of (1,0) returns 1. The scan stops with -1 at the first tab whose DataContext is not a
        /// DTabViewItemData, even if a later tab would match.
        /// </summary>
        public int GetTabIndexBtIdxIdy(int idx, int idy)
        {
            int index = 0;
            foreach (object obj in ItemsSource)
            {
                var item = (DTabViewItem)obj;
                Model.DTabViewItemData data = item.DataContext as Model.DTabViewItemData;
                if (data == null)
                {
                    return -1;
                }
                if (data.idx == idx && data.idy == idy)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        
        /// <summary>
        /// Links a tab logically and records its IndexXY. The return value is Count - 1, the
        /// position of the last tab.
        /// </summary>
        public int AddTab(DTabViewItem tab)
        {
            LogicChildItems.SafeAdd(tab);
            TabItemIndexCollection.Add(tab.IndexXY);
            tab.LogicParentItem = this;
            return LogicChildItems.Count - 1;
        }

        public void AddChildItem(IDesignerItem child)
        {
            // Tabs are recorded in both collections and become tabs of this view. Any other child
            // is placed visually on Container and is not put into LogicChildItems.
            if (child is DTabViewItem)
            {
                child.LogicParentItem = this;
                LogicChildItems.SafeAdd(child);
                TabItemIndexCollection.Add((child as DTabViewItem).IndexXY);
                DTabViewItem childItem = child as DTabViewItem;
                int child_idx = LogicChildItems.IndexOf(childItem);
                if (child_idx < 0)
                {
                    AddTab(child as DTabViewItem);
                }
            }
            else
            {
                if (Container == null)
                {
                    // DTabViewItem's container has not created yet, it can be null when this tab view is not selected.
                    tempSavedTab.Add(child);
                    return;
                }
                // Children that are not tabs must be UIElements, because they become Canvas
                // children.
                UIElement element = (UIElement)child;
                SafeAdd(element);
            }
        }

        public void RemoveChildItem(IDesignerItem child)
        {
            if (child is DTabViewItem)
            {
                LogicChildItems.Remove(child);
                TabItemIndexCollection.Remove((child as DTabViewItem).IndexXY);
                // After a tab is removed, selection always returns to the first tab, whichever tab
                // was selected before. Setting IsControlSelected on it runs
                // IsControlSelectedChanged, which reselects it through SetSelectedItem and raises
                // NotifyDControlSelected.
                SelectedIndex = 0;
                if (SelectedItem != null)
                {
                    ((DTabViewItem)SelectedItem).IsControlSelected = true;
                }
                child.LogicParentItem = null;
                LogicChildItems.Remove(child);
            }
            else if (child is UIElement)
            {
                if (Container != null)
                {
                    // Container is null until the template is applied; in that case only the
                    // buffered list is updated.
                    int index = Container.Children.IndexOf((UIElement)child);
                    if (index >= 0)
                    {
                        Container.Children.RemoveAt(index);
                    }
                }
                // A child still waiting for the template leaves the buffered list too.
                tempSavedTab.Remove(child);
                // Descendants were flattened onto the same Container by SafeAddItems, so they are
                // removed with the child, from Container or from the buffered list.
                RemoveChildItems(child.LogicChildItems);
            }
        }

        public int GetMaxZIndex()
        {
            // Delegates to the shared extension, passing DContainer as this control's type.
            return IDesignerItemExtension.GetMaxZIndex<DTabView>(this, DControlType.DContainer);
        }

        /// <summary>
        /// Walks the subtree depth first, removing each item from Container and from the buffered
        /// list. Items already absent from either place are passed over without error.
        /// </summary>
        private void RemoveChildItems(ObservableCollection<IDesignerItem> items)
        {
            foreach (var item in items)
            {
                Container?.Children.Remove((UIElement)item);
                tempSavedTab.Remove(item);
                RemoveChildItems(item.LogicChildItems);
            }
        }

        #region Selection
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Container is resolved only once. If PART_ContentPanel is missing or is not a
            // DScreen, the as cast leaves it null.
            if (Container == null)
            {
                this.Container = this.GetTemplateChild("PART_ContentPanel") as DScreen;
                if (tempSavedTab.Count > 0)
                {
                    // Buffered children are added in the order they arrived. Clear runs
                    // afterwards, so none of them is added twice by a later call.
                    for (int i = 0; i < tempSavedTab.Count; ++i)
                    {
                        SafeAdd((UIElement)tempSavedTab[i]);
                    }
                }
                tempSavedTab.Clear();
            }
        }

        /// <summary>
        /// Save current selected tab's children, then remove current selected tab's children from designer.
        /// Then add new selected tab's children to the designer.
        /// </summary>
        private object oldSelectedItem;
        /// <summary>
        /// The first selection change only records the tab, because its children were added
        /// directly; from then on the old tab's children are taken off Container and the new tab's
        /// children are put on it. RemoveChildItem with a non-tab child only changes Container and
        /// the buffered list, so enumerating tab.LogicChildItems here does not modify it.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // The base call runs first, so SelectionChanged handlers fire before the content on
            // Container is swapped.
            base.OnSelectionChanged(e);
            // When this tab view was initialized, oldSelectedItem is null.
            // So we need to save the new created tab reference, it will be used in next execution.
            if (oldSelectedItem != null)
            {
                if (oldSelectedItem is DTabViewItem tab)
                {
                    foreach (var child in tab.LogicChildItems)
                    {
                        RemoveChildItem(child);
                    }
                }
                if (this.SelectedItem is DTabViewItem selectedTab)
                {
                    // The new tab's children are flattened onto Container; see SafeAddItems.
                    SafeAddItems(selectedTab.LogicChildItems);
                }
            }
            // Remembering the current tab lets the next call know which children to take off.
            oldSelectedItem = this.SelectedItem;
            CurrentTab = this.SelectedItem;
        }

        /// <summary>
        /// Each child is put on Container. A child that is not an actual container also has its own
        /// children added here. If a tab holds group G with button B, both G and B are added when G
        /// is not an actual container; only G is added when it is.
        /// </summary>
        private void SafeAddItems(ObservableCollection<IDesignerItem> items)
        {
            foreach (var child in items)
            {
                SafeAdd(child as UIElement);
                if (!child.IsActualContainer)
                {
                    SafeAddItems(child.LogicChildItems);
                }
            }
        }

        #endregion
        
        // Resize the background image according to the model.
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Pushes the rendered size into the model as uint, which drops the fraction: a width
            // of 120.7 is sent as 120.
            if (this.DataContext is Model.DTabViewData)
            {
                (this.DataContext as Model.DTabViewData).UpdateSize((uint)this.ActualWidth, (uint)this.ActualHeight);
            }
        }

        // Let the child canvas handle this event for adding to selection.
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Selection is handled only when the visual parent is a DScreen. With Ctrl or Shift
            // held, a click toggles this view in or out of the selection. A plain click only adds
            // it if it is not already selected.
            base.OnPreviewMouseDown(e);
            DScreen screen = VisualTreeHelper.GetParent(this) as DScreen;
            if (screen != null)
            {
                // CTRL/SHIFT handling before user pressed down on the item, basically keep the original selection
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None)
                {
                    if (IsControlSelected)
                    {
                        screen.RemoveFromSelection(this);
                    }
                    else
                    {
                        // Add the control to pre selection
                        screen.AddToSelection(this);
                    }
                }
                else
                {
                    if (!IsControlSelected)
                    {
                        // Add the control to pre selection
                        screen.AddToSelection(this);
                    }
                }
                Focus();
            }
            // Leaving the event unhandled lets it continue to the tab headers and the canvas
            // beneath.
            e.Handled = false;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A DTabViewItem in ItemsSource is used directly as its tab. Any other item is wrapped
            // in the DTabViewItem made by GetContainerForItemOverride.
            return item is DTabViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Generated wrappers are named "canvas" and accept drops.
            return new DTabViewItem()
            {
                Name = "canvas",
                AllowDrop = true
            };
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Precondition: Container is non-null. An element is added only if it is not already on
        /// Container, so repeated flushes and selection swaps never add the same element twice.
        /// </summary>
        private void SafeAdd(UIElement element)
        {
            if (Container.Children.IndexOf(element) < 0)
            {
                Container.Children.Add(element);
            }
        }
    }

    /// <summary>
    /// An observable (IndexX, IndexY) pair for a tab. PropertyChanged is raised on every set, even
    /// when the value is unchanged.
    /// </summary>
    public class TabItemIndex : INotifyPropertyChanged
    {
        private int indexX;
        private int indexY;
        public int IndexX
        {
            get
            {
                return indexX;
            }
            set
            {
                indexX = value;
                RaisePropertyChanged("IndexX");
            }
        }
        public int IndexY
        {
            get
            {
                return indexY;
            }
            set
            {
                indexY = value;
                RaisePropertyChanged("IndexY");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class DTabViewItem : TabItem, IDesignerItem, ITreeNodeProvider
    {
        /// <summary>
        /// Both indexes default to 0. Their change callbacks copy each new value into IndexXY, so
        /// the pair in the parent's TabItemIndexCollection stays current.
        /// </summary>
        public static readonly DependencyProperty IndexXProperty = DependencyProperty.Register("IndexX", typeof(int), typeof(DTabViewItem), new FrameworkPropertyMetadata(0, OnIndexXChanged));
        public static readonly DependencyProperty IndexYProperty = DependencyProperty.Register("IndexY", typeof(int), typeof(DTabViewItem), new FrameworkPropertyMetadata(0, OnIndexYChanged));
        public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(DTabViewItem), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// The change callback runs only when the stored value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsControlSelectedProperty = DependencyProperty.Register("IsControlSelected", typeof(bool), typeof(DTabViewItem), new FrameworkPropertyMetadata(false, IsControlSelectedChanged));

        public int IndexX
        {
            get
            {
                return (int)GetValue(IndexXProperty);
            }
            set
            {
                SetValue(IndexXProperty, value);
            }
        }

        public int IndexY
        {
            get
            {
                return (int)GetValue(IndexYProperty);
            }
            set
            {
                SetValue(IndexYProperty, value);
            }
        }

        public bool IsSelectable
        {
            get
            {
                return (bool)GetValue(IsSelectableProperty);
            }
            set
            {
                SetValue(IsSelectableProperty, value);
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
                // Same gating as DTabView.IsControlSelected. Here the notification comes from
                // IsControlSelectedChanged, so setting true twice in a row notifies only once.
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

        public IDesignerItem LogicParentItem { get; set; }

        public double ActualX { get; set; }
        public double ActualY { get; set; }
        /// <summary>
        /// Defaults to false, so a tab is not an actual container. DTabViewItem.FindActualContainer
        /// walks past it to an ancestor.
        /// </summary>
        public bool IsActualContainer { get; set; }
        public WidgetTreeNode LogicTreeNode { get; set; }


        public ObservableCollection<IDesignerItem> LogicChildItems { get; set; } = new ObservableCollection<IDesignerItem>();
        /// <summary>
        /// One instance per tab for its whole life. AddTab stores this same reference in the
        /// parent's TabItemIndexCollection.
        /// </summary>
        public TabItemIndex IndexXY { get; set; } = new TabItemIndex();

        /// <summary>
        /// Assumes d is a DTabViewItem, which holds because the property is registered on this
        /// type.
        /// </summary>
        private static void OnIndexXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DTabViewItem).IndexXY.IndexX = (int)e.NewValue;
        }

        private static void OnIndexYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DTabViewItem).IndexXY.IndexY = (int)e.NewValue;
        }

        /// <summary>
        /// On becoming true, the parent tab view selects this tab and then the designer is
        /// notified. Becoming false only stores the value.
        /// </summary>
        private static void IsControlSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetTabViewSelectedIndex(d, e);
            if ((bool)e.NewValue)
            {
                Operation.DControlAction.NotifyDControlSelected(d, null);
            }
        }

        public bool HasChildSelected
        {
            get
            {
                return (bool)GetValue(HasChildSelectedProperty);
            }
            // Only this CLR setter also sets TabItem.IsSelected. A binding or direct SetValue on
            // HasChildSelectedProperty runs only HasChildSelectedChanged.
            set
            {
                SetValue(HasChildSelectedProperty, value);
                IsSelected = value;
            }
        }

        public static readonly DependencyProperty HasChildSelectedProperty = DependencyProperty.Register("HasChildSelected", typeof(bool), typeof(DTabViewItem), new FrameworkPropertyMetadata(false, HasChildSelectedChanged));

        private static void HasChildSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetTabViewSelectedIndex(d, e);
        }

        public new event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Acts only on a change to true, and only when LogicParentItem is a DTabView. AddTab and
        /// DTabView.AddChildItem set that parent.
        /// </summary>
        private static void SetTabViewSelectedIndex(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IDesignerItem child = d as IDesignerItem;
            if (child == null)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                DTabView tabview = child.LogicParentItem as DTabView;
                if (tabview != null)
                {
                    tabview.SetSelectedItem((DTabViewItem)d);
                }
            }
        }

        static DTabViewItem()
        {
            // Makes the theme style keyed on DTabViewItem apply.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DTabViewItem), new FrameworkPropertyMetadata(typeof(DTabViewItem)));
        }

        public DTabViewItem()
        {
        }

        public void AttachDataContext(object data)
        {
            this.DataContext = data;
            (this.DataContext as Model.DTabViewItemData)?.SetBackgroudTrigger(true);
            // Two-way bindings keep IndexX and IndexY in step with idx and idy on the data. A
            // change on either side reaches IndexXY through the change callbacks.
            // GetTabIndexBtIdxIdy later reads the same idx and idy.
            Binding indexXBind = new Binding();
            indexXBind.Path = new PropertyPath("idx");
            indexXBind.Mode = BindingMode.TwoWay;
            indexXBind.Source = data;
            this.SetBinding(DTabViewItem.IndexXProperty, indexXBind);

            Binding indexYBind = new Binding();
            indexYBind.Path = new PropertyPath("idy");
            indexYBind.Mode = BindingMode.TwoWay;
            indexYBind.Source = data;
            this.SetBinding(DTabViewItem.IndexYProperty, indexYBind);
        }

        public int GetMaxZIndex()
        {
            // Delegates to the shared extension, passing DItem as this control's type.
            return IDesignerItemExtension.GetMaxZIndex<DTabViewItem>(this,
                DControlType.DItem);
        }

        public void AddChildItem(IDesignerItem child)
        {
            //Logical relationship
            if (child.LogicParentItem == null)
            {
                // A logical parent is assigned only to a child that has none, so a child already
                // owned elsewhere keeps its parent.
                child.LogicParentItem = this;
                LogicChildItems.Add(child);
            }

            // While this tab is not selected, the child waits in LogicChildItems.
            // DTabView.OnSelectionChanged places it through SafeAddItems once this tab is
            // selected.
            if (!IsSelected)
            {
                return;
            }

            //Visual relationship
            IDesignerItem container = IDesignerItemExtension.FindActualContainer(child);
            // The actual container does the visual placement. For a DTabView this puts a child
            // that is not a tab onto Container.
            container.AddChildItem(child);
            // In case of any children of the model node.
            AddChildrenToContainer(child, child.LogicChildItems, IsSelected);
        }

        // add actual children into visual parent
        private void AddChildrenToContainer(IDesignerItem logicParent, ObservableCollection<IDesignerItem> children, bool isActualAdd)
        {
            // An empty list leaves everything unchanged.
            if (children.Count == 0)
            {
                return;
            }
            // All (container, child) pairs are gathered before any AddChildItem call. The second
            // loop therefore runs without enumerating children during those calls.
            var childrenContainers = new List<System.Tuple<IDesignerItem, IDesignerItem>>();
            foreach (var child in children)
            {
                //Logical relationship
                if (child.LogicParentItem == null)
                {
                    child.LogicParentItem = logicParent;
                    logicParent.LogicChildItems.SafeAdd(child);
                }

                //Visual relationship
                IDesignerItem container = IDesignerItemExtension.FindActualContainer(child);
                childrenContainers.Add(new Tuple<IDesignerItem, IDesignerItem>(container, child));
            }
            foreach (var childContaier in childrenContainers)
            {
                childContaier.Item1.AddChildItem(childContaier.Item2);
            }
        }

        /// <summary>
        /// While selected, the child's direct children are taken off their containers first, then
        /// the child itself. The logical link is cut whether or not the tab is selected.
        /// </summary>
        public void RemoveChildItem(IDesignerItem child)
        {
            if (IsSelected)
            {
                RemoveChildrenFromContaier(child.LogicChildItems);
                IDesignerItem container = IDesignerItemExtension.FindActualContainer(child);
                container.RemoveChildItem(child);
            }

            child.LogicParentItem = null;
            LogicChildItems.Remove(child);
        }

        private void RemoveChildrenFromContaier(ObservableCollection<IDesignerItem> children)
        {
            // Only direct children are examined here. Deeper levels depend on what each
            // container's RemoveChildItem does.
            var childrenContainers = new List<System.Tuple<IDesignerItem, IDesignerItem>>();
            foreach (var child in children)
            {
                IDesignerItem container = IDesignerItemExtension.FindActualContainer(child);
                // Don't remove items from normal container.
                if (!(container is DNormalContainer))
                    childrenContainers.Add(new Tuple<IDesignerItem, IDesignerItem>(container, child));
            }
            foreach (var childContainer in childrenContainers)
            {
                childContainer.Item1.RemoveChildItem(childContainer.Item2);
            }
        }

        /// <summary>
        /// Climbs LogicTreeNode parents until a provider has IsActualContainer set. For a button in
        /// a non-container group inside a tab of a DTabView, the group and the tab are skipped and
        /// the DTabView is returned. Every node on the way needs a ParentNode whose
        /// TreeNodeProvider is an IDesignerItem.
        /// </summary>
        protected IDesignerItem FindActualContainer(IDesignerItem item)
        {
            WidgetTreeNode parentNode = item.LogicTreeNode.ParentNode;
            // Check if the parent node is a actual container.
            if (((IDesignerItem)parentNode.TreeNodeProvider).IsActualContainer)
            {
                return (IDesignerItem)parentNode.TreeNodeProvider;
            }
            else
            {
                // Or find the actual container of the parent node's provider.
                return FindActualContainer((IDesignerItem)parentNode.TreeNodeProvider);
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////
}
