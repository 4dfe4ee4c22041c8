/*
 * Adapts a RibbonPageCollection to IComPageCollection, wrapping each page in a new ComposePage on
 * every enumeration; Add rejects null, appends the page and returns the wrapper of the last page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;


namespace TalbeVia.GuiBase.Composing
{
	public class ComPageCollection: IComPageCollection
	{
		private readonly RibbonPageCollection _pages;

		public IComposePage Add(RibbonPage page)
		{
			if (page == null) throw new ArgumentNullException("page");
			_pages.Add(page);
			// Each call to Last() runs a full enumeration, creating a wrapper for every page
			// before keeping the final one.
			return this.Last();
		}

		public ComPageCollection(RibbonPageCollection pages)
		{
			_pages = pages;
		}

		#region Члены IEnumerable<IComposePage>

		public IEnumerator<IComposePage> GetEnumerator()
		{
			return _pages.Cast<RibbonPage>().Select(p => new ComposePage(p)).GetEnumerator();
		}

		#endregion

		#region Члены IEnumerable

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _pages.Cast<RibbonPage>().Select(p => new ComposePage(p)).GetEnumerator();
		}

		#endregion
	}
}
