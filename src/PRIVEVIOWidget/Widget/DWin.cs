/*
 * A window container with a Hidden dependency property. Setting it to DFlag.True collapses the
 * window and each logical descendant. Any other value makes all of them visible again. The walk
 * follows LogicChildItems recursively, so items drawn in other containers' panels change too.
 */
using SolriTor.PRIVEVIOWidget.Model;
using System.Collections.Generic;
using System.Windows;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    public class DWin : DNormalContainer
    {
        public static readonly DependencyProperty HiddenProperty =
            DependencyProperty.Register(
            "Hidden",
            typeof(DFlag),
            typeof(DWin),
            new FrameworkPropertyMetadata(DFlag.False, OnHiddenPropertyChanged));

        public DFlag Hidden
        {
            get => (DFlag)GetValue(HiddenProperty);
            set => SetValue(HiddenProperty, value);
        }

        /// <summary>
        /// Runs only when Hidden changes; the default False does not call it, so the initial state
        /// is left as the template sets it.
        /// </summary>
        private static void OnHiddenPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var win = sender as DWin;
            // Any value other than DFlag.True counts as visible.
            bool isVisible = ((DFlag)e.NewValue) == DFlag.True ? false : true;
            win.LogicChildrenVisible(isVisible);
        }

        private void LogicChildrenVisible(bool isVisible)
        {
            this.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            LogicChildrenVisible(LogicChildItems, isVisible);
        }

        /// <summary>
        /// Depth-first over the logical tree: each child's own Visibility is set before its
        /// children are visited.
        /// </summary>
        private void LogicChildrenVisible(ICollection<IDesignerItem> children, bool isVisible)
        {
            foreach (var child in children)
            {
                (child as FrameworkElement).Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                LogicChildrenVisible(child.LogicChildItems, isVisible);
            }
        }

        static DWin()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DWin), new FrameworkPropertyMetadata(typeof(DWin)));
        }
    }
}
