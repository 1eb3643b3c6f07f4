using System;

namespace SolriTor.PropertyView
{
    /// <summary>
    /// Event data of PropertyItemEventHandler.
    /// </summary>
    public class PropertyItemEventArgs : EventArgs
    {
    }
}
