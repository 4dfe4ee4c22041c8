/*
 * Holds configuration elements of one type, creating each one through reflection and using the
 * element object itself as its key.
 */
namespace TalbeVia.DiskTools.Configuration
{
	using System;
	using System.Configuration;

	/// <summary>
	/// Обобщённая коллекция элементов конфигурации.
	/// </summary>
	public class GenericConfigCollection<TElement> : ConfigurationElementCollection
		where TElement : ConfigurationElement
	{
		protected override ConfigurationElement CreateNewElement()
		{
			// TElement needs a public parameterless constructor; otherwise ctor is null here.
			var ctor = typeof(TElement).GetConstructor(new System.Type[] { });
			return (ConfigurationElement)ctor.Invoke(null);
		}
		protected override object GetElementKey(ConfigurationElement element)
		{
			return element;
		}
	}
}
