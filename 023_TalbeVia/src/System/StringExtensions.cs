using System.Collections;
using System.Collections.Generic;
using System.Text;
using TalbeVia.CommonTypes.Utils;

namespace System
{
    /// <summary>
    /// Extension methods for the <see cref="string"/> type.
    /// </summary>
    public static class StringExtensions
    {
        #region Constants

        const string LogTextEmpty = "<empty>";
        const string LogTextNull = "<null>";
        const string LogTextNotEmpty = "<...>";

        #endregion

        /// <summary>
        /// Searches for any of the given <paramref name="strings"/> in the current string instance beginning at the
        /// <paramref name="startPosition"/> index, and returns the first occurrence.
        /// </summary>
        /// <param name="str">The string to be searched in.</param>
        /// <param name="strings">The strings to be searched for (case-sensetive).</param>
        /// <param name="startPosition">The start position for the search.</param>
        public static int IndexOfAny(this string str, string[] strings, int startPosition)
        {
            // Searches from startPosition to the end of the string. With startPosition equal to
            // Length the count is 0.
            return IndexOfAny(str, strings, startPosition, str.Length - startPosition);
        }

        /// <summary>
        /// Searches for any of the given <paramref name="strings"/> in the current string instance beginning at the
        /// <paramref name="startPosition"/> index along <paramref name="count"/> characters, and returns the first occurrence.
        /// </summary>
        /// <param name="str">The string to be searched in.</param>
        /// <param name="strings">The strings to be searched for (case-sensetive).</param>
        /// <param name="startPosition">The start position for the search.</param>
        /// <param name="count">The number of characters to be searched.</param>
        public static int IndexOfAny(this string str, string[] strings, int startPosition, int count)
        {
            // Keeps the smallest match position over all search strings, with -1 meaning no match.
            // For example, with "b" at 3 and "a" at 1, the result is 1.
            int result = -1;

            foreach (string s in strings)
            {
                // Every search string is scanned over the whole range; the loop does not stop
                // early after a match.
                int pos = str.IndexOf(s, startPosition, count);
                if (pos != -1 && (result == -1 || pos < result))
                {
                    result = pos;
                }
            }

            return result;
        }


        /// <summary>
        /// Get array values delimited by space.
        /// </summary>
        public static string GetArrayText<T>(this T[] values) where T : struct
        {
            if (values == null)
            {
                return LogTextNull;
            }

            if (values.Length == 0)
            {
                return LogTextEmpty;
            }

            // Initial capacity assumes about 16 characters per item, which is only a sizing hint.
            StringBuilder text = new StringBuilder(values.Length * 16);
            for (int i = 0; i < values.Length; i++)
            {
                // A separator is added before every item except the first, so there is no trailing
                // space.
                if (text.Length > 0)
                {
                    text.Append(' ');
                }
                text.Append(values[i]);
            }
            return text.ToString();
        }

        /// <summary>
        /// Get array values delimited by space.
        /// </summary>
        /// <param name="itemFormat"></param>
        /// <returns>One-line text.</returns>
        public static string GetArrayText<T>(this T[] values, string itemFormat) where T : struct
        {
            return GetArrayText(values, true, itemFormat);
        }

        /// <summary>
        /// Get array values delimited by space.
        /// </summary>
        public static string GetArrayText<T>(this T[] values, bool fullDump, string itemFormat) where T:struct
        {
            if (values == null)
            {
                return LogTextNull;
            }

            if (values.Length == 0)
            {
                return LogTextEmpty;
            }

            // When fullDump is false the contents are hidden and only "<...>" is returned to show
            // the array is non-empty.
            if(!fullDump)
            {
                return LogTextNotEmpty;
            }

            StringBuilder text = new StringBuilder(values.Length * 16);
            for (int i = 0; i < values.Length; i++)
            {
                if(text.Length > 0)
                {
                    text.Append(' ');
                }
                // itemFormat must contain a {0} placeholder for the item to appear in the output.
                text.AppendFormat(itemFormat, values[i]);
            }
            return text.ToString();
        }

        /// <summary>
        /// Get array values delimited by space.
        /// </summary>
        public static string GetText<T>(this T[] values) where T : class
        {
            // The output is comma-separated and bracketed, for example [a],[null],[c]; this
            // differs from the summary.
            if (values == null)
            {
                return LogTextNull;
            }

            if (values.Length == 0)
            {
                return LogTextEmpty;
            }

            StringBuilder text = new StringBuilder(values.Length * 16);
            for (int i = 0; i < values.Length; i++)
            {
                if(text.Length > 0)
                {
                    text.Append(',');
                }

                if(values[i] == null)
                {
                    text.Append("[null]");
                }
                else
                {
                    text.Append('[');
                    text.Append(values[i]);
                    text.Append(']');
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Get array values delimited by space.
        /// </summary>
        private static object GetShortText<T>(this T[] values) where T : class
        {
            if (values == null)
            {
                return LogTextNull;
            }

            if (values.Length == 0)
            {
                return LogTextEmpty;
            }

            // The result shows the count, then the first item, then the last item. For 5 items it
            // gives "5|first..last", and a single item gives "1|x".
            StringBuilder text = new StringBuilder(80);
            text.Append(values.Length).Append('|').Append(values[0]);
            if(values.Length > 1)
            {
                text.Append("..").Append(values[values.Length - 1]);
            }
            return text;
        }

        /// <summary>
        /// Log description of the specified <paramref name="text"/>.
        /// </summary>
        /// <remarks>Text description length depends of <paramref name="text"/> length.</remarks>
        public static object LogShort(this string text)
        {
            if (text == null)
            {
                return LogTextNull;
            }

            if (text.Length == 0)
            {
                return LogTextEmpty;
            }

            // Formatting is deferred until the logger converts the object to a string, so there is
            // no cost when logging is disabled.
            return Delayed.ToString(new Delayed.Function(delegate
            {
                // Texts under 14 characters are shown in full; longer ones show only their length.
                // For example, 20 characters gives "{20 bytes}".
                if (text.Length < 14)
                {
                    return '[' + text + ']';
                }

                return "{" + text.Length + " bytes}";
            }));
        }

        /// <summary>
        /// Log where-condition <paramref name="text"/>.
        /// </summary>
        /// <remarks>Text description length depends of <paramref name="text"/> length.</remarks>
        public static object LogWhere(this string text)
        {
            // Null and short texts go through LogLong with a limit of 64.
            if (text == null || text.Length < 64)
            {
                return LogLong(text, 64);
            }

            return Delayed.ToString(new Delayed.Function(delegate
            {
                // Признак того, что это условия (inline-constraints) в формате, понятном ActK
                int start = 0;
                // The "<CONSTRAINTS>" marker is dropped from the output, but start is still
                // counted inside the 64 limit. A long text with the marker therefore shows only 51
                // characters of body.
                if (text.StartsWith("<CONSTRAINTS>"))
                    start = "<CONSTRAINTS>".Length;

                return text.Length - start <= 64 ?
                    text.Substring(start, text.Length - start) :
                    text.Substring(start, 64 - start) + "...";
            }));
        }

        /// <summary>
        /// Log description of the specified <paramref name="text"/>.
        /// </summary>
        /// <remarks>Parameter <paramref name="maxLen"/> must be greater than 16.
        /// If its value is less then 16, the value 16 is used.
        /// Text description length depends of <paramref name="text"/> and <paramref name="maxLen"/> lengths.
        /// </remarks>
        public static object LogLong(this string text, int maxLen)
        {
            if (text == null)
            {
                return LogTextNull;
            }

            if (text.Length == 0)
            {
                return LogTextEmpty;
            }

            // Limits below 16 are raised to 16 so the head and tail window cannot become negative.
            if (maxLen < 16)
            {
                maxLen = 16;
            }

            return Delayed.ToString(new Delayed.Function(delegate
                {
                    if (text.Length < maxLen)
                    {
                        return '[' + text + ']';
                    }

                    int length = text.Length;
                    string clen = length.ToString();
                    // The budget is maxLen minus 6 characters for the brackets, bar and dots,
                    // minus the digits of the length, split evenly between head and tail. For
                    // maxLen 64 and length 1000: (64-6-4)/2 = 27 characters on each side.
                    int charsBefore = (maxLen - 6 - clen.Length) / 2;
                    // {length|1234...4567}
                    //           ^^^^ ^^^^
                    //            13   14
                    return '{' + clen + '|' + text.Substring(0, charsBefore) + "..." +
                        text.Substring(text.Length - charsBefore, charsBefore) + '}';
                }));
        }

        /// <summary>
        /// Log first <paramref name="maxLen"/> characters of the <paramref name="text"/>.
        /// </summary>
        /// <remarks>Parameter <paramref name="maxLen"/> must be greater than 16.
        /// If its value is less then 16, the value 16 is used.</remarks>
        public static object LogStart(this string text, int maxLen)
        {
            if (text == null)
            {
                return LogTextNull;
            }

            if (text.Length == 0)
            {
                return LogTextEmpty;
            }

            if (maxLen < 16)
            {
                maxLen = 16;
            }

            return Delayed.ToString(new Delayed.Function(delegate
                {
                    // Unlike LogLong, short text is returned without brackets.
                    if (text.Length < maxLen)
                    {
                        return text;
                    }

                    // "1234|0123456789..."
                    string length = text.Length.ToString();
                    // Output is the length, then the first maxLen characters, then "...". For
                    // example, length 200 and maxLen 16 gives "200|<16 chars>...".
                    return length + '|' + text.Substring(0, maxLen) + "...";
                }));
        }

        /// <summary>Prepares text for logging</summary>
        /// <param name="list">List to dump</param>
        /// <param name="maxLength">Maximum length of string to return</param>
        public static object LogList(this IEnumerable list, int maxLength = 100)
        {
            if (list == null)
            {
                return LogTextNull;
            }

            // Each item is followed by a comma. Once the text exceeds maxLength it is cut to
            // maxLength and "..." is appended, and enumeration stops.
            return Delayed.ToString(new Delayed.Function(delegate
            {
                StringBuilder result = new StringBuilder();

                foreach (object x in list)
                {
                    result.Append(x).Append(',');
                    if (result.Length > maxLength)
                    {
                        return result.Remove(maxLength, result.Length - maxLength).Append("...");
                    }
                }

                // An empty sequence gives "<empty>"; a null list was already handled above.
                if (result.Length == 0)
                {
                    return LogTextEmpty;
                }

                // Removes the trailing comma left by the loop.
                result.Remove(result.Length - 1, 1);
                return result;
            }));
        }

        /// <summary>Prepares text for logging</summary>
        /// <param name="list">List to dump</param>
        public static object LogList(this IEnumerable<string> list)
        {
            // The items are joined only when the message is formatted; a null list is not checked
            // here.
            return Delayed.ToString(new Delayed.Function(delegate
            {
                return string.Join(",", list);
            }));
        }
        
        /// <summary>
        /// Код заменен без учета регистра, т.к. он не работает с польскими символами, скажем L ->ł
        /// и поэтому в ActInCaseSearch замена не выполняется.
        /// <see cref="Replace"/>
        /// </summary>
        /// <param name="original"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <param name="comparisonType"></param>
        /// <returns></returns>
        public static string Replace(this string original, string oldValue, string newValue, StringComparison comparisonType)
        {
            int startIndex = 0;
            // An empty oldValue would match at every position without advancing, so it is refused
            // as string.Replace refuses it.
            if (oldValue == string.Empty)
                throw new ArgumentException("String cannot be of zero length.", "oldValue");
            // Matches using the supplied comparison.
            int index = original.IndexOf(oldValue, comparisonType);

            StringBuilder output = new StringBuilder(original.Length + 100);

            while (index >= 0)
            {
                output.Append(original, startIndex, index - startIndex);
                output.Append(newValue);
                // The search resumes after the replaced match, so text inserted by newValue is
                // never searched again.
                startIndex = index + oldValue.Length;

                index = original.IndexOf(oldValue, startIndex, comparisonType);
            }

            // Appends whatever remains after the last match; if nothing matched, this is the whole
            // original.
            output.Append(original, startIndex, original.Length - startIndex);

            return output.ToString();
        }

        /// <summary>
        /// Enclouses string in quotes
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Quote(this string str)
        {
            return Quote(str, '\"');
        }

        /// <summary>
        /// Enclouses string in <paramref name="quoteChar"/> character
        /// </summary>
        /// <param name="str"></param>
        /// <param name="quoteChar"></param>
        /// <returns></returns>
        public static string Quote(this string str, char quoteChar)
        {
            // A null str gives just the two quote characters, because concatenation treats null as
            // empty.
            return quoteChar + str + quoteChar;
        }
    }
}
