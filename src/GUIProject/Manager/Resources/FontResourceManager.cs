/*
 * Keeps a bindable list of the TrueType font file paths found in the Helper/Convert_Tools/Font
 * folder under the executable's directory, filled on construction and editable afterwards.
 */
using SolriTor.General;
using System.Collections.ObjectModel;
using System.IO;

namespace SolriTor.GUIProject.Manager.Resources
{
    public class FontResourceManager
    {
        public ObservableCollection<string> FontTTFCollection { get; set; } = new ObservableCollection<string>();

        public FontResourceManager()
        {
            LoadFontTTF();
        }

        public void AddTTF(string ttfPath)
        {
            // Removing first keeps each path at most once and moves a re-added path to the end of
            // the list.
            RemoveTTF(ttfPath);
            FontTTFCollection.Add(ttfPath);
        }

        public void RemoveTTF(string ttfPath)
        {
            if (FontTTFCollection.IndexOf(ttfPath) >= 0)
            {
                FontTTFCollection.Remove(ttfPath);
            }
        }

        public void LoadFontTTF()
        {
            FontTTFCollection.Clear();

            string ttfFolder = CommonUtil.CurrentExeDir + "/Helper/Convert_Tools/Font";
            // A missing folder leaves the list empty; subfolders are not searched.
            if (Directory.Exists(ttfFolder))
            {
                var files = Directory.GetFiles(ttfFolder, "*.ttf");
                foreach (var item in files)
                {
                    FontTTFCollection.Add(item);
                }
            }
        }
    }
}
