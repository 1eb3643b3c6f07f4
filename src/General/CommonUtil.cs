using System;
using System.IO;
using SolriTor.GUIProject.Manager;

namespace SolriTor.General
{
    /// <summary>
    /// State shared by the whole designer: where the program and its per-user files live, and the
    /// chip, screen size and mode of the open project.
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>
        /// The folder of RVisualDesigner.exe, with no trailing separator, since PathManager joins
        /// with "\\"; the outside tools live under Helper\ beside it.
        /// </summary>
        public static string CurrentExeDir { get; } = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

        /// <summary>
        /// A writable per-user folder for appConfig.xml and prj.history.
        /// </summary>
        public static string AppInfoDir { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RVisualDesigner");

        public static PartNumber CurrentPartNum { get; set; }

        public static int ResolutionW { get; set; }

        public static int ResolutionH { get; set; }

        public static bool IsNoXmlMode { get; set; }

        /// <summary>
        /// The logic tree of the open design.
        /// </summary>
        public static WidgetTreeNodeManager WidgetTreeNodeMgr { get; } = new WidgetTreeNodeManager();

        /// <summary>
        /// The folder the font tool reads .ttf files from.
        /// </summary>
        public static string FontHelperPath
        {
            get { return Path.Combine(CurrentExeDir, "Helper\\Convert_Tools\\Font"); }
        }
    }
}
