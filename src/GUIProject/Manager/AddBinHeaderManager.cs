/*
 * Runs an external prepend-header tool twice on a bin file: first with only the user-data
 * argument, then again with an mp ini added. It then renames the expected "_MP.bin" output so its
 * name ends with the file's MD5 hex digest, and deletes the input. AddHeader drives these steps in
 * order and stops at the first failure, showing an error box through the UI dispatcher. Both tool
 * runs use start info from InitPrependHeaderProcess, which resolves the tool under the exe folder
 * and redirects its standard output.
 */
using SolriTor.General;
using SolriTor.Utils;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace SolriTor.GUIProject.Manager
{
    public class AddBinHeaderManager
    {
        private const string prependHeaderTool = "Helper\\Prepend_Header\\prepend_header.exe";
        private const string iniFile = "Helper\\Prepend_Header\\mp_user_data1.ini";
        private const int md5Len = 16;

        /// <summary>
        /// Returns true only after all three steps succeed, with outBinFile set to the renamed
        /// file; on any failure outBinFile is left as passed in and the input file is kept.
        /// </summary>
        public bool AddHeader(string binFile, ref string outBinFile)
        {
            if (AddImageHeader(binFile) == false)
            {
                PopUpErrMsg("Add image header fail!");
                return false;
            }
            if (AddMPHeader(binFile) == false)
            {
                PopUpErrMsg("Add mp header fail!");
                return false;
            }
            // The tool's output name is derived from the input rather than reported by the tool;
            // e.g. "C:\x\fw.bin" gives "C:\x\fw_MP.bin", which CalcMD5 then renames to
            // "C:\x\fw_MP-" plus 32 hex digits plus ".bin".
            string mpOutFile = Path.Combine(Path.GetDirectoryName(binFile), Path.GetFileNameWithoutExtension(binFile)) + "_MP.bin";
            if (CalcMD5(mpOutFile, ref outBinFile) == false)
            {
                PopUpErrMsg("Calculate md5 fail!");
                return false;
            }
            // The input is deleted only here, after the hashed output has been moved into place.
            File.Delete(binFile);
            return true;
        }

        /// <summary>
        /// Fails when the input file or the tool is missing, or when the tool exits with a nonzero
        /// code; only this step writes a trace message.
        /// </summary>
        private bool AddImageHeader(string binFile)
        {
            if (!File.Exists(binFile))
            {
                TraceMgr.TraceError(binFile + " doesn't exist!");
                return false;
            }
            ProcessStartInfo psi = InitPrependHeaderProcess();
            if (psi == null)
            {
                TraceMgr.TraceError("Init start info fail");
                return false;
            }
            // The path is wrapped in quotes so that a path containing spaces reaches the tool as
            // one argument.
            psi.Arguments = "/user_data1 \"" + binFile + "\"";
            using (Process prependHeader = new Process() { StartInfo = psi })
            {
                prependHeader.Start();
                // Standard output is read to the end before waiting, so a full pipe cannot block
                // the tool.
                prependHeader.StandardOutput.ReadToEnd();
                prependHeader.WaitForExit();
                // ExitCode is read before Close, because the process information is released by
                // Close and can no longer be queried afterwards.
                int exitCode = prependHeader.ExitCode;
                prependHeader.Close();
                if (exitCode != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same run as AddImageHeader, but it adds the mp ini argument and fails without tracing.
        /// </summary>
        private bool AddMPHeader(string binFile)
        {
            if (!File.Exists(binFile))
            {
                return false;
            }
            ProcessStartInfo psi = InitPrependHeaderProcess();
            if (psi == null)
            {
                return false;
            }
            // The ini path is relative to the exe folder, not the process working directory.
            psi.Arguments = "/user_data1 \"" + binFile + "\" /mp_ini \"" + System.IO.Path.Combine(CommonUtil.CurrentExeDir, iniFile) + "\"";
            using (Process prependHeader = new Process() { StartInfo = psi })
            {
                prependHeader.Start();
                prependHeader.StandardOutput.ReadToEnd();
                prependHeader.WaitForExit();
                int exitCode = prependHeader.ExitCode;
                prependHeader.Close();
                if (exitCode != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hashes the whole file and moves it to a name carrying the hash; returns false only when
        /// the file is missing.
        /// </summary>
        private bool CalcMD5(string binFile, ref string outBinFile)
        {
            if (!File.Exists(binFile))
            {
                return false;
            }
            FileStream fs = File.Open(binFile, FileMode.OpenOrCreate, FileAccess.Read);
            MD5 md5 = MD5.Create();
            byte[] hashBytes = md5.ComputeHash(fs);
            md5.Clear();
            fs.Close();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits (0x0A becomes "0a"), so the
                // 16-byte MD5 yields 32 characters.
                sb.Append(hashBytes[i].ToString("x2"));
            }
            outBinFile = Path.Combine(Path.GetDirectoryName(binFile), Path.GetFileNameWithoutExtension(binFile)) + "-" + sb.ToString() + ".bin";
            // A file left under the target name is removed first, because File.Move throws when
            // the destination exists.
            if (File.Exists(outBinFile))
            {
                File.Delete(outBinFile);
            }
            File.Move(binFile, outBinFile);
            return true;
        }

        /// <summary>
        /// Returns null when the tool is missing; UseShellExecute must be false for redirection,
        /// and callers have to drain standard output before waiting on the process.
        /// </summary>
        private ProcessStartInfo InitPrependHeaderProcess()
        {
            string toolPath = System.IO.Path.Combine(CommonUtil.CurrentExeDir, prependHeaderTool);
            if (!File.Exists(toolPath))
            {
                return null;
            }
            return new ProcessStartInfo(toolPath)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = false,
                CreateNoWindow = true,
            };
        }

        /// <summary>
        /// Invoking on the application dispatcher lets this run from a non-UI thread; the call
        /// blocks until the box is dismissed.
        /// </summary>
        private void PopUpErrMsg(string msg)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            });
        }
    }
}
