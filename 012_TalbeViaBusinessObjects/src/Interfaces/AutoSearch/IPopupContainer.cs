/*
 * Declares the popup that lists auto-search items. Callers fill it with SetItems, passing a
 * hasMore flag, move the current item with MoveNext and MovePrevious, and show or hide it for a
 * searchable control. ItemSelected and Closed report the outcome.
 */
using System.Collections.Generic;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;

namespace TalbeVia.BusinessObjects.Interfaces.AutoSearch
{
	public interface IPopupContainer : ISelectableControl, System.IDisposable
	{
		IAutoSearchItem CurrentItem { get; }
		bool IsOpen { get; }
		void HidePopup(ISearchableControl adapter);
		void ShowPopup(ISearchableControl adapter);
		void SetItems(IList<IAutoSearchItem> items, bool hasMore);
		void MoveNext();
		void MovePrevious();

		event System.EventHandler<AutoSearchSelectionEventArgs> ItemSelected;
		event System.EventHandler Closed;
	}
}
