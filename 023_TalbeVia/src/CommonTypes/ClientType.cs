namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Вид клиента, открывающего сессию на сервере
    /// </summary>
    public enum ClientType
    {
        TalbeVia,
        FullClient,
        WindowsClient,
        WinForm,
        WebClient,
        WebApp,
        RestApiServer,
        RestApiProxyServer,
        GrpcServer,
        TestSystemServer,
        Web,
    }
}
