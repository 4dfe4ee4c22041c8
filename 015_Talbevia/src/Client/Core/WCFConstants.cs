/*
 * String names of WCF endpoint configurations: four authorization-server endpoints over NetTcp or
 * Http with user-name or Windows credentials, and two each for Discovery and DorvaDor over NetTcp
 * or Http.
 */
namespace TalbeVia.Client.Core
{
    /// <summary>
    /// Being const, these values are copied into every referencing assembly, so a changed name
    /// needs those assemblies rebuilt.
    /// </summary>
    public static class WCFConstants
    {
        public const string STSConfigUserNameEndpointName = "AuthorizationServer_NetTcp_UserName";
        public const string STSConfigWindowsEndpointName = "AuthorizationServer_NetTcp_Windows";
        public const string STSConfigHttpUserNameEndpointName = "AuthorizationServer_Http_UserName";
        public const string STSConfigHttpWindowsEndpointName = "AuthorizationServer_Http_Windows";
        public const string Discovery_TcpConfigurationName = "Discovery_NetTcp";
        public const string Discovery_HttpConfigurationName = "Discovery_Http";
        public const string DorvaDor_HttpConfigurationName = "DorvaDor_Http";
        public const string DorvaDor_TcpConfigurationName = "DorvaDor_NetTcp";
    }
}
