/*
 * Signals a document-server protocol mismatch; each of the three constructors passes its log,
 * message or format string with arguments, and optional inner exception unchanged to
 * DocumentServerProviderException.
 */
using log4net;

namespace TalbeVia.DocumentServer.Client.Exception
{
    /// <summary>
    /// Исключение, возникающее при несоответствии протокола
    /// </summary>
    public class ProtocolException : DocumentServerProviderException
    {
        public ProtocolException(ILog  log, string format, params object[] prms) : base(log, format, prms) { }
        public ProtocolException(string msg, ILog log) : base(msg, log) { }
        public ProtocolException(string msg, System.Exception innerException, ILog log) : base(msg, innerException, log) { }
    }
}
