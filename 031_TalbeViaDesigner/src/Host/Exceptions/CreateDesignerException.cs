using System;
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using TalbeVia.CommonTypes;
namespace TalbeVia.Designer.Host.Exceptions
{
    /// <summary>
    /// Класс <tt>CreateDesignerException</tt> является исключением, 
    /// порожденным при ошибке при создании дизайнера
    /// <para>История: 2006-10-14 создание</para>
    /// <para>История: 2006-10-14 первоначальный ввод</para>
    /// </summary>
    class CreateDesignerException : LoggedException
    {
        /// <summary>
        /// Создает новый экземпляр класса <tt>CreateDesignerException</tt>.
        /// </summary>
        /// <param name="message">Описание причины исключения</param>
        public CreateDesignerException(string message, ILog log)
            : base(message, log) { }

        /// <summary>
        /// Создает новый экземпляр класса <tt>CreateDesignerException</tt>.
        /// </summary>
        /// <param name="errorSeverity">Серьезность ошибки</param>
        /// <param name="message">Описание причины исключения</param>
        public CreateDesignerException(ErrorSeverity errorSeverity, string message, ILog log)
            : base(errorSeverity, message, log) { }

        /// <summary>
        /// Конструктор <tt>CreateDesignerException</tt>
        /// </summary>
        /// <param name="message">Сообщение ошибки</param>
        /// <param name="innerException">Внутреннее исключение</param>
        public CreateDesignerException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        /// <summary>
        /// Конструктор <see cref="CreateDesignerException"/>
        /// </summary>
        /// <param name="innerExceptionType">Тип внутреннего исключения</param>
        public CreateDesignerException(ILog log, string message, Type innerExceptionType)
            : base(log, message, innerExceptionType) { }

        /// <summary>
        /// Создает новый экземпляр класса <tt>CreateDesignerException</tt>
        /// </summary>
        /// <param name="info">Данные сериализации</param>
        /// <param name="context">Контекст сериализации</param>
        protected CreateDesignerException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }
    }

}
