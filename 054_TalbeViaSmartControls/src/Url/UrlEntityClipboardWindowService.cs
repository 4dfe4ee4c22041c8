/*
 * Shows the clipboard service's error and information messages as modal boxes owned by the given
 * window.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Url
{
	public sealed class UrlEntityClipboardWindowService : IUrlEntityClipboardWindowService
	{
		private readonly IWin32Window _owner;

		public UrlEntityClipboardWindowService(IWin32Window owner)
		{
			_owner = owner;
		}

		public void ShowCopyingDeletedObjectUrlError()
		{
			ResourceMessageBox.ShowErrorFormat(_owner, "errCopyingDeletedObjectUrl");
		}

		public void ShowError(string message)
		{
			// The caption is left empty, so only the icon tells an error from an info message.
			XtraMessageBox.Show(_owner, message, string.Empty,
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void ShowInfo(string message)
		{
			XtraMessageBox.Show(_owner, message, string.Empty,
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
