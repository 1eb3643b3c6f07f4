/*
 * Drives project creation, loading, renaming and setting updates through PRIVEVIOProjectManager in
 * a fresh temporary solution folder, then reads the written .rtkprj back to check what reached
 * disk. It is read either as raw XML or through a second manager. Each test calls Create first,
 * because the later PathManager queries and CommonUtil.CurrentPartNum checks rely on the current
 * project it sets.
 */
using System;
using System.IO;
using System.Xml.Linq;
using SolriTor.General;
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Model;
using Xunit;

namespace SolriTor.Tests
{
    /// <summary>
    /// The project jobs of the start page and the main window, through PRIVEVIOProjectManager.
    /// PathManager joins with backslashes; MONO_IOMAP=all lets File and Directory take them.
    /// </summary>
    public class ProjectLifecycleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, which
        /// Dispose deletes with everything in it.
        /// </summary>
        private readonly string slnDir = Path.Combine(Path.GetTempPath(), "lifecycle-" + Path.GetRandomFileName());
        private readonly PRIVEVIOProjectManager manager = new PRIVEVIOProjectManager();

        public ProjectLifecycleTests()
        {
            Directory.CreateDirectory(slnDir);
        }

        public void Dispose()
        {
            Directory.Delete(slnDir, true);
        }

        private CreateProjectRst Create(string name)
        {
            // Every project here is an RTL8763E project in no-XML mode, so the chip and mode
            // asserts below can compare against these values.
            return manager.CreateProject(new CreateProjectModel { PartNum = PartNumber.RTL8763E, SolutionDir = slnDir, ProjectName = name, IsNoXmlMode = true });
        }

        private static ProjectXmlModel Reload(string prjPath)
        {
            // A separate manager reads the file, so the result comes from disk and not from the
            // state of the manager that wrote it.
            return new PRIVEVIOProjectManager().LoadProjectModel(prjPath);
        }

        [Fact]
        public void CreateProjectWritesProjectFileAndEmptyJs()
        {
            Assert.Equal(CreateProjectRst.Success, Create("demo"));

            string prjDir = slnDir + "\\demo\\";
            XElement root = XDocument.Parse(File.ReadAllText(prjDir + "demo.rtkprj")).Root;
            Assert.Equal("GUIProject", root.Name.LocalName);
            // ToolsVersion must match the default ToolVersion of a fresh CreateProjectModel.
            Assert.Equal(new CreateProjectModel().ToolVersion, (string)root.Attribute("ToolsVersion"));
            Assert.Equal("Daltazo", (string)root.Attribute("CopyRight"));
            Assert.Equal((int)PartNumber.RTL8763E, (int)root.Attribute("PartNumber"));
            Assert.True((bool)root.Element("IsNoXmlMode"));
            // The script file is created empty, with a length of 0.
            Assert.Equal(0, new FileInfo(prjDir + "demo.js").Length);
            Assert.Equal(PartNumber.RTL8763E, CommonUtil.CurrentPartNum);

            // A second create with the same name is refused with AlreadyExist instead of
            // overwriting the project.
            Assert.Equal(CreateProjectRst.AlreadyExist, Create("demo"));
        }

        [Fact]
        public void LoadProjectModelReadsTheProjectsChipAndMode()
        {
            string broken = Path.Combine(slnDir, "broken.rtkprj");
            // The text is not XML, and LoadProjectModel is expected to answer null rather than
            // throw.
            File.WriteAllText(broken, "not a project");
            Assert.Null(Reload(broken));

            Create("demo");
            // CurrentPartNum is reset to Unknown, so the next assert shows that loading sets it
            // again from the file.
            CommonUtil.CurrentPartNum = PartNumber.Unknown;
            PRIVEVIOProjectManager loader = new PRIVEVIOProjectManager();
            Assert.Equal((int)PartNumber.RTL8763E, loader.LoadProjectModel(PathManager.QueryPRIVEVIOPrjPath()).chipType);
            Assert.Equal(PartNumber.RTL8763E, CommonUtil.CurrentPartNum);
            Assert.True(loader.IsNoXmlMode());

            // A broken file after a good one gives null, not the project loaded before.
            Assert.Null(loader.LoadProjectModel(broken));
        }

        /// <summary>
        /// Only the refusals: on success LoadProject splits the folder on backslashes, and Mono's
        /// Path.GetDirectoryName answers with slashes here.
        /// </summary>
        [Fact]
        public void LoadProjectRefusesRootFilesAndMissingSettings()
        {
            Create("demo");
            string prjPath = PathManager.QueryPRIVEVIOPrjPath();
            manager.UpdateFontSetting(PathManager.QueryPRIVEVIOFontResFilePath());
            PRIVEVIOProjectManager loader = new PRIVEVIOProjectManager();
            // LoadProject is called only after LoadProjectModel has read this project on the same
            // loader.
            loader.LoadProjectModel(prjPath);

            // A project file at the root of the drive is refused with 2.
            Assert.Equal(2, loader.LoadProject(Path.Combine(Path.GetPathRoot(slnDir), "demo.rtkprj")));
            // Before this, only the font setting was recorded for the project, and the answer
            // expected is 3.
            Assert.Equal(3, loader.LoadProject(prjPath));
        }

        [Fact]
        public void ModifyProjectNameMovesTheProjectFiles()
        {
            Create("demo");
            // A real .rtkui file is written and recorded, so the rename has a UI file to move as
            // well as the .rtkprj and .js files.
            File.WriteAllText(PathManager.QueryRTKUIPath(), "<ui/>");
            manager.UpdateUIItem(PathManager.QueryRTKUIPath());

            Assert.Equal(ActionRst.Success, manager.ModifyProjectName("renamed"));

            string prjDir = slnDir + "\\demo\\";
            // None of the files under the old name may remain after the rename.
            Assert.False(File.Exists(prjDir + "demo.rtkprj") || File.Exists(prjDir + "demo.rtkui") || File.Exists(prjDir + "demo.js"));
            Assert.True(File.Exists(prjDir + "renamed.rtkui") && File.Exists(prjDir + "renamed.js"));
            // The recorded UI item is rewritten under the new name inside the renamed project
            // file.
            Assert.Equal(new[] { "renamed.rtkui" }, Reload(prjDir + "renamed.rtkprj").uiGroup.UIItems);
            Assert.Equal("renamed", PathManager.ProjectName);
        }

        [Fact]
        public void UpdateChipTypeIsSavedInTheProject()
        {
            Create("demo");
            // UpdateChipType answers 0 on success; the global part number follows it as well as
            // the saved file.
            Assert.Equal(0, manager.UpdateChipType(PartNumber.RTL8762D));

            Assert.Equal(PartNumber.RTL8762D, CommonUtil.CurrentPartNum);
            Assert.Equal((int)PartNumber.RTL8762D, Reload(PathManager.QueryPRIVEVIOPrjPath()).chipType);
        }

        [Fact]
        public void UpdateNoXmlModeIsSavedInTheProject()
        {
            Create("demo");
            // Switching the mode off must reach both the live manager and the saved project.
            manager.UpdateNoXmlMode(false);

            Assert.False(manager.IsNoXmlMode());
            Assert.False(Reload(PathManager.QueryPRIVEVIOPrjPath()).isNoXmlMode);
        }

        [Fact]
        public void ItemAndSettingPathsAreRecordedRelativeToTheProject()
        {
            Create("demo");
            // Each item and setting is recorded by its file name alone, relative to the project
            // folder, as the asserts below show.
            manager.UpdateUIItem(PathManager.QueryRTKUIPath());
            manager.UpdateFontSetting(PathManager.QueryPRIVEVIOFontResFilePath());
            manager.UpdateImageSetting(PathManager.QueryPRIVEVIOImageSettingResFilePath());

            ProjectXmlModel saved = Reload(PathManager.QueryPRIVEVIOPrjPath());
            Assert.Equal(new[] { "demo.rtkui" }, saved.uiGroup.UIItems);
            Assert.Equal(new[] { "font.rtkres" }, saved.resourceGroup.FontSettings);
            Assert.Equal(new[] { "image.rtkres" }, saved.resourceGroup.ImageSettings);

            // A # in the name is kept as it is, not escaped.
            Create("Demo #2");
            // After the second Create, "Demo #2" is the current project, so this update goes into
            // its file and not into demo's.
            manager.UpdateUIItem(PathManager.QueryRTKUIPath());
            Assert.Equal(new[] { "Demo #2.rtkui" }, Reload(PathManager.QueryPRIVEVIOPrjPath()).uiGroup.UIItems);
        }
    }
}
