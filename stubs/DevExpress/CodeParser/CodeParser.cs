// Stand-in for the DevExpress library: tokens of source code with their line/column ranges and categories.
using System.Collections;

namespace DevExpress.CodeParser
{
	public enum TokenCategory { Unknown, Text, Keyword, Operator, Comment, String, Number, Identifier, XmlComment, PreprocessorKeyword, HtmlTagName, HtmlAttributeName, HtmlAttributeValue, HtmlString, HtmlEntity, CssComment, CssKeyword, CssPropertyName, CssPropertyValue, CssSelector, CssStringValue }

	/// <summary>A place in source text: 1-based line and offset.</summary>
	public struct SourcePoint
	{
		public SourcePoint(int line, int offset) { Line = line; Offset = offset; }
		public int Line { get; }
		public int Offset { get; }
	}

	public struct SourceRange
	{
		public SourceRange(SourcePoint start, SourcePoint end) { Start = start; End = end; }
		public SourcePoint Start { get; }
		public SourcePoint End { get; }
	}

	public class Token
	{
		public Token(string value, SourceRange range) { Value = value; Range = range; }
		public string Value { get; }
		public SourceRange Range { get; }
	}

	public class CategorizedToken : Token
	{
		public CategorizedToken(string value, SourceRange range, TokenCategory category) : base(value, range) { Category = category; }
		public TokenCategory Category { get; }
	}

	public class TokenCollection : CollectionBase
	{
		public Token this[int index] { get { return (Token)List[index]; } }
		public int Add(Token token) { return List.Add(token); }
	}

	/// <summary>Splits source text of one language into categorized tokens.</summary>
	public interface ITokenCategoryHelper
	{
		TokenCollection GetTokens(string code);
	}
}

namespace DevExpress.Data.Utils.CodeParser
{
	/// <summary>A parser language (namespace imported by callers).</summary>
	public enum ParserLanguageId { None, CSharp, Xml }
}
