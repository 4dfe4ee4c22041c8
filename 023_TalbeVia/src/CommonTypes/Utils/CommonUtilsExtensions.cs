using System;
using System.Reflection;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Методы <see cref="CommonUtils"/> в форме расширений.
	/// </summary>
	public static class CommonUtilsExtensions
	{
		/// <summary> Сравнение значений, как <see cref="CommonUtils.ObjectsEqual"/> </summary>
		public static bool ObjectsEqual(this object x, object y)
		{
			return CommonUtils.ObjectsEqual(x, y);
		}

		/// <summary> Дата в текстовом виде, как <see cref="CommonUtils.DateToString"/> </summary>
		public static string DateToString(this DateTime value)
		{
			return CommonUtils.DateToString(value);
		}

		/// <summary> Дата и время в текстовом виде, как <see cref="CommonUtils.DateTimeToString"/> </summary>
		public static string DateTimeToString(this DateTime value)
		{
			return CommonUtils.DateTimeToString(value);
		}

		/// <summary> Версия сборки, как <see cref="CommonUtils.GetAssemblyVersion"/> </summary>
		public static Version GetAssemblyVersion(this Assembly assembly)
		{
			return CommonUtils.GetAssemblyVersion(assembly);
		}
	}
}
