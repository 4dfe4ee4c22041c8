using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.TypeEditors;

namespace TalbeVia.VisualControls.TypeConverters
{
    /// <summary>
    /// Lets a custom filter be edited as a string and written by the designer as a call to
    /// CreateCustomFilter(string).
    /// </summary>
    public class CustomFilterConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return CreateCustomFilter((string)value);
            }
            return base.ConvertFrom(context, culture, value);
        }
        
        
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Передача пользователю представления строки

            if (destinationType == typeof(string))
            {
                // A null filter is shown as an empty string.
                if (value != null)
                    return value.ToString();
                return "";
            }
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                // The lookup is by name and signature, so CreateCustomFilter must stay public
                // static with a single string parameter. The generated code passes
                // value.ToString(), so ToString must return text that CreateCustomFilter accepts
                // again.
                MethodInfo createMethod = typeof(CustomFilterConverter).GetMethod("CreateCustomFilter", new Type[] { typeof(string) });
                if (createMethod != null)
                {
                    return new InstanceDescriptor(createMethod, new object[] { value.ToString() });
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public static ICustomFilter CreateCustomFilter(string filterXml)
        {
            // Returns null while no shared factory is registered.
            return VisualControlsFactory.Factory == null ? null : VisualControlsFactory.Factory.CreateCustomFilter(filterXml);
        }
    }
}
