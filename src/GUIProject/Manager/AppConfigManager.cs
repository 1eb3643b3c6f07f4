/*
 * Keeps the main window's layout and a few session settings in an XML file in the application info
 * folder. The static constructor runs on first use of the class: it builds the file path, creates
 * the folder if it is missing, and loads the data. Changes made to AppCfgData reach the disk only
 * when SaveAppConfigData is called.
 */
using SolriTor.General;
using SolriTor.Utils.Xml;
using System.IO;
using System.Windows;

namespace SolriTor.GUIProject.Manager
{
    public class AppConfigData
    {
        public double MainWidth { get; set; }

        public double MainHeight { get; set; }

        /// <summary>
        /// The initializer values of 10 apply to any instance whose Left and Top are never
        /// assigned.
        /// </summary>
        public double Left { get; set; } = 10;

        public double Top { get; set; } = 10;

        public bool IsMaximized { get; set; }

        public PartNumber CurSelectedPartNum { get; set; }

        public bool IsNoXmlMode { get; set; }

        public string SlnPath { get; set; }
    }

    public static class AppConfigManager
    {
        private static string appConfigFile = null;

        public static AppConfigData AppCfgData = null;

        static AppConfigManager()
        {
            appConfigFile = Path.Combine(CommonUtil.AppInfoDir, "appConfig.xml");

            // The folder must exist before any later save can write the XML file into it.
            if (!Directory.Exists(CommonUtil.AppInfoDir))
            {
                Directory.CreateDirectory(CommonUtil.AppInfoDir);
            }

            AppCfgData = LoadAppConfigData();
        }

        public static void SaveAppConfigData()
        {
            // Writes whatever AppCfgData holds now, including any changes callers made to the
            // shared object.
            SimpleXmlUtil.SaveXml(appConfigFile, AppCfgData);
        }

        private static AppConfigData LoadAppConfigData()
        {
            if (!File.Exists(appConfigFile))
            {
                // With no saved file, the window gets a fixed 1100x660 size centered in the screen
                // work area; SlnPath stays null.
                double appWidth = 1100;
                double appHeight = 660;
                // For example, a 1920x1040 work area gives Left (1920-1100)/2 = 410 and Top
                // (1040-660)/2 = 190.
                double appLeft = (SystemParameters.WorkArea.Size.Width - appWidth) / 2;
                double appTop = (SystemParameters.WorkArea.Size.Height - appHeight) / 2;

                return new AppConfigData()
                {
                    MainWidth = appWidth,
                    MainHeight = appHeight,
                    Left = appLeft,
                    Top = appTop,
                    IsMaximized = false,
                    CurSelectedPartNum = PartNumber.RTL8772F,
                    IsNoXmlMode = false
                };
            }
            else
            {
                return SimpleXmlUtil.LoadXml<AppConfigData>(appConfigFile);
            }
        }
    }
}
