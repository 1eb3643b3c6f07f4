/*
 * Draws a set of tabs, each placed by an integer X and Y index, as a grid of radio buttons, and
 * raises a bubbling ClickSketchTab routed event carrying the tab a user clicks. Any change to the
 * TabItems collection, or to a property of a tab in it, goes through LayoutGrid. LayoutGrid
 * recomputes the index bounds, rebuilds the rows and columns, recreates every button and refreshes
 * the warning text. The min and max fields are shared state: UpdateTabViewSketch uses them to
 * shift negative indices into grid cells, and CheckTabIndexOK compares axis tabs against them, so
 * both rely on LayoutGrid having run first. Setting CurrentTab checks the matching button without
 * a rebuild.
 */
using SolriTor.PRIVEVIOWidget.Widget;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolriTor.UserControls
{
    /// <summary>
    /// Interaction logic for SketchTabView.xaml
    /// </summary>
    public partial class SketchTabView : UserControl
    {
        public static readonly DependencyProperty TabItemsProperty = DependencyProperty.Register(
                "TabItems",
                typeof(ObservableCollection<TabItemIndex>), typeof(SketchTabView),
                new FrameworkPropertyMetadata(new ObservableCollection<TabItemIndex>(),
                    (d, e) => {
                        // A changed collection is hooked here; the handler is removed first so the
                        // same collection is never hooked twice. The old collection and its tabs
                        // are unhooked.
                        var tabview = d as SketchTabView;
                        var oldItems = e.OldValue as ObservableCollection<TabItemIndex>;
                        if (oldItems != null)
                        {
                            oldItems.CollectionChanged -= tabview.TabItems_CollectionChanged;
                            foreach (var tab in oldItems)
                                tab.PropertyChanged -= tabview.ContainedElementChanged;
                        }
                        // The default value is a single collection shared by every instance, so
                        // each instance sets its own in the constructor.
                        tabview.TabItems.CollectionChanged -= tabview.TabItems_CollectionChanged;
                        tabview.TabItems.CollectionChanged += tabview.TabItems_CollectionChanged;
                        // Assigning an empty collection, as the constructor does, skips
                        // LayoutGrid, so the grid is not rebuilt until that collection first
                        // changes.
                        if (tabview.TabItems.Count > 0)
                        {
                            foreach (var tab in tabview.TabItems)
                                tab.PropertyChanged += tabview.ContainedElementChanged;
                            tabview.LayoutGrid();
                        }
                    }
                )
            );

        public ObservableCollection<TabItemIndex> TabItems
        {
            get { return (ObservableCollection<TabItemIndex>)GetValue(TabItemsProperty); }
            set { SetValue(TabItemsProperty, value); }
        }
        
        public static readonly DependencyProperty CurrentTabProperty = DependencyProperty.Register(
                "CurrentTab", typeof(TabItemIndex), typeof(SketchTabView),
                new FrameworkPropertyMetadata(null, 
                    (d, e) => {
                        var tabview = d as SketchTabView;
                        var tab = e.NewValue as TabItemIndex;
                        // A null tab selects nothing and leaves any checked button as it is.
                        if(tab != null)
                            tabview.SelectTab(tab.IndexX, tab.IndexY); 
                    }
                )
            );    
        /// <summary>
        /// Get or set the currently selected tab
        /// </summary>
        public TabItemIndex CurrentTab
        {
            get { return (TabItemIndex)GetValue(CurrentTabProperty); }
            set { SetValue(CurrentTabProperty, value); }
        }

        public event ClickSketchTabEventHandler ClickSketchTab
        {
            add { AddHandler(ClickSketchTabEvent, value); }
            remove { RemoveHandler(ClickSketchTabEvent, value); }
        }

        /// <summary>
        /// LayoutGrid writes this and ResizedHeight after each rebuild; 300 is both the default and
        /// the floor it applies.
        /// </summary>
        public static readonly DependencyProperty ResizedWidthProperty = DependencyProperty.Register(
              "ResizedWidth", typeof(double), typeof(SketchTabView), new FrameworkPropertyMetadata((double)300));

        public double ResizedWidth
        {
            get { return (double)GetValue(ResizedWidthProperty); }
            set { SetValue(ResizedWidthProperty, value); }
        }

        public static readonly DependencyProperty ResizedHeightProperty = DependencyProperty.Register(
            "ResizedHeight", typeof(double), typeof(SketchTabView), new FrameworkPropertyMetadata((double)300));

        public double ResizedHeight
        {
            get { return (double)GetValue(ResizedHeightProperty); }
            set { SetValue(ResizedHeightProperty, value); }
        }

        public static readonly RoutedEvent ClickSketchTabEvent = EventManager.RegisterRoutedEvent(
            "ClickSketchTab", RoutingStrategy.Bubble, typeof(ClickSketchTabEventHandler), typeof(SketchTabView));

        /// <summary>
        /// Each row and column is this many units square; the margin is added on both sides when
        /// ResizedWidth and ResizedHeight are computed.
        /// </summary>
        private const double gridLength = 40d;
        const double margin = 10d;
        /// <summary>
        /// Index bounds from the most recent LayoutGrid run that had at least one tab; they start
        /// at zero and are left unchanged when the collection becomes empty.
        /// </summary>
        int maxX = 0;
        int minX = 0;
        int maxY = 0;
        int minY = 0;

        public SketchTabView()
        {
            InitializeComponent();
            // Assigning here runs the TabItems change callback, which hooks CollectionChanged on
            // this instance's own collection.
            TabItems = new ObservableCollection<TabItemIndex>();
        }

        /// <summary>
        /// Check if current tab index is valid
        /// </summary>
        public bool IsTabIndexOK
        {
            get { return CheckTabIndexOK(); }
        }

        /// <summary>
        /// Check if current tab index is valid
        /// </summary>
        bool CheckTabIndexOK()
        {
            // An empty set counts as valid.
            if(TabItems.Count == 0)
            {
                return true;
            }
            // Any tab that is off both axes makes the layout invalid, so only tabs with IndexY 0
            // or IndexX 0 pass.
            var invalid = TabItems.Where(i => i.IndexX != 0 && i.IndexY != 0).ToArray();

            if (invalid.Length > 0)
                return false;

            // The X values of the X-axis tabs must be every integer from minX to maxX, each
            // exactly once. For tabs (-1,0), (0,0) and (1,0), the sorted array [-1,0,1] matches
            // Range(-1,3), but a gap or a duplicate breaks the match.
            var t = TabItems.Where(x => x.IndexY == 0).Select(x => x.IndexX).OrderBy(x => x).ToArray();
            var r = Enumerable.Range(minX, (maxX - minX + 1));
            if (!t.SequenceEqual(r))
                return false;

            // The same check runs on the Y axis; the origin appears in both lists.
            t = TabItems.Where(y => y.IndexX == 0).Select(y => y.IndexY).OrderBy(y => y).ToArray();
            r = Enumerable.Range(minY, (maxY - minY + 1));
            if (!t.SequenceEqual(r))
                return false;

            return true;
        }

        /// <summary>
        /// Scans only the buttons the last LayoutGrid created; every button with matching indices
        /// is checked, and none is unchecked here.
        /// </summary>
        void SelectTab(int idx, int idy)
        {
            foreach (UIElement c in gridSketch.Children)
            {
                var btn = c as RadioButton;
                if (btn != null)
                {
                    var tab = btn.Tag as TabItemIndex;
                    if (tab.IndexX == idx && tab.IndexY == idy)
                        btn.IsChecked = true;
                }
            }
        }

        void TabItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every removed item is unhooked and every added item hooked, for adds, removes and
            // replaces alike. A Reset names no removed items, so it leaves handlers as they were,
            // but the grid is still rebuilt.
            if (e.OldItems != null)
            {
                foreach (TabItemIndex tab in e.OldItems)
                    tab.PropertyChanged -= ContainedElementChanged;
            }
            if (e.NewItems != null)
            {
                foreach (TabItemIndex tab in e.NewItems)
                    tab.PropertyChanged += ContainedElementChanged;
            }
            LayoutGrid();
        }

        /// <summary>
        /// A change to any property of any tab rebuilds the whole grid.
        /// </summary>
        void ContainedElementChanged(object sender, PropertyChangedEventArgs e)
        {
            LayoutGrid();
        }

        /// <summary>
        /// Create grids and arrange tab items
        /// </summary>
        public void LayoutGrid()
        {
            // Click handlers are detached before the buttons are dropped, so discarded buttons no
            // longer call RadioButton_Click.
            gridSketch.ColumnDefinitions.Clear();
            gridSketch.RowDefinitions.Clear();
            foreach (UIElement c in gridSketch.Children)
            {
                var btn = c as RadioButton;
                if (btn != null)
                {
                    btn.Click -= RadioButton_Click;
                }
            }
            gridSketch.Children.Clear();

            if (TabItems.Count > 0)
            {
                maxX = TabItems.Select(t => t.IndexX).Max();
                maxY = TabItems.Select(t => t.IndexY).Max();
                minX = TabItems.Select(t => t.IndexX).Min();
                minY = TabItems.Select(t => t.IndexY).Min();
            }

            // Example: tabs with X from -1 to 2 and Y only 0 give 4 columns and 1 row. The
            // reported width is max(300, 4*40+20) = 300, and it first grows past the floor at 8
            // columns (340).
            int maxRow = maxY - minY + 1;
            int maxCol = maxX - minX + 1;

            CreateGrids(maxRow, maxCol, gridLength);
            ResizedWidth = Math.Max(300, maxCol * gridLength + margin * 2);
            ResizedHeight = Math.Max(300, maxRow * gridLength + margin * 2);

            UpdateTabViewSketch();
            // Update information
            var ok = CheckTabIndexOK();
            tbErrMessage.Text = ok ? "" : "Warning! Invalid Tabview";
        }

        // Switch between tabs
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // The tab comes from the Tag set in UpdateTabViewSketch. CurrentTab is not changed
            // here, so handlers of the bubbling event decide whether to select the tab.
            var routedEventArgs = new RoutedClickSketchTabEventArgs((sender as RadioButton).Tag as TabItemIndex);
            routedEventArgs.RoutedEvent = SketchTabView.ClickSketchTabEvent;
            RaiseEvent(routedEventArgs);
        }

        /// <summary>
        /// Create a number of grids for layout
        /// </summary>
        void CreateGrids(int rowNum, int colNum, double length)
        {
            // Every row and column gets the same fixed size, so the grid's extent is exactly count
            // times length.
            for (int i = 0; i < rowNum; i++)
            {
                RowDefinition r = new RowDefinition();
                r.Height = new GridLength(length);
                gridSketch.RowDefinitions.Add(r);
            }

            for (int j = 0; j < colNum; j++)
            {
                ColumnDefinition c = new ColumnDefinition();
                c.Width = new GridLength(length);
                gridSketch.ColumnDefinitions.Add(c);
            }
        }

        /// <summary>
        /// Update position of tab items.
        /// </summary>
        void UpdateTabViewSketch()
        {
            // Buttons are added in collection order, and two tabs with equal indices land in the
            // same cell.
            foreach (var item in TabItems)
            {
                var radioBtn = new RadioButton();
                radioBtn.BorderThickness = CalculateBorderThickness(item);
                radioBtn.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 36, 92, 208));
                radioBtn.Tag = item;     // register item to Tag
                radioBtn.Style = (Style)FindResource("RadioButtonStyle");
                radioBtn.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                radioBtn.VerticalContentAlignment = VerticalAlignment.Stretch;    // 非常关键
                radioBtn.HorizontalContentAlignment = HorizontalAlignment.Stretch;    // 非常关键
                radioBtn.Content = $"({item.IndexX}, {item.IndexY})";

                radioBtn.Click += RadioButton_Click;
                // A button starts checked when its tab equals CurrentTab, so the selection is kept
                // across rebuilds.
                if (item == CurrentTab)
                {
                    radioBtn.IsChecked = true;
                }

                gridSketch.Children.Add(radioBtn);

                // Subtracting the minimums shifts indices into cell numbers from zero: with minX
                // -2, a tab at X -2 goes to column 0 and one at X 1 to column 3.
                Grid.SetColumn(radioBtn, item.IndexX - minX);
                Grid.SetRow(radioBtn, item.IndexY - minY);

            }
        }

        /// <summary>
        /// Calcuate border thickness between tabs
        /// </summary>
        Thickness CalculateBorderThickness(TabItemIndex tab)
        {
            // Each side defaults to 1 and drops to 0 where the neighbouring tab exists, so
            // adjacent tabs draw one shared line instead of two. The origin keeps all four sides.
            // An axis tab checks only the side that faces the origin: (1,0) with (0,0) present
            // gets Thickness(0,1,1,1), while (0,0) keeps its right side, leaving a single line
            // between them.
            double l = 1;
            double u = 1;
            double r = 1;
            double d = 1;

            // Tab is not on the origin
            if (tab.IndexX != 0 || tab.IndexY != 0)
            {
                // Tab is on x axis with nagetive number
                if (tab.IndexX < 0 && tab.IndexY == 0)
                {
                    r = IsTabExist(tab.IndexX + 1, tab.IndexY) ? 0 : 1;
                }
                // Tab is on y axis with nagetive number
                else if (tab.IndexX == 0 && tab.IndexY < 0)
                {
                    d = IsTabExist(tab.IndexX, tab.IndexY + 1) ? 0 : 1;

                }
                // Tab is on x axis with positive number
                else if (tab.IndexX > 0 && tab.IndexY == 0)
                {
                    l = IsTabExist(tab.IndexX - 1, tab.IndexY) ? 0 : 1;
                }
                // Tab is on y axis with positive number
                else if (tab.IndexX == 0 && tab.IndexY > 0)
                {
                    u = IsTabExist(tab.IndexX, tab.IndexY - 1) ? 0 : 1;
                }
                // other tab 
                else
                {
                    // Tabs off both axes check all four neighbours; CheckTabIndexOK flags such
                    // tabs, but they are still drawn.
                    r = IsTabExist(tab.IndexX + 1, tab.IndexY) ? 0 : 1;
                    d = IsTabExist(tab.IndexX, tab.IndexY + 1) ? 0 : 1;
                    l = IsTabExist(tab.IndexX - 1, tab.IndexY) ? 0 : 1;
                    u = IsTabExist(tab.IndexX, tab.IndexY - 1) ? 0 : 1;
                }
            }

            return new Thickness(l, u, r, d);
        }

        /// <summary>
        /// Check if tab exists by given tab index
        /// </summary>
        bool IsTabExist(int idx, int idy)
        {
            // A linear scan over all tabs that returns true when at least one tab has both
            // indices.
            var item = TabItems.Where(t => t.IndexX == idx && t.IndexY == idy).FirstOrDefault();
            if (item != null)
                return true;
            return false;
        }

        private void GridSketch_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var col = Grid.GetColumn(sender as UIElement);
        }

        private void Canvas_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The canvas is handed to zoomBox1 only once it has loaded.
            zoomBox1.DesignerCanvas = sender as Canvas;
        }
    }
}
