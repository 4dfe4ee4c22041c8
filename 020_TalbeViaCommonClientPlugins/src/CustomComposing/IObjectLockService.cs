/*
 * A service that raises a cancelable UnlockOnClose event; handlers can set Cancel on the
 * CancelEventArgs.
 */
using System.ComponentModel;

namespace TalbeVia.Common.Client.Plugins.CustomComposing
{
	public interface IObjectLockService
	{
		event CancelEventHandler UnlockOnClose;
	}
}
