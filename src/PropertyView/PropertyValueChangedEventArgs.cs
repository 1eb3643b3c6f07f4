using System;

namespace SolriTor.PropertyView
{
    /// <summary>
    /// Event data of PropertyValueChangedEventHandler.
    /// </summary>
    public class PropertyValueChangedEventArgs : EventArgs
    {
    }
}
