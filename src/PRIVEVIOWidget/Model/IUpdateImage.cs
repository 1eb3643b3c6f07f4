/*
 * Single-method contract in which UpdateImage takes no arguments and returns nothing.
 */
using System.Windows;

namespace SolriTor.PRIVEVIOWidget.Model
{
    public interface IUpdateImage
    {
        void UpdateImage();
    }
}
