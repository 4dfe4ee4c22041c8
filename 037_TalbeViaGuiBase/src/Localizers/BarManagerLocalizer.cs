using DevExpress.XtraBars;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Панели и элементы BarManager берут тексты и подсказки из ресурсов панелей инструментов по имени.
	/// </summary>
	public sealed class BarManagerLocalizer : LocalizerBase<BarManager>
	{
		protected override LocalizationProcessingFlags Process(BarManager manager)
		{
			foreach (Bar bar in manager.Bars)
			{
				if (!string.IsNullOrEmpty(bar.BarName))
				{
					bar.Text = ResourceLoader.GetToolbarString(bar.BarName, bar.Text);
				}
			}
			foreach (BarItem item in manager.Items)
			{
				if (!string.IsNullOrEmpty(item.Name))
				{
					item.Caption = ResourceLoader.GetToolbarString(item.Name, item.Caption);
					ResourceLoader.LocalizeToolTip("ToolbarGroup", item.Name, item.SuperTip);
				}
			}
			return LocalizationProcessingFlags.Stop;
		}
	}
}
