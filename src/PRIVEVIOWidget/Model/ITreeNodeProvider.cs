/*
 * Contract for objects whose WidgetTreeNode can be read and set through LogicTreeNode.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public interface ITreeNodeProvider
    {
        WidgetTreeNode LogicTreeNode { get; set; }
    }
}
