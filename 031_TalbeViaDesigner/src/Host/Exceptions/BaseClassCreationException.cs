using System;
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using TalbeVia.CommonTypes;
namespace TalbeVia.Designer.Host.Exceptions
{
    /// <summary>
    /// Класс <tt>BaseClassCreationException</tt> является исключением, 
    /// порожденным в результате невозможности создать базовый класс ресурса
    /// при создании дизайнера.
    /// <para>История: 2006-10-14 создание</para>
    /// <para>История: 2006-10-14 первоначальный ввод</para>
    /// </summary>
    public class BaseClassCreationException : LoggedException
    {
        /// <summary>
        /// Создает новый экземпляр класса <tt>BaseClassCreationException</tt>.
        /// </summary>
        /// <param name="message">Описание причины исключения</param>
        public BaseClassCreationException(string message, ILog log)
            : base(message, log) { }

        /// <summary>
        /// Создает новый экземпляр класса <tt>BaseClassCreationException</tt>.
        /// </summary>
        /// <param name="errorSeverity">Серьезность ошибки</param>
        /// <param name="message">Описание причины исключения</param>
        public BaseClassCreationException(ErrorSeverity errorSeverity, string message, ILog log)
            : base(errorSeverity, message, log) { }

        /// <summary>
        /// Конструктор <tt>BaseClassCreationException</tt>
        /// </summary>
        /// <param name="message">Сообщение ошибки</param>
        /// <param name="innerException">Внутреннее исключение</param>
        public BaseClassCreationException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        /// <summary>
        /// Конструктор <see cref="BaseClassCreationException"/>
        /// </summary>
        /// <param name="innerExceptionType">Тип внутреннего исключения</param>
        public BaseClassCreationException(ILog log, string message, Type innerExceptionType)
            : base(log, message, innerExceptionType) { }

        /// <summary>
        /// Создает новый экземпляр класса <tt>BaseClassCreationException</tt>
        /// </summary>
        /// <param name="info">Данные сериализации</param>
        /// <param name="context">Контекст сериализации</param>
        protected BaseClassCreationException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }
    }
}
