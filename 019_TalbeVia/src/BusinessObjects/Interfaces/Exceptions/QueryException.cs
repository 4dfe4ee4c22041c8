using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.BusinessObjects.Interfaces.Exceptions
{
    /// <summary>
    /// Выбрасывается при возникновении ошибок при построении запроса к базе данных.
    /// </summary>
    [Serializable]
    public class QueryException : BusinessLayerException
    {
        /// <summary>
        /// Инициализует экземпляр нового <see cref="QueryException"/> класса.
        /// </summary>
        /// <param name="message">Сообщение об ошибке <see cref="Exception.Message"/>.</param>
        /// <param name="log">Журнал, в который необходимо записать описание ошибки. Не может быть null.</param>
        /// <value>Выбрасывается, если <paramref name="log"/> равно null.</value>
        public QueryException(string message, ILog log)
            : base(message, log)
        {
        }
        
        /// <summary>
        /// Создает экземпляр <see cref="QueryException"/>.
        /// </summary>
        /// <param name="log">Журнал, в который необходимо записать описание ошибки. Не может быть null.</param>
        /// <param name="format">Формат сообщения об ошибке <see cref="Exception.Message"/>.</param>
        /// <param name="args">Параметры для сообщения об ошибке <see cref="Exception.Message"/>.</param>
        public QueryException(ILog log, string format, params object[] args)
            : this(String.Format(format, args), log)
        {
        }
        /// <summary>
        /// Инициализует экземпляр нового <see cref="QueryException"/> класса.
        /// </summary>
        /// <param name="message">Сообщение об ошибке <see cref="Exception.Message"/>.</param>
        /// <param name="innerException">Внутреннее исключение <see cref="Exception.InnerException"/>.</param>
        /// <param name="log">Журнал, в который необходимо записать описание ошибки. Не может быть null.</param>
        /// <value>Выбрасывается, если <paramref name="log"/> равно null.</value>
        public QueryException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Инициализует экземпляр нового <see cref="QueryException"/> класса с сериализированных данных.
        /// </summary>
        /// <param name="info">Данные сериализации.</param>
        /// <param name="context">Контекст сериализации.</param>
        protected QueryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
