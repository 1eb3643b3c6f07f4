// Stand-in for Helper\Simulator\gui.exe, the simulator that SimulateManager runs as
// -p "<root>". The real simulator, a renderer, ships beside the program on Windows. This one
// prints what it would show: the screen size from app\system\launcher.xml and, for each app's
// XML under root\app, the widget tree.
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace StandIn.Simulator
{
    public static class Program
    {
        /// <summary>
        /// 0 on success, 1 on bad arguments or a missing launcher.xml.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2 || args[0] != "-p")
            {
                Console.WriteLine("usage: gui -p <root>");
                return 1;
            }
            string appDir = Path.Combine(args[1], "app");
            string launcherFile = Path.Combine(appDir, "system", "launcher.xml");
            if (!File.Exists(launcherFile))
            {
                Console.WriteLine(launcherFile + " doesn't exist!");
                return 1;
            }
            XmlDocument launcher = new XmlDocument();
            launcher.Load(launcherFile);
            XmlElement screen = (XmlElement)launcher.SelectSingleNode("app/screen");
            Console.WriteLine("screen {0}x{1}", screen.GetAttribute("w"), screen.GetAttribute("h"));

            foreach (string dir in Directory.GetDirectories(appDir).Where(d => Path.GetFileName(d) != "system"))
            {
                foreach (string xmlFile in Directory.GetFiles(dir, "*.xml"))
                {
                    XmlDocument app = new XmlDocument();
                    app.Load(xmlFile);
                    PrintElement(app.DocumentElement, 0);
                }
            }
            return 0;
        }

        /// <summary>
        /// One line for each element: its tag, its name (the first line of its text) and its
        /// attributes; children indented below it.
        /// </summary>
        private static void PrintElement(XmlElement element, int depth)
        {
            string name = element.ChildNodes.OfType<XmlText>().Select(t => t.Value.Trim()).FirstOrDefault() ?? "";
            string attributes = string.Join(" ", element.Attributes.Cast<XmlAttribute>().Select(a => a.Name + "=\"" + a.Value + "\""));
            Console.WriteLine(string.Format("{0}{1} {2} {3}", new string(' ', depth * 2), element.Name, name, attributes).TrimEnd());
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                PrintElement(child, depth + 1);
            }
        }
    }
}
