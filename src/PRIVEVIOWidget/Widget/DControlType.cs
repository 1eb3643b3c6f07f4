/*
 * Three control kinds, DCanvas, DItem and DContainer, valued 0, 1 and 2.
 */
namespace SolriTor.PRIVEVIOWidget.Widget
{
    public enum DControlType
    {
        DCanvas,
        DItem,
        DContainer
    }
}
