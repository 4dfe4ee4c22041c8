using System.Windows.Forms;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Заголовки колонок ListView берутся из ресурсов форм по имени колонки.
	/// </summary>
	public sealed class ListViewLocalizer : LocalizerBase<ListView>
	{
		protected override LocalizationProcessingFlags Process(ListView listView)
		{
			foreach (ColumnHeader column in listView.Columns)
			{
				if (!string.IsNullOrEmpty(column.Name))
				{
					column.Text = ResourceLoader.GetFormString(column.Name, column.Text);
				}
			}
			return LocalizationProcessingFlags.Stop;
		}
	}
}
