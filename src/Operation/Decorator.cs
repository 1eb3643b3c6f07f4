using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace SolriTor.Operation
{
    /// <summary>
    /// 基础装饰
    /// </summary>
    public class BaseDecorator : Thumb
    {
        /// <summary>
        /// Cached adorner; null means none has been added to the layer yet, or it was hidden and
        /// taken out of the layer.
        /// </summary>
        protected Adorner adorner;
        public static readonly DependencyProperty ShowDecoratorProperty = DependencyProperty.Register(
            nameof(ShowDecorator), typeof(bool), typeof(BaseDecorator),
            new FrameworkPropertyMetadata(false, ShowDecoratorProperty_Changed));

        public bool ShowDecorator
        {
            get => (bool)GetValue(ShowDecoratorProperty);
            set => SetValue(ShowDecoratorProperty, value);
        }

        protected virtual Adorner GetAdorner(Control designerItem) => null;

        /// <summary>
        /// Showing or hiding the adorner follows ShowDecorator; the adorner is created lazily the
        /// first time it is shown.
        /// </summary>
        private static void ShowDecoratorProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseDecorator decorator = (BaseDecorator)d;

            if ((bool)e.NewValue)
                decorator.ShowAdorner();
            else
                decorator.HideAdorner();
        }

        //显示装饰器
        private void ShowAdorner()
        {
            // With no adorner layer above this element, nothing is added and the call is retried
            // on the next change to true.
            if (adorner == null)
            {
                //获取Adorner层的视觉化类
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);

                // The DataContext is expected to be the designer item Control; if it is not,
                // GetAdorner receives null.
                if (layer != null)
                {
                    //将DataContext当作Control类型
                    Control designerItem = this.DataContext as Control;

                    //获取ResizeAdorner或者DragAdorner
                    adorner = GetAdorner(designerItem);

                    //判断adorner是否为空
                    if (adorner == null)
                        return;

                    //移除adorner
                    layer.Remove(adorner);

                    //重新添加adorner
                    layer.Add(adorner);
                    
                    //判断是否隐藏装饰器
                    if (ShowDecorator)//显示装饰器
                        adorner.Visibility = Visibility.Visible;
                    else//隐藏装饰器
                        adorner.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                adorner.Visibility = Visibility.Visible;
            }
        }

        //隐藏装饰器
        private void HideAdorner()
        {
            // The adorner leaves the layer that holds it before the reference is cleared, so the
            // next show, which goes through the layer path again, does not pile up adorners.
            if (adorner != null)
            {
                
                    adorner.Visibility = Visibility.Collapsed;
                (VisualTreeHelper.GetParent(adorner) as AdornerLayer)?.Remove(adorner);
                adorner = null;
            }
        }
    }

    /// <summary>
    /// 拖拽装饰
    /// </summary>
    public class DragDecorator : BaseDecorator
    {
        public static readonly DependencyProperty IsWholeCoverProperty = DependencyProperty.Register(
            nameof(IsWholeCover), typeof(bool), typeof(DragDecorator),
            new FrameworkPropertyMetadata(false, (o, e) => { }));

        public bool IsWholeCover
        {
            get => (bool)GetValue(IsWholeCoverProperty);
            set => SetValue(IsWholeCoverProperty, value);
        }

        /// <summary>
        /// Created once at initialization and reused, so the same adorner is removed and re-added
        /// each time it is shown.
        /// </summary>
        public DragAdorner DAdorner;

        /// <summary>
        /// Initialized after base so IsWholeCover and the DataContext from markup are already set;
        /// DataContext must be a Control here.
        /// </summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            DAdorner = new DragAdorner((Control)this.DataContext);
            DAdorner.InitIsWholeCover(IsWholeCover);
        }

        protected override Adorner GetAdorner(Control designerItem) => DAdorner;
    }

    /// <summary>
    /// 调整大小装饰器
    /// </summary>
    public class ResizeDecorator : BaseDecorator
    {
        /// <summary>
        /// A new adorner is built on every show, since HideAdorner takes the last one out of the
        /// layer and drops the reference.
        /// </summary>
        protected override Adorner GetAdorner(Control designerItem) => new ResizeAdorner(designerItem);
    }
}
