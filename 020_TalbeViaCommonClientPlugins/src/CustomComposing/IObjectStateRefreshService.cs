/*
 * A service whose RefreshState can be requested and whose StateRefreshed event can be subscribed
 * to.
 */
using System;

namespace TalbeVia.Common.Client.Plugins.CustomComposing
{
	public interface IObjectStateRefreshService
	{
		event EventHandler StateRefreshed;

		void RefreshState();
	}
}
