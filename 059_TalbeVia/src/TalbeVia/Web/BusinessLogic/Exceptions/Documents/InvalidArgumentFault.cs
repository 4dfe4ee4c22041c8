/*
 * Fault for an invalid argument. Both constructors pass the log, the fixed code
 * InvalidArgumentFault and the message format with its arguments to the base class, and one also
 * passes an inner exception.
 */
using System;
using log4net;

namespace TalbeVia.Web.BusinessLogic.Exceptions.Documents
{
    /// <summary>
    /// Передан неверный аргумент.
    /// </summary>
    public class InvalidArgumentFault : DocumentFaultExceptionBase
    {
        public const string FaultCode = @"InvalidArgumentFault";

        public InvalidArgumentFault(ILog log, string format, params object[] args)
            : base(log, FaultCode, format, args)
        { }

        public InvalidArgumentFault(ILog log, Exception innerExeption, string format, params object[] args)
            : base(log, FaultCode, innerExeption, format, args)
        { }
    }
}
