/*
 * A status bar wrapper that exposes only its collection of bar item links.
 */
namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComStatusBar
	{
		IComBarItemLinkCollection ItemLinks { get; }
	}
}
