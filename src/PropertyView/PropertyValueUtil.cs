using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SolriTor.PropertyView
{
    /// <summary>
    /// Sets a property of an object from the grid's editors, after the checks its attributes ask
    /// for.
    /// </summary>
    public static class PropertyValueUtil
    {
        /// <summary>
        /// Converts text with the property type's TypeConverter, then sets it as SetValue does. Text
        /// that fails to convert throws the converter's exception and sets nothing.
        /// </summary>
        public static void SetValueFromText(object instance, PropertyDescriptor descriptor, string text)
        {
            SetValue(instance, descriptor, descriptor.Converter.ConvertFromString(text));
        }

        /// <summary>
        /// Sets value through the property's setter, so the data records the change for undo. A
        /// value equal to the current one is not set again. A value that breaks one of the
        /// property's validation attributes (Range, RegularExpression) is not set: the
        /// ValidationException carries the attribute's ErrorMessage.
        /// </summary>
        public static void SetValue(object instance, PropertyDescriptor descriptor, object value)
        {
            if (Equals(value, descriptor.GetValue(instance)))
                return;

            Validator.ValidateProperty(value, new ValidationContext(instance) { MemberName = descriptor.Name });
            descriptor.SetValue(instance, value);
        }
    }
}
