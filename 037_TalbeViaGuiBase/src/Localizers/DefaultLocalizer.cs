using System.Windows.Forms;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Локализатор контрола без особого локализатора: непустой текст берется из ресурсов форм
	/// по имени контрола (текущий текст - значение по умолчанию), затем обрабатываются дочерние элементы.
	/// </summary>
	public sealed class DefaultLocalizer : LocalizerBase<Control>
	{
		protected override LocalizationProcessingFlags Process(Control control)
		{
			if (!string.IsNullOrEmpty(control.Name) && !string.IsNullOrEmpty(control.Text))
			{
				control.Text = ResourceLoader.GetFormString(control.Name, control.Text);
			}
			return LocalizationProcessingFlags.Children;
		}
	}
}
