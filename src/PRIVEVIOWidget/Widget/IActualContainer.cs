/*
 * Designer item contract extended with a settable WPF Canvas exposed as Container.
 */
using SolriTor.PRIVEVIOWidget.Model;
using System.Windows.Controls;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    public interface IActualContainer:IDesignerItem,ITreeNodeProvider
    {
        Canvas Container { get; set; }
    }
}
