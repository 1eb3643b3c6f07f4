using System;

namespace SolriTor.PropertyView
{
    /// <summary>
    /// Event data of IsPropertyBrowsableHandler.
    /// </summary>
    public class IsPropertyBrowsableArgs : EventArgs
    {
    }
}
