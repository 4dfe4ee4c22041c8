namespace TalbeVia.DiskTools.Configuration
{
	using System.Configuration;

	/// <summary>
	/// Корневой класс для доступа к конфигурации.
	/// </summary>
	public class DiskToolsSettings: ConfigurationSection
	{
		/// <summary>
		/// Конфигурация сервиса очистки памяти.
		/// </summary>
		[ConfigurationProperty("diskCleaner", IsDefaultCollection = false)]
		public DiskCleanerConfigElement DiskCleaner
		{
			get
			{
				// The cast returns the nested element the configuration system creates for the
				// "diskCleaner" tag; it matches ConfigurationConstants.DiskCleanerElementName.
				return (DiskCleanerConfigElement)this["diskCleaner"];
			}
		}
	}
}
