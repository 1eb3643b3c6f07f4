/*
 * Contract for objects that expose a text string that can be read and written.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public interface ITextData
    {
        string text { get; set; }
    }
}
