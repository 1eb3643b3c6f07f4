/*
 * Delegate for handlers of routed sketch tab click events.
 */
namespace SolriTor
{
    public delegate void ClickSketchTabEventHandler(object sender, RoutedClickSketchTabEventArgs e);
}
