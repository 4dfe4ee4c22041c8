/*
 * Translates between the DataTypes attribute kinds, .NET types and the upper-case names used in
 * the xml description file. ToType and FromType map in both directions, but not symmetrically:
 * several kinds share one .NET type, so FromType(ToType(x)) can return a different kind, e.g. ENUM
 * → Int32 → Integer. ToString and the private TryParse pair up the text forms. Parse, the public
 * TryParse and ToXmlString wrap them and differ only in how they report bad input. IsString and
 * IsNumber group kinds for callers.
 */
namespace TalbeVia.Repository
{
    using System;

    using log4net;

    using TalbeVia.Common.Interfaces.Exceptions;

    public static class DataTypesConverter
    {
        /// <summary>
        /// Logger for this class, handed to the exceptions thrown by ToXmlString and Parse.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Extension form that always applies DataTypesOptions.Default; a caller needing other
        /// options, such as IntAsDecimal, calls the two-argument overload instead.
        /// </summary>
        public static Type ToType(this DataTypes type)
        {
            return ToType(type, DataTypesOptions.Default);
        }

        public static Type ToType(DataTypes type, DataTypesOptions options)
        {
            // Several kinds share a .NET type: Date, Time and DateTime all give DateTime; String,
            // Text and LONGTEXT give String; ByteArray, BINARY and BLOB give byte[].
            switch (type)
            {
                case DataTypes.ENUM:
                    return typeof(Int32);

                case DataTypes.Integer:
                    // HasFlag tests only the IntAsDecimal bit, so it takes effect whatever other
                    // flags are combined with it in options.
                    return options.HasFlag(DataTypesOptions.IntAsDecimal) ? typeof(decimal) : typeof(Int64);

                case DataTypes.String:
                    return typeof(String);

                case DataTypes.Date:
                    return typeof(DateTime);

                case DataTypes.Time:
                    return typeof(DateTime);

                case DataTypes.Text:
                    return typeof(String);

                case DataTypes.Float:
                    return typeof(double);

                case DataTypes.DateTime:
                    return typeof(DateTime);

                case DataTypes.ByteArray:
                    return typeof(byte[]);

                case DataTypes.BINARY:
                    return typeof(byte[]);

                case DataTypes.LONGTEXT:
                    return typeof(String);

                case DataTypes.BLOB:
                    return typeof(byte[]);

                case DataTypes.GUID:
                    return typeof(Guid);

                case DataTypes.Table:
                    return typeof(System.Data.DataTable);

                // Unknown and any kind without a case above get Object instead of an exception.
                default:
                    return typeof(Object);
            }
        }

        public static DataTypes FromType(Type type)
        {
            // Type.GetTypeCode returns Empty for null and Object for any non-primitive type, and
            // both yield Unknown, so only those cases reach the identity checks below.
            DataTypes result = FromTypeCode(Type.GetTypeCode(type));
            if (result != DataTypes.Unknown)
                return result;

            // byte[] and Guid have TypeCode.Object, so they are recognised by identity; anything
            // else, such as DataTable, stays Unknown, so Table, BLOB, BINARY, ENUM, Text,
            // LONGTEXT, Date and Time never come back from this method.
            if (type == typeof(byte[]))
                return DataTypes.ByteArray;

            if (type == typeof(Guid))
                return DataTypes.GUID;

            return result;
        }

        /// <summary>
        /// строковое представление типа атрибута в xml файле описания
        /// </summary>
        public static string ToXmlString(DataTypes type)
        {
            // Unknown is refused here although ToString below accepts it and returns "UNKNOWN", so
            // writing through ToXmlString never emits UNKNOWN.
            if (type == DataTypes.Unknown)
                throw new LoggedArgumentOutOfRangeException("UNKNOWN не допускается", log);

            return ToString(type);
        }

        /// <summary>
        /// строковое представление типа атрибута в xml файле описания
        /// </summary>
        public static string ToString(DataTypes type)
        {
            switch (type)
            {
                case DataTypes.Date:
                    return "DATE";
                case DataTypes.DateTime:
                    return "DATETIME";
                case DataTypes.Float:
                    return "FLOAT";
                case DataTypes.GUID:
                    return "GUID";
                case DataTypes.ENUM:
                    return "ENUM";
                case DataTypes.Integer:
                    return "INT";
                case DataTypes.String:
                    return "STRING";
                case DataTypes.Text:
                    return "TEXT";
                case DataTypes.BINARY:
                    return "BINARY";
                case DataTypes.LONGTEXT:
                    return "LONGTEXT";
                case DataTypes.Time:
                    return "TIME";
                case DataTypes.ByteArray:
                    return "BYTEARRAY";
                case DataTypes.Unknown:
                    return "UNKNOWN";
            }

            // Kinds without an explicit case, such as BLOB and Table, fall back to the upper-cased
            // enum name, e.g. "BLOB" and "TABLE"; TryParse has no literal case for these and
            // resolves them through its enum fallback.
            return type.ToString().ToUpper();
        }

        public static DataTypes Parse(string typeName)
        {
            bool valid;
            // Uses the private overload so that a failed parse is told apart from a name that
            // really resolves to Unknown; null, empty or unrecognised names throw.
            DataTypes type = TryParse(typeName, out valid);
            if (!valid)
                throw new LoggedArgumentOutOfRangeException(log, "Неизвестный тип атрибута [{0}]", typeName);

            return type;
        }

        public static bool TryParse(string typeName, out DataTypes value)
        {
            bool valid;
            // value is Unknown whenever false is returned.
            value = TryParse(typeName, out valid);
            return valid;
        }

        private static DataTypes FromTypeCode(TypeCode type)
        {
            // Boolean and Char are stored as String and Decimal as Integer, so a decimal column
            // round-trips with the IntAsDecimal option: Integer → decimal → Integer.
            switch (type)
            {
                case TypeCode.Boolean:
                    return DataTypes.String;

                case TypeCode.Byte:
                    return DataTypes.Integer;

                case TypeCode.Char:
                    return DataTypes.String;

                case TypeCode.DateTime:
                    return DataTypes.DateTime;

                case TypeCode.DBNull:
                    return DataTypes.Unknown;

                case TypeCode.Decimal:
                    return DataTypes.Integer;

                case TypeCode.Double:
                    return DataTypes.Float;

                case TypeCode.Empty:
                    return DataTypes.Unknown;

                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return DataTypes.Integer;

                case TypeCode.Object:
                    return DataTypes.Unknown;

                case TypeCode.SByte:
                    return DataTypes.Integer;

                case TypeCode.Single:
                    return DataTypes.Float;

                case TypeCode.String:
                    return DataTypes.String;

                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return DataTypes.Integer;
            }

            return DataTypes.Unknown;
        }

        private static DataTypes TryParse(string typeName, out bool valid)
        {
            // Null or empty names are invalid before any matching is tried.
            if (string.IsNullOrEmpty(typeName))
            {
                valid = false;
                return DataTypes.Unknown;
            }

            valid = true;    // если дошли до сюда, значит надеемся что все хорошо
            // The literal cases are case-sensitive and mirror ToString's output; besides "INT",
            // the aliases "int" and "INTEGER" also give Integer.
            switch (typeName)
            {
                case "DATE":
                    return DataTypes.Date;
                case "DATETIME":
                    return DataTypes.DateTime;
                case "FLOAT":
                    return DataTypes.Float;
                case "GUID":
                    return DataTypes.GUID;
                case "INT":
                case "int":
                case "INTEGER":
                    return DataTypes.Integer;
                case "STRING":
                    return DataTypes.String;
                case "TEXT":
                    return DataTypes.Text;
                case "TIME":
                    return DataTypes.Time;
                case "BYTEARRAY":
                    return DataTypes.ByteArray;
                case "BINARY":
                    return DataTypes.BINARY;
                case "LONGTEXT":
                    return DataTypes.LONGTEXT;
                case "ENUM":
                    return DataTypes.ENUM;

                default:
                    try
                    {
                        // Names without a literal case, e.g. "BLOB" or "Table", go to EnumHelper;
                        // any exception it throws is caught and becomes valid = false with
                        // Unknown, so this method does not throw.
                        return CommonTypes.Utils.EnumHelper.Parse<DataTypes>(typeName, true);
                    }
                    catch (Exception)
                    {
                        valid = false;
                        return DataTypes.Unknown;
                    }
            }
        }

        /// <summary>
        /// Exactly the three kinds that ToType maps to String.
        /// </summary>
        public static bool IsString(this DataTypes type)
        {
            switch (type)
            {
                case DataTypes.String:
                case DataTypes.Text:
                case DataTypes.LONGTEXT:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts GUID alongside Integer and Float, while ENUM is not counted even though ToType
        /// maps it to Int32.
        /// </summary>
        public static bool IsNumber(this DataTypes type)
        {
            switch (type)
            {
                case DataTypes.Integer:
                case DataTypes.Float:
                case DataTypes.GUID:
                    return true;
            }
            return false;
        }
    }
}
