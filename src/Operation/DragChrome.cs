/*
 * Styled control that DragAdorner draws over a designer item, with an IsWholeCover flag that
 * defaults to false and is exposed for its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.Operation
{
    /// <summary>
    /// 拖拽时画框，也可画整个边框
    /// </summary>
    public class DragChrome : Control
    {
        public static readonly DependencyProperty IsWholeCoverProperty = DependencyProperty.Register(
            nameof(IsWholeCover), typeof(bool), typeof(DragChrome),
            new FrameworkPropertyMetadata(false));
        public bool IsWholeCover
        {
            get => (bool)GetValue(IsWholeCoverProperty);
            set => SetValue(IsWholeCoverProperty, value);
        }

        /// <summary>
        /// Makes WPF look up the default style under this type instead of Control's, so without a
        /// matching style the chrome shows nothing.
        /// </summary>
        static DragChrome()
        {
            //扩展DefaultStyleKeyProperty值类型的可用元数据
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DragChrome),
                new FrameworkPropertyMetadata(typeof(DragChrome)));
        }

        public DragChrome() { }
    }
}
