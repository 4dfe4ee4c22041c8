/*
 * Shows error, warning, information and question boxes to an owner window, and most methods return
 * the resulting DialogResult while ShowInfo and ShowSimpleWarning return nothing. Several
 * overloads take resource names instead of literal text, and the Format variants also take
 * formatting arguments.
 */
using System.Windows.Forms;

namespace TalbeVia.Common.Client.Plugins
{
	public interface IResourceMessageBox
	{
		DialogResult ShowError(IWin32Window owner, string text);

		DialogResult ShowErrorFormat(IWin32Window owner, string resourceName, params object[] args);

		DialogResult ShowError(IWin32Window owner, string captionResourceName, string resourceName);

		/// <summary>
		/// Unlike the overload above, args is a plain array rather than params, so callers must
		/// build the array themselves.
		/// </summary>
		DialogResult ShowErrorFormat(IWin32Window owner, string captionResourceName, string resourceName, object[] args);

		void ShowInfo(IWin32Window owner, string text);

		DialogResult ShowWarning(IWin32Window owner, string text);

		DialogResult ShowWarning(IWin32Window owner, MessageBoxButtons buttons, string text);

		DialogResult ShowWarningFormat(IWin32Window owner, MessageBoxButtons buttons, string text, params object[] args);

		/// <summary>
		/// Despite the parameter names ok and information, these parameters accept any
		/// MessageBoxButtons and MessageBoxIcon values.
		/// </summary>
		DialogResult Show(IWin32Window owner, string text, string title, MessageBoxButtons ok, MessageBoxIcon information);
		DialogResult ShowQuestion(IWin32Window owner, string text);

		/// <summary>
		/// Takes the extra strings chkShowMessageText and configurationNode alongside the caption
		/// and message text.
		/// </summary>
		DialogResult ShowQuestion(IWin32Window owner, string caption, string messageText, string chkShowMessageText,
			string configurationNode);

		DialogResult ShowQuestion(IWin32Window owner, string text, MessageBoxButtons buttons);
		void ShowSimpleWarning(IWin32Window owner, string text);
	}
}
