/*
 * Start window that fills a CreateProjectModel from the saved app config (chip, No .xml Mode,
 * solution folder) and binds it as the DataContext. From it the user creates a project, opens one
 * through a file dialog, or double-clicks an entry in the recent list. Each of these three paths
 * first runs saveProjectProxy.DoCheckAndSave. Success records the project in the history, sets
 * DialogResult to true and closes the window. Changing the chip resets the resolution in both
 * CommonUtil and the model and saves the config at once. The recent list is grouped by Category
 * and sorted newest first through its default collection view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using SolriTor.Utils;
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Model;
using SolriTor.General;
using Size = System.Windows.Size;
using System.ComponentModel;
using MessageBox = System.Windows.MessageBox;
using System.IO;

namespace SolriTor
{
    /// <summary>
    /// Interaction logic for StartUpWindow.xaml
    /// </summary>
    public partial class StartUpWindow : Window
    {
        /// <summary>
        /// Default view of the recent list's ItemsSource; it is taken in CollectionViewProc on load
        /// and taken again in Window_Unloaded.
        /// </summary>
        CollectionView view;
        public PRIVEVIOProjectManager ProjectManager { get; set; }
        /// <summary>
        /// The DataContext of the window; the create path reads chip, resolution, solution folder,
        /// project name and No .xml Mode from it.
        /// </summary>
        private CreateProjectModel model { get; set; } = new CreateProjectModel();
        private ProjectHistoryManager historyManager = new ProjectHistoryManager();
        /// <summary>
        /// Asked before every open or create, so an open design can be saved or the action dropped.
        /// </summary>
        private ISaveProjectProxy saveProjectProxy = new SaveProjectProxy();

        public StartUpWindow()
        {
            InitializeComponent();

            ProjectManager = new PRIVEVIOProjectManager();
            comboBoxPartNum.ItemsSource = ICFeature.PartNumList;
            // The saved No .xml Mode goes both to the shared CommonUtil flag and to the check box.
            CommonUtil.IsNoXmlMode = AppConfigManager.AppCfgData.IsNoXmlMode;
            cbNoXmlMode.IsChecked = CommonUtil.IsNoXmlMode;

            // The combo box selection is set first and the model's PartNum is set again right
            // after, so the model (and the size a blank design takes) starts with the saved chip
            // even if no selection change is raised (the first-run default RTL8772F is not in
            // the list).
            comboBoxPartNum.SelectedItem = AppConfigManager.AppCfgData.CurSelectedPartNum;
            model.PartNum = AppConfigManager.AppCfgData.CurSelectedPartNum;    // initial value
            // The chip's screen size becomes the starting resolution for both the shared
            // CommonUtil values and the bound model.
            Size partSize = ICFeature.QueryICTypeScreenSize(model.PartNum);
            CommonUtil.ResolutionW = model.ResolutionW = (int)partSize.Width;
            CommonUtil.ResolutionH = model.ResolutionH = (int)partSize.Height;

            // A null or empty saved path means no folder was chosen yet, so the exe folder is
            // used. It is written to the config here and saved when the window closes.
            if(AppConfigManager.AppCfgData.SlnPath == null || AppConfigManager.AppCfgData.SlnPath.Length == 0)
            {
                // first use of GUI Designer

                model.SolutionDir = CommonUtil.CurrentExeDir;    // first use of GUI Designer  
                AppConfigManager.AppCfgData.SlnPath = CommonUtil.CurrentExeDir;
            }
            else
            {
                model.SolutionDir = AppConfigManager.AppCfgData.SlnPath;
            }

            this.DataContext = model;
        }

        private void BtnOpenProject_Click(object sender, RoutedEventArgs e)
        {
            // On Cancel the window closes without DialogResult being set, so a caller using
            // ShowDialog gets false.
            if(saveProjectProxy.DoCheckAndSave() == UserAction.Cancel)
            {
                this.Close();
                return;
            }
            var dialog = new System.Windows.Forms.OpenFileDialog();

            // project file using .rtkprj extension
            dialog.Filter = ".rtkprj files|*.rtkprj";

            // single selection
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The file passes three checks in order: the project model must parse, the chip
                // must allow the saved No .xml Mode, and the data files must load. Any failure
                // shows a message and leaves the window open.
                var selectedProjectFile = dialog.FileName;
                // load project model to get project type
                ProjectXmlModel projectModel = ProjectManager.LoadProjectModel(selectedProjectFile);
                if (projectModel == null)
                {
                    MessageBox.Show("Broken project file: " + selectedProjectFile, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Only RTL8763E projects may open while the saved No .xml Mode is on; other chip
                // types are rejected before any data file is loaded.
                if (projectModel.chipType != (int)PartNumber.RTL8763E && AppConfigManager.AppCfgData.IsNoXmlMode)
                {
                    MessageBox.Show("The project doesn't support \"No .xml Mode\"", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // load project .rtio data files 
                int loadRst = ProjectManager.LoadProject(selectedProjectFile);
                if (ActionRst.Success != loadRst)
                {
                    // The error code is printed as a plain decimal integer.
                    MessageBox.Show(string.Format("Load project fail! Error Code: {0:d}", loadRst), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                return;
            }
            // Reached only after a successful load; the history entry takes its path and name from
            // PathManager, not from the dialog's file name.
            historyManager.AddHistoryItemAndSave(PathManager.QueryProjectPath(), PathManager.ProjectName);
            DialogResult = true;
            Close();
        }

        private void BtnSelectProjectDir_Click(object sender, RoutedEventArgs e)
        {
            // Click folder button by user
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            // A cancelled folder dialog changes nothing. A chosen folder updates the model,
            // PathManager and the config, and the config is saved at once.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // 1. record the last solution dir selected
                model.SolutionDir = dialog.SelectedPath;

                PathManager.SolutionDir = dialog.SelectedPath;

                // remember the solution dir selected by the user
                AppConfigManager.AppCfgData.SlnPath = model.SolutionDir;
                AppConfigManager.SaveAppConfigData();
            }
        }

        private void BtnCreateProject_Click(object sender, RoutedEventArgs e)
        {
            if(saveProjectProxy.DoCheckAndSave() == UserAction.Cancel)
            {
                this.Close();
                return;
            }
            // "Please input canvas Resolution!"
            if (textBoxResolutionW.Text.Length==0 || textBoxResolutionH.Text.Length==0)
            {
                MessageBox.Show("Please enter resolution!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // check Solution Dir for creating project.
            PathCheckValidation checkValidation = new PathCheckValidation();
            // The caption is passed along so that validation messages name the field the user
            // sees.
            string solutionFolderCaption = textBlockSolutionFolder.Text;
            if (PathCheckAndPromptUp.CheckSuccess != checkValidation.CheckPathValidation(solutionFolderCaption, model.SolutionDir, isShowMsg: true))
            {
                return;
            }

            // Trimmed before validation and creation, so "  Demo " is checked and created as
            // "Demo".
            model.ProjectName = model.ProjectName.Trim();

            // check project name validation
            if (PathCheckAndPromptUp.CheckSuccess != checkValidation.CheckFileValidation(textBlockProjectName.Text, model.ProjectName, isShowMsg: true))
            {
                return;
            }

            // The mode is kept only for RTL8763E. For any other chip it is false even if the
            // hidden check box stayed checked, e.g. after switching away from RTL8763E with the
            // box ticked.
            model.IsNoXmlMode = (model.PartNum == PartNumber.RTL8763E) ? cbNoXmlMode.IsChecked.Value : false;
                     
            // start create new project automatically.
            CreateProjectRst ret = ProjectManager.CreateProject(model);
            // Only AlreadyExist and InvalidPath get a message; any other failure result returns
            // silently with the window still open.
            if (CreateProjectRst.Success != ret)
            {
                if (CreateProjectRst.AlreadyExist == ret)
                {
                    MessageBox.Show("Create project fail, the project exists!", "Error");
                }
                else if (CreateProjectRst.InvalidPath == ret)
                {
                    MessageBox.Show("Create fail! The path \"" + model.SolutionDir + "\" is invalid. (" + solutionFolderCaption + ")", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }
            // The new design starts with the resolution of the start page.
            CommonUtil.ResolutionW = model.ResolutionW;
            CommonUtil.ResolutionH = model.ResolutionH;
            historyManager.AddHistoryItemAndSave(PathManager.QueryProjectPath(), PathManager.ProjectName);
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Selecting a chip resets the resolution to that chip's screen size, even if the user
        /// edited the boxes before.
        /// </summary>
        private void ComboBoxPartNum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var partNum = (PartNumber)(comboBoxPartNum.SelectedItem);
            var size = ICFeature.QueryICTypeScreenSize(partNum);

            CommonUtil.ResolutionH = (int)(size.Height) ;
            CommonUtil.ResolutionW = (int)(size.Width) ;
            
            // The No .xml Mode box is shown and enabled only for RTL8763E; its checked state is
            // left as it was.
            if (partNum != PartNumber.RTL8763E)
            {
                cbNoXmlMode.Visibility = System.Windows.Visibility.Collapsed;
                cbNoXmlMode.IsEnabled = false;
            }
            else
            {
                cbNoXmlMode.Visibility = System.Windows.Visibility.Visible;
                cbNoXmlMode.IsEnabled = true;
            }

            // save the data automatically
            AppConfigManager.AppCfgData.CurSelectedPartNum = partNum;
            AppConfigManager.SaveAppConfigData();

            // save current resolution width and height to a model cache data(local variable).
            model.PartNum = partNum;
            model.ResolutionH = (int)(size.Height);
            model.ResolutionW = (int)(size.Width);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Saves any config change not yet written, such as the solution path set in the
            // constructor on first use.
            AppConfigManager.SaveAppConfigData();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ItemsSource must be set before CollectionViewProc, because the default view is taken
            // from it.
            lbRecent.ItemsSource = historyManager.HistoryDataCollection;
            
            CollectionViewProc();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // GetDefaultView gives back the same view for the same collection. Clearing it here
            // keeps group and sort descriptions from piling up if CollectionViewProc runs on that
            // collection again.
            this.view = (CollectionView)CollectionViewSource.GetDefaultView(this.lbRecent.ItemsSource);

            this.view.GroupDescriptions.Clear();

            this.view.SortDescriptions.Clear();
        }


        private void CollectionViewProc()
        {
            this.view = (CollectionView)CollectionViewSource.GetDefaultView(this.lbRecent.ItemsSource);

            // Entries are grouped by their Category value and, within a group, newest ModifyTime
            // comes first.
            var groupDescription = new PropertyGroupDescription("Category");
            this.view.GroupDescriptions.Add(groupDescription);

            var sortDescription = new SortDescription("ModifyTime", ListSortDirection.Descending);
            this.view.SortDescriptions.Add(sortDescription);
        }

        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(saveProjectProxy.DoCheckAndSave() == UserAction.Cancel)
            {
                this.Close();
                return;
            }
            // ProjectName holds the file name with extension. For ProjectDir C:\Work and
            // ProjectName Demo.rtkprj, the path is C:\Work\Demo.rtkprj, and removal below passes
            // Demo.
            HistoryData historyData = (sender as ListBoxItem).DataContext as HistoryData;
            string projectPath = System.IO.Path.Combine(historyData.ProjectDir, historyData.ProjectName);

            // A project that exists goes through the same model-parse and load checks as the open
            // button. The history is updated only after both pass.
            if (historyManager.CheckIfProjectExist(projectPath))
            {
                // 1. check validation by loading project model to get project type
                ProjectXmlModel projectModel = ProjectManager.LoadProjectModel(projectPath);
                if (projectModel == null)
                {
                    MessageBox.Show("Broken project file: " + projectPath, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 2. load project .rtio data files
                int loadRst = ProjectManager.LoadProject(projectPath);
                if (ActionRst.Success != loadRst)
                {
                    MessageBox.Show(string.Format("Load project fail! Error Code: {0:d}", loadRst), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    // Historys are saved, because the project exists.
                    historyManager.AddHistoryItemAndSave(PathManager.QueryProjectPath(), PathManager.ProjectName);

                    DialogResult = true;
                    Close();
                }

            }
            else
            {
                // A missing project is removed from the recent list only on Yes; No keeps the
                // entry.
                MessageBoxResult result = MessageBox.Show("\"" + projectPath + "\" could not be opened. Do you want to remove the reference(s) to it from the Recent list(s)?", "Information", MessageBoxButton.YesNo);

                if (MessageBoxResult.Yes == result)
                {
                    historyManager.RemoveHistoryItemAndSave(historyData.ProjectDir, System.IO.Path.GetFileNameWithoutExtension(historyData.ProjectName));
                }
            }
        }

        private  void TextBoxResolutionW_LostFocus(object sender, RoutedEventArgs e)
        {
            // Empty text returns at once and is left for the check on create.
            TextBox textBox = sender as TextBox;
            if (textBox.Text.Length == 0) return;
            // Text that is not a number is refused and the box gets back the model's last width,
            // which is then checked as below; an empty box returns early and is left for the
            // create check.
            int w;
            // Trace for non-numeric text "abc": the box gets the model's width, e.g. 454, which
            // then passes the range checks below.
            if (!int.TryParse(textBox.Text, out w))
            {
                MessageBox.Show("Resolution width must be a number.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                w = model.ResolutionW;
                textBox.Text = w.ToString();
            }
            // Out-of-range numbers are clamped in the box: 2500 becomes 2000 and 50 becomes 100,
            // each after a message.
            if (w > 2000)
            {
                MessageBox.Show("Resolution width is not allowed to exceed 2000.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox.Text = "2000";
                return;
            }
            if (w < 100)
            {
                MessageBox.Show("Resolution width is not allowed to be less than 100.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox.Text = "100";
                return;
            }

        }

        private void TextBoxResolutionH_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox.Text.Length == 0) return;
            // Same rules as the width: an empty box is skipped, non-numeric text is refused, and
            // the value is clamped to 100 to 2000.
            int h;
            // Trace: "x" falls back to the model's height; 3000 becomes 2000 and 80 becomes 100.
            if (!int.TryParse(textBox.Text, out h))
            {
                MessageBox.Show("Resolution height must be a number.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                h = model.ResolutionH;
                textBox.Text = h.ToString();
            }
            if (h > 2000)
            {
                MessageBox.Show("Resolution height is not allowed to exceed 2000.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox.Text = "2000";
                return;
            }
            if (h < 100)
            {
                MessageBox.Show("Resolution height is not allowed to be less than 100.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                textBox.Text = "100";
                return;
            }

        }

        private void CbNoXmlMode_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            // Each click saves the box's state to the config at once; the create path reads the
            // box again on its own.
            AppConfigManager.AppCfgData.IsNoXmlMode = (bool)cb.IsChecked;
            AppConfigManager.SaveAppConfigData();
        }
    }
}
