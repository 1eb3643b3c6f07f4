/*
 * Contract for nodes of a logical item tree that pairs a parent link and an observable child
 * collection with child add and remove calls, position, selection state, a maximum z-index query
 * and data-context attachment, and that also carries a tree node through ITreeNodeProvider.
 */
using System;
using System.Collections.ObjectModel;
using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    public interface IDesignerItem:ITreeNodeProvider
    {
        IDesignerItem LogicParentItem { get; set; }
        ObservableCollection<IDesignerItem> LogicChildItems { get; set; }
        double ActualX { get; set; }
        double ActualY { get; set; }
        bool IsSelectable { get; set; }
        bool IsControlSelected { get; set; }
        bool IsActualContainer { get; }

        void AddChildItem(IDesignerItem child);

        void RemoveChildItem(IDesignerItem child);

        int GetMaxZIndex();

        void AttachDataContext(Object data);

    }
}
