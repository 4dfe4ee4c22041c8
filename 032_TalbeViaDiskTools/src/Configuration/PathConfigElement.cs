namespace TalbeVia.DiskTools.Configuration
{
	using System.Configuration;

	/// <summary>
	/// Конфигурация одного пути.
	/// </summary>
	public class PathConfigElement : ConfigurationElement
	{
		/// <summary>
		/// Папка.
		/// </summary>
		[ConfigurationProperty("folder", IsRequired = true)]
		public string Folder
		{
			get { return (string)this["folder"]; }
			set { base["folder"] = value; }
		}

		/// <summary>
		/// Маска имени.
		/// </summary>
		[ConfigurationProperty("mask", DefaultValue = "")]
		public string Mask
		{
			// The empty default mask is passed on unchanged to Directory.GetFiles.
			get { return (string)this["mask"]; }
			set { this["mask"] = value; }
		}

		/// <summary>
		/// Дней хранения.
		/// </summary>
		[ConfigurationProperty("keepDays", DefaultValue = 7)]
		public int KeepDays
		{
			// Defaults to seven days when the attribute is missing; a configured value of 0 or
			// less is rejected later in DiskCleaner.Configure.
			get { return (int)this["keepDays"]; }
			set { this["keepDays"] = value; }
		}

		/// <summary>
		/// Рекурсивная очистка.
		/// </summary>
		[ConfigurationProperty("recursive", DefaultValue = true)]
		public bool Recursive
		{
			get { return (bool)this["recursive"]; }
			set { this["recursive"] = value; }
		}

		/// <summary>
		/// Необходимо ли сохранять пустые директории.
		/// </summary>
		[ConfigurationProperty("keepEmptyDirectories", DefaultValue = true)]
		public bool KeepEmptyDirectories
		{
			// The default is true, so empty-folder removal must be switched on explicitly and also
			// needs recursive="true".
			get { return (bool)this["keepEmptyDirectories"]; }
			set { this["keepEmptyDirectories"] = value; }
		}
	}
}
