namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Параметр сессии, который клиент сообщает серверу (SetSessionParams)
    /// </summary>
    public enum SessionParameters
    {
        MachineName,
        ClientVersion,
        PortalVersion,
    }
}
