/*
 * Checks a folder path or a single file name entered by the user and returns a result code as an
 * int, with 0 meaning success. It can also show an error box that names the label. The private
 * checks store the offending characters in instance fields, and the public methods then read those
 * fields to build the message, so each public call refreshes them before use.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;

namespace SolriTor.Utils
{
    //Check the validation of path or file
    //Warning, 路径中暂不包括“,;【】、‘’《》？：“”`~”；
    public class PathCheckValidation
    {
        /// <summary>
        /// Values run from Success 0 to PathNotExist 4, and these are what CheckPathValidation
        /// returns as an int.
        /// </summary>
        public enum PathCheckRst
        {
            Success = 0,
            PathEmpty,
            PathContainsInvalidChars,
            PathHasNoDrive,
            PathNotExist,
        }

        public enum FolderCheckRst
        {
            Success = 0,
            FolderEmpty,
            FolderContainsInvalidChars,
        }

        /// <summary>
        /// Set only by the private checks, these hold the input characters that failed; the message
        /// text shows them joined.
        /// </summary>
        private char[] pathInvalidChars;
        private char[] fileInvalidChars;
        private Regex regex = new Regex(@"^([a-zA-Z]:\\)([-\u4e00-\u9fa5\w\s.()~!@#$%^&()\[\]{}+=]+\\?)*$");

        public int CheckPathValidation(string label, string path, bool isShowMsg)
        {
            // Runs first so that pathInvalidChars is current when the message is built.
            var rst = CheckPathValidation(path);

            if (rst != PathCheckRst.Success && isShowMsg)
            {
                switch (rst)
                {
                    case PathCheckRst.PathEmpty:
                        MessageBox.Show("Create fail! The path should not be empty. (" + label + ")", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case PathCheckRst.PathContainsInvalidChars:
                        MessageBox.Show(string.Format("Create fail! The path \"{0}\" contains invalid character(s): {1}. ({2})", path, new string(pathInvalidChars), label), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case PathCheckRst.PathHasNoDrive:
                        MessageBox.Show("Create fail! The path \"" + path + "\" contains no drive. Attention: relative paths are not supported. (" + label + ")", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case PathCheckRst.PathNotExist:
                        MessageBox.Show("Create fail! The path \"" + path + "\" doesn't exist. (" + label + ")", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    default:
                        MessageBox.Show("Create fail! Other error. (" + label +")", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }
            }

            return (int)rst;
        }

        public int CheckFileValidation(string label, string file, bool isShowMsg)
        {
            var rst = CheckFileValidation(file);

            if (rst != FolderCheckRst.Success && isShowMsg)
            {
                switch (rst)
                {
                    case FolderCheckRst.FolderEmpty:
                        MessageBox.Show("Create fail! \"" + label + "\" should not be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case FolderCheckRst.FolderContainsInvalidChars:
                        MessageBox.Show(string.Format("Create fail! \"{0}\" contains invalid character(s): {1}.", label, new string(fileInvalidChars)), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    default:
                        MessageBox.Show("Create fail! Other error. (" + label + ")", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }
            }

            // Returns 0 for success, 1 for an empty name, or 2 for invalid characters.
            return (int)rst;
        }

        private PathCheckRst CheckPathValidation(string path)
        {
            // Checks go in the order empty, bad characters, not rooted, missing folder, and the
            // first one hit wins; a null path throws here.
            if (path.Length == 0)
                return PathCheckRst.PathEmpty;

            pathInvalidChars = Path.GetInvalidPathChars().Where(s => path.IndexOf(s) >= 0).ToArray();
            if (pathInvalidChars.Length != 0)
                return PathCheckRst.PathContainsInvalidChars;

            // Rejects relative paths such as img\a before touching the disk.
            if (!Path.IsPathRooted(path))
                return PathCheckRst.PathHasNoDrive;

            // Only an existing directory passes; a path to an existing file returns PathNotExist.
            if (!Directory.Exists(path))
                return PathCheckRst.PathNotExist;

            return PathCheckRst.Success;
        }

        private FolderCheckRst CheckFileValidation(string file)
        {
            if (file.Length == 0)
                return FolderCheckRst.FolderEmpty;

            // File-name rules forbid separators and the colon, so a full path like c:\a fails
            // here; for "a:b" the message lists ":" and 2 is returned.
            fileInvalidChars = Path.GetInvalidFileNameChars().Where(s => file.IndexOf(s) >= 0).ToArray();
            if (fileInvalidChars.Length != 0)
                return FolderCheckRst.FolderContainsInvalidChars;

            return FolderCheckRst.Success;
        }
    }
}
