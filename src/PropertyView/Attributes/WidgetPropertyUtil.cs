using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.PropertyView.Attributes
{
    /// <summary>
    /// Hides properties of single widget data objects at run time. The registry holds the objects
    /// weakly, so a removed widget's data is not kept alive by it.
    /// </summary>
    public static class WidgetPropertyUtil
    {
        private static readonly ConditionalWeakTable<object, Dictionary<string, PropertyCategory>> hiddenProperties =
            new ConditionalWeakTable<object, Dictionary<string, PropertyCategory>>();

        /// <summary>
        /// Hides the named property of obj only, as if it carried PropertyDataHide(category).
        /// </summary>
        public static void AddHideAttriute(object obj, string propertyName, PropertyCategory category)
        {
            var hidden = hiddenProperties.GetOrCreateValue(obj);
            lock (hidden)
            {
                hidden[propertyName] = category;
            }
        }

        /// <summary>
        /// True when the property carries PropertyDataHideAttribute or AddHideAttriute hid it on
        /// obj.
        /// </summary>
        public static bool IsHidden(object obj, string propertyName)
        {
            if (obj == null || propertyName == null)
                return false;

            if (hiddenProperties.TryGetValue(obj, out var hidden))
            {
                lock (hidden)
                {
                    if (hidden.ContainsKey(propertyName))
                        return true;
                }
            }

            var property = obj.GetType().GetProperty(propertyName);
            return property != null && property.IsDefined(typeof(PropertyDataHideAttribute), true);
        }
    }
}
