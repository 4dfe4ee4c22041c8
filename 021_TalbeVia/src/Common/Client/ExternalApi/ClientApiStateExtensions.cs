/*
 * Classifies client API states: Normal, Service and Combined count as active, while only Normal
 * and Combined have a main window, so Service is active without one and every other state is
 * neither.
 */
namespace TalbeVia.Common.Client.ExternalApi
{
	public static class ClientApiStateExtensions
	{
		public static bool IsActive(this ClientApiStates state)
		{
			switch (state)
			{
				case ClientApiStates.Normal:
				case ClientApiStates.Service:
				case ClientApiStates.Combined:
					return true;
				default:
					return false;
			}
		}

		public static bool HasMainWindow(this ClientApiStates state)
		{
			return state == ClientApiStates.Combined || state == ClientApiStates.Normal;
		}
	}
}
