/*
 * Holds string constants used as setting names, paired with default values for the scheme, server
 * object name, host, TCP and HTTP ports, virtual directory and Windows authentication flag.
 */
namespace TalbeVia.Client.Core
{
	internal static class ConnectionConstants
	{
		public const string ServerUserName = "ServerUserName";

		public const string ServerPassword = "ServerPassword";

		public const string ServerIsWindowsAuthentication = "ServerWindowsAuthentication";

		public const string UserName = "UserName";

		/// <summary>
		/// The key string is "Password", not "UserPassword", so match keys by this constant's
		/// value, not by its member name.
		/// </summary>
		public const string UserPassword = "Password";

		/// <summary>
		/// Has the same string value as WindowsAuthenticationParameter, so both constants name one
		/// setting key.
		/// </summary>
		public const string UserIsWindowsAuthentication = "WindowsAuthentication";

		public const string ServerVersion = "ServerVersion";

		public const string EnableServerDnsIdentity = "EnableServerDnsIdentity";
		public const string ValidateServerCertificate = "ValidateServerCertificate";

		public const string ServerSchema = "ServerSchema";
		public const string DefaultSchema = "tcp";
		public const string ServerObjectNameParameter = "ServerObjectName";
		public const string DefaultServerObjectName = "DorvaDor";

		public const string ServerTcpPortParameter = "ServerTcpPort";
		public const int DefaultServerTcpPort = 5777;

		public const string ServerHostParameter = "ServerHost";
		public const string DefaultServerHost = "localhost";

		public const string WindowsAuthenticationParameter = "WindowsAuthentication";
		public const bool DefaultWindowsAuthentication = false;

		public const int DefaultServerHttpPort = 80;

		public const string DefaultServerVirtualDir = "LDWebAccess";

		public const string ConnectionPoolSize = "ConnectionPoolSize";
	}
}
