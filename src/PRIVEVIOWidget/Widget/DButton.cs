using System.Windows;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    /// <summary>
    /// Button widget; its template shows the picture with the text over it.
    /// </summary>
    public class DButton : DraggableDesignerItem
    {
        static DButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DButton), new FrameworkPropertyMetadata(typeof(DButton)));
        }
    }
}
