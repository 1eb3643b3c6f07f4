/*
 * A key and value pair whose two properties are exposed through a custom type descriptor, so
 * descriptor-driven tools see exactly Key and Value and can set them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SolriTor.Utils
{
    public class EditableKeyValuePair<TKey, TValue> : CustomTypeDescriptor
    {
        private PropertyDescriptorCollection _properties;

        #region Properties

        public TKey Key { get; set; }

        public TValue Value { get; set; }

        #endregion Properties

        #region Constructors

        public EditableKeyValuePair()
        {
            var properties = new List<PropertyDescriptor>();

            // GetType() gives the runtime type, so the descriptors also resolve Key and Value on a
            // subclass.
            var propertyDescriptor = TypeDescriptor.CreateProperty(GetType(), "Key", typeof(TKey));
            properties.Add(propertyDescriptor);

            propertyDescriptor = TypeDescriptor.CreateProperty(GetType(), "Value", typeof(TValue));
            properties.Add(propertyDescriptor);

            _properties = new PropertyDescriptorCollection(properties.ToArray());
        }

        public EditableKeyValuePair(TKey key, TValue value)
            : this()
        {
            Key = key;
            Value = value;
        }

        #endregion Constructors

        #region Overridden methods

        /// <summary>
        /// The attribute filter is ignored; both descriptors are always returned.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return _properties;
        }

        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Returning this makes each descriptor read and write this instance.
            return this;
        }

        public override string ToString()
        {
            // Key "a" with Value 5 gives [a,5]; a null part prints as nothing.
            return "[" + Key + "," + Value + "]";
        }

        #endregion Overridden methods
    }
}
