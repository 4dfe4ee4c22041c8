namespace TalbeVia.DiskTools.Configuration
{
	/// <summary>
	/// Константы конфигурации сервиса.
	/// </summary>
	public class ConfigurationConstants
	{
		/// <summary>
		/// Имя элемента корневой конфигурации.
		/// </summary>
		public const string DiskCleanerElementName = "diskCleaner";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string ScanPeriodPropertyName = "scanPeriod";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string PathsCollectionPropertyName = "paths";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string PropertyFolderName = "folder";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string PropertyMaskName = "mask";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string PropertyKeepDaysName = "keepDays";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string PropertyRecursiveName = "recursive";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string PropertyKeepEmptyDirectoriesName = "keepEmptyDirectories";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string AddPathItemName = "path";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string RemovePathItemName = "remove";
		/// <summary>
		/// Имя свойства конфигурации.
		/// </summary>
		public const string ClearCollectionItemName = "clear";
	}
}
