/*
 * Wraps a link to a ribbon bar item: its caption and item name, plus checks against DevExpress
 * items or links.
 */
using DevExpress.XtraBars;


namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComBarItemLink
	{
		string Caption { get; set; }
		string ItemName { get; }
		bool IsLinkOn(BarItem item);
		bool IsA(BarItemLink item);
	}
}
