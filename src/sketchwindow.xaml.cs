/*
 * Shows a DesignControl's tabs in a sketch view and keeps the two in step. AttachDesigner binds
 * the sketch's tab list and current tab to the designer's tab view. Clicking a sketch tab selects
 * the matching designer tab and makes its data context the designer's selected object.
 * AttachDesigner must run before any sketch tab is clicked. Dragging with the left button moves
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

using SolriTor.PRIVEVIOWidget.Widget;
using SolriTor.UserControls;

namespace SolriTor
{
    /// <summary>
    /// SketchWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SketchWindow : Window
    {
        public SketchWindow()
        {
            InitializeComponent();
        }

        public void AttachDesigner(DesignControl dc)
        {
            Designer = dc;

            Binding bTabItems = new Binding();
            bTabItems.Path = new PropertyPath("TabItemIndexCollection");
            bTabItems.Source = dc.TabView;

            sketch.SetBinding(SketchTabView.TabItemsProperty, bTabItems);

            Binding bCurrentTab = new Binding();
            bCurrentTab.Path = new PropertyPath("SelectedItem");
            bCurrentTab.Source = dc.TabView;
            // The converter turns the tab view's selected item into the value CurrentTab expects.
            bCurrentTab.Converter = new SelectedSketchTabConverter();

            sketch.SetBinding(SketchTabView.CurrentTabProperty, bCurrentTab);
        }

        public DesignControl Designer
        {
            get;
            set;
        }

        private void Canvas_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Sketch_ClickSketchTab(object sender, RoutedClickSketchTabEventArgs e)
        {
            TabItemIndex ti = e.SelectedTab;

            // Turns the clicked tab's X/Y pair back into a position in the tab view.
            int idxTab = Designer.TabView.GetTabIndexBtIdxIdy(ti.IndexX, ti.IndexY);

            Designer.TabView.SelectedIndex = idxTab;
            // Setting SelectedIndex first makes SelectedItem the clicked tab before its
            // DataContext is read.
            Designer.SelectedObject = (Designer.TabView.SelectedItem as DTabViewItem).DataContext;
        }

        private void SketchWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, so it is called only while that button is
            // pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }

    
}
