using System;
using System.ComponentModel;

namespace SolriTor.PropertyView.Attributes
{
    /// <summary>
    /// The category a widget data property is listed under in the property grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CustomizedCategoryAttribute : CategoryAttribute
    {
        public CustomizedCategoryAttribute(string category) : base(category)
        {
        }
    }
}
