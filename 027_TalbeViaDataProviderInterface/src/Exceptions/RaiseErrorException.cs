/*
 * Carries a numeric error code alongside the usual database exception data. The code is fixed at
 * construction because its setter is private.
 */
using System;
using System.Runtime.Serialization;
using log4net;

// ReSharper disable once CheckNamespace

namespace TalbeVia.DataProvider.Interface.Exceptions
{
    [Serializable]
    public class RaiseErrorException : DatabaseException
    {
        public int Code { get; private set; }

        public RaiseErrorException(int errorCode, string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
            // Stored as given with no range check, so zero or negative codes are kept.
            this.Code = errorCode;
        }

        protected RaiseErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
