using System;

namespace TalbeVia.Web.BusinessLogic.Exceptions
{
    /// <summary>
    /// Исключение, которое вызывается, если сервер приложений возбудил исключение с кодом AppServerException. Исключение
    /// ДОЛЖНО содержать информацию об исходном исключении посредством передачи соответствующей ссылки в 
    /// конструктор класса AppServerExceptionException.
    /// </summary>
    public class AppServerExceptionException:Exception
    {
        /// <summary>
        /// Инициализирует новый объект класса, сохраняя внутренее исключение.
        /// Сообщение исключения - стандартный текст об ошибке сервера приложений.
        /// </summary>
        /// <param name="innerException">Исходное исключение</param>
        public AppServerExceptionException(Exception innerException): base("Ошибка сервера приложений", innerException)
        {}

        /// <summary>
        /// Создает новый экземпляр исключения AppServerExceptionException, заранее установив текст сообщения
        /// на основе переданных данных
        /// </summary>
        /// <param name="innerException">Исходное исключение</param>
        /// <param name="format">Строка сообщения</param>
        /// <param name="args">Аргументы, специфичные метода AppServerException.SetMessage</param>
        public AppServerExceptionException(Exception innerException, string format, params object[] args)
            : base(string.Format(format, args), innerException)
        {}
    }
}
