using SolriTor.PRIVEVIOWidget.Model;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.GUIProject.Manager
{
    public class TreeNodeManager
    {
        public WidgetTreeNode RootNode { get; private set; }

        public TreeNodeManager()
        {
        }

        /// <summary>
        /// create root node
        /// </summary>
        /// <param name="provider"></param>
        public WidgetTreeNode CreateRootNode(ITreeNodeProvider provider)
        {
            // A hidden parent is created above the returned node, so the visible root always has a
            // ParentNode and can be moved or removed like any child.
            RootNode = CreateNode(null);
            var node = CreateNode(RootNode);
            if (provider != null)
            {
                node.SetTreeNodeProvider(provider, provider.GetType());

                FrameworkElement uiElement = provider as FrameworkElement;
                // A provider that is not a FrameworkElement gives null here and throws on
                // DataContext.
                node.SetNodeData(uiElement.DataContext);

                provider.LogicTreeNode = node;
            }

            return node;
        }

        /// <summary>
        /// 创建一个控件节点
        /// </summary>
        /// <param name="parentProvider"></param>
        /// <param name="newNodeProvider"></param>
        public void CreateChildNode(ITreeNodeProvider parentProvider, ITreeNodeProvider newNodeProvider)
        {
            FrameworkElement frame = newNodeProvider as FrameworkElement;
            var node = CreateNode(parentProvider.LogicTreeNode);
            node.SetTreeNodeProvider(newNodeProvider, newNodeProvider.GetType());
            node.SetNodeData(frame.DataContext);
            newNodeProvider.LogicTreeNode = node;
        }

        /// <summary>
        /// 创建一个控件节点并插入到指定节点前
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="newNodeProvider"></param>
        /// <param name="preSiblingNode"></param>
        /// <returns></returns>
        public void CreateAndInsertNode(WidgetTreeNode parentNode, ITreeNodeProvider newNodeProvider, WidgetTreeNode preSiblingNode)
        {
            FrameworkElement frame = newNodeProvider as FrameworkElement;
            var node = new WidgetTreeNode();
            node.SetTreeNodeProvider(newNodeProvider, newNodeProvider.GetType());
            node.SetNodeData(frame.DataContext);
            newNodeProvider.LogicTreeNode = node;
            // Unlike CreateChildNode, the node is linked to the parent only through InsertNode,
            // placed after preSiblingNode or first when it is null.
            InsertNode(parentNode, node, preSiblingNode);
        }

        /// <summary>
        /// 删除一个节点
        /// </summary>
        /// <param name="node"></param>
        public void RemoveChildNode(WidgetTreeNode node)
        {
            node.ParentNode?.RemoveChildNode(node);
        }

        public void SaveProjectUIXml()
        {
        }

        #region 操作逻辑视图树
        /// <summary>
        /// create node and add to specified parent
        /// </summary>
        /// <param name="parent"></param>
        public WidgetTreeNode CreateNode(WidgetTreeNode parent)
        {
            WidgetTreeNode child = new WidgetTreeNode();
            parent?.AddChildNode(child);
            return child;
        }

        /// <summary>
        /// Insert an existing child node into other's parent between existing child node
        /// </summary>
        /// <param name="parent"></param>
        public void InsertNode(WidgetTreeNode parent, WidgetTreeNode child, WidgetTreeNode preSiblingNode)
        {
            if (preSiblingNode == null)
            {
                parent.InsertBefore(child, parent.FirstChild);
            }
            else
            {
                parent.InsertAfter(child, preSiblingNode);
            }
        }

        /// <summary>
        /// create node and add to specified parent with child index
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="index"></param>
        public WidgetTreeNode CreateNode(WidgetTreeNode parent, int index)
        {
            WidgetTreeNode child = new WidgetTreeNode();
            // An index at or past the end gives a null reference node, which appends if
            // InsertBefore treats null as append. The parent is dereferenced here, so the later
            // null check never protects a null parent.
            WidgetTreeNode curChild = index < parent.ChildNodes.Count ? parent.ChildNodes[index] : null;
            parent?.InsertBefore(child, curChild);
            return child;
        }

        /// <summary>
        /// Check if it is the child node of the parent node
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="childNode"></param>
        /// <returns></returns>
        public bool IsLogicParentAndChild(WidgetTreeNode parentNode, WidgetTreeNode childNode)
        {
            // Searches all descendants, not just direct children.
            return IsContained(parentNode.ChildNodes, childNode);
        }
        private bool IsContained(ObservableCollection<WidgetTreeNode> treeNodes, WidgetTreeNode childNode)
        {
            bool bIsContained = false;
            foreach (var node in treeNodes)
            {
                if (childNode == node)
                {
                    return true;
                }
                else
                {
                    bIsContained = IsContained(node.ChildNodes, childNode);
                    if (bIsContained)
                    {
                        return true;
                    }
                }
            }
            return bIsContained;
        }

        /// <summary>
        /// Change the parent node of childNode node to parentNode
        /// </summary>
        /// <param name="childNode"></param>
        /// <param name="parentNode"></param>
        public void ModifyParentNode(WidgetTreeNode childNode, WidgetTreeNode newParentNode)
        {
            childNode.ParentNode.RemoveChildNode(childNode);
            newParentNode.AddChildNode(childNode);
        }

        /// <summary>
        /// Move the controls
        /// </summary>
        /// <param name="moveTreeNode">Nodes that need to be moved</param>
        /// <param name="objTreeNode">Target Node</param>
        public void Move(WidgetTreeNode moveTreeNode, WidgetTreeNode objTreeNode)
        {


        }

        /// <summary>
        /// Move treenode A to the VisualMainView of treenode B, placed in front or behind treenode B
        /// </summary>
        /// <param name="moveTreeNode"></param>
        /// <param name="objTreeNode"></param>
        /// <param name="isInsertBefore"></param>
        public void MoveTreeNode(WidgetTreeNode moveTreeNode, WidgetTreeNode objTreeNode, bool isInsertBefore)
        {
            var parent = moveTreeNode.ParentNode;
            var parentLayerIndex = parent.ControlLayerIndex;
            // objIndex is -1 when the target is not a sibling; that case only does something when
            // the target is the mover's own parent.
            var objIndex = ExtendObservableCollection.FindIndex<WidgetTreeNode>(parent.ChildNodes, objTreeNode);
            var moveIndex = ExtendObservableCollection.FindIndex<WidgetTreeNode>(parent.ChildNodes, moveTreeNode);

            if (objIndex >= 0)
            {
                // Skips moves that leave the order unchanged, checked against indexes before
                // removal: a drop on the node itself, before or after.
                if ((objIndex == moveIndex)
                    || ((objIndex == (moveIndex - 1)) && !isInsertBefore))
                {
                    return;
                }

                parent.RemoveChildNode(moveTreeNode);
                if (isInsertBefore)
                {
                    parent.InsertBefore(moveTreeNode, objTreeNode);
                }
                else
                {
                    parent.InsertAfter(moveTreeNode, objTreeNode);
                }

                // Sibling layers are renumbered contiguously from the parent's layer index, e.g.
                // parent layer 10 gives children 10, 11, 12.
                for (int i = 0; i < parent.ChildNodes.Count; i++)
                {
                    UpdateControlLayerIndex(parent.ChildNodes[i], i + parentLayerIndex);
                }
            }
            else if (objTreeNode == moveTreeNode.ParentNode)
            {
                parent.RemoveChildNode(moveTreeNode);
                // Dropping onto its own parent puts the node first, the lowest layer.
                parent.InsertBefore(moveTreeNode, parent.FirstChild);
                for (int i = 0; i < parent.ChildNodes.Count; i++)
                {
                    UpdateControlLayerIndex(parent.ChildNodes[i], i + parentLayerIndex);
                }
            }
        }

        /// <summary>
        /// 修改控件层级
        /// </summary>
        /// <param name="treeNode"></param>
        /// <param name="newIndex"></param>
        public void UpdateControlLayerIndex(WidgetTreeNode treeNode, int newIndex)
        {
            // Descendants shift by the same delta, e.g. moving from 5 to 8 adds 3 to every child,
            // so their relative order is kept.
            int gap = newIndex - treeNode.ControlLayerIndex;
            treeNode.ControlLayerIndex = newIndex;
            Panel.SetZIndex((UIElement)(treeNode.TreeNodeProvider), newIndex);

            UpdateChildControlLayerIndex(treeNode.ChildNodes, gap);
        }

        private void UpdateChildControlLayerIndex(ObservableCollection<WidgetTreeNode> childNodes, int gap)
        {
            foreach (var childNode in childNodes)
            {
                childNode.ControlLayerIndex += gap;
                Panel.SetZIndex((UIElement)(childNode.TreeNodeProvider), childNode.ControlLayerIndex);
                UpdateChildControlLayerIndex(childNode.ChildNodes, gap);
            }
        }
        #endregion
    }
}
