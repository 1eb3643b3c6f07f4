/*
 * Builds the Export and Simulate output trees for the current project and packs the Export tree
 * into a ROMFS binary. Export runs the steps in order. It resets the project folders under both
 * root/app trees, then converts each project image to a .bin file. It then converts the selectable
 * fonts with the external tool and copies the results, optionally updates the project XML, and
 * mirrors the converted resources into the Simulate tree. Last, it runs the pack tool. Each step
 * returns false on failure, and Export stops at the first failing step.
 */
using SolriTor.General;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace SolriTor.GUIProject.Manager
{

    /// <summary>
    /// Most paths are read from PathManager once, in the constructor, so an instance keeps writing
    /// to the folders of the project that was current when it was built.
    /// </summary>
    public class ExportManager
    {
        //System software path
        private const string simulateSystemDir = @"Helper\Simulator\root\app\system";
        // Export file directory
        private const string packTool = @"Helper\Pack\privevio_mkromfs";
        /// <summary>
        /// Relative to the solution folder; holds root, bin and the generated .h headers handled in
        /// step 7 of Export.
        /// </summary>
        private const string exportDir = "Export";
        /// <summary>
        /// Relative to the solution folder; the tree that gets packed, with one subfolder per
        /// project named by projectFolder.
        /// </summary>
        private const string exportAppDir = @"Export\root\app";
        /// <summary>
        /// Relative to the solution folder; filled from the Export tree in step 6 of Export.
        /// </summary>
        private const string simulateAppDir = @"Simulate\root\app";
        //File path
        private string solutionDir = String.Empty;
        private string projectName = String.Empty;
        private string projectFolder = String.Empty;
        private string projectDir = String.Empty;

        //Font convert tool directory
        private string fontToolDir = String.Empty;
        //Font directory of export root file
        private string exportFontDir = String.Empty;
        //Font directory of simulate root file
        private string simulateFontDir = String.Empty;
        // Export root(flash address).bin
        private string exportBinFile = String.Empty;

        /// <summary>
        /// Pairs an image path with its conversion task so a failed conversion can be reported by
        /// file name. ImageConvert keeps three of these and updates them in place through the array
        /// element, which works for a struct because array elements are variables.
        /// </summary>
        internal struct ConvertNode
        {
            public string File
            {
                get;
                set;
            }
            /// <summary>
            /// The task's value is the return code of ImageConvertManager.ImageConvert; zero means
            /// success.
            /// </summary>
            public Task<int> ConvertTask { get; set; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ExportManager()
        {
            //Path init
            solutionDir = PathManager.SolutionDir;
            projectFolder = PathManager.ProjectFolder;
            projectName = PathManager.ProjectName;
            // Used by FontConvert as the base of the project's own resource\font folder, which is
            // separate from the Export and Simulate trees.
            projectDir = PathManager.QueryProjectPath();

            //Font convert config
            fontToolDir = System.IO.Path.Combine(CommonUtil.CurrentExeDir, "Helper\\Convert_Tools");
            // Font folders are created here, but Export's InitRootDirectory deletes the project
            // folder again; CopyFontBin and the vector copy recreate them later.
            exportFontDir = System.IO.Path.Combine(solutionDir, exportAppDir, projectFolder, "resource\\font");
            if (!Directory.Exists(exportFontDir))
            {
                Directory.CreateDirectory(exportFontDir);
            }
            simulateFontDir = System.IO.Path.Combine(solutionDir, simulateAppDir, projectFolder, "resource\\font");
            if (!Directory.Exists(simulateFontDir))
            {
                Directory.CreateDirectory(simulateFontDir);
            }
        }
        /// <summary>
        /// Combine image binary and xml file and export
        /// </summary>
        /// <param name="binFile">export binary file(root.bin) path name</param>
        /// <param name="isNoXmlMode">true:NoXmlMode; false:XmlMode</param>
        /// <returns>bool: export result</returns>
        public bool Export(ref string binFile, bool isNoXmlMode)
        {
            // 1.copy Simulate source file to root/app/ folder,For data with changes
            if (!InitRootDirectory(System.IO.Path.Combine(solutionDir, exportAppDir), isNoXmlMode)
                || !InitRootDirectory(System.IO.Path.Combine(solutionDir, simulateAppDir), isNoXmlMode))
            {
                // If the Export tree resets but the Simulate one fails, the Export project folder
                // has already been emptied when false is returned.
                return false;
            }

            // 2. image convert
            bool result = ImageConvert(true);
            // Writes .bin files into the Export project's resource folder.
            if (!result)
            {
                return false;
            }

            // 3. font convert
            result = FontConvert();
            if (!result)
            {
                return false;
            }

            // 4. copy.bin to resource folder.
            if (!CopyFontBin(fontToolDir, exportFontDir))
            {
                // Dispatcher.Invoke marshals the message box to the UI thread and blocks until it
                // is closed, so this also works when Export runs on a worker thread.
                App.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Copy font .bin to Export folder fail!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return false;
            }
            // Copy vector font files to Export and Simulate font folders; InitRootDirectory has
            // deleted the Simulate one with its project folder.
            Directory.CreateDirectory(simulateFontDir);
            // The tool's Font folder is preferred over the Windows Fonts folder. Existing
            // destination files are not overwritten. A font found in neither place is skipped
            // here, because FontConvert has already failed for such a font.
            foreach (DFont font in UISelectableFontManager.FontCollection.Where(item => item.IsVector))
            {
                string srcPath = System.IO.Path.Combine(fontToolDir, "Font", font.FontTTF);
                string systemPath = System.IO.Path.Combine(@"C:\Windows\Fonts", font.FontTTF);
                string destExportPath = System.IO.Path.Combine(exportFontDir, font.FontTTF);
                string destSimulatePath = System.IO.Path.Combine(simulateFontDir, font.FontTTF);
                if (File.Exists(srcPath))
                {
                    if (!File.Exists(destExportPath))
                        File.Copy(srcPath, destExportPath);
                    if (!File.Exists(destSimulatePath))
                        File.Copy(srcPath, destSimulatePath);
                }
                else if (File.Exists(systemPath))
                {
                    if (!File.Exists(destExportPath))
                        File.Copy(systemPath, destExportPath);
                    if (!File.Exists(destSimulatePath))
                        File.Copy(systemPath, destSimulatePath);
                }
            }

            // 5. xml file convert.
            if (!isNoXmlMode)
            {
                // The XML sits in the Export project folder and is named after projectName. A
                // nonzero UpdateXml status aborts the export without a message box.
                string exportXmlFile = System.IO.Path.Combine(solutionDir, exportAppDir, projectFolder, projectName + ".xml");
                PRIVEVIOSoCXmlParser xmlParser = new PRIVEVIOSoCXmlParser(CommonUtil.WidgetTreeNodeMgr);
                int status = xmlParser.UpdateXml(exportXmlFile);
                if (status != 0)
                {
                    return false;
                }
                // Runs only after the XML update succeeds, so the script file is placed next to
                // the updated XML.
                CopyUtil.CopyFileToDestFolder(PathManager.QueryPRIVEVIOJsPath(), System.IO.Path.Combine(solutionDir, exportAppDir, projectFolder));
            }

            // 6. copy converted images to Simulate folder
            result = ImageConvert(false);
            if (!result)
            {
                return false;
            }
            // 7. Pack ROMFS
            string exportFolder = System.IO.Path.Combine(PathManager.SolutionDir, exportDir);
            // Old binaries are removed so that after packing the bin folder holds only this run's
            // root(...).bin.
            string outFolder = exportFolder + @"\bin";
            if (Directory.Exists(outFolder))
            {
                string[] binFileList = Directory.GetFiles(outFolder);
                foreach (string srcPath in binFileList)
                {
                    File.Delete(srcPath);
                }
            }
            // Deleting every .h here also removes a previous resource.h, so the File.Move below
            // does not meet an existing destination. It also means any resource_8772f.h found
            // afterwards comes from this run.
            string[] hFileList = Directory.GetFiles(exportFolder).Where(item => (System.IO.Path.GetExtension(item) == ".h")).ToArray();
            foreach (string srcPath in hFileList)
            {
                File.Delete(srcPath);
            }
            // Packs Export\root, the parent of root\app, into the bin folder.
            result = ROMFSPack(exportFolder + @"\root", outFolder);
            // binFile is only set after a successful pack run; it keeps the caller's value when
            // Export returns false.
            if (result)
            {
                binFile = exportBinFile;
            }
            string srcResourcePath = System.IO.Path.Combine(exportFolder, "resource_8772f.h");
            // In XML mode a missing header is not a failure; there is nothing to rename then.
            if (!File.Exists(srcResourcePath) && isNoXmlMode)
            {
                // In no-XML mode the header is required: false is returned even when packing
                // succeeded, although binFile has already been updated.
                return false;
            }
            string destResourcePath = System.IO.Path.Combine(exportFolder, @"resource.h");
            if (File.Exists(srcResourcePath))
            {
                File.Move(srcResourcePath, destResourcePath);
            }
            // Only the pack result decides the return value; the header rename does not change it.
            return result;
        }


        /// <summary>
        /// Export image binary to root
        /// </summary>
        /// <param name="isExport">Export mode</param>
        /// <returns>image convert result</returns>
        private bool ImageConvert(bool isExport)
        {
            //0.image convert config
            string resourceFolder = PathManager.QueryPRIVEVIOImgResFilePath();
            // No image resource folder means nothing to convert, so both modes report success. In
            // copy mode nothing is copied to Simulate either.
            if (!Directory.Exists(resourceFolder))
            {
                return true;
            }

            // Every file of any extension, in all subfolders, is treated as an image to convert.
            string[] imgPathArray = Directory.GetFiles(resourceFolder, "*.*", SearchOption.AllDirectories);
            // Resolves to Export\root\app\<projectFolder>\resource.
            string destFolder = System.IO.Path.Combine(System.IO.Path.Combine(solutionDir, exportAppDir), projectFolder, "resource");
            bool result = true;
            if (isExport)
            {

                int index = 0;
                Stopwatch stopWatch = new Stopwatch();
                ConvertNode[] convertTaskNodes = new ConvertNode[3];
                stopWatch.Start();
                foreach (string file in imgPathArray)
                {
                    {
                        string firstDir = System.IO.Path.GetDirectoryName(file);
                        int pos = firstDir.LastIndexOf(@"\");
                        // Keeps only the name of the file's immediate parent folder. For example,
                        // ...\image\icons\a.png gives "icons", so the output is
                        // resource\icons\a.bin; deeper folders collapse to their last level.
                        string srcFolder = firstDir.Substring(pos + 1, firstDir.Length - pos - 1);
                        string outputFile = System.IO.Path.Combine(destFolder, srcFolder, System.IO.Path.GetFileNameWithoutExtension(file) + ".bin");
                        // Slots are reused modulo three: files 0, 1 and 2 take slots 0, 1 and 2,
                        // and file 3 takes slot 0 again.
                        convertTaskNodes[index % 3].File = file;

                        // Each lambda captures its own file and outputFile, because the foreach
                        // variable and the locals are new on every iteration.
                        convertTaskNodes[index % 3].ConvertTask = Task.Factory.StartNew(() =>
                        {
                            ImageConvertSetting setting = QueryImageConvertSetting(file);
                            // ImageConvertSetting is a struct, so the flag is set on this task's
                            // copy and the shared DefaultSetting stays as it is.
                            setting.colorHeadFlag = true;
                            return ImageConvertManager.ImageConvert(file, outputFile, setting);
                        });
                    }
                    // The check runs after file 0, then after files 2, 5, 8 and so on, and after
                    // the last file. With five files it runs at indices 0, 2 and 4.
                    if (index == 0 || index % 3 == 2 || index == imgPathArray.Length - 1)
                    {
                        Task.WaitAll();

                        IEnumerable<ConvertNode> convertFail = convertTaskNodes.Where((ConvertNode t) =>
                        {
                            // Reading Result blocks until that task has finished, so evaluating
                            // this query waits on every slot that holds a task. Slots still
                            // holding earlier, already checked tasks are read again.
                            return t.ConvertTask != null && t.ConvertTask.Result != 0;
                        });

                        // On the first check that finds a failure, the loop stops and the
                        // remaining images are not converted.
                        if (convertFail != null && convertFail.Count() > 0)
                        {
                            StringBuilder failInfo = new StringBuilder();
                            foreach (ConvertNode node in convertFail)
                            {
                                // Each failed path is quoted and put on its own line of the
                                // message.
                                failInfo.AppendLine("\"" + node.File + "\" ");
                            }
                            App.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show("Image (" + failInfo.ToString() + ") convert fail", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            });
                            result = false;
                            break;
                        }
                    }
                    index++;
                }
                stopWatch.Stop();
            }
            else
            {
                // By step 6 of Export, CopyFontBin has created resource\font, so the Export
                // resource folder exists even when the project has no images.
                string simulateProjectDir = System.IO.Path.Combine(solutionDir, simulateAppDir, projectFolder);
                if (Directory.Exists(destFolder))
                {
                    if (!Directory.Exists(simulateProjectDir))
                    {
                        Directory.CreateDirectory(simulateProjectDir);
                    }
                    CopyUtil.CopyFolder(destFolder, simulateProjectDir);
                }
                else
                {
                    // Reached only when the Export resource folder is missing; nothing is copied
                    // then.
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the convert setting of an image
        /// </summary>
        /// <param name="imgFullPath">img full path</param>
        private ImageConvertSetting QueryImageConvertSetting(string imgFullPath)
        {
            // The lookup key is the path after this marker. For example,
            // ...\Resources\image\icons\a.png gives icons\a.png, which is compared with ImagePath.
            string imgPath = "Resources\\image\\";
            int pos = imgFullPath.IndexOf(imgPath);
            string relativePath = imgFullPath.Substring(pos + imgPath.Length, imgFullPath.Length - pos - imgPath.Length);
            List<ImageConfigData> imageConfigDatas = ImageConvertXmlDataManager.ImageConvertXmlDataInstance.ImageConfigDatas;
            // The lookup has two stages: image path to setting name, then setting name to config.
            // A miss at either stage falls back to DefaultSetting.
            ImageConvertSettingInfo imageConvertSettingInfo = ImageConvertXmlDataManager.ImageConvertXmlDataInstance.ImageConvertSettingInfos.Where(item => item.ImagePath == relativePath).FirstOrDefault();
            if (imageConvertSettingInfo == null)
            {
                return ImageConvertManager.DefaultSetting;
            }
            string settingKey = imageConvertSettingInfo.ImageSettingName;
            ImageConfigData imageConfigData = imageConfigDatas.Where(item => item.ImageSettingName == settingKey).FirstOrDefault();

            if (imageConfigData == null)
            {
                return ImageConvertManager.DefaultSetting;
            }
            else
            {
                return imageConfigData.ImageConvertSetting;
            }
        }

        private bool FontConvert()
        {
            // Runs before any conversion, because CopyFontBin later copies every top-level .bin in
            // the tool folder.
            FontConvertManager.ClearFontBin(fontToolDir);
            foreach (DFont font in UISelectableFontManager.FontCollection)
            {
                // The converter reads fonts from Convert_Tools\Font. A font found only in the
                // Windows Fonts folder is copied in and marked with addFontFlag.
                string fontTTFPath = System.IO.Path.Combine(System.IO.Path.Combine(CommonUtil.CurrentExeDir, "Helper\\Convert_Tools\\Font"), font.FontTTF);
                bool addFontFlag = false;

                if (!File.Exists(fontTTFPath))
                {
                    if (!File.Exists(System.IO.Path.Combine(@"C:\Windows\Fonts", font.FontTTF)))       //Unified system FontTTF Path
                    {
                        App.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show("Font convert fail, " + font.FontTTF + " doesn't exist!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                        // The first missing font aborts the whole conversion; later fonts are not
                        // processed.
                        return false;
                    }
                    File.Copy(System.IO.Path.Combine(@"C:\Windows\Fonts", font.FontTTF), fontTTFPath);
                    addFontFlag = true;
                }


                // 3. Font convert
                int rst = FontConvertManager.FontConvert(font.UserDefinedFont);

                // The temporary copy is deleted whether or not the conversion succeeded, before
                // the failure check below.
                if (addFontFlag)
                {
                    File.Delete(fontTTFPath);
                }

                if (rst != 0)
                {
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(String.Format("Font convert fail, error code {0}!", rst), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    return false;
                }
            }

            // Copy font bin file to project resource/font folder
            if (!CopyFontBin(fontToolDir, projectDir + @"\resource\font"))
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Copy font .bin fail!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return false;
            }
            return true;
        }

        private bool CopyFontBin(string sourceFolder, string destFolder)
        {
            // The destination is wiped first, so only this run's .bin files remain there.
            if (Directory.Exists(destFolder))
            {
                DirectoryInfo destDirInfo = new DirectoryInfo(destFolder);
                destDirInfo.Delete(true);
            }
            DirectoryInfo dirInfo = null;
            // Repeats creation until the returned DirectoryInfo reports that the folder exists, in
            // case the recursive delete above has not yet completed.
            do
            {
                dirInfo = Directory.CreateDirectory(destFolder);
            }
            while (!dirInfo.Exists);

            // Only top-level .bin files are copied. File.Copy does not overwrite, but the
            // destination was just emptied.
            string[] srcFileList = Directory.GetFiles(sourceFolder, "*.bin", SearchOption.TopDirectoryOnly).Select((s) => System.IO.Path.GetFullPath(s)).ToArray();
            foreach (string srcPath in srcFileList)
            {
                //Copy
                File.Copy(srcPath, System.IO.Path.Combine(destFolder, System.IO.Path.GetFileName(srcPath)));
            }
            // Returns true whenever it gets here; a failing delete or copy throws instead of
            // returning false.
            return true;
        }

        private bool ROMFSPack(string packDir, string outDir)
        {
            if (!Directory.Exists(outDir))
            {
                Directory.CreateDirectory(outDir);
            }

            // The same address string goes into both the --addr argument and the output file name.
            string flashAddr = ICFeature.QueryDefaultUserDataFlashAddr();

            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.FileName = System.IO.Path.Combine(CommonUtil.CurrentExeDir, packTool);
            processInfo.UseShellExecute = false;
            processInfo.RedirectStandardInput = true;
            processInfo.RedirectStandardOutput = true;
            processInfo.RedirectStandardError = true;
            processInfo.CreateNoWindow = true;
            // exportBinFile is set before the tool runs; Export copies it to its caller only after
            // a zero exit code.
            exportBinFile = System.IO.Path.Combine(outDir, "root(" + flashAddr + ").bin");
            // The pack and output paths are quoted so that folders containing spaces are passed as
            // single arguments.
            processInfo.Arguments = String.Format("--binary --addr {0} \"{1}\" \"{2}\"", flashAddr, packDir, exportBinFile);
            Process process = new Process();
            process.StartInfo = processInfo;
            process.Start();
            // Standard error is drained in the background and standard output is read to the end
            // before WaitForExit, so a full redirected pipe cannot stall the child process.
            process.BeginErrorReadLine();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            int result = process.ExitCode;
            process.Close();
            // A nonzero exit code fails the export.
            if (result != 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Initialize the given root/app folder according to the export mode
        /// </summary>
        /// <param name="slnAppDir">root/app folder</param>
        /// <param name="isNoXmlMode"></param>
        /// <returns>false when the project folder stays locked or, in XML mode, the system folder
        /// is missing</returns>
        private bool InitRootDirectory(string slnAppDir, bool isNoXmlMode)
        {
            //root/app/ children folder
            if (!Directory.Exists(slnAppDir))
            {
                // A newly created app folder gets no project subfolder here; later steps create
                // the folders they write into.
                Directory.CreateDirectory(slnAppDir);
            }
            else
            {
                string projectAppDir = slnAppDir + "\\" + projectFolder;
                if (Directory.Exists(projectAppDir))
                {
                    // Retries the recursive delete for a second, for a file let go a moment later;
                    // a file that stays locked, e.g. by a running simulator, fails the init.
                    int deleteTries = 0;
                    while (true)
                    {
                        try
                        {
                            if (Directory.Exists(projectAppDir))
                            {
                                DirectoryInfo dirInfo = new DirectoryInfo(projectAppDir);
                                dirInfo.Delete(true);
                            }
                        }
                        catch
                        {
                            // The tenth failed attempt returns false without sleeping again.
                            if (++deleteTries >= 10)
                            {
                                return false;
                            }
                            System.Threading.Thread.Sleep(100);
                            continue;
                        }
                        break;
                    }

                }
                // The project folder is recreated empty, so every later step starts from a clean
                // folder.
                Directory.CreateDirectory(projectAppDir);
                if (!Directory.Exists(projectAppDir))
                {
                    Directory.CreateDirectory(projectAppDir);
                }
            }
            //system folder
            string systemdir = System.IO.Path.Combine(slnAppDir, "system");
            // The system folder is always removed. It is restored from the template only in XML
            // mode, so in no-XML mode it stays absent.
            if (Directory.Exists(systemdir))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(systemdir);
                dirInfo.Delete(true);
            }
            if (!isNoXmlMode)
            {
                // simulateSystemDir is relative to the exe folder, not the working directory.
                string systemTemplateDir = System.IO.Path.Combine(CommonUtil.CurrentExeDir, simulateSystemDir);
                if (!Directory.Exists(systemTemplateDir))
                {
                    // Returns false before copying, leaving the app folder without a system
                    // folder.
                    return false;
                }
                CopyUtil.CopyFolder(systemTemplateDir, slnAppDir);
            }
            return true;
        }

        /// <summary>
        /// Deletes only the .bin files directly in the folder and does nothing when the folder is
        /// missing.
        /// </summary>
        private void ClearImageBin(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }
            DirectoryInfo info = new DirectoryInfo(folder);
            foreach (string file in new string[] { "*.bin" }.SelectMany((i) => Directory.GetFiles(folder, i, SearchOption.TopDirectoryOnly)).Distinct().ToArray())
            {
                File.Delete(file);
            }
        }
    }
}
