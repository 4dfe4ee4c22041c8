namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Объект, предстваляющий файл.
	/// </summary>
	public interface IFile : IRegularBusinessObject, IStorableBusinessObject
	{
		/// <summary>Определяет расширение файла.</summary>
		string Extension { get; }

		/// <summary>Байтовые данные файла</summary>
		byte[] FileContent { get; set; }

		/// <summary>Имя файла</summary>
		string FileName { get; set; }

		/// <summary>Полное имя файла</summary>
		string FullName { get; }

		/// <summary>
		/// Несет ли данный файл какое-либо содержимое, загружено ли содержимое для данного файла.
		/// </summary>
		bool HasContent { get; }

		/// <summary>Сохраняет файл на диск.</summary>
		/// <param name="newFileName">Новое имя файла.</param>
		void Save(string newFileName);

		/// <summary>Сохраняет файл во временную папку. 
		/// Для сохранения используется слуайное имя файла, расширение исходное</summary>
		/// <returns>Полное имя временного файла</returns>
		string SaveAsTempFile();

        /// <summary>
        /// Удаление объекта с клиента и сервера
        /// </summary>
        void DeleteObject();

		/// <summary>
		/// Инициализация файла. Перегрузить в файле
		/// </summary>
		/// <param name="fullName">полное имя</param>
		void Initialize(string fullName);

		/// <summary>
		/// Коллекция версий документа
		/// </summary>
		IObjectList Versions { get; }
	}
}
