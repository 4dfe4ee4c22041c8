/*
 * Static readers for regular attributes. Each method forwards the name to the matching typed
 * getter of the given IAttributeCollection and returns its result, adding no checks, defaults or
 * conversions of its own.
 */
namespace TalbeVia.BusinessObjects
{
	using System;
	using Interfaces;

	/// <summary>
	/// Чтение обычных (хранимых в строке объекта) атрибутов бизнес-объекта.
	/// </summary>
	public static class BusinessObjectRegularAttributeKeeper
	{
		public static string GetString(IAttributeCollection attributes, string name)
		{
			return attributes.GetString(name);
		}

		public static int GetInt(IAttributeCollection attributes, string name)
		{
			return attributes.GetInt(name);
		}

		public static long GetLong(IAttributeCollection attributes, string name)
		{
			return attributes.GetLong(name);
		}

		public static DateTime GetDateTime(IAttributeCollection attributes, string name)
		{
			return attributes.GetDateTime(name);
		}
	}
}
