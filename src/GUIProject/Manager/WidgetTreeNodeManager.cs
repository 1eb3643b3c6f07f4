/*
 * Builds and edits the logical tree of widget nodes behind the designer. Each node is linked to
 * its provider element and takes its data from that element's DataContext. RootNode is a hidden
 * top node that CreateRootNode replaces on each call, and the visible root sits beneath it.
 * Reordering siblings renumbers ControlLayerIndex and the WPF ZIndex for them and all their
 * descendants.
 */
using SolriTor.PRIVEVIOWidget.Model;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace SolriTor.GUIProject.Manager
{
    public class WidgetTreeNodeManager
    {
        public WidgetTreeNode RootNode { get; private set; }

        /// <summary>
        /// Each call replaces RootNode, dropping the previous tree. With a provider, which must be
        /// a FrameworkElement, the returned root is linked both ways with it; with null, an empty
        /// node is returned.
        /// </summary>
        public WidgetTreeNode CreateRootNode(ITreeNodeProvider provider)
        {
            RootNode = CreateNode(null);
            WidgetTreeNode root = CreateNode(RootNode);
            if (provider != null)
            {
                root.SetTreeNodeProvider(provider, provider.GetType());
                var element = (System.Windows.FrameworkElement)provider;
                root.SetNodeData(element.DataContext);
                provider.LogicTreeNode = root;
            }
            return root;
        }

        /// <summary>
        /// Relies on parentProvider.LogicTreeNode already being set; the new node is appended
        /// through CreateNode, then linked back to its provider.
        /// </summary>
        public void CreateChildNode(ITreeNodeProvider parentProvider, ITreeNodeProvider newNodeProvider)
        {
            System.Windows.FrameworkElement element = newNodeProvider as System.Windows.FrameworkElement;
            WidgetTreeNode node = CreateNode(parentProvider.LogicTreeNode);
            node.SetTreeNodeProvider(newNodeProvider, newNodeProvider.GetType());
            node.SetNodeData(element.DataContext);
            newNodeProvider.LogicTreeNode = node;
        }

        /// <summary>
        /// The node is built detached, rather than through CreateNode, so that InsertNode alone
        /// decides where it goes; a null preSiblingNode places it before the parent's first child.
        /// </summary>
        public void CreateAndInsertNode(WidgetTreeNode parentNode, ITreeNodeProvider newNodeProvider, WidgetTreeNode preSiblingNode)
        {
            System.Windows.FrameworkElement element = newNodeProvider as System.Windows.FrameworkElement;
            WidgetTreeNode node = new WidgetTreeNode();
            node.SetTreeNodeProvider(newNodeProvider, newNodeProvider.GetType());
            node.SetNodeData(element.DataContext);
            newNodeProvider.LogicTreeNode = node;

            InsertNode(parentNode, node, preSiblingNode);
        }

        /// <summary>
        /// A node with no parent is left as it is.
        /// </summary>
        public void RemoveChildNode(WidgetTreeNode node)
        {
            node.ParentNode?.RemoveChildNode(node);
        }

        public void SaveProjectUIXml()
        {
        }

        /// <summary>
        /// A null parent yields a detached node.
        /// </summary>
        public WidgetTreeNode CreateNode(WidgetTreeNode parent)
        {
            WidgetTreeNode node = new WidgetTreeNode();
            parent?.AddChildNode(node);
            return node;
        }

        public void InsertNode(WidgetTreeNode parent, WidgetTreeNode child, WidgetTreeNode preSiblingNode)
        {
            if (preSiblingNode == null)
            {
                parent.InsertBefore(child, parent.FirstChild);
                return;
            }

            parent.InsertAfter(child, preSiblingNode);
        }

        public WidgetTreeNode CreateNode(WidgetTreeNode parent, int index)
        {
            WidgetTreeNode node = new WidgetTreeNode();
            // The child currently at index is passed as the node to insert before, or null when
            // index is at or past the end.
            WidgetTreeNode preSiblingNode = index < parent.ChildNodes.Count ? parent.ChildNodes[index] : null;
            parent?.InsertBefore(node, preSiblingNode);
            return node;
        }

        /// <summary>
        /// Searches the whole subtree, so this is also true for grandchildren and deeper nodes.
        /// </summary>
        public bool IsLogicParentAndChild(WidgetTreeNode parentNode, WidgetTreeNode childNode)
        {
            return IsContained(parentNode.ChildNodes, childNode);
        }

        private bool IsContained(ObservableCollection<WidgetTreeNode> treeNodes, WidgetTreeNode childNode)
        {
            bool hasContains = false;
            foreach (WidgetTreeNode node in treeNodes)
            {
                if (childNode == node)
                {
                    return true;
                }
                hasContains = hasContains || IsContained(node.ChildNodes, childNode);
            }
            return hasContains;
        }

        /// <summary>
        /// The node is appended after the new parent's existing children; it must currently have a
        /// parent.
        /// </summary>
        public void ModifyParentNode(WidgetTreeNode childNode, WidgetTreeNode newParentNode)
        {
            childNode.ParentNode.RemoveChildNode(childNode);
            newParentNode.AddChildNode(childNode);
        }

        public void Move(WidgetTreeNode moveTreeNode, WidgetTreeNode objTreeNode)
        {
        }

        /// <summary>
        /// Reorders a node only among its current siblings. When the target is not a sibling, the
        /// only case handled is a drop on the node's own parent, which moves it to the front; any
        /// other target changes nothing.
        /// </summary>
        public void MoveTreeNode(WidgetTreeNode moveTreeNode, WidgetTreeNode objTreeNode, bool isInsertBefore)
        {
            WidgetTreeNode parentTreeNode = moveTreeNode.ParentNode;
            int parentLayerIndex = parentTreeNode.ControlLayerIndex;
            int objIndex = parentTreeNode.ChildNodes.FindIndex(objTreeNode);
            int moveIndex = parentTreeNode.ChildNodes.FindIndex(moveTreeNode);
            if (objIndex >= 0)
            {
                // A drop on the node itself, or after its previous sibling, leaves the node where it
                // already is, so nothing is changed.
                if (objIndex == moveIndex
                    || (objIndex == (moveIndex - 1) && !isInsertBefore))
                {
                    return;
                }
                parentTreeNode.RemoveChildNode(moveTreeNode);

                if (isInsertBefore)
                {
                    parentTreeNode.InsertBefore(moveTreeNode, objTreeNode);
                }
                else
                {
                    parentTreeNode.InsertAfter(moveTreeNode, objTreeNode);
                }
                // Siblings are renumbered from the parent's layer index: with a parent at 5 and
                // three children, they get 5, 6 and 7.
                for (int i = 0; i < parentTreeNode.ChildNodes.Count; i++)
                {
                    UpdateControlLayerIndex(parentTreeNode.ChildNodes[i], i + parentLayerIndex);
                }
            }
            else
            {
                if(objTreeNode == moveTreeNode.ParentNode)
                {
                    parentTreeNode.RemoveChildNode(moveTreeNode);
                    parentTreeNode.InsertBefore(moveTreeNode, parentTreeNode.FirstChild);
                    for (int i = 0; i < parentTreeNode.ChildNodes.Count; i++)
                    {
                        UpdateControlLayerIndex(parentTreeNode.ChildNodes[i], i + parentLayerIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Descendants shift by the same gap as the node, keeping their offsets. Moving a node from
        /// 3 to 6 gives a gap of 3, so its child at 4 becomes 7.
        /// </summary>
        public void UpdateControlLayerIndex(WidgetTreeNode treeNode, int newIndex)
        {
            int gap = newIndex - treeNode.ControlLayerIndex;
            treeNode.ControlLayerIndex = newIndex;
            // The provider is expected to be a UIElement so that the panel's ZIndex follows the
            // layer index.
            Panel.SetZIndex(treeNode.TreeNodeProvider as System.Windows.UIElement, newIndex);
            UpdateChildControlLayerIndex(treeNode.ChildNodes, gap);
        }

        private void UpdateChildControlLayerIndex(ObservableCollection<WidgetTreeNode> childNodes, int gap)
        {
            foreach(WidgetTreeNode childNode in childNodes)
            {
                childNode.ControlLayerIndex = childNode.ControlLayerIndex + gap;
                Panel.SetZIndex(childNode.TreeNodeProvider as System.Windows.UIElement, childNode.ControlLayerIndex);
                UpdateChildControlLayerIndex(childNode.ChildNodes, gap);
            }
        }
    }
}
