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
        /// Значение идентификатора для условий поиска и фильтров (число)
        /// </summary>
        public static object GetSearchValue(object value)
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
