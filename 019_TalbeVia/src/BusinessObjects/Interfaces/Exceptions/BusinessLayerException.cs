using System;
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.BusinessObjects.Interfaces.Exceptions
{
    /// <summary>
    /// Базовый класс для исключений в бизнес-логике. От него наследуются все исключения, возникающие в классах бизнес-логики.
    /// </summary>
    [Serializable]
    public class BusinessLayerException : LoggedException
    {
        /// <summary>
        /// Инициализует экземпляр нового <see cref="BusinessLayerException"/>.
        /// </summary>
        /// <param name="message">Сообщение об ошибке <see cref="Exception.Message"/>.</param>
        /// <param name="log">Журнал, в который необходимо записать описание ошибки. Не может быть null.</param>
        /// <value>Выбрасывается, если <paramref name="log"/> равно null.</value>
        public BusinessLayerException(string message, ILog log)
            : base(message, log)
        {
        }

        /// <summary>
        /// Создает экземпляр <see cref="BusinessLayerException"/>.
        /// </summary>
        /// <param name="log">Журнал, в который необходимо записать описание ошибки. Не может быть null.</param>
        /// <param name="format">Формат сообщения об ошибке <see cref="Exception.Message"/>.</param>
        /// <param name="args">Параметры для сообщения об ошибке <see cref="Exception.Message"/>.</param>
        public BusinessLayerException(ILog log, string format, params object[] args)
            : this(String.Format(format, args), log)
        {
        }
        /// <summary>
        /// Инициализует экземпляр нового <see cref="BusinessLayerException"/>.
        /// </summary>
        /// <param name="message">Сообщение об ошибке <see cref="Exception.Message"/>.</param>
        /// <param name="innerException">Внутреннее исключение <see cref="Exception.InnerException"/>.</param>
        /// <param name="log">Журнал, в который необходимо записать описание ошибки. Не может быть null.</param>
        /// <value>Выбрасывается, если <paramref name="log"/> равно null.</value>
        public BusinessLayerException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Типы иконок для сообщения об ошибке.
        /// </summary>
        public enum IconTypes
        {
            /// <summary>
            /// Ошибка.
            /// </summary>
            Error,

            /// <summary>
            /// Предупреждение.
            /// </summary>
            Warning,

            /// <summary>
            /// Вопрос.
            /// </summary>
            Question
        }

        /// <summary>
        /// Иконка, с которой отображается сообщение об ошибке.
        /// </summary>
        public IconTypes IconType { get; set; }

        /// <summary>
        /// Инициализует экземпляр нового <see cref="BusinessLayerException"/> с сериализированных данных.
        /// </summary>
        /// <param name="info">Данные сериализации.</param>
        /// <param name="context">Контекст сериализации.</param>
        protected BusinessLayerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
