using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
	public class ListViewEx : ListView
	{
		const int WM_LBUTTONDBLCLK = 0x203;

		/// <summary>
		/// Raises OnMouseDoubleClick for left double-click messages away from any item before normal
		/// handling, so the event fires reliably.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_LBUTTONDBLCLK)
			{
				// The low 16 bits of LParam hold the signed x coordinate and the high 16 bits the
				// y coordinate; the short cast keeps negative values.
				var xCoord = (short)(int)m.LParam;
				var yCoord = (short)((int)m.LParam >> 16);
				if (GetItemAt(xCoord, yCoord) == null)
				{
					var e = new MouseEventArgs(MouseButtons.Left, 2, xCoord, yCoord, 0);
					OnMouseDoubleClick(e);
				}
			}
			base.WndProc(ref m);
		}
	}
}
