/*
 * Four blend mode names valued 0 to 3, in the same order as the ImageBlendMode entries.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public enum ImageBlendModeShown
    {
        BypassMode,
        FilterBlackMode,
        SrcOverMode,
        CoverMode
    };
}
