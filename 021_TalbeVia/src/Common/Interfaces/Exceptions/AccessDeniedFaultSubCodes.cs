namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Причина отказа в доступе, передаваемая клиенту в Data исключения
    /// </summary>
    public enum AccessDeniedFaultSubCodes
    {
        OperationNotPermitted,
        UserBanned
    }
}
