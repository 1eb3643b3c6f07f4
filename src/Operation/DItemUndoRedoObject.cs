using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.Operation
{
    /// <summary>
    /// Undo record of a control added, removed, moved in its layer or given another parent.
    /// OldPreviousSibling is the tree node the control's node followed, null when it was first.
    /// </summary>
    public class DItemUndoRedoObject
    {
        public DItemOperationType DItemOpType { get; set; }

        public object CurrentItem { get; set; }

        public object ParentControl { get; set; }

        public WidgetTreeNode OldPreviousSibling { get; set; }
    }
}
