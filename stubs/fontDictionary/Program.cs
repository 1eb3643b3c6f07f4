// Stand-in for Helper\Convert_Tools\fontDictionary.exe, the font rasteriser that
// FontConvertManager runs with no arguments in Helper\Convert_Tools. The real tool ships beside
// the program on Windows. This one draws no glyphs: it reads FontConfig.json and checks the .ttf,
// then writes a font bin holding a header from the config and the glyph ranges asked for, and
// says on standard error, for each code of the custom ranges, that it drew no glyph.
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace StandIn.FontDictionary
{
    /// <summary>
    /// FontConfig.json as FontConvertManager.FontConvert writes it.
    /// </summary>
    public class FontConfig
    {
        public string[] pageCfg;
        public Range[] customCfg;
        public FontCfg fontCfg;
    }

    /// <summary>
    /// A custom range, written as a Tuple: Item1 the hex start, Item2 the hex length.
    /// </summary>
    public class Range
    {
        public string Item1;
        public string Item2;
    }

    public class FontCfg
    {
        public bool bold;
        public bool italic;
        public string direction;
        public int size;
        public string family;
        public int anti;
    }

    public static class Program
    {
        private const string configFile = "FontConfig.json";

        /// <summary>
        /// Writes &lt;ttf name without extension&gt;_size&lt;size&gt;_bits&lt;anti&gt;_font.bin in the working
        /// directory: size, bits, bold, italic and direction, the family, the custom ranges (start,
        /// length) and the code page names. 0 on success, 1 without a config, 2 without the .ttf.
        /// </summary>
        public static int Main()
        {
            if (!File.Exists(configFile))
            {
                Console.WriteLine(configFile + " doesn't exist!");
                return 1;
            }
            FontConfig config;
            using (FileStream fs = File.OpenRead(configFile))
            {
                config = (FontConfig)new DataContractJsonSerializer(typeof(FontConfig)).ReadObject(fs);
            }
            FontCfg font = config.fontCfg;
            string ttfPath = Path.Combine("Font", font.family ?? "");
            if (!File.Exists(ttfPath))
            {
                Console.WriteLine(ttfPath + " doesn't exist!");
                return 2;
            }

            string binFile = string.Format("{0}_size{1}_bits{2}_font.bin", Path.GetFileNameWithoutExtension(font.family), font.size, font.anti);
            Range[] ranges = config.customCfg ?? new Range[0];
            string[] pages = config.pageCfg ?? new string[0];
            using (BinaryWriter writer = new BinaryWriter(File.Create(binFile), Encoding.UTF8))
            {
                writer.Write((byte)font.size);
                writer.Write((byte)font.anti);
                writer.Write(font.bold);
                writer.Write(font.italic);
                writer.Write(font.direction == "V" ? (byte)'V' : (byte)'H');
                writer.Write(font.family);
                writer.Write(ranges.Length);
                foreach (Range range in ranges)
                {
                    writer.Write(Convert.ToUInt32(range.Item1, 16));
                    writer.Write(Convert.ToUInt32(range.Item2, 16));
                }
                writer.Write(pages.Length);
                foreach (string page in pages)
                {
                    writer.Write(page);
                }
            }
            foreach (Range range in ranges)
            {
                uint first = Convert.ToUInt32(range.Item1, 16);
                for (uint code = first; code < first + Convert.ToUInt32(range.Item2, 16); code++)
                {
                    Console.Error.WriteLine("U+{0:X4}: no glyph drawn", code);
                }
            }
            Console.WriteLine("Wrote " + binFile);
            return 0;
        }
    }
}
