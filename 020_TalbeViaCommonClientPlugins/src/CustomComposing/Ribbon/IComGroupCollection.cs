/*
 * An enumerable collection of group wrappers; Add and Insert take a DevExpress RibbonPageGroup and
 * return an IComGroup.
 */
using System.Collections.Generic;
using DevExpress.XtraBars.Ribbon;

namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComGroupCollection : IEnumerable<IComGroup>
	{
		IComGroup Add(RibbonPageGroup group);
		IComGroup Insert(int index, RibbonPageGroup group);
	}
}
