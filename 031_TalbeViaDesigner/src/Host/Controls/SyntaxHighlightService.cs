/*
 * Highlights the code in a RichEditControl. Execute tokenizes the control's text with a helper
 * chosen for _language and maps each categorized token's line and column range to absolute
 * document positions. It then drops tokens that overlap an earlier kept one and applies the rest
 * as syntax highlighting. Empty text or a language with no tokenizer leaves the document
 * untouched, and an exception from ApplySyntaxHighlight is logged as a warning rather than
 * rethrown.
 */
using System.Linq;
using log4net;

namespace TalbeVia.Designer.Host.Controls {
	using DevExpress.CodeParser;
	using DevExpress.Data.Utils.CodeParser;
	using DevExpress.Utils;
	using DevExpress.XtraRichEdit;
	using DevExpress.XtraRichEdit.Services;
	using System;
	using System.Collections;
    using System.Reflection;
	using System.Windows.Forms;
	using System.Drawing;
	using DevExpress.XtraRichEdit.API.Native;
	using System.Collections.Generic;

	public class SyntaxHighlightService : ISyntaxHighlightService {
		readonly RichEditControl richEditControl;
		readonly SyntaxHighlightInfo syntaxHighlightInfo;
	    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public CodeLanguage _language;
		public SyntaxHighlightService(RichEditControl editor, CodeLanguage language) {
			this.richEditControl = editor;
			syntaxHighlightInfo = new SyntaxHighlightInfo();
			_language = language;
		}

		#region ISyntaxHighlightService implementation
		/// <summary>
		/// Runs the same full reparse and rehighlight as Execute.
		/// </summary>
		public void ForceExecute() {
			Execute();
		}

        /// <summary>
        /// Подсветка синтаксиса, вызывается по нажатию на кнопку
        /// </summary>
		public void Execute() {
			TokenCollection tokens = Parse(this.richEditControl.Text);
			HighlightSyntax(tokens);
        }
        #endregion

        /// <summary>
        /// Returns null for null or empty text or when no tokenizer exists for _language;
        /// HighlightSyntax treats null as nothing to do.
        /// </summary>
        private TokenCollection Parse(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            ITokenCategoryHelper helper = CreateTokenizer();
            if (helper == null)
            {
                return null;
            }
            return helper.GetTokens(code);
        }


      /// <summary>
      /// Tokens must be ordered by start. If none overlap, the same list is returned; otherwise a
      /// new list keeps the first token of each overlapping run. Ends are exclusive, so a token starting
      /// exactly at the previous end does not count: 0-5, 5-8, 7-12 gives 0-5, 5-8.
      /// </summary>
      public static Tc FastNormalize<Tc,Ti>(Tc sorceTokens, Func<Ti, int> start, Func<Ti, int> end)
        where Tc : System.Collections.IList, new() {
        // Starting at -1 means a first token with a start of zero or more is never counted as
        // overlapping.
        int lastEnd = -1;
        bool overlapped = false;
        foreach (var item in sorceTokens.Cast<Ti>()) {
          // если текущий токен начинается раньше конца предыдущего. Данные не нормализованны.
          if (start(item) < lastEnd) {
            overlapped = true;
            break;
          }
          lastEnd = end(item);
        }
        // The first pass only detects overlap, so already clean input is returned as is, without
        // allocating a new list.
        if (!overlapped)
          return sorceTokens;

        log.Debug("FastNormalize. Выполняется отбрасывание перекрывающихся данных");
        lastEnd = -1;
        var result = new Tc();
        foreach (var item in sorceTokens.Cast<Ti>()) {
          // перекрывающиеся токены пропускаем
          if (start(item) >= lastEnd) {
            lastEnd = end(item);
            result.Add(item);
          }
        }
        return result;
      }        
        
		ITokenCategoryHelper CreateTokenizer() {
      var helper = TokenCategoryHelperFactory.CreateHelper(_language);
			if(helper != null)
        return helper;
			return null;
		}
		void HighlightSyntax(TokenCollection tokens) {
			if(tokens == null || tokens.Count == 0)
				return;

			Document document = richEditControl.Document;
			// The range from BeginUpdateCharacters is handed back to EndUpdateCharacters once the
			// highlighting has been applied.
			CharacterProperties cp = document.BeginUpdateCharacters(0, 1);
			var syntaxTokens = new List<SyntaxHighlightToken>(tokens.Count);
			foreach (Token token in tokens)
				HighlightCategorizedToken((CategorizedToken)token, syntaxTokens);
			try {
			  // FastNormalize expects tokens ordered by start, so this relies on the order in
			  // which the tokenizer returns them.
			  document.ApplySyntaxHighlight(FastNormalize<List<SyntaxHighlightToken>, SyntaxHighlightToken>(syntaxTokens, t => t.Start, t => t.End));
			} catch (Exception ex) {
				log.Warn("HighlightSyntax", ex);
			}	
			document.EndUpdateCharacters(cp);
		}
		void HighlightCategorizedToken(CategorizedToken token, List<SyntaxHighlightToken> syntaxTokens) {
			var backColor = richEditControl.ActiveView.BackColor;
			// The token's category decides the highlight properties given to SetTokenColor.
			SyntaxHighlightProperties syntaxProperties = syntaxHighlightInfo.CalculateTokenCategoryHighlight(token.Category);
			var syntaxToken = SetTokenColor(token, syntaxProperties, backColor);
			// A null token is skipped, so it leaves no gap in the list.
			if(syntaxToken != null)
				syntaxTokens.Add(syntaxToken);
		}
        SyntaxHighlightToken SetTokenColor(Token token, SyntaxHighlightProperties foreColor, Color backColor) {
			// Token lines are 1-based, hence Paragraphs[line - 1]; a token whose start line is
			// past the last paragraph gets no highlight.
			if(richEditControl.Document.Paragraphs.Count < token.Range.Start.Line)
				return null;
			int localOffset, startLinePos, endLinePos;
			SourcePoint start = token.Range.Start;
			startLinePos = DocumentHelper.GetParagraphStart(richEditControl.Document.Paragraphs[start.Line - 1]);
			localOffset = startLinePos + token.Range.Start.Offset - 1; // orinal offset
			// For a token spanning lines, the end column is measured from the start of the end
			// line's paragraph.
			if(token.Range.End.Line != token.Range.Start.Line)
				endLinePos = DocumentHelper.GetParagraphStart(richEditControl.Document.Paragraphs[token.Range.End.Line - 1]);
			else
				endLinePos = startLinePos;
			int localEnd = endLinePos + token.Range.End.Offset - 1;

            // The length is the end position minus the start position, so start 44 and end 49 give
            // a length of 5.
            return new SyntaxHighlightToken(localOffset, localEnd - localOffset, foreColor);
		}
	}
}
