/*
 * Sets the user, container and prefix that the security session works under.
 */
using System;

namespace TalbeVia.Security.Client.Interfaces
{
	public interface ISecurityManager : IDisposable
	{
		string UserSID { get; }
		string Container { get; }
		string Prefix { get; }
		void Initialize(string userSID, string container, string prefix, string password);
		/// <summary>
		/// Takes user details in place of a password.
		/// </summary>
		void Configure(string userSID, string container, string prefix, IUserInfo userInfo);
		void Configure();
	}
}
