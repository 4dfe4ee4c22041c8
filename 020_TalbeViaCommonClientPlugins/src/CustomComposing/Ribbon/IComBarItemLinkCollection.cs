/*
 * An enumerable collection of bar item link wrappers that adds DevExpress BarItems by index, at
 * the end, or next to an existing link, returning the new link's wrapper.
 */
using System.Collections.Generic;
using DevExpress.XtraBars;

namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComBarItemLinkCollection : IEnumerable<IComBarItemLink>
	{
		IComBarItemLink Insert(int index, BarItem item);
		IComBarItemLink Insert(int index, BarItem item, bool beginGroup);
		IComBarItemLink AddItem(BarItem item);
		IComBarItemLink AddItem(BarItem item, bool beginGroup);
		/// <summary>
		/// Positions the item from an existing link wrapper rather than from a numeric index.
		/// </summary>
		IComBarItemLink InsertItem(IComBarItemLink itemBefore, BarItem item);
		IComBarItemLink InsertItem(IComBarItemLink itemBefore, BarItem item, bool beginGroup);
	}
}
