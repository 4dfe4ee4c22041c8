namespace TalbeVia.BusinessObjects.Interfaces.Data
{
    /// <summary>
    /// Описывает ошибку. Может использоватся в перечислении.
    /// </summary>
    public struct ErrorInfo
    {
        /// <summary>
        /// Сообщение об ошибке.
        /// </summary>
        public readonly string ErrorMessage;
        /// <summary>
        /// Сообщение со стэком.
        /// </summary>
        public readonly System.Exception Error;

        /// <summary>
        /// Создает новое описание ошибки.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        public ErrorInfo(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Создает новое описание ошибки.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        /// <param name="error">Сообщение со стэком.</param>
        public ErrorInfo(string message, System.Exception error)
        {
            // The fields are readonly, so an ErrorInfo cannot change once built.
            // default(ErrorInfo) leaves both fields null.
            ErrorMessage = message;
            Error = error;
        }

        /// <summary>
        /// Неявное преобразование сообщения об ошибке в её описание.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        /// <returns>Описание ошибки с добавленным сообщением.</returns>
        public static implicit operator ErrorInfo(string message)
        {
            // Lets a plain string stand wherever an ErrorInfo is expected. The result always has a
            // null Error, so it carries no stack.
            return new ErrorInfo(message);
        }
    }
}
