/*
 * Joins configuration, client operations and disposal with checks on enabled and initialized
 * state.
 */
using System;

namespace TalbeVia.Security.Client.Interfaces
{
	public interface ISecurityContext : ISecurityManager, IDisposable, ISecurityClient
	{
		bool Enabled { get; }
		bool Initialized { get; }
		IUserInfo CurrentUserInfo { get; set; }
		void CheckSID();
		void CheckInitialized();
	}
}
