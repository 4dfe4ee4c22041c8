/*
 * Static helpers that split an editor's text into separator-delimited segments. They find the
 * segment containing the caret, and either return it trimmed as the search query or replace it
 * with a chosen value. GetSubstringStartEndPosition computes the bounds that GetCurrentQuery and
 * BuildText share.
 */
using System.Text;
using log4net;
using System.Reflection;
namespace TalbeVia.SmartControls.AutoSearch
{
    public static class TextHelper
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly char[] _badChars = new[] { '\r', '\n' };

        private static readonly char[] _badStartChars = new[] { '\r', '\n', ' ' };

        /// <summary>
        /// In single-select mode the whole text is the query. Otherwise the query is the text after
        /// the last separator, with leading CR/LF removed. If the separator is missing, or appears
        /// only at index 0, the whole text is returned.
        /// </summary>
        public static string GetLastQuery(string text, bool multiselect, char separator)
        {
            if (!multiselect)
            {
                return text;
            }
            var pos = text.LastIndexOf(separator);
            if (pos <= 0)
            {
                return text;
            }
            return text.Substring(pos + 1).TrimStart(_badChars);
        }

        /// <summary>
        /// Removes leading CR, LF and spaces but only trailing CR and LF, so trailing spaces
        /// survive.
        /// </summary>
        private static string Trim(string input)
        {
            return input.TrimStart(_badStartChars).TrimEnd(_badChars);
        }

        /// <summary>
        /// Принимает строку, разделитель и позицию в строке.
        /// По разделителю выделяет подстроку, в которой расположена позиция.
        /// Возвращает эту подстроку.
        /// </summary>
        /// <param name="input">Входная строка</param>
        /// <param name="cursorPosition">Позиция в строке</param>
        /// <param name="separator">Разделитель фраз во входной строке</param>
        /// <returns></returns>
        public static string GetCurrentQuery(string input, int cursorPosition, char separator)
        {
            int start, end;
            GetSubstringStartEndPosition(input, cursorPosition, separator, out start, out end);
            var length = end - start;
            // The end bound includes a trailing separator, which is dropped here. E.g. "ab; cd;"
            // with the caret at 7 gives start 3, end 7 and length 3, and trimming yields "cd".
            if (length > 0 && input[end - 1] == separator)
            {
                length--;
            }
            return Trim(input.Substring(start, length));
        }

        private static void GetSubstringStartEndPosition(string input, int cursorPosition, char separator, out int start, out int end)
        {
            // The caret is clamped into 0..Length, so the -1 an adapter reports without a control
            // becomes 0.
            if (cursorPosition > input.Length)
            {
                cursorPosition = input.Length;
            }
            if (cursorPosition < 0)
            {
                cursorPosition = 0;
            }
            // A caret just after a separator is moved before it, so it belongs to the segment that
            // separator ends rather than to an empty next segment.
            if (cursorPosition > 0 && input[cursorPosition - 1] == separator)
            {
                cursorPosition--;
            }
            start = cursorPosition;
            while (start > 0 && input[start - 1] != separator)
            {
                start--;
            }
            end = cursorPosition;
            // Walks forward to just past the next separator or to the end of the text; the end ==
            // 0 test avoids reading before index 0. For "ab; cd" with the caret at 1 this yields
            // start 0, end 3.
            while (end < input.Length && (end == 0 || input[end - 1] != separator))
            {
                end++;
            }
        }

        public static string BuildText(string input, char separator, string value, int cursorPosition, bool multiselect, out int position)
        {
            int start, end;
            GetSubstringStartEndPosition(input, cursorPosition, separator, out start, out end);

            var forInsert = new StringBuilder(input);
            forInsert.Remove(start, end - start);

            // In multi-select mode the value gets a leading space unless it starts the text, and
            // it always gets a trailing separator.
            if (multiselect)
            {
                if (start > 0)
                {
                    value = " " + value;
                }
                value = value + separator;
            }
            forInsert.Insert(start, value);
            position = start + value.Length;

            var answer = forInsert.ToString();

            _log.DebugFormat("BuildText. in=[{0}], out=[{1}], equal={2}, pos={3}", input, answer, input == answer, cursorPosition);

            return answer;
        }

    }
}
