using System;
using System.Collections.Generic;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Определяет контроллер установленного сканера.
    /// </summary>
    public interface IScanner : IDisposable
    {
        /// <summary>
        /// Состояние сканера
        /// </summary>
        ScanerState State { get; }
        
        /// <summary>
        /// Производит пакетное сканирование
        /// </summary>
        /// <param name="maxPages">максимальное количество считываемых страниц
        /// если null, то не ограничивается</param>
        /// <param name="stopOnEmpty">завершить считывание, когда лоток для подачи документов пуст</param>
        /// <returns>Список отсканированных страниц</returns>
        List<IImageHandle> ScanPacket(int? maxPages, bool stopOnEmpty);

        /// <summary>
        /// Сканирует страницы
        /// </summary>
        /// <returns></returns>
        IImageHandle ScanPages(int? maxPages);

        /// <summary>
        /// Выбирает источник сканирования.
        /// </summary>
        bool SelectSource();

        /// <summary>
        /// Имя источника сканирования.
        /// </summary>
        string SourceName { get; }

        /// <summary>
        /// проверка наличия установленного драйвера
        /// </summary>
        /// <returns></returns>
        bool CheckTwain();
    }
}
