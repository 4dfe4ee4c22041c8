using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Исключение, которое при создании записывает своё сообщение в переданный лог
    /// (с уровнем ErrorSeverity; по умолчанию - Error).
    /// </summary>
    [Serializable]
    public class LoggedException : Exception
    {
        public LoggedException(string message, ILog log)
            : this(ErrorSeverity.Error, message, log)
        {
        }

        public LoggedException(ErrorSeverity errorSeverity, string message, ILog log)
            : base(message)
        {
            Write(log, errorSeverity);
        }

        public LoggedException(string message, Exception innerException, ILog log)
            : base(message, innerException)
        {
            Write(log, ErrorSeverity.Error);
        }

        public LoggedException(ILog log, string format, params object[] args)
            : this(string.Format(format, args), log)
        {
        }

        /// <param name="log">Лог объект для записи ошибки</param>
        /// <param name="message">Сообщение</param>
        /// <param name="innerExceptionType">Тип внутреннего исключения, создаваемого с тем же сообщением</param>
        public LoggedException(ILog log, string message, Type innerExceptionType)
            : this(message, (Exception)Activator.CreateInstance(innerExceptionType, message), log)
        {
        }

        protected LoggedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private string _messagePrefix;

        /// <summary>
        /// Текст, который ставится перед сообщением (например, имя метода, где перехвачена ошибка)
        /// </summary>
        public void SetMessagePrefix(string prefix)
        {
            _messagePrefix = prefix;
        }

        public override string Message
        {
            get { return _messagePrefix + base.Message; }
        }

        private void Write(ILog log, ErrorSeverity errorSeverity)
        {
            if (log == null)
            {
                return;
            }

            switch (errorSeverity)
            {
                case ErrorSeverity.Info:
                    log.Info(Message, InnerException);
                    break;
                case ErrorSeverity.Fatal:
                    log.Fatal(Message, InnerException);
                    break;
                default:
                    log.Error(Message, InnerException);
                    break;
            }
        }
    }
}
