/*
 * A page is a DNormalContainer whose static constructor only points default style lookup at the
 * DPage type key.
 */
using SolriTor.Command;
using SolriTor.Operation;
using SolriTor.PRIVEVIOWidget.Model;
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    public class DPage : DNormalContainer
    {
        static DPage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DPage), new FrameworkPropertyMetadata(typeof(DPage)));
        }
    }
}
