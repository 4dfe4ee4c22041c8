using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Исключение, логирующее ошибку в переданный лог-объект
    /// </summary>
    [Serializable]
    public class LoggedArgumentException : ValidationException
    {
        /// <summary>
        /// Empty rather than null when a constructor without paramName is used.
        /// </summary>
        private readonly string _paramName = String.Empty;

        /// <summary>
        /// Ошибка с сообщением и указанным логом
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="log">Лог объект для записи ошибки</param>
        public LoggedArgumentException(string message, ILog log)
            : base(message, log)
        {
        }

        /// <summary>
        /// Ошибка с сообщением и указанным именем параметра
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="paramName">Имя параметра</param>
        /// <param name="log">Лог объект для записи ошибки</param>
        public LoggedArgumentException(string message, string paramName, ILog log)
            : base(message, log)
        {
            // Stored as given, so a null paramName makes ParamName return null.
            _paramName = paramName;
        }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public string ParamName
        {
            // Not written by the serialization constructor, so after deserialization this holds
            // String.Empty.
            get { return _paramName; }
        }


        /// <param name="log">Лог объект для записи ошибки</param>
        /// <param name="format">Формат сообщения об ошибке</param>
        /// <param name="args">Аргументы формата введения</param>
        public LoggedArgumentException(ILog log, string format, params object[] args)
            : base(String.Format(format, args), log)
        {
        }

        /// <param name="log">Лог объект для записи ошибки</param>
        /// <param name="innerException">Исключение-источник</param>
        /// <param name="message">Сообщение об ошибке</param>
        public LoggedArgumentException(ILog log, Exception innerException, string message)
            : base(message, innerException, log)
        {
        }

        #region Сериализация
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LoggedArgumentException"/> с сериализированными данными.
        /// </summary>
        /// <param name="info">
        /// Объект <see cref="SerializationInfo"/>, который содержит сериализированный объект данные об объекте исключения.
        /// </param>
        /// <param name="context">
        /// Объект <see cref="StreamingContext"/>, который содержит контекстную информацию об источнике или предназначении.
        /// </param>
        protected LoggedArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
