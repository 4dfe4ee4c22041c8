/*
 * Wraps a ribbon page group: its item links, its name, and a check against a RibbonPageGroup.
 */
using DevExpress.XtraBars.Ribbon;

namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComGroup
	{
		IComBarItemLinkCollection ItemLinks { get; }
		string Name { get; }
		bool IsA(RibbonPageGroup group);
	}
}
