using System.Windows;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    /// <summary>
    /// Switch widget; its template shows the picture.
    /// </summary>
    public class DSwitch : DraggableDesignerItem
    {
        static DSwitch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DSwitch), new FrameworkPropertyMetadata(typeof(DSwitch)));
        }
    }
}
