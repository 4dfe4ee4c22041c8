/*
 * A TypeConverter whose four conversion methods each pass the call to the CustomFilterConverter of
 * the static MemberConverter.factory when that factory is set. When it is not set, each method
 * falls back to the plain TypeConverter behaviour instead.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Repository;
using MemberConverter = TalbeVia.Common.Interfaces.Repository.Interfaces.MemberConverter;

namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
	/// <summary>
	/// Конвертер IConstraint, включающий работу с таблицей сопоставлений
	/// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    public class CustomFilterConverter : TypeConverter
        , IMemberConverter
	{
        /// <exclude />
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // The factory is checked on every call rather than cached, so a factory assigned later
            // takes effect on the next call.
            if (MemberConverter.factory == null)
                return base.CanConvertFrom(context, sourceType);

            // The context and type are passed on unchanged, and the factory converter's answer is
            // returned as is.
            return MemberConverter.factory.CustomFilterConverter.CanConvertFrom(context, sourceType);
        }

        /// <exclude />
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (MemberConverter.factory == null)
                return base.CanConvertTo(context, destinationType);

            return MemberConverter.factory.CustomFilterConverter.CanConvertTo(context, destinationType);
        }

        /// <exclude />
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Without a factory the base TypeConverter handles the value, which for most input
            // types ends in a NotSupportedException.
            if (MemberConverter.factory == null)
                return base.ConvertFrom(context, culture, value);

            return MemberConverter.factory.CustomFilterConverter.ConvertFrom(context, culture, value);
        }

        /// <exclude />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (MemberConverter.factory == null)
                return base.ConvertTo(context, culture, value, destinationType);

            return MemberConverter.factory.CustomFilterConverter.ConvertTo(context, culture, value, destinationType);
        }
	}
}
