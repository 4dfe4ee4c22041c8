using DevExpress.XtraLayout;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Подписи элементов разметки берутся из ресурсов форм по имени элемента; размещенные
	/// контролы обрабатываются как дочерние.
	/// </summary>
	public sealed class LayoutControlLocalizer : LocalizerBase<LayoutControl>
	{
		protected override LocalizationProcessingFlags Process(LayoutControl layout)
		{
			foreach (BaseLayoutItem item in layout.Items)
			{
				if (!string.IsNullOrEmpty(item.Name) && !string.IsNullOrEmpty(item.Text))
				{
					item.Text = ResourceLoader.GetFormString(item.Name, item.Text);
				}
			}
			return LocalizationProcessingFlags.Children;
		}
	}
}
