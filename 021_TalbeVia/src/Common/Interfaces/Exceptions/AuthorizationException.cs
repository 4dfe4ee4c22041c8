using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Ошибка авторизации (пользователь опознан, но сессия не может быть открыта)
    /// </summary>
    [Serializable]
    public class AuthorizationException : LoggedException
    {
        public AuthorizationException(string message, ILog log)
            : base(message, log)
        {
        }

        protected AuthorizationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
