using System;
using System.Threading;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Files
{
    /// <summary>
    /// Loads files from the server, either synchronously or through a callback.
    /// </summary>
    public interface IServerDataSource
    {
        /// <summary>
        /// Загружает файл с сервера
        /// </summary>
        /// <param name="fileName">Путь файла в БД (без “\\”.)</param>
        /// <param name="sync">Синхронизировать или нет</param>
        /// <param name="callback">Функция обратного вызова для вызова после загрузки целиком</param>
        void LoadFile(string fileName, bool sync, VoidCallback callback);

        /// <summary>
        /// Обертка с таймаутом для WaitHandle.WaitOne, если таймаут истекает кидает исключение
        /// </summary>       
        bool WaitHandle(WaitHandle handle, TimeSpan timeout);
    }
}
