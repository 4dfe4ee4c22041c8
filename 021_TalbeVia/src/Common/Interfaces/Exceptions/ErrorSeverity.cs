namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Уровень, с которым LoggedException записывает своё сообщение в лог
    /// </summary>
    public enum ErrorSeverity
    {
        Info,
        Error,
        Fatal
    }
}
