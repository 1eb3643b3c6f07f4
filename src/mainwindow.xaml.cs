/*
 * Runs the main designer window. It connects the design canvas, the widget tree view, the image
 * and font resource panes, and the menu commands to shared static managers and singletons. The
 * constructor restores the window's size and position from the app config, and Window_Closing
 * writes them back. Selection runs both ways between the tree and the canvas: picking a tree node
 * selects its designer item, and a canvas SelectedObjectChanged selects the matching tree row.
 * Tree drag-drop and the layer context menu push an undo record and mark the project edited before
 * they move a node. Export and simulate run on worker tasks, while image and font data load in
 * Window_Loaded, after construction.
 */
using Microsoft.Win32;
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.General;
using SolriTor.Operation;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.PRIVEVIOWidget.Widget;
using SolriTor.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolriTor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Supplies the TTF list bound to fontListView. BtnAddFont_Click and BtnDeleteFont_Click
        /// add or remove entries only after the file copy or delete succeeds.
        /// </summary>
        private FontResourceManager fontResourceManager = new FontResourceManager();
        /// <summary>
        /// Reloads the static LocalImageResManager.ImageResCollection that the image panes and the
        /// UISelectable image managers read. The same instance is handed to the image dialogs.
        /// </summary>
        private LocalImageResManager localImgResMgr = new LocalImageResManager();
        private string curTitle = string.Format("RTKIOT Visual Designer - {0}", PathManager.QueryProjectPath());
        /// <summary>
        /// Last size seen while the window was in the Normal state, kept current by
        /// OnRenderSizeChanged. Closing a maximized window therefore saves the restored size rather
        /// than the screen-filling one. The constructor replaces these defaults with the configured
        /// size.
        /// </summary>
        private double NormalActualWidth = 1100d;
        private double NormalActualHeight = 660d;
        /// <summary>
        /// Tree node chosen for a drag or for the back/front context menu. A left press sets it
        /// only for selectable nodes, and a right press sets it for any selectable node. A drop or
        /// a menu action clears it. Null means there is nothing to move.
        /// </summary>
        private WidgetTreeNode moveTreeviewNode;
        private DUndoRedo UndoRedo;
        private PRIVEVIOProjectManager projectManager;
        /// <summary>
        /// Asked on closing whether pending edits should be saved, then reset for the next window.
        /// </summary>
        private ISaveProjectProxy saveProjectProxy = new SaveProjectProxy();
        /// <summary>
        /// Holds the current project's UI XML path while the start page is open. Window_Closing
        /// writes to this path when it is set, so closing after another project has been picked
        /// still writes this window's tree to its own file, not to whatever path PathManager
        /// reports at that moment.
        /// </summary>
        private string oldProjectUIXmlPath = null;
        /// <summary>
        /// True only while ImageSettingListWindow is shown, because ShowDialog blocks until the
        /// dialog closes. CbxDevImgConvertSetting_SelectionChanged reads it to rebuild the combo
        /// text when the dialog clears the selection.
        /// </summary>
        private bool isImageSettingWindowOpen = false;
        /// <summary>
        /// Raised by TreeViewDesign_SelectedItemChanged for every selected item except a screen.
        /// Its one handler moves keyboard focus to that element after a short delay.
        /// </summary>
        private event EventHandler<FocusEventArgs> FocusDControlEvent;
        /// <summary>
        /// Carries the element that should receive keyboard focus.
        /// </summary>
        public class FocusEventArgs : EventArgs
        {
            public FrameworkElement Element { get; private set; }
            public FocusEventArgs(FrameworkElement element)
            {
                Element = element;
            }
        }

        /// <summary>
        /// Applies the saved window geometry, resets the shared name registry and edit state for
        /// the new project, and fills the toolbox for the current part number. Image and font
        /// resources are not loaded here; Window_Loaded does that.
        /// </summary>
        public MainWindow(PRIVEVIOProjectManager projectManager)
        {
            InitializeComponent();
            
            this.projectManager = projectManager;

            var cfgData = GUIProject.Manager.AppConfigManager.AppCfgData;
            // Width and Height are set even when the window will start maximized, so restoring it
            // later returns to the saved normal size.
            this.Width = cfgData.MainWidth;
            this.Height = cfgData.MainHeight;
            this.NormalActualWidth = cfgData.MainWidth;
            this.NormalActualHeight = cfgData.MainHeight;
            this.Left = cfgData.Left;
            this.Top = cfgData.Top;
            if (cfgData.IsMaximized == true)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }

            this.FocusDControlEvent += new EventHandler<FocusEventArgs>(MainWindow_FocusDControlEvent);

            UndoRedo = new DUndoRedo();
            // Both are process-wide singletons that outlive a window, so they are reset before a
            // new project is shown. A window opened from the start page therefore begins with no
            // edits recorded and the title has no asterisk.
            SolriTor.PRIVEVIOWidget.Model.DNameMgr.Instance.Reset();
            RecordEditState.Instance.Reset();
            // RecordEditState is a shared instance, so the handler is removed again when this
            // window closes. Windows reopened from the start page would otherwise stack handlers.
            RecordEditState.Instance.PropertyChanged -= RecordEditStateInstance_PropertyChanged;
            RecordEditState.Instance.PropertyChanged += RecordEditStateInstance_PropertyChanged;
            this.Closed += (sender, e) => RecordEditState.Instance.PropertyChanged -= RecordEditStateInstance_PropertyChanged;

            //要設定一次, 因為ValueChangedEvent 不會觸發
            this.Title = curTitle;

            // The toolbox contents depend on CommonUtil.CurrentPartNum, so changing the part
            // requires a new window to show different tools.
            this.toolBox.ItemsSource = ICFeature.QueryToolBoxItemList(CommonUtil.CurrentPartNum);

            // The font helper folder is created up front because later font conversion code
            // expects it to exist.
            if(!Directory.Exists(CommonUtil.FontHelperPath))
            {
                Directory.CreateDirectory(CommonUtil.FontHelperPath);
            }

            // In no-XML mode on this part number, the designer panes are disabled, the canvas is
            // collapsed, and the resources tab is stretched over rows 0 to 2. This is the same
            // layout MenuItemNoXmlMode_Click applies when the menu is checked.
            if (projectManager.IsNoXmlMode() && CommonUtil.CurrentPartNum == PartNumber.RTL8763E)
            {
                this.simulateMenuItem.IsEnabled = false;
                this.leftGrid.IsEnabled = false;
                this.rightGrid.IsEnabled = false;
                this.designControl.Visibility = Visibility.Collapsed;

                Grid.SetRow(this.tabControlResources, 0);
                Grid.SetRowSpan(this.tabControlResources, 3);
            }
            // The check mark mirrors the project's mode for every part. For other part numbers,
            // the layout stays as designed until the menu is clicked.
            this.menuItemNoXmlMode.IsChecked = projectManager.IsNoXmlMode();
        }

        /// <summary>
        /// Re-reads IsEditted on every property change of the shared RecordEditState. After Edit()
        /// the title gains a trailing "*", and after Save() the plain title returns. The sender is
        /// cast without a check, so only RecordEditState may raise this.
        /// </summary>
        private void RecordEditStateInstance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if((sender as RecordEditState).IsEditted == true)
            {
                this.Title = curTitle + "*";
            }
            else
            {
                this.Title = curTitle;
            }
        }

        /// <summary>
        /// Disables the window and dims gridMain behind the spinner, then checks tab view ids on
        /// the canvas. If the check passes, ExportManager runs on a worker thread. When the part
        /// needs a header, AddBinHeaderManager runs in a second task and its output path replaces
        /// exportBinFile. The closing lines restore the spinner, the opacity and IsEnabled after
        /// both the failed-check branch and the export branch.
        /// </summary>
        private async void Export()
        {
            this.IsEnabled = false;
            this.circleWating.Visibility = Visibility.Visible;
            this.circleWating.IsRunning = true;
            this.gridMain.Opacity = 0.3;

            // When the tab index check fails, only the error box is shown. Execution then reaches
            // the common reset at the end without exporting.
            if (!designControl.CheckTabViewIdXY())
            {
                System.Windows.Application.Current.Dispatcher?.Invoke(() =>
                {
                    MessageBox.Show("Export fail, please check the tab index!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.IsEnabled = true;
                    return;
                });
            }
            else
            {
                string exportBinFile = string.Empty;
                // The lambda writes the bin path into the captured exportBinFile local. The header
                // step and the success message read that local after the await.
                var exportResult = await Task.Run(() => {
                ExportManager exportMgr = new ExportManager();
                return exportMgr.Export(ref exportBinFile, projectManager.IsNoXmlMode());
                });
                // The continuation after await runs back on the UI thread, so menu items can be
                // set directly. A failed export leaves simulation disabled.
                this.simulateMenuItem.IsEnabled = exportResult;
                if (exportResult)
                {
                    if (ICFeature.NeedAddHeader())
                    {
                        exportResult = await Task.Run(() =>
                        {
                            AddBinHeaderManager addBinHeaderMgr = new AddBinHeaderManager();
                            string outBinFile = string.Empty;
                            // AddHeader reads the exported bin and reports the new file through
                            // outBinFile. That path becomes the one shown to the user.
                            bool addHeaderResult = addBinHeaderMgr.AddHeader(exportBinFile, ref outBinFile);
                            exportBinFile = outBinFile;
                            return addHeaderResult;
                        });

                        // A failed header step also disables simulation and suppresses the success
                        // message, even though the plain export itself succeeded.
                        this.simulateMenuItem.IsEnabled = exportResult;
                    }

                    if (exportResult)
                    {
                        System.Windows.Application.Current.Dispatcher?.Invoke(() =>
                        {
                            System.Windows.MessageBox.Show("Export OK. The output bin: " + exportBinFile);
                        });
                    }
                }
            }

            this.circleWating.Visibility = Visibility.Hidden;
            this.circleWating.IsRunning = false;
            this.gridMain.Opacity = 1;
            this.IsEnabled = true;
        }

        /// <summary>
        /// Simulator exceptions are caught and shown, so the export and simulate menu items are
        /// always re-enabled.
        /// </summary>
        private async void Simulate()
        {
            // Both menu items stay disabled for the whole simulator run, so neither export nor a
            // second simulate can start until it ends.
            this.exportMenuItem.IsEnabled = false;
            this.simulateMenuItem.IsEnabled = false;
            await Task.Run(() => {
                SimulateManager simulateMgr = new SimulateManager();
                try
                {
                    simulateMgr.Run();
                }
                catch (System.Exception ex)
                {
                    // The exception is caught on the worker thread, so the message box is
                    // marshalled to the UI dispatcher to be shown.
                    System.Windows.Application.Current.Dispatcher?.Invoke(() =>
                    {
                        MessageBox.Show("Simulate fail: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                }
            });

            this.exportMenuItem.IsEnabled = true;
            this.simulateMenuItem.IsEnabled = true;
        }

        /// <summary>
        /// Clears IsControlSelected across the whole widget tree, then flags the chosen node's
        /// designer item. A tab item also becomes the selected tab of its parent DTabView and joins
        /// the screen's selection. Any other item except a DTabView joins the selection only when
        /// its visual parent is a DScreen. Every selected item other than a screen then gets focus
        /// through FocusDControlEvent.
        /// </summary>
        private void TreeViewDesign_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tree = sender as TreeView;
            if (tree == null) { return; }
            // A cleared selection, e.g. after the items source is replaced, selects nothing.
            WidgetTreeNode seletedNode = (WidgetTreeNode)tree.SelectedItem;
            if (seletedNode == null) { return; }
            // Clearing first keeps exactly one tree item flagged when the selection moves from one
            // node to another.
            ClearControlSelection(CommonUtil.WidgetTreeNodeMgr.RootNode.ChildNodes);
            IDesignerItem dItem = seletedNode.TreeNodeProvider as IDesignerItem;
            if (dItem != null)
            {
                dItem.IsControlSelected = true;

                if (dItem is DTabViewItem)
                {
                    (dItem as DTabViewItem).IsSelected = true;

                    // A tab item's logical parent is treated as a DTabView. The ?. call skips
                    // AddToSelection when that tab view does not sit directly on a DScreen.
                    var tabView = dItem.LogicParentItem as DTabView;
                    tabView.SelectedItem = dItem;
                    var dScreen = tabView.Parent as DScreen;
                    dScreen?.AddToSelection(dItem);
                }
                else if (!(dItem is DTabView))
                {
                    // Items nested in another container have that container as Parent, so the
                    // as-cast yields null and they are not added to the screen selection.
                    var dScreen = (dItem as FrameworkElement).Parent as DScreen;
                    dScreen?.AddToSelection(dItem);
                }

                if ((dItem is DScreen) == false)
                {
                    // Focus the selected element
                    FocusDControlEvent(this, new FocusEventArgs(dItem as FrameworkElement));
                }
            }
        }

        /// <summary>
        /// Waits 50 ms on a worker thread, then calls Focus through the dispatcher. Focus therefore
        /// moves after the tree has finished handling its selection change rather than during it.
        /// </summary>
        private async void MainWindow_FocusDControlEvent(object sender, FocusEventArgs e)
        {
            await Task.Run(() => {
                Thread.Sleep(50);
                System.Windows.Application.Current.Dispatcher?.Invoke(() =>
                {
                    e.Element.Focus();
                });
            });
        }

        /// <summary>
        /// Depth-first walk that clears the selection flag on every node and HasChildSelected on
        /// tab items. Each node's provider is cast directly to IDesignerItem, so every tree node
        /// must be backed by a designer item.
        /// </summary>
        private void ClearControlSelection(ObservableCollection<WidgetTreeNode> treeNodes)
        {
            foreach (WidgetTreeNode node in treeNodes)
            {
                IDesignerItem dItem = (IDesignerItem)node.TreeNodeProvider;
                dItem.IsControlSelected = false;
                if (dItem is DTabViewItem)
                {
                    (dItem as DTabViewItem).HasChildSelected = false;
                }
                ClearControlSelection(node.ChildNodes);
            }
        }

        private void SetTabViewItemSelected()
        {
        }

        /// <summary>
        /// Reloads the local image resources and both selectable image lists before opening
        /// AddImageWindow, so the dialog sees the current folder contents. Afterwards it rebinds
        /// lvImageFolder, restores the previously selected folder index and writes setting keys
        /// back to the convert XML data. If the dialog removed images, canvas image controls are
        /// refreshed and the project is saved at once.
        /// </summary>
        private void BtnEditImage_Click(object sender, RoutedEventArgs e)
        {
            int index = lvImageFolder.SelectedIndex;

            localImgResMgr.LoadLocalImageRes(ImageConvertXmlDataManager.ImageConvertXmlDataInstance);
            UISelectableImageFileManager.LoadImages(LocalImageResManager.ImageResCollection);
            UISelectableImageSetManager.LoadImages(LocalImageResManager.ImageResCollection);

            AddImageWindow dlg = new AddImageWindow(localImgResMgr);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = this;
            dlg.ShowDialog();

            lvImageFolder.ItemsSource = LocalImageResManager.ImageResCollection;
            lvImageFolder.SelectedIndex = index;

            // lvImageFolder_SelectionChanged only fills the image list when a folder is selected
            // and never clears it, so an empty folder list has to clear it here.
            if (lvImageFolder.Items.Count == 0)
            {
                imageListView.ItemsSource = null;
            }

            if (dlg.IsRemoveImage)
            {
                designControl.UpdateImageControl();
                SaveProject();
            }

            ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(LocalImageResManager.ImageResCollection);
        }

        /// <summary>
        /// Performs the same reload as BtnEditImage_Click without a dialog. Each selectable manager
        /// also gets RefreshCollection after LoadImages. Unlike the edit path,
        /// lvImageFolder.ItemsSource is not reassigned.
        /// </summary>
        private void BtnRefreshImage_Click(object sender, RoutedEventArgs e)
        {
            int index = lvImageFolder.SelectedIndex;

            localImgResMgr.LoadLocalImageRes(ImageConvertXmlDataManager.ImageConvertXmlDataInstance);
            UISelectableImageFileManager.LoadImages(LocalImageResManager.ImageResCollection);
            UISelectableImageFileManager.RefreshCollection();
            UISelectableImageSetManager.LoadImages(LocalImageResManager.ImageResCollection);
            UISelectableImageSetManager.RefreshCollection();

            lvImageFolder.SelectedIndex = index;

            if (lvImageFolder.Items.Count == 0)
            {
                imageListView.ItemsSource = null;
            }

            ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(LocalImageResManager.ImageResCollection);
        }

        private void BtnImageConvertSetting_Click(object sender, RoutedEventArgs e)
        {
            // The resources-tab button and the ImageConvertSetting_Click menu open the same dialog
            // with the same flag handling.
            ImageSettingListWindow dlg = new ImageSettingListWindow(localImgResMgr);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = this;
            isImageSettingWindowOpen = true;
            dlg.ShowDialog();
            isImageSettingWindowOpen = false;
        }

        /// <summary>
        /// Hides the mixed-settings note, then shows the convert setting shared by the selected
        /// images. An empty selection blanks the combo instead.
        /// </summary>
        private void ImageListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hide info
            tbInfo.Visibility = Visibility.Collapsed;

            // Update
            var list = (sender as ListView).SelectedItems;
            if(list==null || list.Count==0)
            {
                this.cbxDevImgConvertSetting.SelectedItem = null;
                return;
            }

            var items = new List<ImageResInfo>();
            // SelectedItems is untyped, so the images are copied into a typed list for
            // UpdateImgSettingCbx. The cast requires every item to be an ImageResInfo.
            foreach (ImageResInfo item in list)
            {
                items.Add(item);
            }
            UpdateImgSettingCbx(items);
        }

        /// <summary>
        /// Remembers the pressed row for dragging only when its designer item is selectable, so
        /// locked widgets cannot be dragged. The pressed element's DataContext must be a
        /// WidgetTreeNode.
        /// </summary>
        private void ControlObjectGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WidgetTreeNode treeViewItem = (e.OriginalSource as FrameworkElement).DataContext as WidgetTreeNode;

            if ((treeViewItem.TreeNodeProvider as IDesignerItem).IsSelectable)
            {
                moveTreeviewNode = treeViewItem;
            }
            else
            {
                moveTreeviewNode = null;
            }
        }

        /// <summary>
        /// Moving with the left button held starts the drag of the pressed row, which
        /// TreeViewDesign_Drop receives.
        /// </summary>
        private void ControlObjectGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && moveTreeviewNode != null)
            {
                // DoDragDrop blocks until the drag ends, so TreeViewDesign_Drop runs and clears
                // moveTreeviewNode before this call returns.
                DragDrop.DoDragDrop((DependencyObject)sender, moveTreeviewNode, DragDropEffects.Move);
            }
        }        
        
        
        /// <summary>
        /// Decides whether a row dropped on a tree label may be reparented. Screens, tab views and
        /// tab items never move. Dropping onto itself, onto its current parent or onto a DTabView
        /// is refused. The move is also refused when WidgetTreeNodeMgr.IsLogicParentAndChild
        /// reports the moved item's logic node and the target as related.
        /// </summary>
        private bool IsTreeviewItemMoveAllowed(WidgetTreeNode newNode, WidgetTreeNode oldNode)
        {
            ITreeNodeProvider newParent = newNode.TreeNodeProvider;
            ITreeNodeProvider oldItem = oldNode.TreeNodeProvider;
            // The moved node must have a ParentNode. Nodes reached through the tree sit below the
            // root, so they always have one.
            ITreeNodeProvider oldParent = oldNode.ParentNode.TreeNodeProvider;

            if (oldItem is DScreen || oldItem is DTabView || oldItem is DTabViewItem)
            {
                return false;
            }
            if (newNode == oldNode) { return false; }
            if (newParent == oldParent) { return false; }
            // DTabView only have one child.
            if (newParent is DTabView) { return false; }
            if (CommonUtil.WidgetTreeNodeMgr.IsLogicParentAndChild(oldItem.LogicTreeNode, newNode)) { return false; }
            return true;
        }
       
        /// <summary>
        /// Binds the widget tree and the font list once the designer has rendered. When a tab is
        /// selected, SelectedObject is set to null and then back to the tab's data. That forces a
        /// real value change, so DesignControl_SelectedObjectChanged selects the matching tree row
        /// after the tree containers exist.
        /// </summary>
        private void DesignControl_DesignerRenderComplete(object sender, RoutedEventArgs e)
        {
            //設定要顯示在treeView中的節點集合
            this.treeViewDesign.ItemsSource = CommonUtil.WidgetTreeNodeMgr.RootNode.ChildNodes;
            //設定字集,用來設定在FontPickerComboBox中
            this.fontListView.ItemsSource = fontResourceManager.FontTTFCollection;

            //设置DataTemplate改变时，通知屬性值改变
            DesignControl dc = sender as DesignControl;
            if (dc.TabView != null && dc.TabView.SelectedItem != null)
            {
                dc.SelectedObject = null;
                treeViewDesign.UpdateLayout();
                dc.SelectedObject = (dc.TabView.SelectedItem as FrameworkElement).DataContext;
            }
        }

        private void DesignControl_SelectedObjectChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //如果選的Object Changed的話, 刷新TreeView
            object SelectedObject = e.NewValue;
            // UpdateLayout generates the tree containers first. Without it, ContainerFromItem
            // returns null for newly bound or expanded nodes.
            treeViewDesign.UpdateLayout();
            SelectTreeViewItem(treeViewDesign, CommonUtil.WidgetTreeNodeMgr.RootNode.ChildNodes, SelectedObject);
        }

        /// <summary>
        /// Depth-first search that compares each node's NodeData with the target using ==. A match
        /// selects the node's container when it has been generated. The return only ends the
        /// current level, so the caller's loop goes on with the remaining siblings. A null
        /// container, as in a collapsed branch, stops at the guard.
        /// </summary>
        private void SelectTreeViewItem(ItemsControl itemsControl, ObservableCollection<WidgetTreeNode> treeNodes, object obj)
        {
            if (itemsControl == null) { return; }
            TreeViewItem tvItem = null;
            for (int i = 0; i < treeNodes.Count; i++)
            {
                if (obj == treeNodes[i].NodeData)
                {
                    tvItem = itemsControl.ItemContainerGenerator.ContainerFromItem(treeNodes[i]) as TreeViewItem;
                    if (tvItem != null)
                    {
                        tvItem.IsSelected = true;
                    }
                    return;
                }
                tvItem = itemsControl.ItemContainerGenerator.ContainerFromItem(treeNodes[i]) as TreeViewItem;
                SelectTreeViewItem(tvItem, treeNodes[i].ChildNodes, obj);
            }
        }

        /// <summary>
        /// Handles two kinds of drop. Landing on a row's Border changes the layer order among
        /// siblings: the node goes before the target when the pointer is within its top 5 pixels,
        /// otherwise after it. Landing on a TextBlock makes the target the new parent. Each kind
        /// pushes an undo record and marks the project edited before anything moves. A drop on any
        /// other element only clears moveTreeviewNode.
        /// </summary>
        private void TreeViewDesign_Drop(object sender, DragEventArgs e)
        {
            if (moveTreeviewNode == null) { return; }

            if (e.OriginalSource is Border)
            {
                WidgetTreeNode newNode = (WidgetTreeNode)(e.OriginalSource as Border).DataContext;
                if (newNode == moveTreeviewNode) { return; }
                if (!IsAllowedModifyLayer(newNode)) { return; }

                // The container is needed for the pointer position test. When the target row has
                // not been generated, the drop is ignored.
                TreeViewItem item = GenerateTreeViewItem(treeViewDesign, CommonUtil.WidgetTreeNodeMgr.RootNode.ChildNodes, newNode);
                if (item == null) { return; }

                // The parent and previous sibling are captured before the move so that undo can
                // put the node back at its old position.
                var unredoItem = new DItemUndoRedoObject()
                {
                    DItemOpType = DItemOperationType.ModifyDItemLayer,
                    CurrentItem = moveTreeviewNode.TreeNodeProvider,
                    ParentControl = moveTreeviewNode.ParentNode.TreeNodeProvider,
                    OldPreviousSibling = moveTreeviewNode.PreviousSibling
                };

                DUndoRedo.Instance.PushToUndoStack(unredoItem, true);
                RecordEditState.Instance.Edit();

                CommonUtil.WidgetTreeNodeMgr.MoveTreeNode(moveTreeviewNode, newNode, IsInsertBefore(e, item));
            }
            else if (e.OriginalSource is TextBlock)
            {
                WidgetTreeNode treeNode = ((e.OriginalSource as FrameworkElement).DataContext) as WidgetTreeNode;
                IDesignerItem dItem = treeNode.TreeNodeProvider as IDesignerItem;
                // Locked targets cannot receive children. All checks run before the undo push, so
                // a refused drop leaves the undo stack unchanged.
                if (!dItem.IsSelectable) { return; }

                ITreeNodeProvider newParent = treeNode.TreeNodeProvider;
                ITreeNodeProvider childItem = moveTreeviewNode.TreeNodeProvider;
                ITreeNodeProvider oldParent = moveTreeviewNode.ParentNode.TreeNodeProvider;

                if (!this.IsTreeviewItemMoveAllowed(treeNode, moveTreeviewNode)) { return; }

                var unredoItem = new DItemUndoRedoObject()
                {
                    DItemOpType = DItemOperationType.ModifyDItemParent,
                    CurrentItem = moveTreeviewNode.TreeNodeProvider,
                    ParentControl = oldParent,
                    OldPreviousSibling = moveTreeviewNode.PreviousSibling
                };

                DUndoRedo.Instance.PushToUndoStack(unredoItem, true);
                RecordEditState.Instance.Edit();

                (oldParent as IDesignerItem).RemoveChildItem(childItem as IDesignerItem);

                // select drop target
                dItem.IsControlSelected = true;
                // The order matters: the child is removed from the old designer parent, its logic
                // node is reparented, and it is added to the new parent. Its layer index is then
                // set from the new parent's GetMaxZIndex.
                CommonUtil.WidgetTreeNodeMgr.ModifyParentNode(
                    childItem.LogicTreeNode, newParent.LogicTreeNode);

                (newParent as IDesignerItem).AddChildItem(childItem as IDesignerItem);
                int maxZIndex = (newParent as IDesignerItem).GetMaxZIndex();
                CommonUtil.WidgetTreeNodeMgr.UpdateControlLayerIndex(childItem.LogicTreeNode, maxZIndex);
            }
            // Cleared after either branch. The early returns above leave it set until the next
            // mouse press replaces it.
            moveTreeviewNode = null;
        }

        /// <summary>
        /// Right-clicking a locked row disables both layer menu items and marks the event handled.
        /// Otherwise "back" is enabled only when a previous sibling exists and "front" only when a
        /// next sibling exists. The row is remembered for TreeViewContextMenu_Click.
        /// </summary>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            WidgetTreeNode treeNode = ((e.OriginalSource as FrameworkElement).DataContext) as WidgetTreeNode;
            if (!(treeNode.TreeNodeProvider as IDesignerItem).IsSelectable)
            {
                backTreeViewContextMenu.IsEnabled = false;
                frontTreeViewContextMenu.IsEnabled = false;
                e.Handled = true;
                return;
            }
            backTreeViewContextMenu.IsEnabled = treeNode.PreviousSibling != null;
            frontTreeViewContextMenu.IsEnabled = treeNode.NextSibling != null;
            moveTreeviewNode = treeNode;
        }

        /// <summary>
        /// Swaps the remembered node with its neighbour by one step. For siblings A, B, C with B
        /// chosen, "back" inserts B before A to give B, A, C, and "front" inserts it after C to
        /// give A, C, B. The undo record is pushed before the Tag is checked, so any other Tag
        /// still records an undo entry.
        /// </summary>
        private void TreeViewContextMenu_Click(object sender, RoutedEventArgs e)
        {
            if (moveTreeviewNode == null) { return; }

            MenuItem menItem = sender as MenuItem;

            var unredoItem = new DItemUndoRedoObject()
            {
                DItemOpType = DItemOperationType.ModifyDItemLayer,
                CurrentItem = moveTreeviewNode.TreeNodeProvider,
                ParentControl = moveTreeviewNode.ParentNode.TreeNodeProvider,
                OldPreviousSibling = moveTreeviewNode.PreviousSibling
            };

            DUndoRedo.Instance.PushToUndoStack(unredoItem, true);
            RecordEditState.Instance.Edit();

            if(menItem.Tag.ToString()=="back")
            {
                CommonUtil.WidgetTreeNodeMgr.MoveTreeNode(moveTreeviewNode, moveTreeviewNode.PreviousSibling, true);
            }
            else if (menItem.Tag.ToString() == "front")
            {
                CommonUtil.WidgetTreeNodeMgr.MoveTreeNode(moveTreeviewNode, moveTreeviewNode.NextSibling, false);
            }
            moveTreeviewNode = null;
        }

        /// <summary>
        /// Y is measured from the top of the target TreeViewItem. For example, Y = 3 inserts before
        /// the target and Y = 12 inserts after it. An expanded item's box includes its children,
        /// but only its top 5 pixels count as before.
        /// </summary>
        private bool IsInsertBefore(DragEventArgs e, TreeViewItem item)
        {
            double position = e.GetPosition(item).Y;
            if (position <= 5)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up an existing container for the node rather than creating one. NodeData is
        /// compared with ==. A hit at any depth is passed straight up through every level, and a
        /// miss in one branch moves on to the next sibling. It returns null when no generated
        /// container matches.
        /// </summary>
        private TreeViewItem GenerateTreeViewItem(ItemsControl itemsControl, ObservableCollection<WidgetTreeNode> treeNodeCollection, WidgetTreeNode treeNode)
        {
            // A collapsed branch has no generated containers, so it is skipped.
            if (itemsControl == null) { return null; }
            TreeViewItem item = null;
            for (int i = 0; i < treeNodeCollection.Count; i++)
            {
                if (treeNode.NodeData == treeNodeCollection[i].NodeData)
                {
                    item = itemsControl.ItemContainerGenerator.ContainerFromItem(treeNodeCollection[i]) as TreeViewItem;
                    return item;
                }
                TreeViewItem tvItem = itemsControl.ItemContainerGenerator.ContainerFromItem(treeNodeCollection[i]) as TreeViewItem;
                item = GenerateTreeViewItem(tvItem, treeNodeCollection[i].ChildNodes, treeNode);
                if (item != null) { return item; };
            }
            return item;
        }

        /// <summary>
        /// Layer changes are refused for a null target and for a DTabView, which the comment in
        /// IsTreeviewItemMoveAllowed describes as having only one child.
        /// </summary>
        private bool IsAllowedModifyLayer(WidgetTreeNode objTreeNode)
        {
            if (objTreeNode == null) { return false; }
            else if (objTreeNode.WidgetType == typeof(DTabView))
            {
                return false;
            }
            return true;
        }

        private void ImageConvertSetting_Click(object sender, RoutedEventArgs e)
        {
            ImageSettingListWindow dlg = new ImageSettingListWindow(localImgResMgr);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = this;
            isImageSettingWindowOpen = true;
            dlg.ShowDialog();
            isImageSettingWindowOpen = false;
        }

        private void FontConvertSetting_Click(object sender, RoutedEventArgs e)
        {
            // The font settings dialog receives projectManager, so it works on the same project as
            // this window.
            FontSettingWindow dlg = new FontSettingWindow(this.projectManager);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Runs only when a folder is selected. Selecting its first image raises
        /// ImageListView_SelectionChanged, which refreshes the convert setting combo.
        /// </summary>
        private void lvImageFolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ImageResInfo item = lvImageFolder.SelectedItem as ImageResInfo;
            if (item != null)
            {
                imageListView.ItemsSource = item.ImageFile;
                if (item.ImageFile.Count > 0)
                {
                    imageListView.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Copies each chosen TTF into the font helper folder under the exe directory. When the
        /// file already exists there, the user is asked, and Yes overwrites it without calling
        /// AddTTF. A file whose name matches one in the Windows fonts folder is refused. Otherwise
        /// the file is copied and then added to the font list. A short pause follows each
        /// successful or attempted copy.
        /// </summary>
        private void BtnAddFont_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "(*.ttf)|*.ttf";
            dlg.Multiselect = true;

            bool sucess = (bool)dlg.ShowDialog();
            if (sucess)
            {
                foreach (string file in dlg.FileNames)
                {
                    string destFile = Path.Combine(CommonUtil.CurrentExeDir, "Helper\\Convert_Tools\\Font", Path.GetFileName(file));
                    if (File.Exists(destFile))
                    {
                        MessageBoxResult r = MessageBox.Show("The file \"" + destFile + "\" already exits, do you want to cover it?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (r != MessageBoxResult.No)
                        {
                            if (!SafeCopyFile(file, destFile, true))
                            {
                                MessageBox.Show("Cover \"" + destFile + "\" fail.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            Thread.Sleep(100);
                        }
                    }
                    else if (File.Exists(Path.Combine("C:\\Windows\\Fonts", Path.GetFileName(file))))
                    {
                        MessageBox.Show(String.Format("Add file \"" + file + "\" is forbidden.", file), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        if (!SafeCopyFile(file, destFile, false))
                        {
                            MessageBox.Show("Copy \"" + file + "\" fail.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            continue;
                        }
                        Thread.Sleep(100);
                        fontResourceManager.AddTTF(destFile);
                    }
                }
            }
        }

        private void BtnDeleteFont_Click(object sender, RoutedEventArgs e)
        {
            // The font list holds full file paths. When the selected file is no longer on disk,
            // the method returns without a message and the entry stays listed.
            string fullPath = fontListView.SelectedItem as string;
            if (null == fullPath) { return; }
            if (!File.Exists(fullPath)) { return; }
            MessageBoxResult r = MessageBox.Show("Do you want to remove the font \"" + Path.GetFileName(fullPath) + "\"?", "Information", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (r == MessageBoxResult.No) { return; }
            if (!SafeDeleteFile(fullPath))
            {
                MessageBox.Show("Delete \"" + fullPath + "\" fail.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The list entry is removed only after the delete has been confirmed, so a failed
            // delete leaves it visible.
            fontResourceManager.RemoveTTF(fullPath);
        }

        /// <summary>
        /// Judges success by the result on disk rather than by exceptions alone. When overwriting,
        /// the destination's LastWriteTime is read first; if the copy throws, a changed timestamp
        /// still counts as success. When not overwriting, a copy that throws still succeeds if the
        /// destination now exists, for example when another process created it.
        /// </summary>
        private bool SafeCopyFile(string sourceFileName, string destFileName, bool overwrite)
        {
            if (overwrite)
            {
                FileInfo fileInfo = new FileInfo(destFileName);
                DateTime before = fileInfo.LastWriteTime;
                if (!TryFileCopy(sourceFileName, destFileName, overwrite))
                {
                    FileInfo fileInfoAfter = new FileInfo(destFileName);
                    DateTime after = fileInfoAfter.LastWriteTime;
                    return (after.Ticks != before.Ticks);
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return (TryFileCopy(sourceFileName, destFileName, overwrite) || File.Exists(destFileName));
            }
        }

        /// <summary>
        /// Swallows every exception from File.Copy and reports it as false.
        /// </summary>
        private bool TryFileCopy(string sourceFileName, string destFileName, bool overwrite)
        {

            try
            {
                File.Copy(sourceFileName, destFileName, overwrite);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool SafeDeleteFile(string path)
        {
            try
            {
                // Clearing the attributes first lets File.Delete remove read-only files, which it
                // otherwise refuses.
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
                return true;
            }
            catch
            {
                // On failure the warning is logged, and the method still reports success if the
                // file is gone anyway.
                TraceMgr.TraceWarning("Delete " + path + " exception!!!");
                return !File.Exists(path);
            }
        }

        /// <summary>
        /// Toggles the clicked node's selectable flag and forces every descendant to the same new
        /// value. For example, a selectable parent with a locked child becomes locked together with
        /// the child, and clicking again unlocks both. Only the left button acts.
        /// </summary>
        private void ImgLockUnlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                WidgetTreeNode treeViewItem = (sender as Image).DataContext as WidgetTreeNode;
                if (treeViewItem == null) { return; }

                bool isSelectable = !(treeViewItem.TreeNodeProvider as IDesignerItem).IsSelectable;
                (treeViewItem.TreeNodeProvider as IDesignerItem).IsSelectable = isSelectable;

                EnableDItemsSelectable(treeViewItem.ChildNodes, isSelectable);
            }
        }

        private void EnableDItemsSelectable(IEnumerable<WidgetTreeNode> childNodes, bool isEnable)
        {
            foreach (WidgetTreeNode tvItem in childNodes)
            {
                (tvItem.TreeNodeProvider as IDesignerItem).IsSelectable = isEnable;
                EnableDItemsSelectable(tvItem.ChildNodes, isEnable);
            }
        }

        private void OpenStartPageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The path is stored before the start page can switch the project, so Window_Closing
            // saves this window's tree to it.
            this.oldProjectUIXmlPath = PathManager.QueryRTKUIPath();

            StartUpWindow startUpWindow = new StartUpWindow();
            if((bool)startUpWindow.ShowDialog())
            {
                // Close runs Window_Closing, which may ask to save. The new window is then shown
                // modally, so this handler does not return until it closes.
                this.Close();
                MainWindow mainWindow = new MainWindow(startUpWindow.ProjectManager);
                // DUndoRedo and the sketch window reach the designer through the application's
                // main window.
                Application.Current.MainWindow = mainWindow;
                mainWindow.ShowDialog();
            }
            else
            {
                // On cancel the stored path is cleared, so a later close saves to the current path
                // again.
                this.oldProjectUIXmlPath = null;
            }
        }

        private void ConvertProjectMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the current canvas size. After it closes, its resolution is
            // applied to CommonUtil, the screen and its tab views are resized, and the project is
            // saved, whatever the dialog returned.
            ConvertProjectWindow dlg = new ConvertProjectWindow(this.projectManager, (int)designControl.screenDesignerCanvas.Width, (int)designControl.screenDesignerCanvas.Height);
            dlg.ShowDialog();
            CommonUtil.ResolutionW = dlg.CurResolutionW;
            CommonUtil.ResolutionH = dlg.CurResolutionH;
            ModifyScreen();
            SaveProject();
        }

        /// <summary>
        /// Resizes the screen data to the CommonUtil resolution. Only DTabView items that are
        /// direct logic children of the screen are also resized to the full resolution; other
        /// widgets keep their size.
        /// </summary>
        private void ModifyScreen()
        {
            DScreenData dScreenData = designControl.screenDesignerCanvas.DataContext as DScreenData;
            dScreenData.ModifyWidth(CommonUtil.ResolutionW);
            dScreenData.ModifyHeight(CommonUtil.ResolutionH);

            //progress DTabView Size modification.
            foreach (IDesignerItem item in designControl.screenDesignerCanvas.LogicChildItems)
            {
                if (item is DTabView)
                {
                    var tabData = (item as DTabView).DataContext as DTabViewData;
                    tabData.UpdateSize((uint)CommonUtil.ResolutionW, (uint)CommonUtil.ResolutionH);
                }
            }
        }

        private void ProjectNameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ProjectNameWindow dlg = new ProjectNameWindow(this.projectManager);
            dlg.ShowDialog();
        }

        private void SaveCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveProject();
        }

        private void SaveProject()
        {
            // ProjectFileExist only checks the folder of the path, so a missing XML file in an
            // existing folder still goes on to UpdateXml.
            string path = PathManager.QueryRTKUIPath();
            if (!ProjectFileExist(path)) { return; }

            PRIVEVIOProjectXmlParser pjParser = new PRIVEVIOProjectXmlParser(CommonUtil.WidgetTreeNodeMgr);
            // The widget tree is written to the UI XML and the project manager is updated. Save()
            // then clears the edit flag, which removes the title asterisk.
            pjParser.UpdateXml(path);
            projectManager.UpdateUIItem(path);

            RecordEditState.Instance.Save();
        }

        private void ExportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // SaveProject returns quietly after its error message when the project folder is
            // missing, and Export still runs in that case.
            SaveProject();
            Export();
        }

        /// <summary>
        /// Applies the combo's chosen setting key to every selected image whose key differs,
        /// writing the convert info after each change. When the combo loses its selection while the
        /// settings dialog is open and images are selected, the combo display is rebuilt from the
        /// images' own keys.
        /// </summary>
        private void CbxDevImgConvertSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cbx = sender as ComboBox;
            var selecteds = this.imageListView.SelectedItems;
            if(selecteds == null) { return; }
            // Update selected image's setting name.
            if (cbx.SelectedIndex >= 0)
            {
                foreach (ImageResInfo item in selecteds)
                {
                    if(item.ImgConvertSettingKey != (string)cbx.Items[cbx.SelectedIndex])
                    {
                        item.ImgConvertSettingKey = (string)cbx.Items[cbx.SelectedIndex];
                        // Update collection image's setting data.
                        ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(LocalImageResManager.ImageResCollection);
                    }
                }
            }

            // Update message when selected none.
            if(isImageSettingWindowOpen && cbx.SelectedIndex < 0 && selecteds.Count > 0)
            {
                var items = new List<ImageResInfo>();
                foreach (ImageResInfo item in selecteds)
                {
                    items.Add(item);
                }
                UpdateImgSettingCbx(items, true);
            }
        }

        /// <summary>
        /// Blank keys are replaced with the default setting name, which changes the items
        /// themselves. Each key is compared with the one before it. Keys A, A select A in the
        /// combo. Keys A, A, B differ at the third item, so the combo text is blanked and the
        /// mixed-settings note tbInfo is shown.
        /// </summary>
        private void UpdateImgSettingCbx(List<ImageResInfo> items, bool isOnlyContent = false)
        {
            bool isSame = true;
            string firstSetingName = "";
            foreach (ImageResInfo fileInfo in items)
            {
                if (fileInfo.ImgConvertSettingKey == "")
                {
                    fileInfo.ImgConvertSettingKey = ImageConvertXmlDataManager.DefaultSettingName;
                }
                if (firstSetingName.Length > 0 && firstSetingName != fileInfo.ImgConvertSettingKey)
                {
                    isSame = false;
                }
                firstSetingName = fileInfo.ImgConvertSettingKey;
            }

            if (isSame)
            {
                // This needs at least one item. Callers pass only non-empty selections.
                cbxDevImgConvertSetting.SelectedItem = items[0].ImgConvertSettingKey;
            }
            else
            {
                cbxDevImgConvertSetting.Text = "";
                tbInfo.Visibility = Visibility.Visible;
            }
        }

        private bool ProjectFileExist(string prjPath)
        {
            // Only the containing directory is tested, and an error box is shown when it is
            // missing. The result gates both SaveProject and the save on closing.
            bool result = Directory.Exists(Path.GetDirectoryName(prjPath));
            if (!result)
            {
                MessageBox.Show("Project file " + prjPath + " doesn't exist, please check.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return result;
        }

        private void SimulateMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Simulate();
        }

        //Copy, Paste, Delete, Undo, Redo command binding
        private void CopyCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The tree must have a selected node here, since its WidgetType is read directly.
            // Copying is blocked for screens, tab views and tab items, and otherwise needs a
            // non-empty canvas selection.
            ObservableCollection<Object> currentSelection = designControl.screenDesignerCanvas.CurrentSelection;
            Type controlType = (treeViewDesign.SelectedItem as WidgetTreeNode).WidgetType;
            if (controlType == typeof(DScreen) || controlType == typeof(DTabView) || controlType == typeof(DTabViewItem))
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = currentSelection.Count() > 0;
            }
        }

        private void CopyCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The clipboard holds the selected objects themselves, and each copy replaces its
            // previous contents.
            ControlClipboard.ClipControls.Clear();
            foreach (var item in designControl.screenDesignerCanvas.CurrentSelection)
            {
                ControlClipboard.ClipControls.Add(item);
            }
        }

        private void PasteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste needs clipboard contents plus either a canvas selection or the screen itself
            // being selected.
            bool clipControlStatus = ControlClipboard.ClipControls.Count() > 0;
            bool currentSelectionStatus = designControl.screenDesignerCanvas.CurrentSelection.Count() > 0;
            e.CanExecute = (clipControlStatus && (currentSelectionStatus || designControl.screenDesignerCanvas.IsControlSelected));
        }

        private void PasteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ObservableCollection<Object> currentSelection = designControl.screenDesignerCanvas.CurrentSelection;
            // With the screen selected, every clip item is pasted into the screen. Otherwise they
            // go into the actual container of the first selected item, or into the selected tab
            // when that container is a DTabView.
            if (designControl.screenDesignerCanvas.IsControlSelected)
            {
                foreach (var item in ControlClipboard.ClipControls)
                {
                    DControlAction.NotifyDControlCopy(this, new DControlEventArgs(designControl.screenDesignerCanvas, item));
                }
            }
            else
            {
                IDesignerItem targetItem = (currentSelection[0] as IDesignerItem).FindActualContainer();
                foreach (var item in ControlClipboard.ClipControls)
                {
                    object targetParent = ((targetItem as DTabView) != null ? (targetItem as DTabView).GetSelectedItem() : targetItem);
                    DControlAction.NotifyDControlCopy(this, new DControlEventArgs(targetParent, item));
                }
            }
        }

        private void DeleteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Screens and tab views cannot be deleted. Tab items can, but the delete loop asks for
            // confirmation first.
            ObservableCollection<Object> currentSelection = designControl.screenDesignerCanvas.CurrentSelection;
            Type controlType = (treeViewDesign.SelectedItem as WidgetTreeNode).WidgetType;
            if (controlType == typeof(DTabView) || controlType == typeof(DScreen))
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = currentSelection.Count() > 0;
            }
        }

        private void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only entries still flagged as selected are kept, without duplicates, and they are
            // copied to an array. The loop calls RemoveFromSelection, which changes
            // CurrentSelection while the loop runs.
            var list = designControl.screenDesignerCanvas.CurrentSelection.Where(item => ((IDesignerItem)item).IsControlSelected).Distinct();

            var items = list.ToArray();

            DScreen screen = designControl.screenDesignerCanvas;
            // Deleting a tab item asks for confirmation inside the loop, before the item leaves
            // the selection. Answering No, or finding no parent tab view, keeps that tab and goes
            // on with the remaining selected items.
            for (int i = 0; i < items.Count(); i++)
            {
                object item = items.ElementAt(i);
                DTabView tabView = (item as IDesignerItem).LogicParentItem as DTabView;
                if (item is DTabViewItem && (tabView == null || MessageBox.Show("Do you want to delete the tab?", "Information", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No))
                {
                    continue;
                }
                screen.RemoveFromSelection(item);
                ITreeNodeProvider provider = (ITreeNodeProvider)item;
                screen.Children.Remove((UIElement)item);
                if (item is DTabViewItem)
                {
                    // A removed tab is reported against its tab view. Every other item is reported
                    // against its logical parent.
                    DControlAction.NotifyDControlRemoved(this, new DControlEventArgs(tabView, item));
                }
                else
                {
                    DControlAction.NotifyDControlRemoved(this, new DControlEventArgs((item as IDesignerItem).LogicParentItem, item));
                }
            }
        }

        private void UndoCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DUndoRedo.Instance.CanUndo();
        }

        private void UndoCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Undo changes the design, so the project is marked edited. Handled stops the command
            // from routing further.
            DUndoRedo.Instance.Undo();
            RecordEditState.Instance.Edit();
            e.Handled = true;
        }

        private void RedoCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DUndoRedo.Instance.CanRedo();
        }

        private void RedoCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Like undo, redo marks the project edited and stops further routing.
            DUndoRedo.Instance.Redo();
            RecordEditState.Instance.Edit();
            e.Handled = true;
        }

        private void MenuItemNoXmlMode_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            // A checkable MenuItem has already toggled IsChecked when Click is raised, so the
            // value read here is the new mode. Unlike the constructor, this switch applies the
            // layout for every part number.
            if (item.IsChecked)
            {
                this.simulateMenuItem.IsEnabled = false;
                this.leftGrid.IsEnabled = false;
                this.rightGrid.IsEnabled = false;
                this.designControl.Visibility = Visibility.Collapsed;

                Grid.SetRow(this.tabControlResources, 0);
                Grid.SetRowSpan(this.tabControlResources, 3);
            }
            else
            {
                this.simulateMenuItem.IsEnabled = true;
                this.leftGrid.IsEnabled = true;
                this.rightGrid.IsEnabled = true;
                this.designControl.Visibility = Visibility.Visible;

                Grid.SetRow(this.tabControlResources, 2);
                Grid.SetRowSpan(this.tabControlResources, 1);
            }

            // Persists the new mode in the project, where IsNoXmlMode reads it.
            this.projectManager.UpdateNoXmlMode(item.IsChecked);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The convert XML data loads first because the local image resources, the setting info
            // and the image convert settings all read ImageConvertXmlDataInstance. The static
            // selectable collections are cleared before loading so entries from an earlier window
            // are not kept.
            ImageConvertXmlDataManager.LoadImageConvertXmlData();
            UISelectableImageFileManager.ClearCollection();
            UISelectableImageSetManager.ClearCollection();
            localImgResMgr.LoadLocalImageRes(ImageConvertXmlDataManager.ImageConvertXmlDataInstance);
            UISelectableImageFileManager.LoadImages(LocalImageResManager.ImageResCollection);
            UISelectableImageSetManager.LoadImages(LocalImageResManager.ImageResCollection);
            ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(LocalImageResManager.ImageResCollection);
            projectManager.UpdateImageSetting(PathManager.QueryPRIVEVIOImageSettingResFilePath());

            lvImageFolder.ItemsSource = LocalImageResManager.ImageResCollection;

            // Load font convert setting
            FontConvertManager.InitFontConvertManager();
            FontConvertManager.LoadFontConvertSettings();
            UISelectableFontManager.LoadFontCollection(FontConvertManager.FontConvertSettings);

            // Load dev img setting
            ImageConvertManager.InitImageConvertManager();
            ImageConvertManager.LoadImageConvertSettings(ImageConvertXmlDataManager.ImageConvertXmlDataInstance);
            UISelectableImageConfigManager.LoadImageConvertCollection(ImageConvertManager.ImageConvertSettingMap);
            // The combo lists the setting keys loaded just above, so it must be bound after
            // LoadImageConvertSettings.
            cbxDevImgConvertSetting.ItemsSource = UISelectableImageConfigManager.ImageConvertSettingKeys;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Sizes during maximized or minimized states are ignored, so the stored values stay at
            // the last normal size.
            if (WindowState == System.Windows.WindowState.Normal)
            {
                NormalActualWidth = this.ActualWidth;
                NormalActualHeight = this.ActualHeight;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string prjUiXmlPath = PathManager.QueryRTKUIPath();

            // Yes writes the tree to the stored old path, or to the current path when none is
            // stored. Cancel keeps the window open. No closes without writing.
            UserAction userAction = saveProjectProxy.DoCheckAndSave();

            if (userAction == UserAction.Yes)
            {
                string queryPath = (this.oldProjectUIXmlPath == null ? prjUiXmlPath : this.oldProjectUIXmlPath);
                if (ProjectFileExist(queryPath))
                {
                    PRIVEVIOProjectXmlParser pjParser = new PRIVEVIOProjectXmlParser(CommonUtil.WidgetTreeNodeMgr);
                    pjParser.UpdateXml(queryPath);
                    // The stored path is cleared only after a successful write.
                    this.oldProjectUIXmlPath = null;
                }
            }
            else if (userAction == UserAction.Cancel)
            {
                e.Cancel = true;
            }
            saveProjectProxy.Reset();
            Point p = new Point(0, 0);
            Point controlPoint = this.PointToScreen(p);
            // The geometry is saved for every answer, Cancel included, but only when the window is
            // Normal or Maximized. A minimized window skips it. Width and height come from the
            // last normal size.
            if (this.WindowState == System.Windows.WindowState.Normal || this.WindowState == System.Windows.WindowState.Maximized)
            {
                GUIProject.Manager.AppConfigManager.AppCfgData.MainWidth = NormalActualWidth;
                GUIProject.Manager.AppConfigManager.AppCfgData.MainHeight = NormalActualHeight;
                GUIProject.Manager.AppConfigManager.AppCfgData.Left = this.Left;
                GUIProject.Manager.AppConfigManager.AppCfgData.Top = this.Top;
                // Only Normal and Maximized reach this line, so IsMaximized is true exactly for a
                // maximized window.
                GUIProject.Manager.AppConfigManager.AppCfgData.IsMaximized = this.WindowState == System.Windows.WindowState.Normal ? false : true;
                GUIProject.Manager.AppConfigManager.SaveAppConfigData();
            }
        }
    }
}
