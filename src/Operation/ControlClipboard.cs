/*
 * One static observable collection of objects, shared across the whole application.
 */
using System.Collections.ObjectModel;

namespace SolriTor.Operation
{
    public static class ControlClipboard
    {
        public static ObservableCollection<object> ClipControls = new ObservableCollection<object>();
    }
}
