/*
 * A designer container that keeps the logical tree of items apart from where they are drawn: a
 * Canvas taken from its template. Children added before the template is applied wait in a buffer
 * and are moved into that panel once. Adding or removing a child also walks the child's logical
 * descendants and routes each to its nearest actual container, found through FindActualContainer.
 * As a result, nested items are drawn by the closest container ancestor rather than by their plain
 * logical parent. SafeAdd keeps any element from entering the panel twice.
 */
using SolriTor.Operation;
using SolriTor.PRIVEVIOWidget.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    public class DNormalContainer : DesignerItem, ITreeNodeProvider, IActualContainer
    {
        /// <summary>
        /// Children added while Container is still null; drained into the panel and cleared when
        /// the template is first applied.
        /// </summary>
        private List<IDesignerItem> tempSavedItem = new List<IDesignerItem>();

        /// <summary>
        /// True makes FindActualContainer stop at this item, so descendants of non-container
        /// children are drawn in this item's panel.
        /// </summary>
        public override bool IsActualContainer { get; set; } = true;

        public Canvas Container { get; set; }

        private DragDecorator dragDecorator;


        static DNormalContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DNormalContainer), new FrameworkPropertyMetadata(typeof(DNormalContainer)));
        }

        public void RegisterMouseDownEvent()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
          
            // The panel is looked up only while Container is null, so a later template reapply
            // keeps the first panel.
            if (Container == null)
            {
                Container = this.GetTemplateChild("PART_ContentPanel") as DScreen;
                if (tempSavedItem.Count > 0)
                {
                    for (int i = 0; i < tempSavedItem.Count; i++)
                    {
                        SafeAdd((UIElement)tempSavedItem[i]);
                    }
                }
                tempSavedItem.Clear();
            }

            if (dragDecorator == null)
            {
                dragDecorator = this.GetTemplateChild("PART_DragThumb") as DragDecorator;
            }
        }
     
     
        /// <summary>
        /// Only a parentless child is adopted into LogicChildItems; a descendant routed here by
        /// AddChildrenToContainer keeps its own logical parent and is only drawn here.
        /// </summary>
        public override void AddChildItem(IDesignerItem child)
        {
            if (child.LogicParentItem == null)
            {
                child.LogicParentItem = this;
                LogicChildItems.Add(child);
            }
            
            if (Container != null)
            {
                SafeAdd((UIElement)child);
            }
            else
            {
                tempSavedItem.Add(child);
            }
            //逻辑树上的子孙都需要添加到容器中
            AddChildrenToContainer(child, child.LogicChildItems);

        }

        private void AddChildrenToContainer(IDesignerItem logicParent, ObservableCollection<IDesignerItem> children)
        {
            // Targets are gathered before any add, so enumeration of children finishes before any
            // container is changed.
            var all = new List<Tuple<IDesignerItem, IDesignerItem>>();
            foreach (var item in children)
            {
                //注意，如果child已经是嵌套容器，那么自动把它视为容器的逻辑父节点，不需要再次桥接。
                if (item.LogicParentItem == null)
                {
                    item.LogicParentItem = logicParent;
                }                              
                var actualContainer = item.FindActualContainer();
                all.Add(new Tuple<IDesignerItem, IDesignerItem>(actualContainer, item));
            }
            foreach (var item in all)
            {
                item.Item1.AddChildItem(item.Item2);
            }
        }

        /// <summary>
        /// Descendants are removed first, while the child's logical links still lead to their real
        /// containers. A child still waiting for the template leaves the buffered list too.
        /// </summary>
        public override void RemoveChildItem(IDesignerItem child)
        {
            RemoveChildrenFromContainer(child.LogicChildItems);

            Container?.Children.Remove((UIElement)child);
            tempSavedItem.Remove(child);
            // Cleared so that adding the child again later makes its new container adopt it.
            child.LogicParentItem = null;
            LogicChildItems.Remove(child);
        }

        private void RemoveChildrenFromContainer(ObservableCollection<IDesignerItem> children)
        {
            var all = new List<Tuple<IDesignerItem, IDesignerItem>>();
            foreach (var item in children)
            {
                // Resolved while the logical links are still intact, before RemoveChildItem clears
                // LogicParentItem.
                var actualContainer = item.FindActualContainer();         
                all.Add(new Tuple<IDesignerItem, IDesignerItem>(actualContainer, item));
            }
            foreach (var item in all)
            {
                item.Item1.RemoveChildItem(item.Item2);
            }
        }

        private void SafeAdd(UIElement element)
        {
            // Adding an element already in Children would throw in WPF, so repeated adds become
            // no-ops.
            if (Container.Children.IndexOf(element) < 0)
            {
                Container.Children.Add(element);
            }
        }

    }
}
