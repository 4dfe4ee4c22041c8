using System;
using System.Globalization;

// ReSharper disable CheckNamespace
namespace TalbeVia.CommonTypes.Utils
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Идентификаторы объектов - GUID. Числовой идентификатор N хранится в GUID как 64-битное
    /// число в первых восьми байтах (в порядке Guid.ToByteArray), остальные байты нулевые.
    /// </summary>
    public static class GuidHelper
    {
        /// <summary>
        /// Тип столбца идентификатора в таблицах данных
        /// </summary>
        public static Type GetIDType()
        {
            return typeof(Guid);
        }

        /// <summary>
        /// GUID из значения: GUID, строки GUID или числа, 16 байт; null и DBNull дают Guid.Empty
        /// </summary>
        public static Guid GetGuid(object value)
        {
            bool ok;
            return TryGetGuid(value, true, out ok);
        }

        public static Guid GetGuid(long value)
        {
            byte[] bytes = new byte[16];
            BitConverter.GetBytes(value).CopyTo(bytes, 0);
            return new Guid(bytes);
        }

        /// <summary>
        /// Пытается получить GUID из значения; при неверном значении бросает FormatException
        /// или (throwOnInvalidValue = false) возвращает Guid.Empty и result = false
        /// </summary>
        public static Guid TryGetGuid(object value, bool throwOnInvalidValue, out bool result)
        {
            result = true;
            if (value == null || value is DBNull)
            {
                return Guid.Empty;
            }

            if (value is Guid)
            {
                return (Guid)value;
            }

            if (value is CompoundKey)
            {
                return ((CompoundKey)value).GuidAt(0);
            }

            var bytes = value as byte[];
            if (bytes != null && bytes.Length == 16)
            {
                return new Guid(bytes);
            }

            var text = value as string;
            if (text != null)
            {
                Guid guid;
                long number;
                if (Guid.TryParse(text, out guid))
                {
                    return guid;
                }

                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    return GetGuid(number);
                }
            }
            else if (value is IConvertible)
            {
                try
                {
                    return GetGuid(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    if (throwOnInvalidValue)
                    {
                        throw new FormatException(string.Format("'{0}' is not an object identifier", value), ex);
                    }
                }
            }

            if (throwOnInvalidValue)
            {
                throw new FormatException(string.Format("'{0}' is not an object identifier", value));
            }

            result = false;
            return Guid.Empty;
        }

        /// <summary> Записывает 16 байт идентификатора (Guid.ToByteArray) в поток </summary>
        public static void WriteGuidToStream(System.IO.Stream stream, Guid value)
        {
            byte[] bytes = value.ToByteArray();
            stream.Write(bytes, 0, bytes.Length);
        }

        public static bool IsGuid(string value)
        {
            Guid guid;
            return Guid.TryParse(value, out guid);
        }

        /// <summary>
        /// Число, хранящееся в GUID; false, если GUID не хранит число
        /// </summary>
        public static bool TryGuidToLong(Guid value, out long result)
        {
            byte[] bytes = value.ToByteArray();
            result = BitConverter.ToInt64(bytes, 0);
            for (int i = 8; i < bytes.Length; i++)
            {
                if (bytes[i] != 0)
                {
                    result = 0;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Идентификатор как число: для GUID - первые восемь байт
        /// </summary>
        public static long ConvertToLong(object value)
        {
            if (value == null || value is DBNull)
            {
                return 0;
            }

            if (value is Guid || value is byte[] || value is string || value is CompoundKey)
            {
                return BitConverter.ToInt64(GetGuid(value).ToByteArray(), 0);
            }

            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public static int ConvertToInt(object value)
        {
            return checked((int)ConvertToLong(value));
        }

        public static decimal ConvertToDecimal(object value)
        {
            return ConvertToLong(value);
        }

        /// <summary>
        /// Десятичная запись числа идентификатора, заданного строкой GUID или числа
        /// </summary>
        public static string ConvertToBinHex(string value)
        {
            return ConvertToDecimal(value).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Запись идентификатора value для подстановки в значение атрибута name; идентификатор
        /// записывается одинаково для любого атрибута
        /// </summary>
        public static string ConvertToBinHex(string name, string value)
        {
            return ConvertToBinHex(value);
        }

        public static decimal ConvertStringToDecimal(string value)
        {
            return ConvertToDecimal(value);
        }

        /// <summary>
        /// Десятичная запись идентификатора; пустой идентификатор - пустая строка
        /// </summary>
        public static string GetStringValueFromGuid(object value)
        {
            Guid guid = GetGuid(value);
            return guid == Guid.Empty ? string.Empty : ConvertToDecimal(guid).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Идентификатор в виде, в котором он хранится в базе (RAW(16)): байты GUID шестнадцатеричными цифрами
        /// </summary>
        public static string GetSQLString(this object value)
        {
            return BitConverter.ToString(GetGuid(value).ToByteArray()).Replace("-", string.Empty);
        }

        /// <summary>
        /// Значение идентификатора для условий поиска и фильтров (число)
        /// </summary>
        public static object GetSearchValue(this object value)
        {
            return ConvertToDecimal(value);
        }

        /// <summary>
        /// Объект ещё не сохранён: пустой или отрицательный идентификатор
        /// </summary>
        public static bool IsNewObjectID(object value)
        {
            Guid guid = GetGuid(value);
            long number;
            return guid == Guid.Empty || (TryGuidToLong(guid, out number) && number < 0);
        }
    }
}
