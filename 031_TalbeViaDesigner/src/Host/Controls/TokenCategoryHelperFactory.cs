/*
 * Turns editor text into categorized tokens for C# or XML using one regular expression per
 * language. Every named group of an expression is spelled exactly like a TokenCategory member, so
 * the group that matched picks the category. CreateHelper wraps the chosen expression in
 * RegexTokenCategoryHelper. Its GetTokens emits one token per match with 1-based line and column
 * bounds.
 */
namespace TalbeVia.Designer.Host.Controls {
	using System.Text.RegularExpressions;
	using DevExpress.CodeParser;

	/// <summary>
	/// Создает разборщик текста на токены для языка редактора
	/// </summary>
	public static class TokenCategoryHelperFactory {
		const string CSharpKeywords = "abstract|as|base|bool|break|byte|case|catch|char|checked|class|const|continue|decimal|default|delegate|do|double|else|enum|event|explicit|extern|false|finally|fixed|float|for|foreach|get|goto|if|implicit|in|int|interface|internal|is|lock|long|namespace|new|null|object|operator|out|override|params|partial|private|protected|public|readonly|ref|return|sbyte|sealed|set|short|sizeof|static|string|struct|switch|this|throw|true|try|typeof|uint|ulong|unchecked|unsafe|ushort|using|value|var|virtual|void|volatile|while";

		static readonly Regex CSharpRegex = new Regex(
			@"(?<Comment>//[^\n]*|/\*.*?\*/)|(?<PreprocessorKeyword>^[ \t]*#[a-z]+)|(?<String>@""(?:[^""]|"""")*""|""(?:\\.|[^""\\\n])*""|'(?:\\.|[^'\\\n])*')|(?<Number>\b\d+(?:\.\d+)?[fFdDmMlLuU]?\b)|(?<Keyword>\b(?:" + CSharpKeywords + @")\b)|(?<Identifier>[A-Za-z_]\w*)|(?<Operator>[^\s\w])",
			RegexOptions.Singleline | RegexOptions.Multiline);

		/// <summary>
		/// Tag names are recognised only right after &lt; or &lt;/ through the lookbehind; text
		/// between tags matches no group and gets no token.
		/// </summary>
		static readonly Regex XmlRegex = new Regex(
			@"(?<XmlComment><!--.*?-->)|(?<HtmlTagName>(?<=</?)[\w:.\-]+)|(?<HtmlAttributeName>[\w:.\-]+(?=\s*=))|(?<HtmlAttributeValue>""[^""]*""|'[^']*')|(?<Operator></?|/?>|\?>|=)",
			RegexOptions.Singleline);

		/// <summary>
		/// Для неизвестного языка возвращает null (текст не подсвечивается)
		/// </summary>
		public static ITokenCategoryHelper CreateHelper(CodeLanguage language) {
			switch (language) {
				case CodeLanguage.CSharp:
					return new RegexTokenCategoryHelper(CSharpRegex);
				case CodeLanguage.Xml:
					return new RegexTokenCategoryHelper(XmlRegex);
			}
			return null;
		}

		/// <summary>
		/// Токен - каждое совпадение выражения; категория - имя сработавшей группы.
		/// Строки и смещения в диапазонах считаются с 1
		/// </summary>
		class RegexTokenCategoryHelper : ITokenCategoryHelper {
			readonly Regex regex;

			public RegexTokenCategoryHelper(Regex regex) {
				this.regex = regex;
			}

			public TokenCollection GetTokens(string code) {
				var tokens = new TokenCollection();
				// GetGroupNames also returns numbered groups such as "0", which the digit check
				// skips; the first successful named group that parses as a TokenCategory gives the
				// category, and break keeps it to one token per match.
				string[] groupNames = regex.GetGroupNames();
				foreach (Match match in regex.Matches(code)) {
					foreach (string name in groupNames) {
						TokenCategory category;
						if (char.IsDigit(name[0]) || !match.Groups[name].Success || !System.Enum.TryParse(name, out category))
							continue;
						tokens.Add(new CategorizedToken(match.Value,
							new SourceRange(ToPoint(code, match.Index), ToPoint(code, match.Index + match.Length)), category));
						break;
					}
				}
				return tokens;
			}

			static SourcePoint ToPoint(string code, int position) {
				int lineStart = code.LastIndexOf('\n', System.Math.Max(0, position - 1)) + 1;
				if (position == 0)
					lineStart = 0;
				int line = 1;
				for (int i = 0; i < lineStart; i++)
					if (code[i] == '\n')
						line++;
				return new SourcePoint(line, position - lineStart + 1);
			}
		}
	}
}
