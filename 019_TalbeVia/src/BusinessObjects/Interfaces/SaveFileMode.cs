namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Режим переноса файлов документа в другой документ.
	/// </summary>
	public enum SaveFileMode
	{
		/// <summary>
		/// Файлы не переносятся.
		/// </summary>
		None,
		/// <summary>
		/// Файлы не импортируются.
		/// </summary>
		doNoImportFiles,
		/// <summary>
		/// Файлы копируются.
		/// </summary>
		doCopyFiles,
		/// <summary>
		/// Создаются новые файлы.
		/// </summary>
		doCreateNewFiles,
		/// <summary>
		/// Создаются новые версии файлов.
		/// </summary>
		doCreateNewVersions
	}
}
