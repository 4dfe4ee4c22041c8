/*
 * Reports the outcomes of importing and registering a document to the user through error and
 * information message boxes, all owned by one window. Success messages are built by formatting a
 * MessagesGroup resource string with the registration number before it is shown. Journal choice
 * goes through the window manager's select-journal dialog, fed by a private provider that hands
 * the dialog the candidate journals with no preselection. The choice counts as made only when a
 * journal comes back.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using TalbeVia.BusinessObjects.Exchange;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls.Exchange
{
	public sealed class DocumentImportInteractionService : IDocumentImportInteractionService
	{
		#region Vars

		/// <summary>
		/// Opens the journal selection dialog; used only by TrySelectJournal.
		/// </summary>
		private readonly IActualWindowManager _windowManager;
		private readonly IWin32Window _windowOwner;
		#endregion

		#region .ctor

		public DocumentImportInteractionService(IActualWindowManager windowManager, IWin32Window windowOwner)
		{
			_windowManager = windowManager;
			_windowOwner = windowOwner;
		}
		#endregion

		#region IDocumentImportInteractionService Members

		public void OnDocumentBlocked(string documentName, string blockedByName)
		{
            // Both names go in as format arguments, in this order, to the errDocumentBlocked text.
            ResourceMessageBox.ShowErrorFormat(_windowOwner, "errDocumentBlocked", new[] { documentName, blockedByName });
		}

		public void OnDocumentLockFailed(string documentName)
		{
            ResourceMessageBox.ShowErrorFormat(_windowOwner, "errDocumentLockFailed", new[] { documentName });
		}

		public void OnDocumentNoCreateRight()
		{
            ResourceMessageBox.ShowError(_windowOwner, "errCreateDocumentNoRights");
		}

		public void OnDocumentNoEditRight()
		{
			ResourceMessageBox.ShowError(_windowOwner, "errDocumentUpdateInJournal");
		}

        public void OnDocumentFilesNotFound()
        {
            ResourceMessageBox.ShowError(_windowOwner, "errDocFilesNotFound");
        }

		public void OnDocumentRegistered(string documentRegistrationNumber)
		{
			// Unlike the error cases, the text is formatted here and ShowInfo receives the
			// finished message rather than a resource key.
			string message = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup",
                "msgDocumentRegisteredSuccessfully"), documentRegistrationNumber);
			ResourceMessageBox.ShowInfo(_windowOwner, message);
		}

		public void OnDocumentRegisterationFailed()
		{
            ResourceMessageBox.ShowError(_windowOwner, "errRegisterDocumentFromXml");
		}

		public void OnDocumentUpdated(string documentRegistrationNumber)
		{
			string message = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup",
				"msgDocumentUpdatedSuccessfully"), documentRegistrationNumber);
			ResourceMessageBox.ShowInfo(_windowOwner, message);
		}

		public void OnFileNoCreateRight()
		{
			ResourceMessageBox.ShowError(_windowOwner, "errNoFileCreateRight");
		}

		public void OnJournalNoAnyAppropriate()
		{
            ResourceMessageBox.ShowError(_windowOwner, "errJournalNoAnyForDocumentRegistration");
		}

		/// <summary>
		/// Returns false with journal set to null when the dialog result has no selected journal;
		/// the out value always mirrors SelectedJournal.
		/// </summary>
		public bool TrySelectJournal(IEnumerable<IJournal> journals, out IJournal journal)
		{
			var provider = new SelectJournalDialogProvider(journals);
			SelectJournalDialogResult result = _windowManager.OpenSelectJournalDialog(_windowOwner, provider);

			journal = result.SelectedJournal;
			return (result.SelectedJournal != null);
		}

		private sealed class SelectJournalDialogProvider : ISelectJournalDialogProvider
		{
			private readonly IEnumerable<IJournal> _journals;
			private readonly long? _defaultSelectedJournalId;

			public long? DefaultSelectedJournalId
			{
				get
				{
					return _defaultSelectedJournalId;
				}
			}

			public SelectJournalDialogProvider(IEnumerable<IJournal> journals)
			{
				_journals = journals;
				// No journal is preselected, so the dialog starts with no default choice.
				_defaultSelectedJournalId = null;
			}

			public IEnumerable<IJournal> GetJournals()
			{
				return _journals;
			}
		}
		#endregion
	}
}
