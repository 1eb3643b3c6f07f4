/*
 * Runs the font, image and header steps of Export against the helper tools in Helper/ of the test
 * output and checks the files they leave. Each test gets its own temporary solution folder, made
 * in the constructor and deleted with its contents in Dispose. The font test also writes into the
 * shared tool folder, so it deletes its files there in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SolriTor.General;
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Model.FontSetting;
using SolriTor.Utils.Xml;
using Xunit;

namespace SolriTor.Tests
{
    /// <summary>
    /// The convert and header steps of Export, through the managers that name no WPF type, with
    /// the stand-ins of stubs/ under Helper/ in the test output.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// A random name keeps each test's folder apart from every other run's.
        /// </summary>
        private readonly string slnDir = Path.Combine(Path.GetTempPath(), "export-" + Path.GetRandomFileName());
        /// <summary>
        /// FontConvertManager runs the font tool in this folder, so FontConfig.json, the .ttf and
        /// the bin live here rather than under slnDir.
        /// </summary>
        private readonly string toolDir = Path.Combine(CommonUtil.CurrentExeDir, "Helper", "Convert_Tools");

        public ExportTests()
        {
            Directory.CreateDirectory(Path.Combine(slnDir, "demo"));
        }

        public void Dispose()
        {
            Directory.Delete(slnDir, true);
        }

        /// <summary>
        /// The range 0x4E00 to 0x9FA5 is written as a start and a length: 0x9FA5 − 0x4E00 = 0x51A5,
        /// as checked below.
        /// </summary>
        private static FontConfigData Setting(string name, FontType type)
        {
            return new FontConfigData
            {
                FontSettingName = name,
                FontConvertSetting = new FontConvertSetting
                {
                    fontName = "exporttest.ttf",
                    fontType = type,
                    codePage = new[] { "CP1252" },
                    customerVals = new[] { new CustomerVals { firstVal = 0x4E00, endVal = 0x9FA5 } },
                    fontSet = new FontSet { isBold = true, scanMode = ScanMode.Vertical, fontSize = 24, renderMode = RenderMode.Bit_4 }
                }
            };
        }

        [Fact]
        public async Task FontConvertWritesTheConfigOfTheLoadedSettingAndTheToolWritesTheFontBin()
        {
            // These static paths decide where QueryPRIVEVIOFontResFilePath points, so they must be
            // set before the settings file is saved and loaded.
            PathManager.SolutionDir = slnDir;
            PathManager.ProjectFolder = "demo";
            SimpleXmlUtil.SaveXml(PathManager.QueryPRIVEVIOFontResFilePath(), new FontConfigXmlData
            {
                FontConfigDatas = new List<FontConfigData> { Setting("Title", FontType.Rasterized), Setting("Outline", FontType.Vector) }
            });
            // Init comes before Load, which then reads the two settings just saved.
            FontConvertManager.InitFontConvertManager();
            FontConvertManager.LoadFontConvertSettings();

            string config = Path.Combine(toolDir, "FontConfig.json");
            string ttf = Path.Combine(toolDir, "Font", "exporttest.ttf");
            string bin = Path.Combine(toolDir, "exporttest_size24_bits4_font.bin");
            // A FontConfig.json left from an earlier run would defeat the check that the Vector
            // setting writes none.
            File.Delete(config);
            Directory.CreateDirectory(Path.GetDirectoryName(ttf));
            File.WriteAllBytes(ttf, new byte[] { 0, 1, 0, 0 });
            try
            {
                // A name matching no loaded setting answers ConvertConfigNotExist.
                Assert.Equal((int)FontConvertManager.ConvertStatus.ConvertConfigNotExist, FontConvertManager.FontConvert("Unknown"));
                // The Vector setting answers 0 without writing the config.
                Assert.Equal(0, FontConvertManager.FontConvert("Outline"));
                Assert.False(File.Exists(config));

                // The tool says on standard error that it drew no glyph for each of the range's
                // 20902 codes, more than the pipe holds, while the app reads its standard output.
                Task<int> title = Task.Run(() => FontConvertManager.FontConvert("Title"));
                // WhenAny with a 60-second delay turns a stalled conversion into a failed
                // assertion instead of a hung test.
                Assert.True(title == await Task.WhenAny(title, Task.Delay(TimeSpan.FromSeconds(60))), "the conversion stalled");
                Assert.Equal(0, await title);
                JObject json = JObject.Parse(File.ReadAllText(config));
                Assert.Equal("CP1252", (string)json["pageCfg"][0]);
                Assert.Equal("0x4E00", (string)json["customCfg"][0]["Item1"]);
                Assert.Equal("0x51A5", (string)json["customCfg"][0]["Item2"]);
                Assert.Equal("exporttest.ttf", (string)json["fontCfg"]["family"]);
                // ScanMode.Vertical is written as "V"; RenderMode.Bit_4 becomes anti 4, which
                // gives the bin its name: exporttest_size24_bits4_font.bin.
                Assert.Equal("V", (string)json["fontCfg"]["direction"]);
                Assert.True((bool)json["fontCfg"]["bold"]);
                Assert.Equal(24, (int)json["fontCfg"]["size"]);
                Assert.Equal(4, (int)json["fontCfg"]["anti"]);
                Assert.True(File.Exists(bin));
            }
            finally
            {
                File.Delete(ttf);
                File.Delete(config);
                File.Delete(bin);
            }
        }

        [Fact]
        public void ImageConvertWritesTheBinAndAnswers1ForAMissingSource()
        {
            string src = Path.Combine(slnDir, "icon.png");
            string dst = Path.Combine(slnDir, "resource", "icons", "icon.bin");
            byte[] pixels = { 1, 2, 3, 4, 5 };
            File.WriteAllBytes(src, pixels);
            ImageConvertSetting setting = new ImageConvertSetting { colorHeadFlag = true, colorMode = ColorSpace.RGB565 };

            Assert.Equal(0, ImageConvertManager.ImageConvert(src, dst, setting));
            byte[] written = File.ReadAllBytes(dst);
            // Only the tail is compared: the source bytes must end the output, and whatever comes
            // before them is not examined.
            Assert.Equal(pixels, written.Skip(written.Length - pixels.Length));

            // A missing source answers 1, not an exception.
            Assert.Equal(1, ImageConvertManager.ImageConvert(Path.Combine(slnDir, "missing.png"), dst, setting));
        }

        [Fact]
        public void AddHeaderLeavesTheMPBinNamedByItsMD5AndRemovesTheInput()
        {
            string bin = Path.Combine(slnDir, "root(0x256e400).bin");
            File.WriteAllBytes(bin, new byte[] { 9, 8, 7, 6 });
            string outBin = string.Empty;

            Assert.True(new AddBinHeaderManager().AddHeader(bin, ref outBin));

            // The output keeps the input's base name, adds _MP- and the lowercase hex MD5 of its
            // own bytes.
            Match match = Regex.Match(Path.GetFileName(outBin), @"^root\(0x256e400\)_MP-([0-9a-f]{32})\.bin$");
            Assert.True(match.Success, outBin);
            using (MD5 md5 = MD5.Create())
            {
                string hash = string.Concat(md5.ComputeHash(File.ReadAllBytes(outBin)).Select(b => b.ToString("x2")));
                Assert.Equal(match.Groups[1].Value, hash);
            }
            // GetFiles lists files only, so the demo folder doesn't count; the input and any
            // intermediate bin must be gone, leaving just outBin.
            Assert.Equal(new[] { outBin }, Directory.GetFiles(slnDir));
        }
    }
}
