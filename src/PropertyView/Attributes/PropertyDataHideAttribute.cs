using System;
using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.PropertyView.Attributes
{
    /// <summary>
    /// Marks a widget data property that the property grid leaves out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyDataHideAttribute : Attribute
    {
        public PropertyCategory Category { get; }

        public PropertyDataHideAttribute(PropertyCategory category)
        {
            Category = category;
        }
    }
}
