/*
 * Returns the current session and raises SessionChanged, typed by the delegate declared here.
 */
namespace TalbeVia.Common.Client.Plugins
{
	public delegate void SessionChangedEventHandler(object sender, SessionChangedEventArgs e);
	public interface ISessionObserver
	{
		event SessionChangedEventHandler SessionChanged;
		ISessionInfo GetCurrentSession();
	}
}
