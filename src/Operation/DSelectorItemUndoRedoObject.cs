using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.Operation
{
    /// <summary>
    /// Undo record of a tab added to or removed from a tab view, with the screen that holds the
    /// tab view, since removing the last tab removes the tab view too.
    /// </summary>
    public class DSelectorItemUndoRedoObject
    {
        public DSelectorItemOperationType DSelectorItemOpType { get; set; }

        public object CurrentSelectorItem { get; set; }

        public object CurrentSelector { get; set; }

        public object SelectorParent { get; set; }

        public WidgetTreeNode ItemOldPreviousSibling { get; set; }
    }
}
