/*
 * Four image blend modes valued 0 to 3, in the same order as the ImageBlendModeShown entries.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public enum ImageBlendMode
    {
        imgBypassMode,
        imgFilterBlack,
        imgSrcOverMode,
        imgCoverMode
    };
}
