/*
 * Adorner that places one ResizeChrome over a designer item; ResizeDecorator builds a new one on
 * each show. The chrome is its only visual child, takes the item as DataContext, and fills the
 * arranged bounds.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace SolriTor.Operation
{
    /// <summary>
    /// 调整大小装饰器
    /// </summary>
    public class ResizeAdorner : Adorner
    {
        private VisualCollection visuals;
        private ResizeChrome chrome;

        //获取子对象数量
        protected override int VisualChildrenCount => visuals.Count;

        //构造函数
        public ResizeAdorner(Control designerItem) : base(designerItem)
        {
            chrome = new ResizeChrome();
            visuals = new VisualCollection(this);

            visuals.Add(chrome);
            chrome.DataContext = designerItem;
        }

        //覆写排列方法
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The chrome is given the adorner's whole arranged size, which Adorner bases on the
            // adorned item.
            chrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        //获取子对象
        protected override Visual GetVisualChild(int index) => visuals[index];
    }
}
