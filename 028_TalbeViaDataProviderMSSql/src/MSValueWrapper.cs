/*
 * Turns .NET values into MS SQL literal text for building statements. WrapTyped first lets the
 * declared column type choose the form, for example by parsing a date string or a Guid string.
 * When the type has no case, or a binary column gets something other than bytes, it falls back to
 * WrapUnTyped, which chooses by runtime type. WrapTypedForConstraints gives the same result as
 * WrapTyped. Only one shared instance exists, because the constructor is private.
 */
namespace TalbeVia.DataProvider.MSSql
{
	using System;
	using System.Globalization;
	using System.Text;

	using TalbeVia.Repository;
	using TalbeVia.Server.DataLayer;

	/// <summary>
	/// Записывает значение литералом MS SQL: строки в N'...' с удвоением апострофов, даты в
	/// CONVERT(datetime, '...', 126), числа в инвариантной культуре, Guid и байты в их SQL-форме.
	/// </summary>
	public sealed class MSValueWrapper : IValueWrapper
	{
		public static readonly MSValueWrapper Instance = new MSValueWrapper();

		private MSValueWrapper()
		{
		}

		public string DoubleQuote
		{
			get { return "\""; }
		}

		public string WrapUnTyped(object value)
		{
			// Both null and DBNull give the keyword NULL without quotes.
			if (value == null || value is DBNull)
				return "NULL";
			if (value is string || value is char)
				return Text(value.ToString());
			if (value is DateTime)
				return Date((DateTime)value);
			if (value is bool)
				return (bool)value ? "1" : "0";
			// A Guid goes in plain quotes in its default hyphenated form.
			if (value is Guid)
				return "'" + value + "'";
			if (value is byte[])
				return Bytes((byte[])value);
			// An enum is written as its underlying number, not its name.
			if (value is Enum)
				return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			// Every other value goes through decimal. A double of 1.5 gives 1.5, while 1e30, which
			// is beyond decimal's range, throws OverflowException.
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
				// ID falls into the numeric group here and is written as a number.
				case DataTypes.ID:
				case DataTypes.Numeric:
				case DataTypes.Float:
				case DataTypes.Flt:
				case DataTypes.Double:
				case DataTypes.ENUM:
					if (value is Enum)
						return WrapUnTyped(value);
					return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);

				case DataTypes.Bool:
					return Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? "1" : "0";

				case DataTypes.GUID:
				case DataTypes.HiRef:
					// A non-Guid value is parsed with new Guid, which throws FormatException for
					// text not in a Guid format.
					return "'" + (value is Guid ? (Guid)value : new Guid(value.ToString())) + "'";

				case DataTypes.ByteArray:
				case DataTypes.BINARY:
				case DataTypes.BLOB:
					if (value is byte[])
						return Bytes((byte[])value);
					// A value that is not a byte array breaks out of the switch and is written by
					// its runtime type.
					break;
			}
			return WrapUnTyped(value);
		}

		public string WrapTypedForConstraints(object value, DataTypes type)
		{
			return WrapTyped(value, type);
		}

		private static string Text(string text)
		{
			// Apostrophes are doubled: a'b becomes N'a''b'.
			return "N'" + text.Replace("'", "''") + "'";
		}

		private static string Date(DateTime value)
		{
			// Style 126 reads the ISO form. The milliseconds are written with three digits, and
			// DateTime.Kind is not written.
			return "CONVERT(datetime, '" + value.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "', 126)";
		}

		private static string Bytes(byte[] value)
		{
			// The capacity is 2 characters for the prefix plus 2 per byte. For example, {0x0A,
			// 0xFF} gives 0x0AFF, and an empty array gives just 0x.
			var sb = new StringBuilder("0x", 2 + value.Length * 2);
			foreach (var b in value)
				sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
			return sb.ToString();
		}
	}
}
