/*
 * Carries the ISessionInfo for SessionChanged; only the constructor assigns it, because the setter
 * is private.
 */
using System;

namespace TalbeVia.Common.Client.Plugins
{
	public class SessionChangedEventArgs : EventArgs
	{
		public ISessionInfo SessionInfo { get; private set; }

		public SessionChangedEventArgs(ISessionInfo _sessionInfo)
		{
			SessionInfo = _sessionInfo;
		}
	}
}
