/*
 * Orientations horizontal, vertical and arc; horizontal is 0 and so the default value.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public enum DOrientation
    {
        horizontal,
        vertical,
        arc
    };
}
