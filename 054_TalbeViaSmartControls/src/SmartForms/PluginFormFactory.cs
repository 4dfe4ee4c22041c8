/*
 * Builds the forms that add-ins ask the client for. Ribbon and dialog forms both wrap the given
 * plugin control in a PluginForm, and the message box is the GuiBase default. Document selection
 * is passed to the WindowManager singleton. The details box and the vocabulary, journal and object
 * selection forms throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartForms.Plugins
{
    /// <summary>
    /// Фабрика форм клиента для расширений (PluginsHost).
    /// </summary>
    public class PluginFormFactory : IPluginFormFactory
    {
        public IPluginForm CreateRibbonForm(IPluginControl control)
        {
            // The ribbon variant passes true as the second PluginForm argument; CreateDialogForm
            // differs only by passing false.
            return new PluginForm(control, true);
        }

        public IPluginForm CreateDialogForm(IPluginControl control)
        {
            return new PluginForm(control, false);
        }

        public IResourceMessageBox ResourceMessageBox
        {
            // Hands out ResourceMessageBox.Default from GuiBase; the factory keeps no message box
            // of its own.
            get { return TalbeVia.GuiBase.ResourceMessageBox.Default; }
        }

        public IPluginForm CreateDetailsMessageBox(string captionText, string text, string textDetails, MessageBoxIcon icon)
        {
            throw new NotSupportedException("No details message box form for add-ins exists in this client.");
        }

        public ISelectDocumentForm CreateSelectDocumentForm()
        {
            // WindowManager.GetSelectDocumentForm throws NotSupportedException, so this call ends
            // in that exception; the archive flag false and the null caller source are passed to
            // it unchanged.
            return WindowManager.Instance.GetSelectDocumentForm(false, null);
        }

        public VisualControls.Interfaces.ISelectObjectsForm CreateSelectVocabularyForm(string[] types, bool multiselect, IEnumerable<long> selectedItems)
        {
            throw new NotSupportedException("No vocabulary selection form exists in this client.");
        }

        public ISelectJournalForm CreateSelectJournalForm(long selectedId)
        {
            throw new NotSupportedException("No journal selection form exists in this client.");
        }

        public VisualControls.Interfaces.ISelectObjectsForm CreateSelectObjectForm(string entityName, bool multiselect, IEnumerable<long> selectedItems)
        {
            throw new NotSupportedException("No object selection form exists in this client.");
        }
    }
}
