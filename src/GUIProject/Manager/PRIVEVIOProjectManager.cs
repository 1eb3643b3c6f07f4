/*
 * Creates, loads, renames and edits a project file, keeping one ProjectXmlModel in memory and
 * writing it back through SimpleXmlUtil after each change. File locations come from the static
 * PathManager, so its SolutionDir, ProjectFolder and ProjectName must be set before any Query*Path
 * call. The model field is assigned only by CreateProject and LoadProjectModel, and the other
 * methods dereference it, so one of these two must run first. The chip type is also copied to
 * CommonUtil.CurrentPartNum, which ICFeature reads.
 */
using SolriTor.General;
using SolriTor.GUIProject.Model;
using SolriTor.Utils;
using SolriTor.Utils.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolriTor.GUIProject.Manager
{
    public class PRIVEVIOProjectManager
    {
        private ProjectXmlModel projectModel = null;

        public PRIVEVIOProjectManager()
        {

        }

        public CreateProjectRst CreateProject(CreateProjectModel createModel)
        {
            // These must be set before QueryPRIVEVIOPrjPath, which builds the path from them; they
            // stay changed even when the method returns a failure.
            PathManager.SolutionDir = createModel.SolutionDir;
            PathManager.ProjectFolder = createModel.ProjectName;
            PathManager.ProjectName = createModel.ProjectName;

            string prjPath = PathManager.QueryPRIVEVIOPrjPath();
            string prjDir = Path.GetDirectoryName(prjPath);
            // An existing project folder stops creation before anything is written.
            if (Directory.Exists(prjDir))
            {
                return CreateProjectRst.AlreadyExist;
            }

            try
            {
                Directory.CreateDirectory(prjDir);
            }
            catch
            {
                return CreateProjectRst.InvalidPath;
            }

            projectModel = new ProjectXmlModel();
            projectModel.toolsVersion = createModel.ToolVersion;
            projectModel.copyRight = "Daltazo";
            projectModel.chipType = (int)createModel.PartNum;
            projectModel.isNoXmlMode = createModel.IsNoXmlMode;

			CommonUtil.CurrentPartNum = createModel.PartNum;

            string jsTmpFile = PathManager.QueryPRIVEVIOJsPath();
            if (!File.Exists(jsTmpFile))
            {
                // File.Create returns an open stream; disposing it closes the handle so the empty
                // file can be opened later.
                File.Create(jsTmpFile).Dispose();
            }

            int saveRst = SimpleXmlUtil.SaveXml<ProjectXmlModel>(prjPath, projectModel);
            // A nonzero result from SaveXml is treated as failure.
            if (saveRst != 0)
            {
                return CreateProjectRst.OtherError;
            }

            return CreateProjectRst.Success;
        }


        /// <summary>
        /// Any read or parse failure is swallowed and null is returned; the previous model stays
        /// held. CurrentPartNum changes only when parsing succeeds.
        /// </summary>
        public ProjectXmlModel LoadProjectModel(string prjPath)
        {
            try
            {
                using (StreamReader sr = new StreamReader(prjPath))
                {

                    String xmlStr = sr.ReadToEnd();
                    projectModel = XmlSerializeHelper.DeSerializer<ProjectXmlModel>(xmlStr);
                    CommonUtil.CurrentPartNum = (PartNumber)projectModel.chipType;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return projectModel;
        }

        /// <summary>
        /// Returns 2 when the project file sits directly in a drive root, 3 when a referenced font
        /// or image setting file is missing, and otherwise the SaveXml result. It reads
        /// projectModel, so LoadProjectModel must have succeeded first.
        /// </summary>
        public int LoadProject(string prjPath)
        {
            if (!CheckIfInProjectDir(prjPath))
            {
                return 2;
            }

            if (!CheckResourceXmlExist(prjPath))
            {
                return 3;
            }

            PathManager.ProjectName = Path.GetFileNameWithoutExtension(prjPath);
            string prjDir = Path.GetDirectoryName(prjPath);
            // Only a backslash separator is searched for: "D:\Work\Demo" gives ProjectFolder
            // "Demo" and SolutionDir "D:\Work", while "D:\Demo" gives SolutionDir "D:".
            int separatorIndex = prjDir.LastIndexOf("\\");
            PathManager.ProjectFolder = prjDir.Substring(separatorIndex + 1);
            PathManager.SolutionDir = prjDir.Substring(0, separatorIndex);

            return SimpleXmlUtil.SaveXml<ProjectXmlModel>(prjPath, projectModel);
        }

        public int ModifyProjectName(string newProjectName)
        {
            // The old paths are captured before ProjectName changes, because every Query*Path
            // result is derived from it.
            string oriPrjPath = PathManager.QueryPRIVEVIOPrjPath();
            string oriUiPath = PathManager.QueryRTKUIPath();
            string oriJsPath = PathManager.QueryPRIVEVIOJsPath();

            //Modify ProjectXmlModel
            if (projectModel.uiGroup != null)
            {
                projectModel.uiGroup.UIItems = new List<string>() { newProjectName + ".rtkui" };
            }

            // The model is saved under the old name first, so the renamed file carries the updated
            // UI entry.
            int saveRst = SimpleXmlUtil.SaveXml<ProjectXmlModel>(oriPrjPath, projectModel);
            if (saveRst != 0)
            {
                return saveRst;
            }

            //update PathManager            
            PathManager.ProjectName = newProjectName;

            //rename project files
            string newPrjPath = PathManager.QueryPRIVEVIOPrjPath();
            string newUiPath = PathManager.QueryRTKUIPath();
            string newJsPath = PathManager.QueryPRIVEVIOJsPath();

            // Files that do not exist are skipped; File.Move throws if the new name is already
            // taken, and that exception is not caught here.
            if (File.Exists(oriPrjPath))
            {
                File.Move(oriPrjPath, newPrjPath);
            }

            if (File.Exists(oriUiPath))
            {
                File.Move(oriUiPath, newUiPath);
            }

            if (File.Exists(oriJsPath))
            {
                File.Move(oriJsPath, newJsPath);
            }

            return ActionRst.Success;
        }

        public int UpdateChipType(PartNumber partNum)
        {
            string prjPath = PathManager.QueryPRIVEVIOPrjPath();
            projectModel.chipType = (int)partNum;
			CommonUtil.CurrentPartNum = partNum;

            return SimpleXmlUtil.SaveXml<ProjectXmlModel>(prjPath, projectModel);
        }

        public int UpdateUIItem(string uiItemPath)
        {
            string prjPath = PathManager.QueryPRIVEVIOPrjPath();
            // The stored path is made relative to the project file, so the project survives being
            // moved as a whole.
            string uiItemRelativePath = PathUtil.PathConvertToRelative(uiItemPath, prjPath);

            if (projectModel.uiGroup == null)
            {
                projectModel.uiGroup = new UIGroup();
            }

            // Any earlier entries are replaced, so the group holds exactly one item; the font and
            // image updaters below follow the same rule.
            projectModel.uiGroup.UIItems = new List<string>() { uiItemRelativePath };

            return SimpleXmlUtil.SaveXml<ProjectXmlModel>(prjPath, projectModel);
        }

        public int UpdateFontSetting(string fontItemPath)
        {
            string prjPath = PathManager.QueryPRIVEVIOPrjPath();
            string fontItemRelativePath = PathUtil.PathConvertToRelative(fontItemPath, prjPath);

            if (projectModel.resourceGroup == null)
            {
                projectModel.resourceGroup = new ResourceGroup();
            }

            projectModel.resourceGroup.FontSettings = new List<string>() { fontItemRelativePath };

            return SimpleXmlUtil.SaveXml<ProjectXmlModel>(prjPath, projectModel);
        }

        public int UpdateImageSetting(string imgItemPath)
        {
            string prjPath = PathManager.QueryPRIVEVIOPrjPath();
            string imgItemRelativePath = PathUtil.PathConvertToRelative(imgItemPath, prjPath);

            if (projectModel.resourceGroup == null)
            {
                projectModel.resourceGroup = new ResourceGroup();
            }

            projectModel.resourceGroup.ImageSettings = new List<string>() { imgItemRelativePath };

            return SimpleXmlUtil.SaveXml<ProjectXmlModel>(prjPath, projectModel);
        }

        public bool IsNoXmlMode()
        {
            return projectModel.isNoXmlMode;
        }

        public void UpdateNoXmlMode(bool isNoXmlMode)
        {
            string prjPath = PathManager.QueryPRIVEVIOPrjPath();
            projectModel.isNoXmlMode = isNoXmlMode;

            // Unlike the other updaters, this method returns nothing to its caller.
            SimpleXmlUtil.SaveXml<ProjectXmlModel>(prjPath, projectModel);
        }

        /// <summary>
        /// 递归删除文件夹下的所有资源文件
        /// </summary>
        /// <param name="dir"></param>
        private void DeleteFolder(string dir)
        {
            if (Directory.Exists(dir))
            {
                foreach (string d in Directory.GetFileSystemEntries(dir))
                {
                    if (File.Exists(d))
                    {
                        File.Delete(d);
                    }
                    else
                    {
                        DeleteFolder(d);
                    }
                }
                // Passing true also removes any entries still left after the loop.
                Directory.Delete(dir, true);
            }
        }

        private bool CheckIfInProjectDir(string prjPath)
        {
            // For example, "C:\a.prj" has directory "C:\", which equals its root, so the method
            // returns false.
            string rootPath = Path.GetPathRoot(prjPath);
            string dirPath = Path.GetDirectoryName(prjPath);
            if (dirPath == rootPath)
            {
                return false;
            }

            return true;
        }

        private bool CheckResourceXmlExist(string prjPath)
        {
            // Relative entries are resolved against the project file; a null group or list makes
            // Count null, and null > 0 is false, so it counts as present.
            if (projectModel.resourceGroup?.FontSettings?.Count((t) => { return !File.Exists(PathUtil.PathConvertToAbsolute(t, prjPath)); }) > 0
                || projectModel.resourceGroup?.ImageSettings?.Count((t) => { return !File.Exists(PathUtil.PathConvertToAbsolute(t, prjPath)); }) > 0)
            {
                return false;
            }
            return true;
        }
    }
}
