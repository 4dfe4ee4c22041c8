using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Преобразования значения по правилам CommonTools (как CommonUtils), записанные как расширения
	/// </summary>
	public static class ConvertExtensions
	{
		/// <summary>
		/// Строка как bool (CommonUtils.ConvertToBool); непреобразуемая строка дает false
		/// </summary>
		public static bool ConvertToBool(this string value)
		{
			return CommonUtils.ConvertToBool(value);
		}

		/// <summary>
		/// Строка как bool (CommonUtils.ConvertToBool); непреобразуемая строка дает defaultValue
		/// </summary>
		public static bool ConvertToBool(this string value, bool defaultValue)
		{
			return CommonUtils.ConvertToBool(value, defaultValue);
		}

		public static T ConvertTo<T>(this object value)
		{
			return CommonTools.ConvertTo<T>(value);
		}

		/// <summary> allowDefault = false: пустое значение - InvalidCastException (CommonTools.ConvertTo) </summary>
		public static T ConvertTo<T>(this object value, bool allowDefault) where T : struct
		{
			return CommonTools.ConvertTo<T>(value, allowDefault);
		}

		public static object ConvertTo(this object value, System.Type targetType)
		{
			return CommonTools.ConvertTo(value, targetType);
		}

		public static long ConvertToLong(this object value)
		{
			return CommonTools.ConvertToLong(value);
		}

		public static int ConvertToInt(this object value)
		{
			return CommonTools.ConvertTo<int>(value);
		}

		/// <summary>
		/// Приведение объекта целиком к T (как CommonUtils.Cast); null - InvalidCastException
		/// </summary>
		public static T Cast<T>(this object obj) where T : class
		{
			return CommonTools.Cast<T>(obj);
		}

		public static T Cast<T>(this object obj, bool allowNull) where T : class
		{
			return CommonTools.Cast<T>(obj, allowNull);
		}

		/// <summary>
		/// Для коллекций - то же, что Enumerable.Cast: без этого Cast(object) выше перехватил бы
		/// приведение элементов коллекции в коде этого пространства имён
		/// </summary>
		public static IEnumerable<TResult> Cast<TResult>(this ICollection source)
		{
			return Enumerable.Cast<TResult>(source);
		}

		public static System.Guid GetGuid(this object value)
		{
			return GuidHelper.GetGuid(value);
		}

		/// <summary> Пустой идентификатор (Guid.Empty) </summary>
		public static bool IsEmpty(this System.Guid value)
		{
			return value == System.Guid.Empty;
		}

		/// <summary> Ключ нового, ещё не сохранённого объекта (GuidHelper.IsNewObjectID) </summary>
		public static bool IsNewObjectID(this CompoundKey key)
		{
			return GuidHelper.IsNewObjectID(key);
		}

		public static bool IsNullValue(this object value)
		{
			return CommonTools.IsNullValue(value, ValueCompareOptions.ConvertDbNull);
		}

		public static bool IsNullValue(this object value, ValueCompareOptions options)
		{
			return CommonTools.IsNullValue(value, options);
		}
	}
}
