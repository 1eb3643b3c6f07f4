/*
 * A serializable draggable designer item whose static constructor makes WPF look up its default
 * template by the DImage type key.
 */
using SolriTor.Operation;
using SolriTor.PRIVEVIOWidget.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    [Serializable]
    public class DImage : DraggableDesignerItem
    {
        static DImage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DImage), new FrameworkPropertyMetadata(typeof(DImage)));
        }
    }
}
