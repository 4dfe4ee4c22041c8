/*
 * Turns export and save failures into error message boxes owned by one window, each shown from a
 * fixed resource key; the file-save case also passes the document's registration number into the
 * formatted text.
 */
using System.Windows.Forms;

using TalbeVia.BusinessObjects.Exchange;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Exchange
{
	public sealed class DocumentExportInteractionService : IDocumentExportInteractionService
	{
		/// <summary>
		/// Owner window passed to every message box so the dialog is shown over that window.
		/// </summary>
		private readonly IWin32Window _windowOwner;

		public DocumentExportInteractionService(IWin32Window windowOwner)
		{
			_windowOwner = windowOwner;
		}

		#region IDocumentExportInteractionService Members

		public void OnDocumentContentEmpty()
		{
            ResourceMessageBox.ShowError(_windowOwner, "errDocumentContentExportFailed");
		}

		public void OnDocumentContentExportFailed()
		{
			ResourceMessageBox.ShowError(_windowOwner, "errDocumentContentExportFailed");
		}

		public void OnDocumentContentSaveFailed()
		{
            ResourceMessageBox.ShowError(_windowOwner, "errDocumentContentSaveFailed");
		}

		public void OnDocumentFileSaveFailed(string documentRegistrationNumber)
		{
            // The registration number is passed into the formatted message.
            ResourceMessageBox.ShowErrorFormat(_windowOwner, "errDocumentFileSaveFailed", documentRegistrationNumber);
		}

		#endregion
	}
}
