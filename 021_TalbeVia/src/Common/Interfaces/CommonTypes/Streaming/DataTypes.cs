/*
 * Maps column CLR types to the short codes that tag values in a serialized dataset, and maps codes
 * back to types. The two GetType overloads are inverses over the ten supported types, so a type
 * turned into a code comes back as the same type. Any other type or code throws an
 * InvalidOperationException naming it.
 */
using System;
using System.Xml.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming
{
    internal static class DataTypes
    {

        /// <summary>
        /// Each code must stay distinct: GetType(short) switches on these values, and two equal
        /// codes could not appear as separate cases.
        /// </summary>
        public const short String = 1;
        public const short Int = 2;
        public const short Short = 3;
        public const short Long = 4;
        public const short Byte = 5;
        public const short Guid = 6;
        public const short Decimal = 7;
        public const short Double = 8;
        /// <summary>
        /// DBNull has a code but no mapping in either GetType method, so GetType(9) throws.
        /// </summary>
        public const short DBNull = 9;
        public const short ByteArray = 10;
        public const short DateTime = 11;

        // Names under which the stream parsers read the same codes.
        public const short StringType = String;
        public const short Int32Type = Int;
        public const short Int16Type = Short;
        public const short Int64Type = Long;
        public const short ByteType = Byte;
        public const short GuidType = Guid;
        public const short DecimalType = Decimal;
        public const short DoubleType = Double;
        public const short DateTimeType = DateTime;
        public const short BinaryArrayType = ByteArray;

        /// <summary>
        /// Matches exact types only, so typeof(int) gives 2 while typeof(int?) or an enum column
        /// type falls through to the throw.
        /// </summary>
        public static short GetType(Type columnType)
        {
            if (columnType == typeof(string))
                return String;
            if (columnType == typeof(int))
                return Int;
            if (columnType == typeof(System.Guid))
                return Guid;
            if (columnType == typeof(System.DateTime))
                return DateTime;
            if (columnType == typeof(decimal))
                return Decimal;
            if (columnType == typeof(byte[]))
                return ByteArray;
            if (columnType == typeof(long))
                return Long;
            if (columnType == typeof(double))
                return Double;
            if (columnType == typeof(short))
                return Short;
            if (columnType == typeof(byte))
                return Byte;

            // A null columnType matches nothing and then fails here with a NullReferenceException
            // when FullName is read.
            throw new InvalidOperationException("Неподдерживаемый тип в сериализуемом датасете " + columnType.FullName);
        }

        /// <summary>
        /// Reverse of GetType(Type); for example 4 gives typeof(long), which GetType(Type) turns
        /// back into 4.
        /// </summary>
        public static Type GetType(short columnType)
        {
            switch (columnType)
            {
                case String:
                    return typeof(string);
                case Int:
                    return typeof(int);
                case Guid:
                    return typeof(System.Guid);
                case DateTime:
                    return typeof(System.DateTime);
                case Decimal:
                    return typeof(decimal);
                case ByteArray:
                    return typeof(byte[]);
                case Long:
                    return typeof(long);
                case Double:
                    return typeof(double);
                case Short:
                    return typeof(short);
                case Byte:
                    return typeof(byte);

                default:
                    throw new InvalidOperationException("Неподдерживаемый тип в сериализуемом датасете " + columnType);
            }
        }
    }
}
