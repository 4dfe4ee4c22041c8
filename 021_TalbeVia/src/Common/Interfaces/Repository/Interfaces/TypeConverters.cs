/*
 * Two TypeConverter subclasses that pass every conversion question on to converters supplied by a
 * factory held in one static field. MemberConverter forwards to the factory's MemberConverter and
 * ChildConverter to the factory's ChildConverter, and both read the same MemberConverter.factory
 * field. Each method checks that field on every call, so whether it delegates or falls back to the
 * default TypeConverter behaviour depends on whether the field was set before that call, not when
 * the converter was created. Until something assigns the factory, both classes act like a plain
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using TalbeVia.Repository;

namespace TalbeVia.Common.Interfaces.Repository.Interfaces
{
    //these types are part of convention. they are not real api classes.
    public class MemberConverter : TypeConverter, IMemberConverter
    {
        /// <summary>
        /// Static and public, so one assignment switches every MemberConverter and ChildConverter
        /// instance at once; null means use the base TypeConverter behaviour.
        /// </summary>
        public static IConverterFactory factory;

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Checked per call rather than cached, so a factory assigned after the converter was
            // built is picked up on its next use.
            if (factory == null)
                return base.CanConvertFrom(context, sourceType);
            return factory.MemberConverter.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (factory == null)
                return base.CanConvertTo(context, destinationType);
            return factory.MemberConverter.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (factory == null)
                return base.ConvertFrom(context, culture, value);
            return factory.MemberConverter.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (factory == null)
                return base.ConvertTo(context, culture, value, destinationType);
            return factory.MemberConverter.ConvertTo(context, culture, value, destinationType);
        }
    }

    //these types are part of convention. they are not real api classes.
    public class ChildConverter : TypeConverter, IMemberConverter
    {
        /// <summary>
        /// Has no factory of its own: it reads MemberConverter.factory and uses that factory's
        /// ChildConverter member, so both converters switch together.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (MemberConverter.factory == null)
                return base.CanConvertFrom(context, sourceType);
            return MemberConverter.factory.ChildConverter.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (MemberConverter.factory == null)
                return base.CanConvertTo(context, destinationType);
            return MemberConverter.factory.ChildConverter.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (MemberConverter.factory == null)
                return base.ConvertFrom(context, culture, value);
            return MemberConverter.factory.ChildConverter.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (MemberConverter.factory == null)
                return base.ConvertTo(context, culture, value, destinationType);
            return MemberConverter.factory.ChildConverter.ConvertTo(context, culture, value, destinationType);
        }
    }
}
