/*
 * Three text modes; truncate is 0, so it is the default value.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public enum TextMode
    {
        truncate,
        verticalscroll,
        horizontalscroll
    };
}
