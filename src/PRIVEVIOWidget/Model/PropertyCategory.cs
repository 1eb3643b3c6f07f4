/*
 * Unsigned property categories numbered from 0: transition mode, seek bar color and always hide.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public enum PropertyCategory : uint
    {
        PropertyTransitionMode = 0,
        SeekBarColor,
        AlwaysHide,
    }
}
