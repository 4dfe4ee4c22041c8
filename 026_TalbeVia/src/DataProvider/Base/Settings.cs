/*
 * Constants for assembling SQL text, plus percent-sign markers. Most keywords and punctuation
 * carry their own surrounding spaces so they can be concatenated without extra separators. The
 * comparison operators and NULL tests have no spaces, so the caller must add spacing around them.
 */
namespace TalbeVia.DataProvider.Base
{
	public class Sql
	{
		public const string Select = " SELECT ";
		public const string Delete = " DELETE ";
		public const string From = " FROM ";
		public const string OrderBy = " ORDER BY ";
		public const string Where = " WHERE ";
		public const string Empty = "";
		public const string Space = " ";
		public const string Semicolon = " ; ";
		/// <summary>
		/// DECLARE, BEGIN, END; and := are pieces for writing a procedural block that assigns
		/// variables.
		/// </summary>
		public const string Declare = " DECLARE ";
		public const string Begin = " BEGIN ";
		public const string End = " END; ";
		public const string InsertInto = " INSERT INTO ";
		public const string Values = " VALUES ";
		public const string BracketOpen = " ( ";
		public const string BracketClose = " ) ";
		public const string Update = " UPDATE ";
		public const string Set = " SET ";
		public const string DoubleQuote = "\"";
		public const string Dot = ".";
		public const string As = " AS ";
		public const string And = " AND ";
		public const string Or = " OR ";
		public const string Comma = ", ";
		public const string Equal = "=";
		public const string Assignment = " := ";
		public const string Decs = " DESC";
		public const string SingleQuote = "'";
		/// <summary>
		/// Two single quotes are how one single quote is written inside a quoted SQL literal.
		/// </summary>
		public const string TwoSingleQuote = "''";
		public const string Into = " INTO ";
		public const string ParamIDName = "ID";
		public const string Null = "NULL";
		public const string IsNull = "IS NULL";
		public const string IsNotNull = "IS NOT NULL";
		public const string NotLess = ">=";
		public const string NotGreat = "<=";
		public const string NotEqual = "<>";
		public const string Like = "LIKE";
		public const string NotLike = "NOT LIKE";
		public const string Less = "<";
		public const string In = "IN";
		public const string Great = ">";
		/// <summary>
		/// Always-true and always-false predicates, for places where a condition is required but
		/// nothing should be filtered, or everything should be.
		/// </summary>
		public const string True = " 1=1 ";
		public const string False = " 1=0 ";
		public const string Not = " NOT ";
		public const string RawtoHex = "RAWTOHEX";
		public const string Plus = "(+)";
		public const string ReadParamName = "P";
		public const string InValuesParamName = "L";
		public const string ExecParamName = "E";
		public const string VariableNamePrefix = "A";
		public const string ValueParameterPrefix = "V";
	}

	public class AttributeType
	{
		public const string Guid = "Guid";
		public const string Integer = "Integer";
		public const string Text = "Text";
		public const string String = "String";
	}

	public class Calc
	{
		/// <summary>
		/// These markers use the same percent sign as the macro replacers. ParentID and DateNow are
		/// complete tokens, but Att has only the opening percent sign and no closing one.
		/// </summary>
		public const string Split = "%";
		public const string Select = "SELECT";
		public const string From = "FROM";
		public const string ParentID = "%ParentID%";
		public const string Att = "%Attribute=";
		public const string DateNow = "%DATANOW%";
	}

	public class Settings
	{
		public const string Tilda = "~";
	}
}
