/*
 * Turns .NET values into Oracle literal text. WrapTyped lets the declared type choose the form and
 * otherwise falls back to WrapUnTyped, which goes by runtime type. Guids, whether given by runtime
 * type or for ID and GUID columns, are written as the hex of Guid.ToByteArray inside quotes.
 * ToByteArray puts the first three Guid fields in little-endian order, so this text differs from
 * the hyphenated Guid string. Binary columns have no case in WrapTyped and rely on the byte[] path
 * of WrapUnTyped.
 */
using System;
using System.Globalization;
using System.Text;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.DataProvider.Oracle
{
    /// <summary>
    /// Записывает значение литералом Oracle: строки в '...' с удвоением апострофов, даты через
    /// TO_DATE, числа в инвариантной культуре, идентификаторы (ID) той же шестнадцатеричной строкой,
    /// что и при передаче параметром, байты через HEXTORAW.
    /// </summary>
    public sealed class OraValueWrapper : IValueWrapper
    {
        public static readonly OraValueWrapper Instance = new OraValueWrapper();

        private OraValueWrapper()
        {
        }

        public string DoubleQuote
        {
            get { return "\""; }
        }

        public string WrapUnTyped(object value)
        {
            if (value == null || value is DBNull)
                return "NULL";
            if (value is string || value is char)
                return Text(value.ToString());
            if (value is DateTime)
                return Date((DateTime)value);
            if (value is bool)
                return (bool)value ? "1" : "0";
            // Guid 00112233-4455-6677-8899-aabbccddeeff becomes
            // '33221100554477668899AABBCCDDEEFF', because the first three fields are byte-swapped.
            if (value is Guid)
                return Text(Hex(((Guid)value).ToByteArray()));
            // The bytes {0x0A, 0xFF} give HEXTORAW('0AFF').
            if (value is byte[])
                return "HEXTORAW('" + Hex((byte[])value) + "')";
            if (value is Enum)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        public string WrapTyped(object value, DataTypes type)
        {
            if (value == null || value is DBNull)
                return "NULL";
            switch (type)
            {
                case DataTypes.Date:
                case DataTypes.Dat:
                case DataTypes.DateTime:
                case DataTypes.Time:
                    // A value that is not a DateTime is parsed as invariant-culture text, which
                    // throws if the text is not a date.
                    return Date(value is DateTime ? (DateTime)value : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture));

                case DataTypes.Integer:
                case DataTypes.Int:
                case DataTypes.Long:
                case DataTypes.Numeric:
                case DataTypes.Float:
                case DataTypes.Flt:
                case DataTypes.Double:
                case DataTypes.ENUM:
                    // An enum column value is written as its underlying number by WrapUnTyped.
                    if (value is Enum)
                        return WrapUnTyped(value);
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);

                case DataTypes.Bool:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? "1" : "0";

                case DataTypes.ID:
                case DataTypes.GUID:
                    // ID values are read as Guids. A non-Guid value goes through new
                    // Guid(value.ToString()), so a number such as 42 throws FormatException.
                    return Text(Hex((value is Guid ? (Guid)value : new Guid(value.ToString())).ToByteArray()));
            }
            // HiRef and the binary types reach this line and are written by their runtime type.
            return WrapUnTyped(value);
        }

        public string WrapTypedForConstraints(object value, DataTypes type)
        {
            return WrapTyped(value, type);
        }

        private static string Text(string text)
        {
            // Unlike the MS SQL form, there is no N prefix; apostrophes are doubled, so a'b
            // becomes 'a''b'.
            return "'" + text.Replace("'", "''") + "'";
        }

        private static string Date(DateTime value)
        {
            // The format stops at seconds, so a time of 12:30:45.678 is written as 12:30:45 and
            // the milliseconds are lost.
            return Sql.ToDate + "('" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "', 'YYYY-MM-DD HH24:MI:SS')";
        }

        private static string Hex(byte[] value)
        {
            // Each byte gives two uppercase hex digits, and an empty array gives an empty string.
            var sb = new StringBuilder(value.Length * 2);
            foreach (var b in value)
                sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            return sb.ToString();
        }
    }
}
