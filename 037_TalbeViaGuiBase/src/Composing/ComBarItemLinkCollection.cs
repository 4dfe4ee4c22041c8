/*
 * Adapts a ribbon's BarItemLinkCollection to IComBarItemLinkCollection, wrapping each link in a
 * new ComBarItemLink on every enumeration. The add and insert methods first register the item in
 * the ribbon's Items, then create the link, and then search the wrapped links for one that points
 * at the item and return it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;


namespace TalbeVia.GuiBase.Composing
{
	public class ComBarItemLinkCollection: IComBarItemLinkCollection
	{
		private readonly BarItemLinkCollection _barItemLinkCollection;
		private readonly RibbonControl _ribbon;

		#region ctor

		public ComBarItemLinkCollection(RibbonControl ribbon, BarItemLinkCollection barItemLinkCollection)
		{
			_ribbon = ribbon;
			_barItemLinkCollection = barItemLinkCollection;
		}

		#endregion

		#region Члены IEnumerable<IComBarItemLink>

		public IEnumerator<IComBarItemLink> GetEnumerator()
		{
			return _barItemLinkCollection.Cast<BarItemLink>().Select(barItemLink => new ComBarItemLink(barItemLink)).GetEnumerator();
		}

		private void AddToRibbon(BarItem item)
		{
            // The Contains check lets InsertItem register the item and then call Insert or
            // AddItem, which register it again, without adding a duplicate; a null ribbon skips
            // registration.
            if ((_ribbon != null) && (!_ribbon.Items.Contains(item))) _ribbon.Items.Add(item);
		}

		#endregion

		#region Члены IEnumerable

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _barItemLinkCollection.Cast<BarItemLink>().Select(barItemLink => new ComBarItemLink(barItemLink)).GetEnumerator();
		}

		#endregion

		#region IComBarItemLinkCollection Members

		public IComBarItemLink AddItem(BarItem item)
		{
			if (item == null) throw new ArgumentNullException("item");
			AddToRibbon(item);
            _barItemLinkCollection.Add(item);
			// If the collection already held a link to the same item, that earlier link is the one
			// returned.
			return this.FirstOrDefault(el => el.IsLinkOn(item));
		}

		public IComBarItemLink Insert(int index, BarItem item)
		{
			return Insert(index, item, false);
		}

		public IComBarItemLink AddItem(BarItem item, bool beginGroup)
		{
			if (item == null) throw new ArgumentNullException("item");
			AddToRibbon(item);
            _barItemLinkCollection.Add(item, beginGroup);
			return this.FirstOrDefault(el => el.IsLinkOn(item));
		}

		public IComBarItemLink InsertItem(IComBarItemLink itemBefore, BarItem item)
		{
			return InsertItem(itemBefore, item, false);
		}

		#endregion

		public IComBarItemLink this[int key]
		{
			get
			{
				// Builds every wrapper on each access; a key outside 0 to Count-1 throws.
				return this.ToArray()[key];
			}
		}

		public IComBarItemLink Insert(int index, BarItem item, bool beginGroup)
		{
			if (item == null) throw new ArgumentNullException("item");


			// Index may equal Count, which appends; with three links, indexes 0 to 3 are accepted.
			if (index < 0 || index > _barItemLinkCollection.Count)
				throw new ArgumentOutOfRangeException("item");

			AddToRibbon(item);
				var barLink = _barItemLinkCollection.Insert(index, item);
				barLink.BeginGroup = beginGroup;

			return this.FirstOrDefault(el => el.IsLinkOn(item));
		}

		public IComBarItemLink InsertItem(IComBarItemLink itemBefore, BarItem item, bool beginGroup)
		{
			if (item == null) throw new ArgumentNullException("item");

			AddToRibbon(item);
			var barItemLinks = this.ToList();
			// The anchor is matched by item name, not by link. With links A, B and C and
			// itemBefore B, index 1 places the new item before B. A null or unmatched anchor
			// appends instead.
			if (itemBefore != null && barItemLinks.Any(el => el.ItemName == itemBefore.ItemName))
			{
				var index = this.ToList().FindIndex(0, el => el.ItemName == itemBefore.ItemName);
				return Insert(index, item, beginGroup);
			}
			return AddItem(item, beginGroup);
		}
	}
}
