/*
 * Styled control that ResizeAdorner shows over a designer item; its look comes entirely from a
 * style keyed on its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.Operation
{
    /// <summary>
    /// 调整大小的装饰 控件拖拽的8个点
    /// </summary>
    public class ResizeChrome : Control
    {
        static ResizeChrome()
        {
            //扩展DefaultStyleKeyProperty值类型的可用元数据
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeChrome),
            new FrameworkPropertyMetadata(typeof(ResizeChrome)));
        }

        public ResizeChrome()
        {
        }
    }

}
