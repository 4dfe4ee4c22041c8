/*
 * Describes a repository data type that can be marked as a list, or be the special void type, and
 * converts it to and from text: a name read by DataTypesConverter, optionally followed by ",LIST",
 * or the word "VOID". TryParse does every check. Parse and the text constructor throw
 * RepositoryException when it fails, and ToString writes the same form back.
 */
using System;
using System.Text;
using log4net;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository
{
	public struct ExtendedDataType : IExtendedDataType
	{
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private static ExtendedDataType _void = new ExtendedDataType(true);

		public DataTypes DataType { get; private set; }
		public bool IsList { get; private set; }
		public bool IsVoid { get; private set; }
		public static ExtendedDataType Void { get { return _void; } }

		public ExtendedDataType(DataTypes type, bool isList)
			: this()
		{
			DataType = type;
			IsList = isList;
		}
		/// <summary>
		/// Throws on invalid text; ": this()" zeroes the struct first so that its auto-properties
		/// may be assigned.
		/// </summary>
		public ExtendedDataType(string text)
			: this()
		{
			ExtendedDataType dataType = Parse(text);
			DataType = dataType.DataType;
			IsList = dataType.IsList;
			IsVoid = dataType.IsVoid;
		}

		public static ExtendedDataType Parse(string text)
		{
			ExtendedDataType result;
			if (!TryParse(text, out result))
			{
				throw new RepositoryException(log, "Некорректное значение для расширенного типа данных: [{0}]", text);
			}
			return result;
		}
		public static bool TryParse(string text, out ExtendedDataType dataType)
		{
			// Every failing path returns this default value, in which IsVoid and IsList are false.
			dataType = new ExtendedDataType();
			if (String.IsNullOrEmpty(text))
			{
				return false;
			}
			if (String.Compare(text, "VOID", true) == 0)
			{
				dataType = ExtendedDataType.Void;
				return true;
			}
			// Parts are not trimmed: "X,list" gives a list if X parses, but "X, LIST" fails, as
			// does any text with three parts.
			string[] arrayValues = text.Split(',');
			if (arrayValues.Length > 2)
			{
				return false;
			}
			bool isList = false;
			if (arrayValues.Length == 2)
			{
				if (String.Compare(arrayValues[1], "LIST", true) != 0)
				{
					return false;
				}
				isList = true;
			}
			DataTypes type;
			if (!DataTypesConverter.TryParse(arrayValues[0], out type))
			{
				return false;
			}
			dataType = new ExtendedDataType(type, isList);
			return true;
		}

		public override string ToString()
		{
			if (IsVoid)
			{
				return "VOID";
			}
			if (!IsList)
			{
				return DataTypesConverter.ToString(DataType);
			}
			StringBuilder b = new StringBuilder(32);
			b.Append(DataTypesConverter.ToString(DataType));
			b.Append(',');
			b.Append("LIST");
			return b.ToString();
		}

		private ExtendedDataType(bool isViod)
			: this()
		{
			IsVoid = isViod;
		}

	}
}
