using System;
using System.Xml;
using log4net;

namespace TalbeVia.Web.BusinessLogic.Exceptions.Utils
{
    /// <summary>
    /// Базовый класс ошибок, возвращаемых клиенту
    /// </summary>
    public class UtilsFaultExceptionBase : System.Web.Services.Protocols.SoapException
    {
        /// <summary>
        /// Every fault code is qualified with the same fixed namespace, so clients match on the
        /// namespace and the code together.
        /// </summary>
        private static XmlQualifiedName CreateQName(string code)
        {
            return new XmlQualifiedName(code, "http://schemas.contentserver.example/ContentServer/Utils/ws/201101");
        }

        /// <summary>
        /// Forwards with no inner exception, so the message and the logging follow the same path as
        /// the full constructor.
        /// </summary>
        public UtilsFaultExceptionBase(ILog log, string code, string format, params object[] args)
            : this(log, code, null, format, args)
        {
        }

        /// <param name="log">Объект для логгирования</param>
        /// <param name="code">Код ошибки</param>
        /// <param name="innerExeption">Исходная ошибка</param>
        /// <param name="format">Строка сообщения для ошибки</param>
        /// <param name="args">Аргументы для строки</param>
        public UtilsFaultExceptionBase(ILog log, string code, Exception innerExeption, string format, params object[] args)
            : base(args.Length > 0 ? string.Format(format, args) : format, CreateQName(code), innerExeption)
        {
            // Logging runs in the constructor, so every fault is logged as it is created, even if
            // it is never thrown.
            log.ErrorFormat("UtilsFault: code={0}, {1}", code, this.Message);
        }
    }
}
