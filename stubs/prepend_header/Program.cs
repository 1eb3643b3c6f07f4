// Stand-in for Helper\Prepend_Header\prepend_header.exe, the header tool that AddBinHeaderManager
// runs. The real tool ships beside the program on Windows. This one writes simple headers:
//   /user_data1 "<bin>"                   prepends an image header (size, checksum) to the bin
//   /user_data1 "<bin>" /mp_ini "<ini>"   writes <bin name>_MP.bin: an MP header from the ini's
//                                         values, then the bin
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace StandIn.PrependHeader
{
    public static class Program
    {
        /// <summary>
        /// The ini keys written into the MP header, in this order, as 32-bit values.
        /// </summary>
        private static readonly string[] mpKeys = { "image_id", "version", "flash_addr" };

        /// <summary>
        /// 0 on success, 1 on bad arguments, 2 when the bin or the ini is missing, 3 when the ini
        /// lacks a key.
        /// </summary>
        public static int Main(string[] args)
        {
            if ((args.Length != 2 && args.Length != 4) || args[0] != "/user_data1" || (args.Length == 4 && args[2] != "/mp_ini"))
            {
                Console.WriteLine("usage: prepend_header /user_data1 <bin> [/mp_ini <ini>]");
                return 1;
            }
            string binFile = Path.GetFullPath(args[1]);
            if (!File.Exists(binFile))
            {
                Console.WriteLine(binFile + " doesn't exist!");
                return 2;
            }
            byte[] data = File.ReadAllBytes(binFile);
            if (args.Length == 2)
            {
                // Image header: the size of the data, then the sum of its bytes.
                uint checksum = 0;
                foreach (byte b in data)
                {
                    checksum += b;
                }
                WriteWithHeader(binFile, new uint[] { (uint)data.Length, checksum }, data);
                Console.WriteLine("Added image header to " + binFile);
                return 0;
            }

            string iniFile = Path.GetFullPath(args[3]);
            if (!File.Exists(iniFile))
            {
                Console.WriteLine(iniFile + " doesn't exist!");
                return 2;
            }
            Dictionary<string, string> values = File.ReadAllLines(iniFile)
                .Select(line => line.Split(';')[0].Split('='))
                .Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
            string missing = mpKeys.FirstOrDefault(key => !values.ContainsKey(key));
            if (missing != null)
            {
                Console.WriteLine(iniFile + " has no " + missing + "!");
                return 3;
            }
            // MP header: the ini's values, then the size of the data.
            uint[] header = mpKeys.Select(key => ParseNumber(values[key])).Concat(new[] { (uint)data.Length }).ToArray();
            string mpFile = Path.Combine(Path.GetDirectoryName(binFile), Path.GetFileNameWithoutExtension(binFile) + "_MP.bin");
            WriteWithHeader(mpFile, header, data);
            Console.WriteLine("Wrote " + mpFile);
            return 0;
        }

        /// <summary>
        /// Reads 0x-prefixed hex or decimal.
        /// </summary>
        private static uint ParseNumber(string text)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToUInt32(text, 16) : uint.Parse(text);
        }

        /// <summary>
        /// Writes the header fields little-endian, then the data.
        /// </summary>
        private static void WriteWithHeader(string file, uint[] header, byte[] data)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                foreach (uint field in header)
                {
                    writer.Write(field);
                }
                writer.Write(data);
            }
        }
    }
}
