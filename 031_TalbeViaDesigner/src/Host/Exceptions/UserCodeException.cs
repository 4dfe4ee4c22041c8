using System;
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using TalbeVia.CommonTypes;
namespace TalbeVia.Designer.Host.Exceptions
{
    /// <summary>
    /// Класс <tt>UserCodeException</tt> является исключением, 
    /// порожденным в результате внесения изменений в код
    /// дизайнера.
    /// <para>История: 2006-11-24 создание</para>
    /// <para>История: 2006-11-24 первоначальный ввод</para>
    /// </summary>
    public class UserCodeException : LoggedException
    {
        /// <summary>
        /// Создает новый экземпляр класса <tt>UserCodeException</tt>.
        /// </summary>
        /// <param name="message">Описание причины исключения</param>
        public UserCodeException(string message)
            : this(message, _log)
        {
        }

        /// <summary>
        /// Создает новый экземпляр класса <tt>UserCodeException</tt>.
        /// </summary>
        /// <param name="message">Описание причины исключения</param>
        public UserCodeException(string message, ILog log)
            : base(message, log) { }

        /// <summary>
        /// Создает новый экземпляр класса <tt>UserCodeException</tt>.
        /// </summary>
        /// <param name="errorSeverity">Серьезность ошибки</param>
        /// <param name="message">Описание причины исключения</param>
        public UserCodeException(ErrorSeverity errorSeverity, 
            string message, ILog log)
            : base(errorSeverity, message, log) { }

        /// <summary>
        /// Конструктор <tt>UserCodeException</tt>
        /// </summary>
        /// <param name="message">Сообщение ошибки</param>
        /// <param name="innerException">Внутреннее исключение</param>
        public UserCodeException(string message,
            Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        /// <summary>
        /// Конструктор <see cref="UserCodeException"/>
        /// </summary>
        /// <param name="innerExceptionType">Тип внутреннего исключения</param>
        public UserCodeException(ILog log,
            string message, Type innerExceptionType)
            : base(log, message, innerExceptionType) { }

        /// <summary>
        /// Создает новый экземпляр класса <tt>UserCodeException</tt>
        /// </summary>
        /// <param name="info">Данные сериализации</param>
        /// <param name="context">Контекст сериализации</param>
        protected UserCodeException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Field initializers run before any constructor body, so this logger is set before the
        /// one-argument constructor passes it down. Inside the static initializer the current
        /// method is the type initializer, so DeclaringType is UserCodeException and the logger is
        /// named after this class. Every UserCodeException built with only a message therefore logs
        /// through this one shared logger.
        /// </summary>
        private static ILog _log =
            LogManager.GetLogger(System.Reflection.MethodBase.
            GetCurrentMethod().DeclaringType);
    }
}
