using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// One widget in the logic tree of the design: its control (the provider), its data and its
    /// child widgets in layer order.
    /// </summary>
    public class WidgetTreeNode : INotifyPropertyChanged
    {
        public ObservableCollection<WidgetTreeNode> ChildNodes { get; } = new ObservableCollection<WidgetTreeNode>();

        public WidgetTreeNode ParentNode { get; private set; }

        /// <summary>
        /// Null for the first child and for a node without parent.
        /// </summary>
        public WidgetTreeNode PreviousSibling
        {
            get
            {
                int index = ParentNode?.ChildNodes.IndexOf(this) ?? -1;
                return index > 0 ? ParentNode.ChildNodes[index - 1] : null;
            }
        }

        /// <summary>
        /// Null for the last child and for a node without parent.
        /// </summary>
        public WidgetTreeNode NextSibling
        {
            get
            {
                int index = ParentNode?.ChildNodes.IndexOf(this) ?? -1;
                return index >= 0 && index < ParentNode.ChildNodes.Count - 1 ? ParentNode.ChildNodes[index + 1] : null;
            }
        }

        public WidgetTreeNode FirstChild
        {
            get { return ChildNodes.Count > 0 ? ChildNodes[0] : null; }
        }

        public ITreeNodeProvider TreeNodeProvider { get; private set; }

        private object nodeData;
        /// <summary>
        /// The PropertyData read from the .rtkui file until the control is rebuilt, then the
        /// widget's DesignerItemData.
        /// </summary>
        public object NodeData
        {
            get { return nodeData; }
            private set
            {
                nodeData = value;
                RaisePropertyChanged("NodeData");
            }
        }

        /// <summary>
        /// The type of the widget control.
        /// </summary>
        public Type WidgetType { get; private set; }

        public int ControlLayerIndex { get; set; }

        public bool IsLocked { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public WidgetTreeNode()
        {
        }

        public void SetTreeNodeProvider(ITreeNodeProvider provider, Type controlType)
        {
            TreeNodeProvider = provider;
            WidgetType = controlType;
        }

        public void SetNodeData(object data)
        {
            NodeData = data;
        }

        public void SetControlType(Type controlType)
        {
            WidgetType = controlType;
        }

        public void AddChildNode(WidgetTreeNode node)
        {
            node.ParentNode = this;
            ChildNodes.Add(node);
        }

        public void RemoveChildNode(WidgetTreeNode node)
        {
            if (ChildNodes.Remove(node))
            {
                node.ParentNode = null;
            }
        }

        /// <summary>
        /// Puts node before refNode; a null refNode, or one that is not a child here, appends it.
        /// </summary>
        public void InsertBefore(WidgetTreeNode node, WidgetTreeNode refNode)
        {
            int index = refNode == null ? -1 : ChildNodes.IndexOf(refNode);
            node.ParentNode = this;
            if (index < 0)
            {
                ChildNodes.Add(node);
            }
            else
            {
                ChildNodes.Insert(index, node);
            }
        }

        /// <summary>
        /// Puts node after refNode; a refNode that is not a child here puts it first.
        /// </summary>
        public void InsertAfter(WidgetTreeNode node, WidgetTreeNode refNode)
        {
            int index = ChildNodes.IndexOf(refNode);
            node.ParentNode = this;
            ChildNodes.Insert(index + 1, node);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
