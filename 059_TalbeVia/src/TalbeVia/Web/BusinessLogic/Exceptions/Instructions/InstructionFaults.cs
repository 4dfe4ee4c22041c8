using System;
using System.Xml;
using log4net;
using System.Web.Services.Protocols;

namespace TalbeVia.Web.BusinessLogic.Exceptions.Instructions
{
    /// <summary>
    /// SOAP fault whose code is qualified by the instructions namespace, so clients can tell the fault
    /// kinds apart by code. Every construction writes the message to the log at error level.
    /// </summary>
    public class InstructionFaultExceptionBase : SoapException
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(InstructionFaultExceptionBase));

        private static XmlQualifiedName CreateQName(string code)
        {
            return new XmlQualifiedName(code, @"http://schemas.talbevia.ru/ContentServer/Instructions/ws/201008");
        }

        public InstructionFaultExceptionBase(string code, Exception innerExeption, string format, params object[] args)
            : base(args.Length > 0 ? string.Format(format, args) : format, CreateQName(code), innerExeption)
        {
            log.ErrorFormat("{0}: {1}", code, Message);
        }
    }

    /// <summary>
    /// Поручение или папка не найдены.
    /// </summary>
    public class ObjectNotFoundFault : InstructionFaultExceptionBase
    {
        public const string FaultCode = @"ObjectNotFoundFault";

        public ObjectNotFoundFault(string format, params object[] args)
            : base(FaultCode, null, format, args)
        { }

        public ObjectNotFoundFault(Exception innerExeption, string format, params object[] args)
            : base(FaultCode, innerExeption, format, args)
        { }
    }

    /// <summary>
    /// Нет прав на операцию с поручением или папкой.
    /// </summary>
    public class AccessDeniedFault : InstructionFaultExceptionBase
    {
        public const string FaultCode = @"AccessDeniedFault";

        public AccessDeniedFault(string format, params object[] args)
            : base(FaultCode, null, format, args)
        { }

        public AccessDeniedFault(Exception innerExeption, string format, params object[] args)
            : base(FaultCode, innerExeption, format, args)
        { }
    }

    /// <summary>
    /// Операция недопустима в текущем состоянии поручения или папки.
    /// </summary>
    public class InvalidOperationFault : InstructionFaultExceptionBase
    {
        public const string FaultCode = @"InvalidOperationFault";

        public InvalidOperationFault(string format, params object[] args)
            : base(FaultCode, null, format, args)
        { }

        public InvalidOperationFault(Exception innerExeption, string format, params object[] args)
            : base(FaultCode, innerExeption, format, args)
        { }
    }

    /// <summary>
    /// Объект нельзя удалить: на него ссылаются другие объекты.
    /// </summary>
    public class LinkedObjectExistsFault : InstructionFaultExceptionBase
    {
        public const string FaultCode = @"LinkedObjectExistsFault";

        public LinkedObjectExistsFault(string format, params object[] args)
            : base(FaultCode, null, format, args)
        { }

        public LinkedObjectExistsFault(Exception innerExeption, string format, params object[] args)
            : base(FaultCode, innerExeption, format, args)
        { }
    }
}
