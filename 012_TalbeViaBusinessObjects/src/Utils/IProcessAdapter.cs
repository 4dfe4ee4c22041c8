using System;

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Представляет интерфейс для взаимодействия с процессом.
    /// </summary>
    public interface IProcessAdapter : IDisposable
    {
        /// <summary>
        /// Возвращает файл, с которым работает процесс.
        /// </summary>
        IFileAdapter File { get; }

        /// <summary>
        /// Происходит, когда завершается процесс.
        /// </summary>
        event EventHandler Finished;

        /// <summary>
        /// Возвращает <see langword="true"/>, если процесс завершен.
        /// </summary>
        bool HasExited { get; }

        /// <summary>
        /// Возвращает идентификатор процесса.
        /// </summary>
        int ProcessID { get; }

        /// <summary>
        /// Возвращает имя исполняемого файла процесса.
        /// </summary>
        string ProcessName { get; }


        /// <summary>
        /// Запускает процесс и ждет готовности приложения.
        /// </summary>
        void Start();

        /// <summary>
        /// Делает окно процесса активным и отображает на переднем плане.
        /// </summary>
        void BringToFront();

        /// <summary>
        /// Reports whether the wrapped process counts as valid. The contract does not tie this
        /// property to HasExited or ProcessID, so callers should check IsValidProcess separately
        /// before they use ProcessID or call BringToFront, rather than assuming a running process
        /// is always valid.
        /// </summary>
        bool IsValidProcess { get; }
    }
}
