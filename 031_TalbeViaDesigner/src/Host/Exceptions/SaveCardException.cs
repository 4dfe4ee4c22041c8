using System;
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using TalbeVia.CommonTypes;
namespace TalbeVia.Designer.Host.Exceptions
{
    /// <summary>
    /// Класс <tt>SaveCardException</tt> является исключением, 
    /// порожденным при попытке сохранить альтернативную карточку
    /// с неправильно заполненными полями
    /// <para>История: 2006-10-14 создание</para>
    /// <para>История: 2006-10-14 первоначальный ввод</para>
    /// </summary>
    class SaveCardException :  LoggedException
    {
        /// <summary>
        /// Создает новый экземпляр класса <tt>SaveCardException</tt>.
        /// </summary>
        /// <param name="message">Описание причины исключения</param>
        public SaveCardException(string message, ILog log)
            : base(message, log) { }

        /// <summary>
        /// Создает новый экземпляр класса <tt>SaveCardException</tt>.
        /// </summary>
        /// <param name="errorSeverity">Серьезность ошибки</param>
        /// <param name="message">Описание причины исключения</param>
        public SaveCardException(ErrorSeverity errorSeverity, string message, ILog log)
            : base(errorSeverity, message, log) { }

        /// <summary>
        /// Конструктор <tt>SaveCardException</tt>
        /// </summary>
        /// <param name="message">Сообщение ошибки</param>
        /// <param name="innerException">Внутреннее исключение</param>
        public SaveCardException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Конструктор <see cref="SaveCardException"/>
        /// </summary>
        /// <param name="innerExceptionType">Тип внутреннего исключения</param>
        public SaveCardException(ILog log, string message, Type innerExceptionType)
            : base(log, message, innerExceptionType) { }

        /// <summary>
        /// Создает новый экземпляр класса <tt>SaveCardException</tt>
        /// </summary>
        /// <param name="info">Данные сериализации</param>
        /// <param name="context">Контекст сериализации</param>
        protected SaveCardException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }
    }
}
