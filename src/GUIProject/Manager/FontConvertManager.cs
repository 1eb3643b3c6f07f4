/*
 * Turns named font settings into a JSON config and runs the external fontDictionary.exe on it.
 * LoadFontConvertSettings must fill the shared map first; FontConvert(name) then writes
 * FontConfig.json into Helper/Convert_Tools under the executable folder, starts the tool there and
 * returns its exit code. InitFontConvertManager empties the map so the next load rereads the file,
 * and ClearFontBin deletes a folder's .bin and .cst files.
 */
using SolriTor.General;
using SolriTor.GUIProject.Model.FontSetting;
using SolriTor.Utils;
using SolriTor.Utils.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SolriTor.GUIProject.Manager
{
    public static class FontConvertManager
    {
        /// <summary>
        /// Besides these two codes, FontConvert(string) passes on the tool's own exit code
        /// unchanged.
        /// </summary>
        public enum ConvertStatus
        {
            OK = 0,
            ConvertConfigNotExist = -1
        }

        public static int FontConvert(string text, string binFile, string cstFile, FontConvertSetting param)
        {
            return -1;
        }

        public static Dictionary<string, FontConvertSetting> FontConvertSettings = new Dictionary<string, FontConvertSetting>();
        public static void InitFontConvertManager()
        {
            FontConvertSettings.Clear();
        }

        public static void LoadFontConvertSettings()
        {
            // Loads only while the map is empty, so repeat calls do nothing until
            // InitFontConvertManager clears it; with no config file the map stays empty and every
            // FontConvert(name) returns -1.
            if (FontConvertSettings.Count == 0)
            {
                string fontConvertConfigFilePath = PathManager.QueryPRIVEVIOFontResFilePath();
                if (File.Exists(fontConvertConfigFilePath))
                {
                    FontConfigXmlData configXml = SimpleXmlUtil.LoadXml<FontConfigXmlData>(fontConvertConfigFilePath);
                    foreach (var fontConfigData in configXml.FontConfigDatas)
                    {
                        // Indexer assignment means a repeated FontSettingName keeps the later
                        // entry instead of throwing.
                        FontConvertSettings[fontConfigData.FontSettingName] = fontConfigData.FontConvertSetting;
                    }
                }
            }
        }

        public static void ClearFontBin(string folder)
        {
            DirectoryInfo root = new DirectoryInfo(folder);
            // Only the folder's top level is searched; Distinct drops any path listed by both
            // patterns.
            var files = new[] { "*.bin", "*.cst" }.SelectMany(i =>
                Directory.GetFiles(folder, i, SearchOption.TopDirectoryOnly))
                .Distinct()
                .ToArray();
            foreach (var file in files)
            {
                File.Delete(file);
            }
        }

        public static int FontConvert(string fontSettingName)
        {
            if (!FontConvertSettings.ContainsKey(fontSettingName))
            {
                return (int)ConvertStatus.ConvertConfigNotExist;
            }
            var fontConvertSetting = FontConvertSettings[fontSettingName];
            // Vector fonts skip the JSON write and the tool run and report OK.
            if (fontConvertSetting.fontType == FontType.Vector)
            {
                return (int)ConvertStatus.OK;
            }

            var customerVals = fontConvertSetting.customerVals;
            // Each custom range becomes a pair of hex strings, start and length: firstVal 0x4E00
            // and endVal 0x9FA5 give ("0x4E00", "0x51A5"). A null customerVals leaves customCfg
            // null.
            var customerValsArr = customerVals?.Select(t => new Tuple<string, string>("0x" + t.firstVal.ToString("X"), "0x" + (t.endVal - t.firstVal).ToString("X"))).ToArray();
            // The anonymous object's property names become the JSON keys; direction is "H" for
            // horizontal scan and "V" otherwise, and anti is the numeric value of renderMode.
            SaveConvertSetting(new
            {
                pageCfg = fontConvertSetting.codePage,
                customCfg = customerValsArr,
                fontCfg = new
                {
                    bold = fontConvertSetting.fontSet.isBold,
                    italic = fontConvertSetting.fontSet.isItalic,
                    direction = (fontConvertSetting.fontSet.scanMode == ScanMode.Horizontal)?"H":"V",
                    size = fontConvertSetting.fontSet.fontSize,
                    family = fontConvertSetting.fontName,
                    anti = (int)fontConvertSetting.fontSet.renderMode
                }
            });
            return ConvertFont();
        }
        private static void SaveConvertSetting(object convertSetting)
        {
            JSonHelper.SerializeToFile(convertSetting, CommonUtil.CurrentExeDir + @"/Helper/Convert_Tools/FontConfig.json");
        }

        /// <summary>
        /// Starts the tool with no arguments in the folder that holds FontConfig.json, so
        /// SaveConvertSetting has to run first; the call blocks until the tool exits.
        /// </summary>
        private static int ConvertFont()
        {
            Process process = new Process();
            process.StartInfo.WorkingDirectory = CommonUtil.CurrentExeDir + @"/Helper/Convert_Tools";
            process.StartInfo.FileName = CommonUtil.CurrentExeDir + @"/Helper/Convert_Tools/fontDictionary.exe";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            // Stdout is read to the end before waiting for the exit code. Stderr is drained in the
            // background, so a tool that writes a lot to it cannot stall.
            process.BeginErrorReadLine();
            var info = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            int ret = process.ExitCode;
            process.Close();
            // Only the captured standard output is logged, and only on a nonzero exit.
            if(ret != 0)
            {
                TraceMgr.TraceError(info);
            }
            return ret;
        }
    }
}
