/*
 * Adorner that hosts one DragChrome over a designer item and re-raises left mouse presses on it.
 * The chrome is its sole visual child. It gets the item as DataContext so its style can bind to
 * it, and it is stretched over the adorner's full arranged size.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolriTor.Operation
{
    /// <summary>
    /// 拖拽装饰
    /// </summary>
    public class DragAdorner : Adorner
    {
        private VisualCollection visuals;
        private DragChrome chrome;

        //获取子对象数量
        protected override int VisualChildrenCount => visuals.Count;


        public static readonly RoutedEvent AdornerMouseDownEvent = EventManager.RegisterRoutedEvent("AdornerMouseDown", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(DragAdorner));
        public event MouseButtonEventHandler AdornerMouseDown
        {
            add { this.AddHandler(AdornerMouseDownEvent, value); }
            remove { this.RemoveHandler(AdornerMouseDownEvent, value); }
        }

        /// <summary>
        /// Preview handler: it first tells the static AdornerMouseAction listeners, then raises a
        /// fresh AdornerMouseDown that bubbles from this adorner; the original event is not marked
        /// handled.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            AdornerMouseAction.NotifyAdornerMouseLeftButtonDown(this, e);

            MouseButtonEventArgs eventArg = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton);
            eventArg.RoutedEvent = DragAdorner.AdornerMouseDownEvent;

            this.RaiseEvent(eventArg);
        }

        //构造函数
        public DragAdorner(Control designerItem) : base(designerItem)
        {
            chrome = new DragChrome();
            visuals = new VisualCollection(this);

            visuals.Add(chrome);
            chrome.DataContext = designerItem;
        }
        /// <summary>
        /// Only forwards the flag to the chrome; DragDecorator calls it once, right after
        /// construction.
        /// </summary>
        public void InitIsWholeCover(bool isWholeCover)
        {
            chrome.IsWholeCover = isWholeCover;
        }

        //覆写排列方法
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            chrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        //获取子对象
        protected override Visual GetVisualChild(int index) => visuals[index];
    }

}
