using System;
using log4net;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Ошибка при загрузке данных из xml-файла
    /// </summary>
    public class XmlLoadingException : Common.Interfaces.Exceptions.LoggedException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:TalbeVia.CommonTypes.XmlLoadingException" /> с указанным сообщением.
        /// </summary>
        /// <param name="message">Сообщение, которое описывает текущую ошибку.</param>
        public XmlLoadingException(string message, ILog log)
            : base(message, log)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:TalbeVia.CommonTypes.XmlLoadingException" /> с указанным сообщением и внутренним исключением.
        /// </summary>
        /// <param name="message">Сообщение, которое описывает текущую ошибку.</param>
        /// <param name="source">Исключение, явившееся причиной текущего исключения, или null, если внутреннее исключение не задано.</param>
        public XmlLoadingException(string message, Exception source, ILog log)
            : base(message, source, log)
        {
        }

        /// <param name="log">Лог объект для записи ошибки</param>
        /// <param name="format">Формат сообщения об ошибке</param>
        /// <param name="args">Аргументы формата введения</param>
        public XmlLoadingException(ILog log, string format, params object[] args)
            : base(String.Format(format, args), log)
        {
        }
    }
}
