/*
 * Carries an optional desired size and a type string for a drag.
 */
using System.Windows;
namespace SolriTor
{
    public class DragObject
    {
        public Size? DesiredSize { get; set; }

        public string TypeString { get; set; }
    }
}
