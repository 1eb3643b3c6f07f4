using System.Windows;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    /// <summary>
    /// Text widget; its template shows the text in the data's font size.
    /// </summary>
    public class DText : DraggableDesignerItem
    {
        static DText()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DText), new FrameworkPropertyMetadata(typeof(DText)));
        }
    }
}
