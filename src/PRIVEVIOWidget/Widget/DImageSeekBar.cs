using System.Windows;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    /// <summary>
    /// Seek bar drawn with the images of a folder; its template names the folder.
    /// </summary>
    public class DImageSeekBar : DraggableDesignerItem
    {
        static DImageSeekBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DImageSeekBar), new FrameworkPropertyMetadata(typeof(DImageSeekBar)));
        }
    }
}
