/*
 * The root of the composable ribbon model, holding the status bar, pages, popups and page
 * categories, and registering bar items and repository editors.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;

namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComRibbon
	{
		IComStatusBar StatusBar { get; }
		IComPageCollection Pages { get; }
		IComPopupCollection Popups { get; }
		IComPageCaterogyCollection PageCategories { get; }
		void AddBarItem(BarItem barItem);
		void AddRepositoryItem(RepositoryItem repositoryItem);
	}
}
