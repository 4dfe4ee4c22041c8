using TalbeVia.CommonTypes.Utils;

namespace System
{
    /// <summary>
    /// Log descriptions of arrays. The text is built only when the logger converts the result to a
    /// string, so there is no cost when logging is disabled.
    /// </summary>
    public static class ArrayLogExtensions
    {
        /// <summary>
        /// Items of a reference-type array, as <see cref="StringExtensions.GetText{T}"/> gives them.
        /// </summary>
        public static object LogClassArray<T>(this T[] values) where T : class
        {
            return Delayed.ToString(() => values.GetText());
        }

        /// <summary>
        /// Items of a value-type array delimited by space.
        /// </summary>
        public static object LogStructArray<T>(this T[] values) where T : struct
        {
            return Delayed.ToString(() => values.GetArrayText());
        }

        /// <summary>
        /// Short description: arrays of up to three items are shown in full, longer ones only by
        /// their length, e.g. "{20 items}".
        /// </summary>
        public static object LogShort<T>(this T[] values) where T : class
        {
            return Delayed.ToString(() => values != null && values.Length > 3
                ? (object)("{" + values.Length + " items}")
                : values.GetText());
        }
    }
}
