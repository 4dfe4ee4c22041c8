using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Пользовательский контрол TalbeVia: собственного текста не имеет, локализуются его дочерние элементы.
	/// </summary>
	public class LocalizableControl : UserControl
	{
	}
}
