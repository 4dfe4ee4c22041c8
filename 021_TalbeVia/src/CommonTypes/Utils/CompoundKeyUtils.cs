/*
 * Turns lists of compound keys into text and back, using ',' between keys and '#' between the
 * subkeys of one key. The ToString overloads write each key's elements in order, and the list
 * overload joins them into one StringBuilder sized ahead of time. Parse walks the string one
 * comma-separated segment at a time, trims spaces with TrimSubstring and hands each non-empty
 * segment to ReadKey, which splits it on '#' into the string array that builds a CompoundKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

// ReSharper disable CheckNamespace
namespace TalbeVia.CommonTypes.Utils
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Вспомогательный класс для работы со сложными ключами
    /// </summary>
    public static class CompoundKeyUtils
    {
        /// <summary>
        /// Parse splits on these same two characters, so changing either one affects both writing
        /// and reading.
        /// </summary>
        public const char CompoundKeysSeparator = ',';
        public const char SubkeySeparator = '#';

        /// <summary>
        /// Грубый размер одного простого ключа, составляющего сложный (в символах)
        /// </summary>
        public const int SingleKeySize = 39;

        /// <summary>
        /// Записывает сложный ключ в StringBuilder
        /// </summary>
        /// <param name="key"></param>
        /// <param name="sb"></param>
        public static void ToString(CompoundKey key, StringBuilder sb)
        {
            // A null key writes nothing, so the caller's StringBuilder is left unchanged.
            if (key == null)
            {
                return;
            }

            for (int i = 0; i < key.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append(SubkeySeparator);
                }

                sb.Append(key.At(i));
            }
        }


        /// <summary>
        /// Записывает сложный ключ в StringBuilder, учитывая заданные формат и провайдер форматирования
        /// </summary>
        /// <param name="key"></param>
        /// <param name="sb"></param>
        /// <param name="format"></param>
        /// <param name="formatProvider"></param>
        public static void ToString(CompoundKey key, StringBuilder sb, string format, IFormatProvider formatProvider)
        {
            if (key == null)
            {
                return;
            }

            for (int i = 0; i < key.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append(SubkeySeparator);
                }

                // The format string is compared exactly, so "G" writes hyphenated GUIDs, "g"
                // writes 32 digits with no hyphens, and any other value, null included, takes the
                // general branch.
                if (format == "G")
                {
                    // записать GUID с дефисами
                    sb.Append(key.GuidAt(i).ToString("D", formatProvider));
                }
                else if (format == "g")
                {
                    // записать GUID, используя нижний регистр без дефисов
                    sb.Append(key.GuidAt(i).ToString("N", formatProvider));
                }
                else
                {
                    // обработка для стандартных типов и общего случая
                    sb.Append(key.At(i).ToString("", formatProvider));
                }
            }
        }

        /// <summary>
        /// Возвращает сериализованное сложных ключей.
        /// Сломанные ключи игнорируются.
        /// Окончательный ключ может быть неактуален.
        /// </summary>
        /// <param name="keys"></param>
        public static string ToString(IList<CompoundKey> keys)
        {
            if (keys == null)
            {
                return string.Empty;
            }

            // The capacity is an estimate: one character per key for the separators, plus 39 for
            // each subkey. For example, two keys of two subkeys each give 2 + 4*39 = 158.
            int capacity = keys.Count;

            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i] != null)
                {
                    capacity += keys[i].Length*SingleKeySize;
                }
            }

            StringBuilder sb = new StringBuilder(capacity);

            for (int i = 0; i < keys.Count; i++)
            {
                // A null entry still gets its comma but writes nothing, so [k1, null, k2] becomes
                // "k1,,k2". Parse skips that empty slot, so the null does not come back.
                if (i != 0)
                {
                    sb.Append(CompoundKeysSeparator);
                }

                ToString(keys[i], sb);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Разбирает последовательность комбинированных ключей, записанных в строку в виде s-val1#s-val2[#...][,s-val1[#s-val2[#...]]][,...]
        /// </summary>
        /// <param name="source"></param>
        public static IList<CompoundKey> Parse( string source)
        {
            List<CompoundKey> keys = new List<CompoundKey>();

            // Null and empty input both give an empty list rather than null.
            if (string.IsNullOrEmpty(source))
            {
                return keys;
            }

            int startIndex = 0;

            while (startIndex < source.Length)
            {
                int endIndex;
                bool isLastKey = false;
                int nextCommaIndex = source.IndexOf(CompoundKeysSeparator, startIndex);

                // With no further comma, this segment runs to the end of the string and the loop
                // ends after it.
                if (nextCommaIndex < 0)
                {
                    endIndex = source.Length - 1;
                    isLastKey = true;
                }
                else
                {
                    endIndex = nextCommaIndex - 1;
                }

                TrimSubstring(source, ref startIndex, ref endIndex);

                // Two commas in a row leave endIndex below startIndex, so no key is read. For
                // example, " a # b ,, c" gives two keys, [a, b] and [c].
                if (startIndex <= endIndex)
                {
                    CompoundKey newKey = ReadKey(source, startIndex, endIndex);

                    if (newKey != null)
                    {
                        keys.Add(newKey);
                    }
                }

                if (isLastKey)
                {
                    break;
                }

                startIndex = nextCommaIndex + 1;
            }

            return keys;
        }

        /// <summary>
        /// Удаляет из подстроки окружающие её пробелы
        /// </summary>
        /// <param name="source"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        private static void TrimSubstring(string source, ref int startIndex, ref int endIndex)
        {
            while ((startIndex < endIndex) && (source[startIndex] == ' '))
            {
                startIndex++;
            }

            // Both loops stop once the indexes meet, so the range never inverts and a single
            // remaining character is kept even if it is a space. An empty range (start past end)
            // is left unchanged. Only the space character is trimmed.
            while (endIndex > startIndex && (source[endIndex] == ' '))
            {
                endIndex--;
            }
        }

        private static CompoundKey ReadKey(string source, int startIndex, int endIndex)
        {
            List<string> result = new List<string>();

            while (startIndex <= endIndex)
            {
                int nextDelimiterIndex = source.IndexOf(SubkeySeparator, startIndex);
                bool isLastSubkey = false;
                int endSubkeyIndex;

                // A '#' found beyond endIndex belongs to a later key, so the subkey is cut off at
                // the end of this key's range.
                if (nextDelimiterIndex < 0 || nextDelimiterIndex > endIndex)
                {
                    endSubkeyIndex = endIndex;
                    isLastSubkey = true;
                }
                else
                {
                    endSubkeyIndex = nextDelimiterIndex - 1;
                }

                TrimSubstring(source, ref startIndex, ref endSubkeyIndex);

                // When two '#' are adjacent the range is empty, and Substring with length zero
                // adds an empty subkey. So "a##b" gives three subkeys.
                string subkey = source.Substring(startIndex, endSubkeyIndex - startIndex + 1);
                result.Add(subkey);

                if (isLastSubkey)
                {
                    break;
                }

                // After a trailing '#', as in "a#", startIndex moves past endIndex and the loop
                // ends. The key has just the one subkey "a", with no empty subkey after it.
                startIndex = nextDelimiterIndex + 1;
            }

            if (result.Count == 0)
            {
                return null;
            }

            return new CompoundKey(result.ToArray());
        }
    }
}
