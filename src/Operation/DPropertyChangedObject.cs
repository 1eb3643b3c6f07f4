using System.Collections.Generic;

namespace SolriTor.Operation
{
    /// <summary>
    /// Undo record of a property edit: the control whose data changed and the values to put back,
    /// by property name.
    /// </summary>
    public class DPropertyChangedObject
    {
        public object Control { get; set; }

        public Dictionary<string, object> PropertyNameValuePairs { get; set; }
    }
}
