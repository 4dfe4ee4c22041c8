/*
 * Exception for card XML patch failures that carries a log4net logger through to LoggedException;
 * each constructor only forwards its arguments, adding a severity, an inner exception, or just the
 * inner exception's type.
 */
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using System;

namespace TalbeVia.CommonTypes.Exceptions
{
    public class CardXmlPatchException : LoggedException
    {
        public CardXmlPatchException(string message, ILog log) : base(message, log) { }
        public CardXmlPatchException(ErrorSeverity errorSeverity, string message, ILog log) : base(errorSeverity, message, log) { }
        public CardXmlPatchException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
                
        public CardXmlPatchException(ILog log, string message, Type innerExceptionType) : base(log, message, innerExceptionType) { }
    }
}
