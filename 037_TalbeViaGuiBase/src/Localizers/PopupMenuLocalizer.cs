using DevExpress.XtraBars;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Элементы всплывающего меню берут текст из ресурсов всплывающих меню по имени элемента.
	/// </summary>
	public sealed class PopupMenuLocalizer : LocalizerBase<PopupMenu>
	{
		protected override LocalizationProcessingFlags Process(PopupMenu menu)
		{
			foreach (BarItemLink link in menu.ItemLinks)
			{
				BarItem item = link.Item;
				if (item != null && !string.IsNullOrEmpty(item.Name))
				{
					item.Caption = ResourceLoader.GetPopupString(item.Name, item.Caption);
				}
			}
			return LocalizationProcessingFlags.Stop;
		}
	}
}
