/*
 * Four transition modes; normal is 0 and so the default, and fadeScale is 3.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public enum TransitionMode
    {
        normal,
        fade,
        scale,
        fadeScale
    };
}
