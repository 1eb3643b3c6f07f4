using System.Collections.Generic;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// The names of the widgets of the open design. A name is taken while its widget is on the
    /// design and free again once the widget is removed.
    /// </summary>
    public class DNameMgr
    {
        public static DNameMgr Instance { get; } = new DNameMgr();

        private readonly HashSet<string> names = new HashSet<string>();

        /// <summary>
        /// Frees every name, for a newly opened design.
        /// </summary>
        public void Reset()
        {
            names.Clear();
        }

        /// <summary>
        /// Takes and returns the first free name of the form prefix1, prefix2, ...
        /// </summary>
        public string CreateName(string prefix)
        {
            for (int i = 1; ; i++)
            {
                string name = prefix + i;
                if (names.Add(name))
                {
                    return name;
                }
            }
        }

        public void AddName(string name)
        {
            if (name != null)
            {
                names.Add(name);
            }
        }

        public void RemoveName(string name)
        {
            if (name != null)
            {
                names.Remove(name);
            }
        }
    }
}
