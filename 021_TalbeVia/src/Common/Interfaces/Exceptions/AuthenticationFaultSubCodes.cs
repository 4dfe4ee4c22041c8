namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Причина отказа в аутентификации; None в Data исключения не записывается
    /// </summary>
    public enum AuthenticationFaultSubCodes
    {
        None,
        IncorrectUserData
    }
}
