using System.Windows;

namespace SolriTor
{
    /// <summary>
    /// The program's start: the start page chooses or creates a project, then the main window edits
    /// it. The start page closes before any main window exists, so the application shuts down only
    /// when told to.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            StartUpWindow startUpWindow = new StartUpWindow();
            if (startUpWindow.ShowDialog() == true)
            {
                MainWindow mainWindow = new MainWindow(startUpWindow.ProjectManager);
                this.MainWindow = mainWindow;
                mainWindow.ShowDialog();
            }
            this.Shutdown();
        }
    }
}
