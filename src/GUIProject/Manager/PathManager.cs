/*
 * Builds the project's file and folder paths by joining the three static properties with
 * backslashes. SolutionDir, ProjectFolder and ProjectName must be set before any query. Nothing
 * validates them, and a null property becomes an empty segment. For example, "D:\Work", "P" and
 * "Demo" give "D:\Work\P\Demo.rtkprj".
 */
namespace SolriTor.GUIProject.Manager
{
    public static class PathManager
    {
        public static string SolutionDir { get; set; }
        public static string ProjectFolder { get; set; }
        public static string ProjectName { get; set; }


        public static string QueryProjectPath()
        {
            return SolutionDir + "\\" + ProjectFolder;
        }

        public static string QueryPRIVEVIOPrjPath()
        {
            return SolutionDir + "\\" + ProjectFolder + "\\" + ProjectName + ".rtkprj";
        }

        public static string QueryRTKUIPath()
        {
            return SolutionDir + "\\" + ProjectFolder + "\\" + ProjectName + ".rtkui";
        }

        public static string QueryPRIVEVIOJsPath()
        {
            return SolutionDir + "\\" + ProjectFolder + "\\" + ProjectName + ".js";
        }

        public static string QueryPRIVEVIOSoCXmlPath()
        {
            return SolutionDir + "\\" + ProjectFolder + "\\" + ProjectName + ".xml";
        }

        /// <summary>
        /// Returns a folder, not a file: the Resources\image directory that image entries are
        /// resolved against.
        /// </summary>
        public static string QueryPRIVEVIOImgResFilePath()
        {
            return SolutionDir + "\\" + ProjectFolder + "\\Resources\\"+ "image";
        }

        public static string QueryPRIVEVIOFontResFilePath()
        {
            return SolutionDir + "\\" + ProjectFolder + "\\" + "font.rtkres";
        }

        public static string QueryPRIVEVIOImageSettingResFilePath()
        {
            return SolutionDir + "\\" + ProjectFolder + "\\" + "image.rtkres";
        }
    }
}
