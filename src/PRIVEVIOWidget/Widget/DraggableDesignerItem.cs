using System.Windows;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    /// <summary>
    /// A widget that the user moves and resizes on the canvas: while it is selected its template
    /// covers it with the drag chrome and shows the eight resize handles.
    /// </summary>
    public class DraggableDesignerItem : DesignerItem
    {
        static DraggableDesignerItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DraggableDesignerItem), new FrameworkPropertyMetadata(typeof(DraggableDesignerItem)));
        }
    }
}
