/*
 * Renames the current project after confirmation and moves its entry in the project history to the
 * new name under the same project path.
 */
using System.Windows;
using System.Windows.Controls;
using SolriTor.GUIProject.Manager;

namespace SolriTor
{
    /// <summary>
    /// Interaction logic for ProjectNameWindow.xaml
    /// </summary>
    public partial class ProjectNameWindow : Window
    {
        private PRIVEVIOProjectManager projectManager;
        public ProjectNameWindow(PRIVEVIOProjectManager projectManager)
        {
            InitializeComponent();
            this.projectManager = projectManager;
            this.textBoxProjectName.Text = PathManager.ProjectName;

        }

        private void ButtonModify_Click(object sender, RoutedEventArgs e)
        {
            // An unchanged name asks nothing and changes nothing, and the window stays open.
            if (textBoxProjectName.Text == PathManager.ProjectName)
            {
                return;
            }
            if(MessageBox.Show("Dou you want to modify project name?", "Information", MessageBoxButton.OKCancel, MessageBoxImage.Information)
                == MessageBoxResult.OK)
            {
                // ModifyProjectName moves PathManager.ProjectName to the new name, so the old one
                // is kept to remove its history entry.
                string oldProjectName = PathManager.ProjectName;
                projectManager.ModifyProjectName(textBoxProjectName.Text);

                ProjectHistoryManager historyMgr = new ProjectHistoryManager();
                // The path is queried after the rename. The history entry for the old name is
                // removed before one for the new name is added under that path.
                string projectPath = PathManager.QueryProjectPath();
                historyMgr.RemoveHistoryItemAndSave(projectPath, oldProjectName);
                historyMgr.AddHistoryItemAndSave(projectPath, textBoxProjectName.Text);

                // The window closes only after a confirmed rename, and Cancel leaves it open with
                // the edited text.
                this.Close();
            }
        }
    }
}
