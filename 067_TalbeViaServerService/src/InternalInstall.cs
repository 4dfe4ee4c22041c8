/*
 * Provides install and uninstall entry points that only forward to the PerformanceMonitor install
 * and uninstall calls.
 */
using TalbeVia.Server.DataLayer;

namespace TalbeVia.ServerService
{
	class InternalInstall
	{
		public static void Install()
		{
		    PerformanceMonitor.Install();
		}

		public static void UnInstall()
		{
            PerformanceMonitor.Uninstall();
		}
	}
}
