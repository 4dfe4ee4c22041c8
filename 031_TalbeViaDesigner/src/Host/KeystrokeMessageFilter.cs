/*
 * Application-wide message filter that turns Delete and Ctrl+A key-downs into the designer's
 * standard Delete and SelectAll commands, but only while the designer view holds focus. A message
 * is swallowed only when the menu command service exists and reports that it ran the command.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Передает клавиши Delete и Ctrl+A, нажатые в окне дизайнера, его командам
	/// </summary>
	public class KeystrokeMessageFilter : IMessageFilter
	{
		private const int WM_KEYDOWN = 0x0100;

		private readonly DesignerHost _host;

		public KeystrokeMessageFilter(DesignerHost host)
		{
			_host = host;
		}

		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg != WM_KEYDOWN || !_host.View.ContainsFocus)
			{
				return false;
			}

			// The virtual key from WParam is combined with the modifiers held right now, so Ctrl+A
			// gives Keys.A|Keys.Control, while Shift+Delete does not equal Keys.Delete and passes
			// through.
			Keys key = (Keys)(int)m.WParam | Control.ModifierKeys;
			CommandID command = null;
			if (key == Keys.Delete)
			{
				command = StandardCommands.Delete;
			}
			else if (key == (Keys.A | Keys.Control))
			{
				command = StandardCommands.SelectAll;
			}
			if (command == null)
			{
				return false;
			}

			IMenuCommandService menuCommands = (IMenuCommandService)_host.GetService(typeof(IMenuCommandService));
			return menuCommands != null && menuCommands.GlobalInvoke(command);
		}
	}
}
