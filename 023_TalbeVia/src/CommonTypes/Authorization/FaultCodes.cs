namespace TalbeVia.CommonTypes.Authorization
{
    /// <summary>
    /// Код ошибки входа, передаваемый клиенту
    /// </summary>
    public enum FaultCodes
    {
        None,
        AuthenticationError,
        AuthorizationError,
        AccessDeniedError,
        LicenseError,
        LicenseManagerError,
        UnexpectedFault,
    }
}
