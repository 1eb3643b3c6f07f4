/*
 * Copies a single file, or a whole folder tree, into a destination folder, overwriting files of
 * the same name.
 */
using System;
using System.IO;

namespace SolriTor.Utils
{
    public static class CopyUtil
    {
        /// <summary>
        /// Keeps the source file name under destFolder; the result is always 0, and any copy error
        /// is thrown to the caller rather than returned.
        /// </summary>
        public static int CopyFileToDestFolder(string sourceFile, string destFolder)
        {
            FileInfo file = new FileInfo(sourceFile);
            System.IO.File.Copy(sourceFile, System.IO.Path.Combine(destFolder, file.Name), true);
            return 0;
        }

        /// <summary>
        /// 递归复制文件夹，包括文件及其子文件夹
        /// </summary>
        /// <param name="sourceFolder">源文件夹路径..比如：e:\\Contacts   不要以右斜杠 \ 结尾，否则报错</param>
        /// <param name="destFolder">目标文件夹..比如：c:\\ 新建文件夹   不要以右斜杠 \ 结尾，否则报错</param>
        public static int CopyFolder(string sourceFolder, string destFolder)
        {
            try
            {
                // The source's last segment names the new folder: e:\Contacts copied into c:\new
                // goes to c:\new\Contacts. With a trailing backslash this name is empty and the
                // contents go straight into destFolder.
                var sourceFolderName = Path.GetFileName(sourceFolder);
                string destfolderdir = Path.Combine(destFolder, sourceFolderName);
                string[] filenames = Directory.GetFileSystemEntries(sourceFolder);
                foreach (string file in filenames)// 遍历所有的文件和目录
                {
                    if (Directory.Exists(file))
                    {
                        string currentdir = Path.Combine(destfolderdir, Path.GetFileName(file));
                        if (!Directory.Exists(currentdir))
                        {
                            // Creating the subfolder here keeps empty subfolders, while an empty
                            // top-level source creates nothing at all.
                            Directory.CreateDirectory(currentdir);
                        }

                        // Passing destfolderdir makes the child land at destfolderdir\child by the
                        // same naming rule.
                        CopyFolder(file,destfolderdir); //递归
                    }

                    else // 否则直接copy文件
                    {
                        string destFileName = Path.Combine(destfolderdir, Path.GetFileName(file));

                        if (!Directory.Exists(destfolderdir))
                        {
                            Directory.CreateDirectory(destfolderdir);
                        }

                        File.Copy(file, destFileName,true);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {

                // Any failure returns 1, and whatever was already copied stays in place.
                return 1;

            }
        }
    }
}
