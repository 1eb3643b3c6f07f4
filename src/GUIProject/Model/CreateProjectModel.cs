using SolriTor.General;
using System.ComponentModel;
using System.Reflection;

namespace SolriTor.GUIProject.Model
{
    /// <summary>
    /// What the start page gathers to create a project. It is the start page's DataContext, and the
    /// code also changes the bound values after the text boxes are bound, so their changes are
    /// raised.
    /// </summary>
    public class CreateProjectModel : INotifyPropertyChanged
    {
        private string solutionDir;
        private string projectName = string.Empty;
        private int resolutionW;
        private int resolutionH;

        public event PropertyChangedEventHandler PropertyChanged;

        public PartNumber PartNum { get; set; }

        public string SolutionDir
        {
            get { return solutionDir; }
            set { solutionDir = value; RaisePropertyChanged("SolutionDir"); }
        }

        public string ProjectName
        {
            get { return projectName; }
            set { projectName = value; RaisePropertyChanged("ProjectName"); }
        }

        public int ResolutionW
        {
            get { return resolutionW; }
            set { resolutionW = value; RaisePropertyChanged("ResolutionW"); }
        }

        public int ResolutionH
        {
            get { return resolutionH; }
            set { resolutionH = value; RaisePropertyChanged("ResolutionH"); }
        }

        public bool IsNoXmlMode { get; set; }

        /// <summary>
        /// The version of this program, written into the project file.
        /// </summary>
        public string ToolVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
