/*
 * Declares a catchable OfflineException subtype with no members beyond constructors. Each overload
 * forwards its arguments unchanged to the base constructor of the same shape, so message building
 * and any use of the logger happen in OfflineException.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Client.Offline.Exceptions
{
    [Serializable]
    public class DownloadFileException : OfflineException
    {
        public DownloadFileException(string message, ILog log)
            : base(message, log)
        { }

        public DownloadFileException(ILog log, string format, params object[] args)
            : base(log, format, args)
        { }

        /// <summary>
        /// The format string and args are passed on as they are; turning them into a message is
        /// left to the base constructor.
        /// </summary>
        public DownloadFileException(ILog log, Exception innerException, string format, params object[] args)
            : base(log, innerException, format, args)
        { }

        public DownloadFileException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        { }

        protected DownloadFileException(SerializationInfo info, StreamingContext context)
            : base(info, context){ }
    }
}
