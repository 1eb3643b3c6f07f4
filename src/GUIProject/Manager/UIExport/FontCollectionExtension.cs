using System.Collections.ObjectModel;
using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.GUIProject.Manager.UIExport
{
    public static class FontCollectionExtension
    {
        /// <summary>
        /// The index of the first font whose UserDefinedFont is fontName, or -1.
        /// </summary>
        public static int FindIndex(this ObservableCollection<DFont> fonts, string fontName)
        {
            for (int i = 0; i < fonts.Count; i++)
            {
                if (fonts[i].UserDefinedFont == fontName)
                    return i;
            }
            return -1;
        }
    }
}
