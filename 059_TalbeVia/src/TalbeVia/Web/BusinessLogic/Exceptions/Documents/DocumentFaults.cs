/*
 * Defines SOAP fault exceptions for document operations. Each subclass fixes a fault code, and the
 * base formats the message, qualifies the code in a fixed XML namespace and logs the message at
 * error level.
 */
using System;
using System.Xml;
using log4net;
using System.Web.Services.Protocols;

namespace TalbeVia.Web.BusinessLogic.Exceptions.Documents
{
    public class DocumentFaultExceptionBase : SoapException
    {
        private static XmlQualifiedName CreateQName(string code)
        {
            return new XmlQualifiedName(code, @"http://schemas.talbevia.ru/ContentServer/Documents/ws/201008");
        }

        public DocumentFaultExceptionBase(ILog log, string code, string format, params object[] args)
            : this(log, code, null, format, args)
        { }

        /// <summary>
        /// The format string is passed to string.Format only when args are given, so a message with
        /// literal braces and no args is kept as it is.
        /// </summary>
        public DocumentFaultExceptionBase(ILog log, string code, Exception innerExeption, string format,
                                          params object[] args)
            : base(args.Length > 0 ? string.Format(format, args) : format,
                   CreateQName(code), innerExeption)
        {
            // Logging runs in the constructor, so an error entry is written whenever a fault is
            // created, even if it is never thrown.
            log.ErrorFormat(Message);
        }
    }

    /// <summary>
    /// Не удается заблокировать документ к редактированию. (см. Блокировку документов к редактированию)
    /// </summary>
    public class LockedObjectFault : DocumentFaultExceptionBase
    {
        public const string FaultCode = @"LockedObjectFault";

        public LockedObjectFault(ILog log, string format, params object[] args)
            : base(log, FaultCode, format, args)
        { }

        public LockedObjectFault(ILog log, Exception innerExeption, string format, params object[] args)
            : base(log, FaultCode, innerExeption, format, args)
        { }

    }
   
    public class DocAccessDeniedFault : DocumentFaultExceptionBase
    {
        /// <summary>
        /// Clients see this code string, not the class name, so DocAccessDeniedFault reports as
        /// AccessDeniedFault.
        /// </summary>
        public const string FaultCode = @"AccessDeniedFault";
        public DocAccessDeniedFault(ILog log, string format, params object[] args)
            : base(log, FaultCode, format, args)
        { }

        public DocAccessDeniedFault(ILog log, Exception innerExeption, string format, params object[] args)
            : base(log, FaultCode, innerExeption, format, args)
        { }
    }

    // Не выполнено условие для выполнения операции
    public class OperationDeniedFault : DocumentFaultExceptionBase
    {
        public const string FaultCode = @"OperationDeniedFault";
        public OperationDeniedFault(ILog log, string format, params object[] args)
            : base(log, FaultCode, format, args)
        { }

        public OperationDeniedFault(ILog log, Exception innerExeption, string format, params object[] args)
            : base(log, FaultCode, innerExeption, format, args)
        { }
    }

}
