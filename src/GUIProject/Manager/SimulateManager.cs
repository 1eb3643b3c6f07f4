/*
 * Builds a simulation copy of the open project under the solution's Simulate\root\app folder and
 * runs the bundled gui.exe simulator on it. Run kills running gui and OpenConsole processes,
 * refreshes font .bin files from the font tool folder, copies the JS path, regenerates the project
 * XML from the shared widget tree, swaps in the bundled system folder, writes the current
 * resolution into launcher.xml, then starts the simulator and blocks until it exits. Solution,
 * project and folder paths are captured from PathManager when the instance is built. Failures
 * either show a message box through the UI dispatcher or end Run silently.
 */
using Newtonsoft.Json;
using SolriTor.General;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.Utils;
using SolriTor.Utils.Xml;
using System.IO;
using System.Xml;
using System.Linq;
using System;
using System.Diagnostics;
using System.Windows;

namespace SolriTor.GUIProject.Manager
{
    public class SimulateManager
    {
        public SimulateManager()
        {
            solutionDir = PathManager.SolutionDir;
            projectFolder = PathManager.ProjectFolder;
            projectName = PathManager.ProjectName;
            projectDir = PathManager.QueryProjectPath();
            // This is the Helper\Convert_Tools folder that FontConvertManager uses as the font
            // tool's working directory; Run copies its top-level .bin files.
            fontToolDir = Path.Combine(CommonUtil.CurrentExeDir, @"Helper\Convert_Tools");
        }

        private readonly string simulateRootPath = @"Simulate\root";
        private readonly string simulateAppPath = @"Simulate\root\app";
        private readonly string systemXmlPath = @"Simulate\root\app\system\launcher.xml";
        private readonly string guiExePath = @"Helper\Simulator\gui.exe";
        private string solutionDir = string.Empty;
        private string projectName = string.Empty;
        private string projectFolder = String.Empty;
        private readonly string simulateAppDir = @"Simulate\root\app";
        /// <summary>
        /// An absolute path under the executable folder, unlike the solution-relative paths above.
        /// </summary>
        private readonly string simulateSystemDir = Path.Combine(CommonUtil.CurrentExeDir, @"Helper\Simulator\root\app\system");
        private string projectDir = string.Empty;
        private string fontToolDir = string.Empty;

        public void Run()
        {
            // Earlier simulator instances are stopped before their files are replaced.
            StopSimulate("gui");
            StopSimulate("OpenConsole");
            // Fonts go to resource\font inside the project's folder under Simulate\root\app.
            string dstFontFolder = Path.Combine(solutionDir, simulateAppPath, projectFolder, @"resource\font");
            if (!CopyFontBin(fontToolDir, dstFontFolder))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Copy font .bin to Simulate foder fail!",
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return;
            }

            CopyUtil.CopyFileToDestFolder(PathManager.QueryPRIVEVIOJsPath(), Path.Combine(solutionDir, simulateAppPath, projectFolder));

            Stopwatch watch = new Stopwatch();
            watch.Start();
            string packageXmlPath = Path.Combine(solutionDir, simulateAppPath, projectFolder, projectName + ".xml");
            // UpdateXml writes the project XML from the shared CommonUtil.WidgetTreeNodeMgr; any
            // nonzero result stops Run without a message.
            PRIVEVIOSoCXmlParser privevioParser = new PRIVEVIOSoCXmlParser(CommonUtil.WidgetTreeNodeMgr);
            int ret = privevioParser.UpdateXml(packageXmlPath);
            watch.Stop();
            if (ret != 0)
            {
                return;
            }
            string prjPath = Path.Combine(solutionDir, simulateAppPath, projectFolder);
            string sysPath = Path.Combine(solutionDir, simulateAppPath, "system");
            if (!Directory.Exists(prjPath))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Simulate fail! Path \"" + prjPath + @""" doesn't exist!",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return;
            }
            // Fails only when neither the project's system folder nor the bundled one exists.
            if (!Directory.Exists(sysPath) && !Directory.Exists(simulateSystemDir))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Simulate fail! Path \"" + sysPath + @""" doesn't exist!",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return;
            }
            string appSimulateDir = Path.Combine(solutionDir, simulateAppPath);
            string systemDir = Path.Combine(appSimulateDir, "system");
            // An existing system folder is deleted whole before the bundled copy goes in, so files
            // from an earlier run do not remain.
            if (Directory.Exists(systemDir))
            {
                var di = new DirectoryInfo(systemDir);
                di.Delete(true);
            }
            CopyUtil.CopyFolder(simulateSystemDir, appSimulateDir);
            // Must follow the copy, because it edits the launcher.xml inside the system folder
            // that was just replaced.
            ModifyScreenSize();
            // Reads PathManager.SolutionDir again here instead of using the solutionDir captured
            // in the constructor.
            string realRootDir = Path.Combine(PathManager.SolutionDir, simulateRootPath);
            Simulate(realRootDir);
        }

        private void ModifyScreenSize()
        {
            XmlDocument doc = new XmlDocument();
            string systemXmlFilePath = Path.Combine(solutionDir, systemXmlPath);
            doc.Load(systemXmlFilePath);

            // Expects a root app element with a screen child; without one, the cast yields null
            // and SetAttribute throws.
            XmlElement element = (XmlElement)doc.SelectSingleNode("app/screen");
            element.SetAttribute("w", CommonUtil.ResolutionW.ToString());
            element.SetAttribute("h", CommonUtil.ResolutionH.ToString());
            doc.Save(systemXmlFilePath);
        }

        /// <summary>
        /// Matches the process name without extension and kills every match, including processes
        /// this class did not start.
        /// </summary>
        private void StopSimulate(string processName)
        {
            Process[] processes = Process.GetProcesses();
            var queryProcs = (processes.Where(t => t.ProcessName == processName));
            foreach (var proc in queryProcs)
            {
                proc.Kill();
            }
        }

        private void Simulate(string rootDir)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.WorkingDirectory = Path.Combine(CommonUtil.CurrentExeDir, @"Helper\Simulator");
            startInfo.FileName = Path.Combine(CommonUtil.CurrentExeDir, guiExePath);
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.CreateNoWindow = false;
            // Quotes the root directory so a path with spaces stays one argument, e.g. -p "C:\My
            // Sln\Simulate\root".
            startInfo.Arguments = string.Format("-p \"{0}\"", rootDir);

            Process process = new Process { StartInfo = startInfo };
            process.Start();
            // Blocks the calling thread until the simulator exits; the exit code is not used.
            // Standard error is drained in the background, so a full pipe cannot stall it.
            process.BeginErrorReadLine();
            var info = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            int ret = process.ExitCode;
            process.Close();
        }

        private bool CopyFontBin(string sourceFolder, string destFolder)
        {
            // Existing .bin files are deleted first, because File.Copy without overwrite throws
            // when the target exists, and fonts no longer produced would otherwise linger.
            if (Directory.Exists(destFolder))
            {
                var files = Directory.GetFiles(destFolder, "*.bin").Select(t => Path.GetFullPath(t)).ToArray();
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
            else
            {
                var dirRet = Directory.CreateDirectory(destFolder);
                while (!dirRet.Exists)
                {
                    dirRet = Directory.CreateDirectory(destFolder);
                }
            }
            // Only top-level .bin files of the source folder are copied; .cst files are not.
            var fontFiles = Directory.GetFiles(sourceFolder, "*.bin", SearchOption.TopDirectoryOnly).Select(s => Path.GetFullPath(s)).ToArray();
            foreach (var fontFile in fontFiles)
            {
                File.Copy(fontFile, Path.Combine(destFolder, Path.GetFileName(fontFile)));
            }
            return true;
        }
    }
}
