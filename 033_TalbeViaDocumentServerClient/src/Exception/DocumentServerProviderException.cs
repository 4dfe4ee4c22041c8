/*
 * Exception for the document server client that writes its message to the given log as an error at
 * construction, so creating it is enough to log it.
 */
using log4net;

namespace TalbeVia.DocumentServer.Client.Exception
{
    /// <summary>
    /// Базовое исключение клиента сервера документов; пишется в журнал при создании
    /// </summary>
    public class DocumentServerProviderException : System.Exception
    {
        /// <summary>
        /// The message is built by string.Format from format and prms before it is logged, so the
        /// placeholders in format must match prms.
        /// </summary>
        public DocumentServerProviderException(ILog log, string format, params object[] prms)
            : this(string.Format(format, prms), log) { }

        public DocumentServerProviderException(string msg, ILog log) : base(msg)
        {
            log.Error(msg);
        }

        public DocumentServerProviderException(string msg, System.Exception innerException, ILog log) : base(msg, innerException)
        {
            // The inner exception is logged together with the message.
            log.Error(msg, innerException);
        }
    }
}
