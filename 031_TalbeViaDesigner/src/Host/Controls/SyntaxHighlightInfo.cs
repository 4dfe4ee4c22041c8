/*
 * Maps token categories to foreground colours for highlighting. Each colour is stored as its own
 * SyntaxHighlightProperties object, and any category without an entry falls back to the Text one.
 */
namespace TalbeVia.Designer.Host.Controls {
	using System.Collections.Generic;
	using System.Drawing;
	using DevExpress.CodeParser;
	using DevExpress.XtraRichEdit.API.Native;

	/// <summary>
	/// Цвета подсветки для категорий токенов
	/// </summary>
	public class SyntaxHighlightInfo {
		readonly Dictionary<TokenCategory, SyntaxHighlightProperties> properties = new Dictionary<TokenCategory, SyntaxHighlightProperties>();

		public SyntaxHighlightInfo() {
			Add(TokenCategory.Text, Color.Black);
			Add(TokenCategory.Identifier, Color.Black);
			Add(TokenCategory.Operator, Color.Black);
			Add(TokenCategory.Keyword, Color.Blue);
			Add(TokenCategory.PreprocessorKeyword, Color.Blue);
			Add(TokenCategory.String, Color.Brown);
			Add(TokenCategory.Number, Color.Black);
			Add(TokenCategory.Comment, Color.Green);
			Add(TokenCategory.XmlComment, Color.Gray);
			Add(TokenCategory.HtmlTagName, Color.Brown);
			Add(TokenCategory.HtmlAttributeName, Color.Red);
			Add(TokenCategory.HtmlAttributeValue, Color.Blue);
			Add(TokenCategory.HtmlString, Color.Blue);
		}

		void Add(TokenCategory category, Color foreColor) {
			// Indexer assignment lets a repeated category overwrite its earlier colour instead of
			// throwing.
			properties[category] = new SyntaxHighlightProperties { ForeColor = foreColor };
		}

		/// <summary>
		/// Категория без своего цвета выводится как простой текст
		/// </summary>
		public SyntaxHighlightProperties CalculateTokenCategoryHighlight(TokenCategory category) {
			SyntaxHighlightProperties result;
			// For example, HtmlTagName returns its Brown entry, while any category not added in
			// the constructor returns the Black Text entry.
			if (properties.TryGetValue(category, out result))
				return result;
			return properties[TokenCategory.Text];
		}
	}
}
