using System;

using log4net;

using TalbeVia.Common.Interfaces.Exceptions;

namespace Talbevia.Client.CommonTypes.Exceptions
{
    /// <summary>
    /// Ошибка соединения клиента с сервером; сообщение пишется в переданный лог.
    /// </summary>
    [Serializable]
    public class ConnectionException : LoggedException
    {
        public ConnectionException(string message, ILog log)
            : base(message, log)
        {
        }

        protected ConnectionException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }
    }

    /// <summary>
    /// Сервер не ответил: последняя ошибка связи передается как внутреннее исключение.
    /// </summary>
    [Serializable]
    public class CommunicationFaultException : ConnectionException
    {
        public CommunicationFaultException(Exception innerException, ILog log)
            : base("Ошибка связи с сервером", innerException, log)
        {
        }
    }

    /// <summary>
    /// Вызов требует открытой сессии, а сессия закрыта.
    /// </summary>
    [Serializable]
    public class ClosedSessionException : ConnectionException
    {
        public ClosedSessionException(ILog log)
            : base("Сессия не открыта", log)
        {
        }
    }

    /// <summary>
    /// Вызов требует открытого соединения с сервером, а соединение закрыто.
    /// </summary>
    [Serializable]
    public class ClosedConnectionException : ConnectionException
    {
        public ClosedConnectionException(ILog log)
            : base("Соединение с сервером не открыто", log)
        {
        }
    }
}
