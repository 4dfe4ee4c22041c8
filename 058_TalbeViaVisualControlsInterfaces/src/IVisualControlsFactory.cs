using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.NamesRecognition;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Creates dialogs, auto-search helpers, name recognition and filters for client controls.
    /// </summary>
    public interface IVisualControlsFactory
    {
        void OpenPropertiesOnTab(IBusinessObject businessObject, string tabName);
        void GroupSaveFilesInOS(System.Windows.Forms.IWin32Window owner, IRuntimeDocument doc, IEnumerable<IFileSource> files);
        /// <summary>
        /// callerSource names the caller of the form.
        /// </summary>
        ISelectDocumentForm GetSelectDocumentForm(bool showArhive, string callerSource);

        IAutoSearch CreateAutoSearch(IAutoSearchDataSource dataSource, System.Windows.Forms.Control searchingControl);
        /// <summary>
        /// Keys and values of the dictionary make up the search source; mode controls how matching
        /// works.
        /// </summary>
        IAutoSearch CreateAutoSearch(IDictionary<object, object> dataSource, AutoSearchMode mode, System.Windows.Forms.Control searchingControl, bool searchTextMultiSelect, bool useAutoSearchAttributes);
        IAutoSearch CreateAutoSearch(IEnumerable<AttributeValue> values, AutoSearchMode mode, System.Windows.Forms.Control searchingControl);
        /// <summary>
        /// Searches entities by name. filter limits the results; multiSelect allows several values
        /// split by a separator.
        /// </summary>
        IEntityAutoSearch CreateAutoSearch(System.Windows.Forms.Control searchingControl, IList<string> entityNames, int maxItemsCount, AutoSearchMode mode, ICustomFilter filter, bool multiSelect, bool useAutoSearchAttributes);
        /// <summary>
        /// onlyActual is passed through as a flag that limits results to actual vocabulary items.
        /// </summary>
        IVocabularyAutoSearch CreateAutoSearchForVocabulary(System.Windows.Forms.Control searchingControl, IList<string> vocNames, int maxItemsCount, AutoSearchMode mode, ICustomFilter filter, bool multiSelect, bool onlyActual, bool useAutoSearchAttributes);

        /// <summary>
        /// Recognizes typed names as objects of the given entities, without a control.
        /// </summary>
        INamesRecognition CreateNameRecognition(IList<string> entityNames, AutoSearchMode mode, ICustomFilter customFilter);
        INamesRecognition CreateNameRecognitionForVocabulary(IList<string> vocNames, AutoSearchMode mode, ICustomFilter customFilter);

        /// <summary>
        /// Builds a filter from its XML text form.
        /// </summary>
        ICustomFilter CreateCustomFilter(string filterXml);

        IVocNamesRecognForm GetVocNamesRecognForm();

/// <summary>
        /// Вызов формы выбора из справочников
        /// </summary>
        /// <param name="owner">Родительская форма</param>
        /// <param name="sourceVocabularies">Системеные имена источников данных (указываются в параметрах аттрибутов, колонок, контролов и тд.)</param>
        /// <param name="dialogChoiceObjectName">Системное имя главного контрола открываемой формы</param>
        /// <param name="panelChoiceObjectName">Системное имя панели выбора элементов</param>
        /// <param name="panelChosenValuesName">Системное имя панели результата выбора</param>
        /// <param name="selected">Словарь с выбранными значениями. Ключ элемент данных справочника (который будет записан в результат), а значение строка, которая будет отображена в списке результатов выбора</param>
        Dictionary<DataRow, string> OpenDialogChoiceObjects(IWin32Window owner, string[] sourceVocabularies, string dialogChoiceObjectName, string panelChoiceObjectName, string panelChosenValuesName, Dictionary<DataRow, string> selected, out DialogResult dialogResult);


    }
}
