/*
 * Describes the result of resolving a macro as one of four kinds: literal text, SQL text, a
 * parameter name or a value. Each static factory sets the kind and Text, and the private setters
 * leave these factories as the way to fill an instance from outside.
 */
using System;

namespace TalbeVia.Server.DataLayer.Interfaces
{
    public sealed class ResolvedMacro
    {
        public Object Value { get; private set; }
        public String Text { get; private set; }
        public ResolvedMacroType ResolvedMacroType { get; private set; }

        public static ResolvedMacro FromText(string text)
        {
            return new ResolvedMacro
            {
                Text = text,
                ResolvedMacroType = ResolvedMacroType.Text
            };
        }

        public static ResolvedMacro FromSql(string sql)
        {
            return new ResolvedMacro
            {
                Text = sql,
                ResolvedMacroType = ResolvedMacroType.SqlText
            };
        }
        public static ResolvedMacro FromParameter(string parameterName)
        {
            return new ResolvedMacro
            {
                Text = parameterName,
                ResolvedMacroType = ResolvedMacroType.Parameter
            };
        }
        /// <summary>
        /// Only this factory sets Value; the others leave it null. The fallback text is kept in
        /// Text beside the value.
        /// </summary>
        public static ResolvedMacro FromValue(Object value, string fallbackText)
        {
            return new ResolvedMacro
            {
                Value = value,
                ResolvedMacroType = ResolvedMacroType.Value,
                Text = fallbackText
            };
        }
    }
}
