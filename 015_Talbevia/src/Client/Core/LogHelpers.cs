/*
 * Wraps dictionaries, sequences and strings in objects whose log text is built only when ToString
 * is called on them. Null input returns "[]" at once, as do an empty dictionary or string.
 * Otherwise a Delayed holds a delegate that formats at most five items or shortens long text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TalbeVia.Client.Core
{
    static class LogHelpers
    {
        public static object ToLog<TK, TE>(this IDictionary<TK, TE> collection)
        {
            if (collection == null || collection.Count == 0)
                return "[]";

            // The lambda holds the dictionary reference, so the keys logged are those present when
            // the text is built, not when ToLog was called.
            return new Delayed(() => ToString(collection));
        }

        public static object ToLog<TK>(this IEnumerable<TK> collection)
        {
            if (collection == null)
                return "[]";

            return new Delayed(() => ToString(collection));
        }

        public static object ToLog(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return "[]";

            return new Delayed(() => ToLogString(text));
        }

        /// <summary>
        /// Text under 64 characters is bracketed whole; longer text shows its length plus the first
        /// and last 27 characters, so a 100-character string becomes "{100|" + 27 chars + "..." +
        /// 27 chars + "}".
        /// </summary>
        static string ToLogString(string text)
        {
            if (text.Length < 64)
                return "[" + text + ']';

            var items = new StringBuilder(256);
            int len = text.Length;
            int head = 27;
            items.Append('{');
            items.Append(len);
            items.Append('|');
            items.Append(text, 0, head);
            items.Append("...");
            items.Append(text, text.Length - head, head);
            items.Append('}');
            return items.ToString();
        }

        static string ToString<TK, TE>(IDictionary<TK, TE> collection)
        {
            if (collection == null)
                return "[]";

            var items = new StringBuilder(255);
            items.Append('[');

            int i = 0;
            // Only keys are written, not values.
            foreach (var item in collection.Keys)
            {
                if (i != 0)
                    items.Append(',');

                // i counts items before the limit check, so with seven items the result is
                // "[a,b,c,d,e,...]": the sixth gets a comma and then "..." instead of its value.
                if (++i > MAX_ITEMS)
                {
                    items.Append("...");
                    break;
                }
                items.Append(item);
            }
            items.Append(']');
            return items.ToString();
        }

        public static string ToString<TK>(IEnumerable<TK> collection)
        {
            if (collection == null)
                return "[]";

            var items = new StringBuilder(255);
            items.Append('[');

            int i = 0;
            foreach (var item in collection)
            {
                if (i != 0)
                    items.Append(',');

                if (++i > MAX_ITEMS)
                {
                    items.Append("...");
                    break;
                }
                items.Append(item);
            }
            items.Append(']');
            return items.ToString();
        }

        const int MAX_ITEMS = 5;

        internal class Delayed
        {
            readonly Func<string> _action;
            public Delayed(Func<string> action)
            {
                _action = action;
            }

            public override string ToString()
            {
                // Any exception from the formatting delegate becomes "[error]", so producing log
                // text does not throw.
                try
                {
                    return _action();
                }
                catch (Exception)
                {
                    return "[error]";
                }
            }
        }
    }
}
