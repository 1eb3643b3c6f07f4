/*
 * Extension methods for z-order and container lookup in the designer tree. GetMaxZIndex reads
 * Panel.ZIndex from one level of children, with the source of those children chosen by the control
 * type. GetCollectionMaxZIndex applies the same rule to any collection. FindActualContainer climbs
 * LogicParentItem links until it reaches an item flagged IsActualContainer. DNormalContainer
 * relies on that item to decide which panel draws a descendant.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    public static class IDesignerItemExtension
    {
        /// <summary>
        /// 非递归
        /// </summary>
        /// <returns></returns>
        public static int GetMaxZIndex<T>(this T item,DControlType type) where T:IDesignerItem
        {
            // Starts at 0, so the result is never negative: children at z -3 and -1 give 0, and no
            // children give 0.
            int max = 0;
            if (type == DControlType.DCanvas)
            {
                // DCanvas items are expected to be Panels themselves; this cast fails otherwise.
                var children = (item as Panel).Children;
                foreach (var child in children)
                {
                    int z = Panel.GetZIndex((System.Windows.UIElement)child);
                    if (z > max)
                    {
                        max = z;
                    }
                }
            }
            else if (type == DControlType.DContainer)
            {
                // Reads the template panel; before the template is applied Container is null and
                // the result stays 0.
                var panel = (item as IActualContainer).Container;
                if (panel != null)
                {
                    foreach (var child in panel.Children)
                    {
                        int z = Panel.GetZIndex((System.Windows.UIElement)child);
                        if (z > max)
                        {
                            max = z;
                        }
                    }
                }
            }
            else if (type == DControlType.DItem)
            {
                // DItem also counts the item's own ZIndex, but only when LogicChildItems is not
                // null: children at 2 and 5 with own 7 give 7.
                if (item.LogicChildItems != null)
                {
                    foreach (var child in item.LogicChildItems)
                    {
                        int z = Panel.GetZIndex((System.Windows.UIElement)child);
                        if (z > max)
                        {
                            max = z;
                        }
                    }
                    int ownZ = Panel.GetZIndex(item as System.Windows.UIElement);
                    if (ownZ > max)
                    {
                        max = ownZ;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// 非递归
        /// </summary>
        /// <returns></returns>
        public static int GetCollectionMaxZIndex(ICollection<object> collection)
        {
            // Same rule as GetMaxZIndex; every element must be a UIElement, or the cast throws.
            int max = 0;
            foreach (var child in collection)
            {
                int z = Panel.GetZIndex((System.Windows.UIElement)child);
                if (z > max)
                {
                    max = z;
                }
            }
            return max;
        }

        /// <summary>
        /// 寻找"逻辑父节点"
        /// </summary>
        /// <returns>null when no logic ancestor is an actual container</returns>
        public static IDesignerItem FindActualContainer(this IDesignerItem item)
        {
            var parent = item.LogicParentItem; //递归寻找”逻辑树“上的节点

            if (parent == null)
            {
                return null;
            }
            if (parent.IsActualContainer)
            {
                return parent;
            }

            return FindActualContainer(parent);
        }
    }
}
