using System;

namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Event data of QueryMoveFocusEventHandler.
    /// </summary>
    public class QueryMoveFocusEventArgs : EventArgs
    {
    }
}
