// Stand-in for Helper\Pack\privevio_mkromfs (no extension), the ROMFS packer that
// ExportManager.ROMFSPack runs as: --binary --addr <ADDR> "<root>" "<out .bin>". The real tool
// ships beside the program on Windows. This one packs every file under root into a simple image
// (a file table, then the data) and writes resource_8772f.h beside root with each file's address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace StandIn.Mkromfs
{
    public static class Program
    {
        /// <summary>
        /// The image: the file count, then for each file its path under root ('/' separated,
        /// NUL-terminated UTF-8), its address (ADDR plus its offset in the image) and its size, all
        /// little-endian 32-bit; then the files' bytes in the same order. 0 on success, 1 on bad
        /// arguments or a missing root.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 5 || args[0] != "--binary" || args[1] != "--addr")
            {
                Console.WriteLine("usage: privevio_mkromfs --binary --addr <ADDR> <root> <out .bin>");
                return 1;
            }
            uint addr = Convert.ToUInt32(args[2], 16);
            string root = args[3].TrimEnd('/', '\\');
            string outFile = args[4];
            if (!Directory.Exists(root))
            {
                Console.WriteLine(root + " doesn't exist!");
                return 1;
            }

            string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            List<byte[]> paths = files.Select(f => Encoding.UTF8.GetBytes(f.Substring(root.Length + 1).Replace('\\', '/'))).ToList();
            uint offset = 4 + (uint)paths.Sum(p => p.Length + 1 + 8);
            StringBuilder header = new StringBuilder();
            header.AppendLine("/* Addresses of the resources packed into " + Path.GetFileName(outFile) + ". */");
            header.AppendLine("#ifndef RESOURCE_8772F_H");
            header.AppendLine("#define RESOURCE_8772F_H");
            using (BinaryWriter writer = new BinaryWriter(File.Create(outFile)))
            {
                writer.Write(files.Length);
                for (int i = 0; i < files.Length; i++)
                {
                    uint size = (uint)new FileInfo(files[i]).Length;
                    writer.Write(paths[i]);
                    writer.Write((byte)0);
                    writer.Write(addr + offset);
                    writer.Write(size);
                    string name = new string(Encoding.UTF8.GetString(paths[i]).ToUpperInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
                    header.AppendLine(string.Format("#define {0} 0x{1:x8}", name, addr + offset));
                    offset += size;
                }
                foreach (string file in files)
                {
                    writer.Write(File.ReadAllBytes(file));
                }
            }
            header.AppendLine("#endif");
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(root), "resource_8772f.h"), header.ToString());
            Console.WriteLine("Packed " + files.Length + " files into " + outFile);
            return 0;
        }
    }
}
