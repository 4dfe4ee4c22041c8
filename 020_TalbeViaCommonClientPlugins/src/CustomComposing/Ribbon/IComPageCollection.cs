/*
 * An enumerable collection of page wrappers; Add takes a RibbonPage and returns an IComposePage.
 */
using System.Collections.Generic;
using DevExpress.XtraBars.Ribbon;

namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComPageCollection : IEnumerable<IComposePage>
	{
		IComposePage Add(RibbonPage page);
	}
}
