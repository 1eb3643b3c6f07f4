/*
 * Lets a toolbox entry be dragged out. A mouse press stores the start point, and once the left
 * button has moved far enough, the entry's widget type and a default size for that type are packed
 * into a DragObject and started as a copy drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolriTor.Operation;
using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.ToolBox
{
    /// <summary>
    /// Content of a ToolBoxItem; ItemName must be the exact name of a WidgetType member, because
    /// the drag code parses it.
    /// </summary>
    public class ToolBoxItemData
    {
        public string ItemName { get; set; }
        public string ItemIconSource { get; set; }
    }

    public class ToolBoxItem : ContentControl
    {
        /// <summary>
        /// Press position relative to this control; null means no drag is pending.
        /// </summary>
        private Point? dragStartPoint = null;

        static ToolBoxItem()
        {
            // Makes the control take the style keyed to ToolBoxItem rather than ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBoxItem), new FrameworkPropertyMetadata(typeof(ToolBoxItem)));
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            dragStartPoint = e.GetPosition(this);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Releasing the left button cancels a pending drag, so a later move with no new press
            // does nothing.
            if (e.LeftButton != MouseButtonState.Pressed)
                dragStartPoint = null;

            if (!dragStartPoint.HasValue)
                return;

            Point position = e.GetPosition(this);
            // A drag starts when movement on either axis reaches the system drag threshold;
            // smaller jitter after a click does not start one.
            if (SystemParameters.MinimumHorizontalDragDistance <= Math.Abs(position.X - dragStartPoint.Value.X) || SystemParameters.MinimumVerticalDragDistance <= Math.Abs(position.Y - dragStartPoint.Value.Y))
            {
                var data = this.Content as ToolBoxItemData;

                DragObject drag = new DragObject();
                drag.TypeString = data.ItemName;
                // Enum.Parse throws if ItemName is not a member name, and data is null if Content
                // is not a ToolBoxItemData; types not listed fall to the 80 by 30 default.
                switch ((WidgetType)Enum.Parse(typeof(WidgetType), drag.TypeString))
                {
                    case WidgetType.Image:
                        drag.DesiredSize = new Size(100, 100);
                        break;
                    case WidgetType.TabView:
                        drag.DesiredSize = new Size(100, 100);
                        break;
                    case WidgetType.Page:
                        drag.DesiredSize = new Size(200, 300);
                        break;
                    case WidgetType.Win:
                        drag.DesiredSize = new Size(150, 150);
                        break;
                    case WidgetType.SeekBar:
                        drag.DesiredSize = new Size(150, 20);
                        break;
                    case WidgetType.ImageSeekBar:
                        drag.DesiredSize = new Size(150, 150);
                        break;
                    case WidgetType.Switch:
                        drag.DesiredSize = new Size(70, 40);
                        break;
                    case WidgetType.Arc:
                        drag.DesiredSize = new Size(80, 80);
                        break;
                    default:
                        drag.DesiredSize = new Size(80, 30);
                        break;
                }

                DragDrop.DoDragDrop(this, drag, DragDropEffects.Copy);
            }
        }
    }
}
