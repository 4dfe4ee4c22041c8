/*
 * Implements the client's visual controls factory by passing dialog and form requests to the
 * WindowManager singleton and building custom filters with the business layer. Of the calls passed
 * on, only GroupSaveFilesInOS does work in WindowManager. OpenPropertiesOnTab,
 * GetSelectDocumentForm, GetVocNamesRecognForm and OpenDialogChoiceObjects reach WindowManager
 * members that throw NotSupportedException. Both names recognition members throw
 * NotSupportedException here, without calling WindowManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.NamesRecognition;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartForms
{
    /// <summary>
    /// Фабрика визуальных элементов клиента: диалоги открывает оконный менеджер, фильтры строит бизнес-слой.
    /// </summary>
    public class SimpleVisualControlsFactory : IVisualControlsFactory
    {
        public void OpenPropertiesOnTab(IBusinessObject businessObject, string tabName)
        {
            // WindowManager.OpenPropertiesOnTab throws NotSupportedException. The Form it would
            // return is discarded here anyway, because this member is void.
            WindowManager.Instance.OpenPropertiesOnTab(businessObject, tabName);
        }

        public void GroupSaveFilesInOS(IWin32Window owner, IRuntimeDocument doc, IEnumerable<IFileSource> files)
        {
            // The only call passed on here that does work. WindowManager asks for a folder and
            // returns without saving when the user cancels. It shows a message for each file whose
            // save reports a warning, information or error.
            WindowManager.Instance.GroupSaveFilesInOS(owner, doc, files);
        }

        public ISelectDocumentForm GetSelectDocumentForm(bool showArhive, string callerSource)
        {
            // Passes the archive flag and caller source on unchanged; the WindowManager member
            // throws NotSupportedException.
            return WindowManager.Instance.GetSelectDocumentForm(showArhive, callerSource);
        }

        public IAutoSearch CreateAutoSearch(IAutoSearchDataSource dataSource, Control searchingControl)
        {
            throw new NotImplementedException("Auto search waits on AutoSearchEngine (part 054, not in the build yet).");
        }

        public IAutoSearch CreateAutoSearch(IDictionary<object, object> dataSource, AutoSearchMode mode, Control searchingControl, bool searchTextMultiSelect, bool useAutoSearchAttributes)
        {
            throw new NotImplementedException("Auto search waits on AutoSearchEngine (part 054) and SimpleAutoSearchDataSource (part 010), not in the build yet.");
        }

        public IAutoSearch CreateAutoSearch(IEnumerable<AttributeValue> values, AutoSearchMode mode, Control searchingControl)
        {
            throw new NotImplementedException("Auto search waits on AutoSearchEngine (part 054) and SimpleAutoSearchDataSource (part 010), not in the build yet.");
        }

        public IEntityAutoSearch CreateAutoSearch(Control searchingControl, IList<string> entityNames, int maxItemsCount, AutoSearchMode mode, ICustomFilter filter, bool multiSelect, bool useAutoSearchAttributes)
        {
            throw new NotImplementedException("Auto search waits on EntityAutoSearch (part 054, not in the build yet).");
        }

        public IVocabularyAutoSearch CreateAutoSearchForVocabulary(Control searchingControl, IList<string> vocNames, int maxItemsCount, AutoSearchMode mode, ICustomFilter filter, bool multiSelect, bool onlyActual, bool useAutoSearchAttributes)
        {
            throw new NotImplementedException("Auto search waits on VocabularyAutoSearch (part 054, not in the build yet).");
        }

        public INamesRecognition CreateNameRecognition(IList<string> entityNames, AutoSearchMode mode, ICustomFilter customFilter)
        {
            // Both names recognition members throw before looking at their arguments, so no
            // recognizer is built for entity names or for vocabulary names.
            throw new NotSupportedException("No names recognition exists in this client.");
        }

        public INamesRecognition CreateNameRecognitionForVocabulary(IList<string> vocNames, AutoSearchMode mode, ICustomFilter customFilter)
        {
            throw new NotSupportedException("No names recognition exists in this client.");
        }

        public ICustomFilter CreateCustomFilter(string filterXml)
        {
            // filterXml goes straight to the business layer's CustomFilter constructor, so any
            // parsing of it, and any failure, happens there and not in this factory.
            return new BusinessObjects.CustomFilter(filterXml);
        }

        public IVocNamesRecognForm GetVocNamesRecognForm()
        {
            // Ends in the NotSupportedException thrown by WindowManager.GetVocNamesRecognForm.
            return WindowManager.Instance.GetVocNamesRecognForm();
        }

        public Dictionary<DataRow, string> OpenDialogChoiceObjects(IWin32Window owner, string[] sourceVocabularies, string dialogChoiceObjectName, string panelChoiceObjectName, string panelChosenValuesName, Dictionary<DataRow, string> selected, out DialogResult dialogResult)
        {
            // Calls the Dictionary-based overload of WindowManager.OpenDialogChoiceObjects. That
            // overload throws before dialogResult is assigned, so callers get the exception and
            // never a result.
            return WindowManager.Instance.OpenDialogChoiceObjects(owner, sourceVocabularies, dialogChoiceObjectName, panelChoiceObjectName, panelChosenValuesName, selected, out dialogResult);
        }
    }
}
