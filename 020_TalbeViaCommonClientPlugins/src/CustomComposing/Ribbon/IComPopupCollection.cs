/*
 * An enumerable collection of popup wrappers; Add takes a PopupMenu and returns nothing.
 */
using System.Collections.Generic;
using DevExpress.XtraBars;

namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComPopupCollection : IEnumerable<IComposePopup>
	{
		void Add(PopupMenu popup);
	}
}
