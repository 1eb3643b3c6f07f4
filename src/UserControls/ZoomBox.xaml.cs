using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolriTor.UserControls
{
    /// <summary>
    /// A zoom slider for a canvas shown in a ScrollViewer. The canvas is scaled by its layout
    /// transform, so the scroll area follows the zoomed size and positions read on the canvas stay
    /// in its own units.
    /// </summary>
    public partial class ZoomBox : UserControl
    {
        private Canvas designerCanvas;
        /// <summary>
        /// The canvas to zoom; it takes the current zoom when it is set.
        /// </summary>
        public Canvas DesignerCanvas
        {
            get { return designerCanvas; }
            set
            {
                designerCanvas = value;
                ApplyZoom();
            }
        }

        public ZoomBox()
        {
            InitializeComponent();
        }

        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ApplyZoom();
        }

        private void ApplyZoom()
        {
            if (designerCanvas != null && zoomSlider != null)
            {
                designerCanvas.LayoutTransform = new ScaleTransform(zoomSlider.Value, zoomSlider.Value);
            }
        }
    }
}
