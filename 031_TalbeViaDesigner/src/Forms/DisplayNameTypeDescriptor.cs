/*
 * Serves as a base for objects shown in a property grid by answering the ICustomTypeDescriptor
 * calls. Every member except the two property-related ones forwards to TypeDescriptor with
 * noCustomTypeDesc set to true. That flag reads the type's own metadata without consulting this
 * descriptor, so the calls do not recurse back into it. GetProperties wraps each property
 * descriptor, and GetPropertyOwner names this object as the owner of every property.
 */
using System;
using System.ComponentModel;

namespace TalbeVia.Designer.Forms
{
    /// <summary>
    /// Базовое описание объекта для сетки свойств: свойства показываются под именами
    /// из атрибута PropertyDisplayNameAttribute
    /// </summary>
    public class DisplayNameTypeDescriptor : ICustomTypeDescriptor
    {
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // The parameterless overload passes null, which means no attribute filter.
            return GetProperties(null);
        }

        /// <summary>
        /// Каждое свойство оборачивается в DisplayNamePropertyDescriptor
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Setting noCustomTypeDesc to true is what stops this call from coming back into
            // GetProperties here.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this, attributes, true);
            PropertyDescriptor[] result = new PropertyDescriptor[props.Count];
            // Order and count follow the base collection: three properties give three wrappers in
            // the same order.
            for (int i = 0; i < props.Count; i++)
                result[i] = new DisplayNamePropertyDescriptor(props[i]);
            return new PropertyDescriptorCollection(result);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The same instance is returned for every descriptor, including the wrapped ones.
            return this;
        }
    }
}
