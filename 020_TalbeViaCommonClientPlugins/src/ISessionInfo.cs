/*
 * Describes a client session: its object manager, discovery and core server URIs, and session
 * Guid.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Common.Client.Plugins
{
	public interface ISessionInfo
	{
		IObjectManager ObjectManager { get; }
		Uri DicoveryServerUri { get; }
		Uri CoreServerUri { get; }
		Guid SessionID { get; }
	}
}
