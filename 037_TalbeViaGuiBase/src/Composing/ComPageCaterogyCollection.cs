/*
 * Adapts a ribbon's page category collection to IComPageCaterogyCollection, creating a new
 * ComposePageCategory wrapper for each category whenever the collection is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;

namespace TalbeVia.GuiBase.Composing
{
	public class ComPageCaterogyCollection: IComPageCaterogyCollection
	{
		private readonly RibbonPageCategoryCollection _pagesCategories;

		public IComposePageCategory Add(RibbonPageCategory pageCategory)						   
		{
			if (pageCategory == null) throw new ArgumentNullException("pageCategory");
			_pagesCategories.Add(pageCategory);
			// Last() enumerates the whole collection and wraps its final category, so the result
			// refers to the added category only when Add placed it at the end.
			return this.Last();
		}

		public ComPageCaterogyCollection(RibbonPageCategoryCollection pagesCategories)
		{
			_pagesCategories = pagesCategories;
		}

		#region Члены IEnumerable<IComposePageCategory>

		public IEnumerator<IComposePageCategory> GetEnumerator()
		{
			return _pagesCategories.Cast<RibbonPageCategory>().Select(p => new ComposePageCategory(p)).GetEnumerator();
		}

		#endregion

		#region Члены IEnumerable

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _pagesCategories.Cast<RibbonPageCategory>().Select(p => new ComposePageCategory(p)).GetEnumerator();
		}

		#endregion
	}
}
