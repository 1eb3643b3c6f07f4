/*
 * Event data wrapping one IDesignerItem, set by the constructor and read-only afterwards.
 */
using SolriTor.PRIVEVIOWidget.Widget;

namespace SolriTor.Operation
{
    public class DControlPositionChangedEventArgs
    {
        public IDesignerItem Control { get; private set; }

        public DControlPositionChangedEventArgs(IDesignerItem control)
        {
            Control = control;
        }

    }
}
