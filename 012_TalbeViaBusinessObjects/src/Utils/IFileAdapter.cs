namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Представляет интерфейс для работы с файлом.
    /// </summary>
    public interface IFileAdapter
    {
        /// <summary>
        /// Возвращает абсолютный путь к файлу.
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Указывает, изменялся ли файл.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Указывает, открыт ли файл другим процессом.
        /// </summary>
        bool IsOpenedByAnotherProcess { get; }
     
        /// <summary>
        /// Вызывается перед открытие файла.
        /// </summary>
        void OnBeforeOpen();
    }
}
