/*
 * Builds the forms plug-ins use: ribbon and dialog forms for an IPluginControl, a details message
 * box, and selection forms for documents, vocabularies, journals and named entity objects. It also
 * exposes a message box that works from resources.
 */
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.VisualControls.Interfaces;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalbeVia.Common.Client.Plugins
{
	public interface IPluginFormFactory
	{
		IPluginForm CreateRibbonForm(IPluginControl control);
		IPluginForm CreateDialogForm(IPluginControl control);

		IResourceMessageBox ResourceMessageBox { get; }
		IPluginForm CreateDetailsMessageBox(string captionText, string text, string textDetails, MessageBoxIcon icon);
		ISelectDocumentForm CreateSelectDocumentForm();
		VisualControls.Interfaces.ISelectObjectsForm CreateSelectVocabularyForm(string[] types, bool multiselect, IEnumerable<long> selectedItems);
		/// <summary>
		/// Takes a single ID, not a collection, unlike the other selection forms.
		/// </summary>
		ISelectJournalForm CreateSelectJournalForm(long selectedId);
		ISelectObjectsForm CreateSelectObjectForm(string entityName, bool multiselect, IEnumerable<long> selectedItems);
	}
}
