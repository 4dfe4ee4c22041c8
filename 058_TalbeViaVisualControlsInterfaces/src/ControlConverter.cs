/*
 * Lists a component's properties but leaves out any whose TypeConverter attribute names
 * ExpandableObjectConverter, so those properties vanish from the listing.
 */
using System;
using System.ComponentModel;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Converter for controls. Supress the ExpandableObject
    /// </summary>
    public class ControlConverter : ComponentConverter
    {
        public ControlConverter(Type type)
            : base(type)
        {
            
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var pdc = base.GetProperties(context, value, attributes);
            var properties = new PropertyDescriptor[pdc.Count];
            pdc.CopyTo(properties, 0);

            var result = new PropertyDescriptorCollection(properties);

            for(var i = 0; i != result.Count; i++)
            {
                var typeConverterAttrib = result[i].Attributes[typeof(TypeConverterAttribute)] as TypeConverterAttribute;
                // The exact assembly-qualified name is compared, so subclasses of
                // ExpandableObjectConverter are kept.
                if (typeConverterAttrib != null && typeConverterAttrib.ConverterTypeName == typeof(ExpandableObjectConverter).AssemblyQualifiedName)
                {
                    // Stepping i back re-checks the slot the next item shifted into; for example,
                    // removing index 2 of 5 retests index 2 against a count of 4.
                    result.RemoveAt(i--);
                }
            }

            return result;
        }
    }
}
