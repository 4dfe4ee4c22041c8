/*
 * Reports a licence manager failure. The two public constructors log the message, with the inner
 * exception if one is given, at Error level through LoggedException, and the protected one
 * supports deserialization.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Ошибка менеджера лицензий
    /// </summary>
    [Serializable]
    public class LicenseManagerException : LoggedException
    {
        public LicenseManagerException(string message, ILog log)
            : base(message, log)
        {
        }

        public LicenseManagerException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected LicenseManagerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
