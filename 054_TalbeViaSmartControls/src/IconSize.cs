using System.Drawing;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Размеры иконок, запрашиваемых у менеджера ресурсов.
	/// </summary>
	public static class IconSize
	{
		public static readonly Size Size16 = new Size(16, 16);
	}
}
