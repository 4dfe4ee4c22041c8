/*
 * A popup menu wrapper that exposes its bar item links and its name.
 */
namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComposePopup
	{
		IComBarItemLinkCollection ItemLinks { get; }
		string Name { get; }
	}
}
