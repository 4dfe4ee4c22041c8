/*
 * A SOAP fault returned to the client for a bad argument, always carrying the code
 * InvalidArgumentFault. Both constructors hand that code, the log and the message format to the
 * base class, which logs the formatted message; one also keeps an inner exception.
 */
using System;
using log4net;

namespace TalbeVia.Web.BusinessLogic.Exceptions.Utils
{
    /// <summary>
    /// Ошибка, возвращаемая клиенту при передаче неверного аргумента
    /// </summary>
    internal class InvalidArgumentFault: UtilsFaultExceptionBase
    {
        public const string FaultCode = "InvalidArgumentFault";

        public InvalidArgumentFault(ILog log, string format, params object[] args)
            : base(log, InvalidArgumentFault.FaultCode, format, args)
        {
        }

        public InvalidArgumentFault(ILog log, Exception innerExeption, string format, params object[] args)
            : base(log, InvalidArgumentFault.FaultCode, innerExeption, format, args)
        {
        }
    }
}
