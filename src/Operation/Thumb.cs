/*
 * Mouse handling for moving and resizing designer items on a DScreen. DragThumb and ResizeThumb
 * each take a designer item control as DataContext, and that control's own DataContext is the
 * DesignerItemData. On drag start each one snapshots the item's location, plus its size for a
 * resize, for undo. Each delta then moves or resizes the selected item with its background trigger
 * set to false. On completion the snapshot goes to the undo stack if the pointer moved, and the
 * trigger is set back to true. After each change the position or size bindings to the data are
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using SolriTor.PRIVEVIOWidget.Converter;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.PRIVEVIOWidget.Widget;

namespace SolriTor.Operation
{
    /// <summary>
    /// 拖拽缩略图
    /// </summary>
    public class DragThumb : Thumb
    {
        /// <summary>
        /// The handlers are attached once per thumb and run in order: started, then delta
        /// repeatedly, then completed.
        /// </summary>
        public DragThumb()
        {
            DragStarted += new DragStartedEventHandler(DragThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(DragThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(DragThumb_DragCompleted);
        }
        /// <summary>
        /// Location snapshot taken at drag start and pushed to the undo stack on completion.
        /// </summary>
        private DPropertyChangedObject dPropertyChangedObject;
        private void DragThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The thumb's DataContext is the designer item control, and that control's DataContext
            // is the item's data; data must not be null here, since it is used without a check.
            DesignerItemData data = (DataContext as FrameworkElement)?.DataContext as DesignerItemData;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("x", data.GetPropertyValue("x"));
            dic.Add("y", data.GetPropertyValue("y"));
            dPropertyChangedObject = new DPropertyChangedObject()
            {
                Control = this.DataContext,
                PropertyNameValuePairs = dic
            };
        }

        private void DragThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            DesignerItemData data = (DataContext as FrameworkElement)?.DataContext as DesignerItemData;
            // The change values are totals since drag start, so a press and release without
            // movement adds no undo entry and no edit mark.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                DUndoRedo.Instance.PushToUndoStack(dPropertyChangedObject, true);
                RecordEditState.Instance.Edit();
            }
            if (data == null)
            {
                return;
            }
            if (data != null)
            {
                // Reverses the SetBackgroudTrigger(false) call made on every delta.
                data.SetBackgroudTrigger(true);
            }
        }

        /// <summary>
        /// 拖拽增量事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItemData data = (DataContext as FrameworkElement)?.DataContext as DesignerItemData;
            if (data != null)
            {
                data.SetBackgroudTrigger(false);
            }
            bool isDesignerItemSelected = false;

            // Only a selected item moves; anything that is not an IDesignerItem counts as
            // unselected.
            if (this.DataContext is IDesignerItem)
            {
                isDesignerItemSelected = ((IDesignerItem)this.DataContext).IsControlSelected;
            }

            //判断是否拖拽Control
            if (this.DataContext is Control)
            {

                Control designerItem = (Control)this.DataContext;

                //父容器
                DScreen designerCanvas = VisualTreeHelper.GetParent(designerItem) as DScreen;

                // The item must sit directly in a DScreen; otherwise the delta is left unhandled.
                if (designerItem != null && designerCanvas != null && isDesignerItemSelected /*判断是否选中*/)
                {
                    #region 当前控件并没有多选
                    // Rounds away from zero, so any sub-pixel motion moves at least one whole
                    // unit: 0.3 becomes 1, -0.3 becomes -1, and 0 stays 0.
                    double deltaHorizontal = e.HorizontalChange > 0 ? Math.Ceiling(e.HorizontalChange) : Math.Floor(e.HorizontalChange);
                    double deltaVertical = e.VerticalChange > 0 ? Math.Ceiling(e.VerticalChange) : Math.Floor(e.VerticalChange);
                    #endregion

                    // An item that was never given a Canvas position reads NaN and is treated as
                    // 0.
                    double left = Canvas.GetLeft(designerItem);
                    double top = Canvas.GetTop(designerItem);
                    
                    if (Double.IsNaN(left)){
                        left = 0;
                    }
                    if (Double.IsNaN(top))
                    {
                        top = 0;
                    }

                    double newNowLeft = left + deltaHorizontal;
                    double newNowTop = top + deltaVertical;

                    // SetLeft and SetTop store the new values in the data through the two-way
                    // location bindings that AttachDataContext made; ReBinding then rebuilds them.
                    Canvas.SetLeft(designerItem, newNowLeft);
                    Canvas.SetTop(designerItem, newNowTop);

                    (designerItem as IDesignerItem).ActualX = newNowLeft;
                    (designerItem as IDesignerItem).ActualY = newNowTop;

                    //刷新
                    designerCanvas.InvalidateMeasure();
                    //创建新的绑定

                    ReBinding(designerItem);

                    //取消消息冒泡
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Replaces the item's Canvas.Left and Canvas.Top bindings with two-way multibindings
        /// through LocationMultiConverter. Each one combines the data value x or y, the item's
        /// LogicParentItem, that parent's ActualX or ActualY, and the item itself. The converter
        /// parameter is 1 for the left binding and 2 for the top binding.
        /// </summary>
        internal static void ReBinding(Control item)
        {
            Binding xBinding = new Binding("x");
            xBinding.Source = item.DataContext;
            xBinding.Mode = BindingMode.TwoWay;

            Binding pBinding = new Binding("LogicParentItem");
            pBinding.Source = item;
            Binding lBinding = new Binding("LogicParentItem.ActualX");
            lBinding.Source = item;
            // An empty path binds to the source object itself, which hands the converter the item.
            Binding thisBinding = new Binding("");
            thisBinding.Source = item;

            MultiBinding multiBindingForx = new MultiBinding();
            multiBindingForx.ConverterParameter = "1";
            multiBindingForx.Bindings.Add(xBinding);
            multiBindingForx.Bindings.Add(pBinding);
            multiBindingForx.Bindings.Add(lBinding);
            multiBindingForx.Bindings.Add(thisBinding);
            multiBindingForx.Converter = new LocationMultiConverter();
            multiBindingForx.Mode = BindingMode.TwoWay;
            // SetBinding replaces whatever binding Canvas.Left held, including the one that just
            // carried the dragged value to the data.
            item.SetBinding(Canvas.LeftProperty, multiBindingForx);

            Binding yBinding = new Binding("y");
            yBinding.Source = item.DataContext;
            yBinding.Mode = BindingMode.TwoWay;

            Binding pBinding2 = new Binding("LogicParentItem");
            pBinding2.Source = item;
            Binding lBinding2 = new Binding("LogicParentItem.ActualY");
            lBinding2.Source = item;
            Binding thisBinding2 = new Binding("");
            thisBinding2.Source = item;

            MultiBinding multiBindingFory = new MultiBinding();
            multiBindingFory.ConverterParameter = "2";
            multiBindingFory.Bindings.Add(yBinding);
            multiBindingFory.Bindings.Add(pBinding2);
            multiBindingFory.Bindings.Add(lBinding2);
            multiBindingFory.Bindings.Add(thisBinding2);
            multiBindingFory.Converter = new LocationMultiConverter();
            multiBindingFory.Mode = BindingMode.TwoWay;
            item.SetBinding(Canvas.TopProperty, multiBindingFory);
        }
    }

    /// <summary>
    /// 调整大小的缩略图 控件拖拽的8个点
    /// </summary>
    public class ResizeThumb : Thumb
    {
        public ResizeThumb()
        {
            DragStarted += new DragStartedEventHandler(ResizeThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(ResizeThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(ResizeThumb_DragCompleted);
        }
        private DPropertyChangedObject dPropertyChangedObject;

        /// <summary>
        /// Set at drag start and used by every delta; a delta does nothing while either one is
        /// null.
        /// </summary>
        private Control designerItem;
        private DScreen designerCanvas;

        /// <summary>
        /// Caches the item and its parent screen for the whole drag and stores x, y, w and h for
        /// undo, since the top and left handles move the item too; data must not be null here.
        /// </summary>
        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            designerItem = (Control)this.DataContext;
            if (designerItem != null)
            {
                designerCanvas = VisualTreeHelper.GetParent(designerItem) as DScreen;
            }
            DesignerItemData data = (DataContext as FrameworkElement)?.DataContext as DesignerItemData;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("x", data.GetPropertyValue("x"));
            dic.Add("y", data.GetPropertyValue("y"));
            dic.Add("w", data.GetPropertyValue("w"));
            dic.Add("h", data.GetPropertyValue("h"));
            dPropertyChangedObject = new DPropertyChangedObject()
            {
                Control = this.DataContext,
                PropertyNameValuePairs = dic
            };
        }

        private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            DesignerItemData data = (DataContext as FrameworkElement)?.DataContext as DesignerItemData;
            // Same rule as in DragThumb: with no movement, no undo entry is added.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                DUndoRedo.Instance.PushToUndoStack(dPropertyChangedObject, true);
                RecordEditState.Instance.Edit();
            }
            if (data == null)
            {
                return;
            }
            if (data != null)
            {
                data.SetBackgroudTrigger(true);
            }
        }

        /// <summary>
        /// Resizes every item in the screen's current selection by one shared, clamped amount,
        /// chosen by the edge this thumb is aligned to. Nothing happens unless the item under this
        /// thumb is selected.
        /// </summary>
        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItemData data = (DataContext as FrameworkElement)?.DataContext as DesignerItemData;
            if (data != null)
            {
                data.SetBackgroudTrigger(false);
            }
            bool isDesignerItemSelected = false;
            if (designerItem is IDesignerItem)
            {
                isDesignerItemSelected = ((IDesignerItem)designerItem).IsControlSelected;
            }

            if (designerItem != null && designerCanvas != null && /*判断是否选中*/isDesignerItemSelected)
            {
                
                // First pass: finds the smallest left and top in the selection, and the least room
                // any item has to shrink before it reaches its MinWidth or MinHeight, so one clamp
                // fits all items.
                double minLeft = double.MaxValue;
                double minTop = double.MaxValue;
                double minDeltaHorizontal = double.MaxValue;
                double minDeltaVertical = double.MaxValue;

                foreach (Control item in designerCanvas.CurrentSelection)
                {
                    // An unset Canvas.Left or Canvas.Top reads as NaN and is taken as 0, as in
                    // DragThumb, here and where the top and left handles move the item below.
                    minLeft = Math.Min(Double.IsNaN(Canvas.GetLeft(item)) ? 0 : Canvas.GetLeft(item), minLeft);
                    minTop = Math.Min(Double.IsNaN(Canvas.GetTop(item)) ? 0 : Canvas.GetTop(item), minTop);

                    minDeltaVertical = Math.Min(minDeltaVertical, item.ActualHeight - item.MinHeight);
                    minDeltaHorizontal = Math.Min(minDeltaHorizontal, item.ActualWidth - item.MinWidth);
                }
                foreach (Control item in designerCanvas.CurrentSelection)
                {
                    // The thumb's own alignment names the edge it drags; Center or Stretch matches
                    // no case, so a thumb aligned that way on one axis resizes only along the
                    // other axis.
                    switch (VerticalAlignment)
                    {
                        case VerticalAlignment.Top:
                            {
                                // The top edge may not pass above 0 for the highest item, nor
                                // shrink any item below its minimum. With minTop 10, a change of
                                // -25 and room 40: max(-10, -25) = -10 and min(-10, 40) = -10, so
                                // every item moves up 10 and grows 10 taller.
                                double height = Math.Min(Math.Max(-minTop, e.VerticalChange), minDeltaVertical);

                                Canvas.SetTop(item, (Double.IsNaN(Canvas.GetTop(item)) ? 0 : Canvas.GetTop(item)) + height);
                                item.Height = item.ActualHeight - height;
                                break;
                            }
                        case VerticalAlignment.Bottom:
                            {
                                // Dragging down by 15 gives -15, so the items grow 15; dragging up
                                // by 50 with room 40 clamps to 40 of shrinking. Growth downward
                                // has no bound here.
                                double height = Math.Min(-e.VerticalChange, minDeltaVertical);
                                item.Height = item.ActualHeight - height;
                                break;
                            }
                    }

                    switch (HorizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            {
                                // Same clamp as the top edge, taken against the leftmost item's
                                // position and the least width room.
                                double width = Math.Min(Math.Max(-minLeft, e.HorizontalChange), minDeltaHorizontal);
                                Canvas.SetLeft(item, (Double.IsNaN(Canvas.GetLeft(item)) ? 0 : Canvas.GetLeft(item)) + width);
                                item.Width = item.ActualWidth - width;
                                break;
                            }
                        case HorizontalAlignment.Right:
                            {
                                // Mirrors the bottom edge, along the width.
                                double width = Math.Min(-e.HorizontalChange, minDeltaHorizontal);
                                item.Width = item.ActualWidth - width;
                                break;
                            }
                    }
                    // After the local set, Width and Height are bound again two-way to the data's
                    // w and h, replacing the previous bindings.
                    var wBinding = new Binding();
                    wBinding.Path = new PropertyPath("w");
                    wBinding.Mode = BindingMode.TwoWay;
                    wBinding.Source = item.DataContext;
                    item.SetBinding(WidthProperty, wBinding);


                    var hBinding = new Binding();
                    hBinding.Path = new PropertyPath("h");
                    hBinding.Mode = BindingMode.TwoWay;
                    hBinding.Source = item.DataContext;
                    item.SetBinding(HeightProperty, hBinding);
                }
                // Marked handled only when a resize ran.
                e.Handled = true;
            }
        }
    }
}
