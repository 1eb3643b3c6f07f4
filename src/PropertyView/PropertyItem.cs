using System;
using System.ComponentModel;
using System.Windows;

namespace SolriTor.PropertyView
{
    /// <summary>
    /// One property of the grid's selected object: what the grid shows of it, the editor that
    /// edits it, and the checked way a new value reaches its setter.
    /// </summary>
    public class PropertyItem
    {
        public PropertyItem(object instance, PropertyDescriptor descriptor)
        {
            Instance = instance;
            Descriptor = descriptor;
        }

        /// <summary>
        /// The object whose property this is.
        /// </summary>
        public object Instance { get; }

        public PropertyDescriptor Descriptor { get; }

        /// <summary>
        /// The editor an ITypeEditor resolved for this property.
        /// </summary>
        public FrameworkElement Editor { get; set; }

        /// <summary>
        /// A property without a public setter is only shown.
        /// </summary>
        public bool IsReadOnly => Descriptor.IsReadOnly;

        public object Value => Descriptor.GetValue(Instance);

        /// <summary>
        /// Raised when the object reports a change of this property, so the editor shows the new
        /// value.
        /// </summary>
        public event EventHandler ValueChanged;

        public void RaiseValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The value as text, written by the property type's TypeConverter.
        /// </summary>
        public string ValueText => Descriptor.Converter.ConvertToString(Value);

        /// <summary>
        /// False when the type's TypeConverter can't read text, so the value is only shown.
        /// </summary>
        public bool CanConvertFromText => Descriptor.Converter.CanConvertFrom(typeof(string));

        /// <summary>
        /// Converts text with the property type's TypeConverter and sets it; see PropertyValueUtil.
        /// </summary>
        public void SetValueFromText(string text)
        {
            PropertyValueUtil.SetValueFromText(Instance, Descriptor, text);
        }

        /// <summary>
        /// Sets value through the property's setter after its checks; see PropertyValueUtil.
        /// </summary>
        public void SetValue(object value)
        {
            PropertyValueUtil.SetValue(Instance, Descriptor, value);
        }
    }
}
