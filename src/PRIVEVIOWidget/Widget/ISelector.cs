namespace SolriTor.PRIVEVIOWidget.Widget
{
    /// <summary>
    /// A designer item that shows one of its items at a time, as a tab view shows one tab.
    /// </summary>
    public interface ISelector
    {
        int SelectedIndex { get; set; }

        object SelectedItem { get; set; }
    }
}
