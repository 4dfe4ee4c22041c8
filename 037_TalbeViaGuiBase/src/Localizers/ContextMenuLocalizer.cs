using System.Windows.Forms;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Пункты контекстного меню (и их подменю) берут текст из ресурсов всплывающих меню по имени пункта.
	/// </summary>
	public sealed class ContextMenuLocalizer : LocalizerBase<ContextMenuStrip>
	{
		protected override LocalizationProcessingFlags Process(ContextMenuStrip menu)
		{
			LocalizeItems(menu.Items);
			return LocalizationProcessingFlags.Stop;
		}

		private static void LocalizeItems(ToolStripItemCollection items)
		{
			foreach (ToolStripItem item in items)
			{
				if (!string.IsNullOrEmpty(item.Name))
				{
					item.Text = ResourceLoader.GetPopupString(item.Name, item.Text);
				}
				ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
				if (dropDownItem != null && dropDownItem.HasDropDownItems)
				{
					LocalizeItems(dropDownItem.DropDownItems);
				}
			}
		}
	}
}
