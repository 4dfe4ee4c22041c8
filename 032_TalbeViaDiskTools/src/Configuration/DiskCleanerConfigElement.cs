namespace TalbeVia.DiskTools.Configuration
{
	using System;
	using System.Configuration;

	/// <summary>
	/// Конфигурация сервиса очистки дисковой памяти.
	/// </summary>
	public class DiskCleanerConfigElement : ConfigurationElement
	{
		/// <summary>
		/// Список путей, которые необходимо поддерживать в порядке.
		/// </summary>
		[ConfigurationProperty("paths", IsDefaultCollection = false)]
		[ConfigurationCollection(typeof(GenericConfigCollection<PathConfigElement>), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMap, AddItemName = "path", ClearItemsName = "clear", RemoveItemName = "remove")]
		public GenericConfigCollection<PathConfigElement> Paths
		{
			get { return (GenericConfigCollection<PathConfigElement>)this["paths"]; }
			set { this["paths"] = value; }
		}

		/// <summary>
		/// Временной промежуток между периодической очисткой.
		/// Строковое представление.
		/// </summary>
		[ConfigurationProperty("scanPeriod", IsDefaultCollection = false, DefaultValue = "1.0:0:0")]
		private string ScanPeriodInternal
		{
			get
			{
				return (string)this["scanPeriod"];
			}
			set
			{
				this["scanPeriod"] = value;
			}
		}
		
		/// <summary>
		/// Временной промежуток между периодической очисткой.
		/// </summary>
		public TimeSpan ScanPeriod 
		{
			get
			{
				string timeSpanStr = ScanPeriodInternal;
				// Uses TimeSpan format d.hh:mm:ss; the default "1.0:0:0" is one day. A malformed
				// value throws when this is read, not when the file is loaded.
				return TimeSpan.Parse(timeSpanStr);
			}
			set
			{
				// Writes back in the same format that Parse reads, so a value set here can be read
				// again.
				string timeSpanStr = value.ToString();
				ScanPeriodInternal = timeSpanStr;
			}
		}
	}
}
