/*
 * An enumerable collection of page category wrappers; Add takes a RibbonPageCategory and returns
 * an IComposePageCategory.
 */
using System.Collections.Generic;
using DevExpress.XtraBars.Ribbon;

namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComPageCaterogyCollection : IEnumerable<IComposePageCategory>
	{
		IComposePageCategory Add(RibbonPageCategory pageCategory);
	}
}
