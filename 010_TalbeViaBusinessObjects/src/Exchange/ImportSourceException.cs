using log4net;
using System;

namespace TalbeVia.BusinessObjects.Exchange
{
    /// <summary>
    /// Представляет ошибки, возникшие в результате разбора входных данных, на основании которых осуществляется процесс импорта.
    /// </summary>
    [Serializable]
    public sealed class ImportSourceException : ExchangeException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ImportSourceException"/> с заданными параметрами.
        /// </summary>
        /// <param name="log">Объект записи информации в журнал.</param>
        /// <param name="message">Сообщение об ошибке.</param>
        public ImportSourceException(ILog log, string message) : base(log, message) { }
        
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ImportSourceException"/> с заданными параметрами.
        /// </summary>
        /// <param name="log">Объект записи информации в журнал.</param>
        /// <param name="message">Сообщение об ошибке.</param>
        /// <param name="innerException">Исключение, вызвавшее текущее исключение.</param>
        public ImportSourceException(ILog log, string message, Exception innerException) : base(log, message, innerException) { }
    }
}
