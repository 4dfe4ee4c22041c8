using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;

namespace TalbeVia.CommonTypes.Configuration
{
    /// <summary>
    /// Reads an enum value of a configuration attribute regardless of letter case.
    /// </summary>
    public class CaseInsensitiveEnumConfigConverter<T> : ConfigurationConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object data)
        {
            return Enum.Parse(typeof(T), (string)data, true);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return value.ToString();
        }
    }
}
