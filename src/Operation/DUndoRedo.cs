/*
 * Replays designer edit records against the live controls using the shared UndoRedoHelper. Undo
 * takes a record from the helper, applies it, and pushes a matching record onto the redo side.
 * Redo does the reverse and pushes onto the undo side without asking the helper to clear redo.
 * Three record types are handled: property snapshots, item add/remove/layer/parent changes, and
 * tab-view item add/remove. Item records are changed in place (parent and previous sibling
 * swapped), so the same object can be replayed in the opposite direction. Each structural step
 * keeps the child items, the widget tree nodes and control-name registration in step.
 */
using SolriTor.General;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.PRIVEVIOWidget.Widget;
using System.Collections.Generic;
using System.Windows;

namespace SolriTor.Operation
{
    public class DUndoRedo
    {
        /// <summary>
        /// Guards only the assignment of _instance in the instance constructor.
        /// </summary>
        private static object _globalLock;
        /// <summary>
        /// Most recently constructed instance; stays null until a DUndoRedo is created.
        /// </summary>
        private static DUndoRedo _instance;
        /// <summary>
        /// Static, so every instance shares the one helper that each constructor fetches.
        /// </summary>
        private static UndoRedoHelper _helper;

        /// <summary>
        /// Returns null before any DUndoRedo has been constructed; each later construction replaces
        /// it.
        /// </summary>
        public static DUndoRedo Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Runs before any instance constructor, so the lock already exists when the first
        /// constructor runs.
        /// </summary>
        static DUndoRedo()
        {
            _globalLock = new object();
        }

        public DUndoRedo()
        {
            lock (_globalLock)
            {
                _instance = this;
            }

            // Assigned outside the lock; each new instance stores the same UndoRedoHelper.Instance
            // again.
            _helper = UndoRedoHelper.Instance;
        }

        /// <summary>
        /// Add Undo Object
        /// </summary>
        public void PushToUndoStack<T>(T obj, bool isClearRedoStack)
        {
            // The flag goes straight to the helper; Redo passes false when it pushes its own
            // records.
            _helper.PushToUndoStack(obj, isClearRedoStack);
        }

        /// <summary>
        /// Abandon latest undo
        /// </summary>
        public void Abandon()
        {
            // The record returned by the helper is discarded: unlike Undo, it is neither applied
            // nor pushed to the redo side.
            _helper.Undo();
        } 


        /// <summary>
        /// Get undo count
        /// </summary>
        public int UndoCount()
        {
            return _helper.UndoCount();
        }


        /// <summary>
        /// Can undo
        /// </summary>
        public bool CanUndo()
        {
            return _helper.CanUndo();
        }

        /// <summary>
        /// Can redo
        /// </summary>
        public bool CanRedo()
        {
            return _helper.CanRedo();
        }

        /// <summary>
        /// Undo
        /// </summary>
        public void Undo()
        {
            // A null record means there is nothing to undo, so nothing changes.
            object record = _helper.Undo();

            if (record == null)
                return;

            #region Property Modified Undo
            // Property records store the old values by name; the current values of the same names
            // are saved as the redo record before the old ones are written back.
            if (record is DPropertyChangedObject)
            {
                DPropertyChangedObject obj = record as DPropertyChangedObject;
                var       findElement = obj.Control as FrameworkElement;
                // If Control is not a FrameworkElement, or its DataContext is not
                // DesignerItemData, dataContext is null: the redo record gets null values, no
                // property is set, and the redo record is still pushed.
                var     dataContext = findElement?.DataContext as DesignerItemData;
                var   pairs = new Dictionary<string, object>();

                // Example: the record holds Width = 100 and the control now has Width = 150, so
                // the redo record gets Width = 150 and Width is then set back to 100.
                foreach (KeyValuePair<string, object> pair in obj.PropertyNameValuePairs)
                    pairs.Add(pair.Key, dataContext?.GetPropertyValue(pair.Key));

                DPropertyChangedObject redo = new DPropertyChangedObject{
                    Control = findElement,
                    PropertyNameValuePairs = pairs
                };

                // Pushed before the old values are applied, so it holds the values as they were
                // just before this undo.
                _helper.PushToRedoStack(redo);

                // The background trigger is switched off while the values are restored and
                // switched back on afterwards.
                dataContext?.SetBackgroudTrigger(false);

                foreach (KeyValuePair<string, object> pair in obj.PropertyNameValuePairs)
                    dataContext?.SetPropertyValue(pair.Key, pair.Value);

                dataContext?.SetBackgroudTrigger(true);

                return;
            }
            #endregion

            #region Add/Remove Control UndoRedo
            else if (record is DItemUndoRedoObject)
            {
                // The cast on the data line needs CurrentItem to be a FrameworkElement whose
                // DataContext is DesignerItemData; otherwise it throws.
                DItemUndoRedoObject obj = record as DItemUndoRedoObject;
                var                parent = obj.ParentControl as IDesignerItem;
                var                item = obj.CurrentItem as IDesignerItem;
                var                data = (DesignerItemData)(item as FrameworkElement).DataContext;

                #region Add Control Undo
                // Undoing an add detaches the item from its parent, removes its tree node, then
                // unregisters its control name.
                if (obj.DItemOpType == DItemOperationType.AddDItem)
                {
                    parent.RemoveChildItem(item);
                    CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(item.LogicTreeNode);
                    data.RemoveControlName();
                }
                #endregion

                #region Remove Control Undo
                else if (obj.DItemOpType == DItemOperationType.RemoveDItem)
                {
                    // Undoing a remove reattaches the item, puts its tree node back at its
                    // recorded position, then registers its name again.
                    parent.AddChildItem(item);
                    InsertTreeNode(parent, item, obj);
                    data.AddControlName();
                }
                #endregion

                #region Modify Control Layer Undo
                else if (obj.DItemOpType == DItemOperationType.ModifyDItemLayer)
                {
                    // The same ModifyLayer call serves both undo and redo, because it swaps the
                    // stored sibling each time.
                    ModifyLayer(item, parent, obj);
                }
                #endregion

                #region Modify Control Parent Undo
                else if (obj.DItemOpType == DItemOperationType.ModifyDItemParent)
                {
                    // Current sibling and current parent are captured before the item is detached,
                    // because they become the record's values for the opposite move.
                    WidgetTreeNode   childNode = item.LogicTreeNode;
                    WidgetTreeNode   childNodeOldSibling = childNode.PreviousSibling;
                    IDesignerItem    currentParentItem = item.LogicParentItem;
                    WidgetTreeNode   parentNode = parent.LogicTreeNode;
                    
                    currentParentItem.RemoveChildItem(item);
                    CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(item.LogicTreeNode);

                    // A null OldPreviousSibling means the node was the first child, so it goes
                    // before the parent node's current first child.
                    if (obj.OldPreviousSibling == null)
                        parent.LogicTreeNode.InsertBefore(childNode, parentNode.FirstChild);
                    else
                        parentNode.InsertAfter(childNode, obj.OldPreviousSibling);

                    parent.AddChildItem(item);

                    // Children are renumbered from the parent's layer index, e.g. parent index 3
                    // with three children gives 3, 4 and 5.
                    int  nodeIndex = parentNode.ControlLayerIndex;
                    for (int i = 0; i < parentNode.ChildNodes.Count; i++)
                        CommonUtil.WidgetTreeNodeMgr.UpdateControlLayerIndex(parentNode.ChildNodes[i], i + nodeIndex);

                    // The record now describes the move back, so redo can run the same steps on
                    // it.
                    obj.ParentControl = currentParentItem;
                    obj.OldPreviousSibling = childNodeOldSibling;
                }
                #endregion

                // The same, now updated, object goes onto the redo side.
                _helper.PushToRedoStack(obj);

                return;
            }
            #endregion

            #region SelectorItem Add/Remove Undo
            else if (record is DSelectorItemUndoRedoObject)
            {

                // Tab-view records: the tab view's parent is taken as a DScreen.
                DSelectorItemUndoRedoObject obj = (DSelectorItemUndoRedoObject)record;
                var                      selectorItem = obj.CurrentSelectorItem as DTabViewItem;
                var                      selector = obj.CurrentSelector as DTabView;
                var                      parent = obj.SelectorParent as DScreen;
                // Undoing a tab add removes the tab, its name and its node; if the tab view then
                // has no tabs, the tab view itself is removed from the screen and the tab-view
                // button is hidden.
                if (obj.DSelectorItemOpType == DSelectorItemOperationType.AddDSelectorItem)
                {
                    selector.RemoveChildItem(selectorItem);
 
                    (selectorItem.DataContext as DesignerItemData).RemoveControlName();
                    CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(selectorItem.LogicTreeNode);
                    // Checked after the tab is removed, so it is true only when the last tab has
                    // just gone.
                    if (selector.LogicChildItems.Count == 0)
                    {
                        parent.RemoveChildItem(selector);
                        (selector.DataContext as DesignerItemData).RemoveControlName();
                        CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(selector.LogicTreeNode);
                        (App.Current.MainWindow as MainWindow).designControl.TabViewButtonVisibility = Visibility.Collapsed;
                    }
                }
                else if (obj.DSelectorItemOpType == DSelectorItemOperationType.RemoveDSelectorItem)
                {
                    // An empty tab view means it was removed together with its last tab, so it is
                    // restored to the screen, named, given a tree node and the button shown before
                    // the tab is added.
                    if (selector.LogicChildItems.Count == 0)
                    { 
                        parent.AddChildItem(selector);
                        (selector.DataContext as DesignerItemData).AddControlName();
                        CommonUtil.WidgetTreeNodeMgr.CreateChildNode(parent, selector);
                        (App.Current.MainWindow as MainWindow).designControl.TabViewButtonVisibility = Visibility.Visible;
                    }
                    selector.AddTab(selectorItem);
                    (selectorItem.DataContext as DesignerItemData).AddControlName();
                    // The tab's node is placed relative to ItemOldPreviousSibling; unlike item
                    // records, this value is not updated here.
                    CommonUtil.WidgetTreeNodeMgr.InsertNode(selector.LogicTreeNode, selectorItem.LogicTreeNode, obj.ItemOldPreviousSibling);
                    // Each logical child of the restored tab is passed to the tab's AddChildItem
                    // again.
                    foreach (IDesignerItem child in selectorItem.LogicChildItems)
                        selectorItem.AddChildItem(child);
                }
                _helper.PushToRedoStack(obj);
            }
            #endregion
        }

        /// <summary>
        /// Redo
        /// </summary>
        public void Redo()
        {
            // Mirrors Undo; a null record means there is nothing to redo.
            var   record = _helper.Redo();

            if (record == null)
                return;

            #region Property Modified Redo
            // Snapshots the current values into an undo record before writing the redo values, so
            // the change can be undone again.
            if (record is DPropertyChangedObject)
            {
                DPropertyChangedObject obj = record as DPropertyChangedObject;
                FrameworkElement       findElement = obj.Control as FrameworkElement;
                var dataContext = findElement?.DataContext as DesignerItemData;
                var pairs = new Dictionary<string, object>();

                foreach (KeyValuePair<string, object> pair in obj.PropertyNameValuePairs)
                    pairs.Add(pair.Key, dataContext?.GetPropertyValue(pair.Key));

                DPropertyChangedObject undo = new DPropertyChangedObject
                {
                    Control = findElement,
                    PropertyNameValuePairs = pairs
                };

                // False is passed so this replay is not treated as a new edit that clears the redo
                // side.
                _helper.PushToUndoStack(undo, false);

                // The background trigger is handled the same way as in Undo.
                dataContext?.SetBackgroudTrigger(false);

                foreach (KeyValuePair<string, object> pair in obj.PropertyNameValuePairs)
                    dataContext?.SetPropertyValue(pair.Key, pair.Value);

                dataContext?.SetBackgroudTrigger(true);

                return;
            }
            #endregion

            #region Add/Remove Control Redo 
            else if (record is DItemUndoRedoObject)
            {
                DItemUndoRedoObject obj = record as DItemUndoRedoObject;
                var                 parent = obj.ParentControl as IDesignerItem;
                var                 item = obj.CurrentItem as IDesignerItem;
                var                 data = (DesignerItemData)(item as FrameworkElement).DataContext;

                #region Add Control Redo
                // Redoing an add creates the tree node first, then attaches the item and registers
                // its name.
                if (obj.DItemOpType == DItemOperationType.AddDItem)
                {
                    CommonUtil.WidgetTreeNodeMgr.CreateChildNode(parent, item);
                    parent.AddChildItem(item);

                    data.AddControlName();
                }
                #endregion

                #region Remove Control Redo
                else if (obj.DItemOpType == DItemOperationType.RemoveDItem)
                {
                    // Redoing a remove detaches the item and saves its node's previous sibling
                    // before the node is removed, so a later undo can put it back in the same
                    // place.
                    parent.RemoveChildItem(item);

                    //Backup treenode previous sibling
                    WidgetTreeNode childNode = item.LogicTreeNode;
                    obj.OldPreviousSibling = childNode.PreviousSibling;

                    CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(childNode);
                    data.RemoveControlName();
                }
                #endregion

                #region Modify Control Layer Redo
                else if (obj.DItemOpType == DItemOperationType.ModifyDItemLayer)
                {
                    // Same swap as in Undo, which is why one record can be replayed in both
                    // directions.
                    ModifyLayer(item, parent, obj);
                }
                #endregion

                #region Modify Control Parent Redo
                else if (obj.DItemOpType == DItemOperationType.ModifyDItemParent)
                {
                    // Same steps as the Undo parent change, except that the node is placed with
                    // InsertNode using OldPreviousSibling.
                    WidgetTreeNode   childNode = item.LogicTreeNode;
                    WidgetTreeNode   childNodeOldSibling = childNode.PreviousSibling;

                    IDesignerItem    currentParentItem = item.LogicParentItem;

                    currentParentItem.RemoveChildItem(item);
                    CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(item.LogicTreeNode);

                    WidgetTreeNode   parentNode = parent.LogicTreeNode;
                    CommonUtil.WidgetTreeNodeMgr.InsertNode(parentNode, childNode, obj.OldPreviousSibling);
                    parent.AddChildItem(item);

                    // Renumbers the new parent's children from its layer index, as Undo does.
                    int  nodeIndex = parentNode.ControlLayerIndex;
                    for (int i = 0; i < parentNode.ChildNodes.Count; i++)
                        CommonUtil.WidgetTreeNodeMgr.UpdateControlLayerIndex(parentNode.ChildNodes[i], i + nodeIndex);

                    // Swapped again so the record once more describes the move back.
                    obj.ParentControl = currentParentItem;
                    obj.OldPreviousSibling = childNodeOldSibling;
                }
                #endregion

                // The updated record returns to the undo side without clearing redo.
                _helper.PushToUndoStack(obj, false);

                return;
            }
            #endregion

            #region SelectorItem Add/Remove Redo
            else if (record is DSelectorItemUndoRedoObject)
            {
                DSelectorItemUndoRedoObject obj = (DSelectorItemUndoRedoObject)record;
                var  selectorItem = obj.CurrentSelectorItem as DTabViewItem;
                var  selector = obj.CurrentSelector as DTabView;
                var  parent = obj.SelectorParent as DScreen;
                if (obj.DSelectorItemOpType == DSelectorItemOperationType.AddDSelectorItem)
                {
                    // An empty tab view was removed with its last tab, so it is put back on the
                    // screen before the tab is added.
                    if (selector.LogicChildItems.Count == 0)
                    {
                        parent.AddChildItem(selector);
                        (selector.DataContext as DesignerItemData).AddControlName();
                        CommonUtil.WidgetTreeNodeMgr.CreateChildNode(parent, selector);
                        (App.Current.MainWindow as MainWindow).designControl.TabViewButtonVisibility = Visibility.Visible;
                    }
                    selector.AddTab(selectorItem);
                    (selectorItem.DataContext as DesignerItemData).AddControlName();
                    CommonUtil.WidgetTreeNodeMgr.InsertNode(selector.LogicTreeNode, selectorItem.LogicTreeNode, obj.ItemOldPreviousSibling);
                }
                else if (obj.DSelectorItemOpType == DSelectorItemOperationType.RemoveDSelectorItem)
                {
                    // Redoing a tab removal deletes the tab, and also the tab view if no tabs
                    // remain, hiding the button.
                    selector.RemoveChildItem(selectorItem);
                    (selectorItem.DataContext as DesignerItemData).RemoveControlName();
                    CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(selectorItem.LogicTreeNode);
                    if (selector.LogicChildItems.Count == 0)
                    {
                        parent.RemoveChildItem(selector);
                        (selector.DataContext as DesignerItemData).RemoveControlName();
                        CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(selector.LogicTreeNode);
                        (App.Current.MainWindow as MainWindow).designControl.TabViewButtonVisibility = Visibility.Collapsed;
                    }
                }
                // Pushed without clearing redo, like the other Redo branches.
                _helper.PushToUndoStack(obj, false);
            }
            #endregion
        }

        /// <summary>
        /// Insert TreeNode
        /// </summary>
        private void InsertTreeNode(IDesignerItem parent, IDesignerItem item, DItemUndoRedoObject obj)
        {
            // Puts the item's node back under the parent, next to the recorded sibling, renumbers
            // layers, then stores the sibling captured before the insert for the opposite replay.
            WidgetTreeNode   childNode = item.LogicTreeNode;
            WidgetTreeNode   childNodeOldSibling = childNode.PreviousSibling;
            WidgetTreeNode   parentNode = parent.LogicTreeNode;

            //The parentcontrol old prev item is null, so insert to first position
            if (obj.OldPreviousSibling == null)
                parentNode.InsertBefore(childNode, parent.LogicTreeNode.FirstChild);
            else
                parentNode.InsertAfter(childNode, obj.OldPreviousSibling);

            // Renumbering is needed because the inserted node shifts every later sibling's layer
            // index by one.
            int   nodeIndex = parentNode.ControlLayerIndex;
            for (int i = 0; i < parentNode.ChildNodes.Count; i++)
                CommonUtil.WidgetTreeNodeMgr.UpdateControlLayerIndex(parentNode.ChildNodes[i], i + nodeIndex);

            // Stored so that a later redo of the removal starts from the node's state before this
            // insert.
            obj.OldPreviousSibling = childNodeOldSibling;
        }

        /// <summary>
        /// Modify Layer last and redo
        /// </summary>
        private void ModifyLayer(IDesignerItem child, IDesignerItem parent ,DItemUndoRedoObject obj)
        {
            // Moves the node from its current position to the recorded one and records where it
            // was, so a second call with the same record restores the first order.
            WidgetTreeNode    childNode = child.LogicTreeNode;
            WidgetTreeNode    childNodeOldSibling = childNode.PreviousSibling;
            // The node is detached before InsertNode so it is not under the parent twice.
            CommonUtil.WidgetTreeNodeMgr.RemoveChildNode(childNode);

            WidgetTreeNode     parentNode = parent.LogicTreeNode;
            CommonUtil.WidgetTreeNodeMgr.InsertNode(parentNode, childNode, obj.OldPreviousSibling);
            obj.OldPreviousSibling = childNodeOldSibling;

            // After the move, children are renumbered from the parent's index so layer order
            // follows the node order.
            int  nodeIndex = parentNode.ControlLayerIndex;
            for (int i = 0; i < parentNode.ChildNodes.Count; i++)
                CommonUtil.WidgetTreeNodeMgr.UpdateControlLayerIndex(parentNode.ChildNodes[i], i + nodeIndex);
        }
    }
}
