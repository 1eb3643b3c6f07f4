/*
 * Event data holding two object references: a parent, fixed by the constructor, and a current
 * object that handlers may replace.
 */
using System;

namespace SolriTor.Operation
{
    public class DControlEventArgs : EventArgs
    {
        public object ParentControlObject { get; private set; }
        public object ThisControlObject { get; set; }

        public DControlEventArgs(object parentObj, object thisObj)
        {
            ParentControlObject = parentObj;
            ThisControlObject = thisObj;
        }

    }
}
