using System;

namespace TalbeVia.Security.Client.Interfaces
{
	/// <summary>
	/// The loaded native security library as SecurityContext uses it: the client operations plus
	/// initialisation, configuration and the container settings it ends up with.
	/// </summary>
	interface ISecurityLibrary : ISecurityClient, IDisposable
	{
		string UserSID { get; }
		string Container { get; }
		string Prefix { get; }
		void Initialize(string userSID, string container, string prefix, string password);
		void Configure(string userSID, string container, string prefix, IUserInfo userInfo);
	}
}
