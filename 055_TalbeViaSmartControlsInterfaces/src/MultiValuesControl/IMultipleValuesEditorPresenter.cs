using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// Holds the editor's box logic: selection, recognition, clipboard and focus.
    /// </summary>
    public interface IMultipleValuesEditorPresenter : IDisposable
    {
        /// <summary>
        /// Выделение и перевод курсра на последний бокс в режиме не много выборки
        /// если последний бокс не непустой то создает новый бокс либо переводит фокус на бокс перед ним
        /// </summary>
        void SelectAndFocusLastBoxInNotMultiselectMode();
        /// <summary>
        /// Selects and focuses the first box that has a recognized value.
        /// </summary>
        void SelectAndFocusOnFirstRecognizedBox();

        IEnumerable<IMultipleValuesTextBox> RecognizeNewValueList(IEnumerable<ValueBusinessObject> addingData);

        IEnumerable<IMultipleValuesTextBox> GetSelectedNotEmptyBoxes();
        
        bool IsAnyTextToCopy();

        /// <summary>
        /// Raised when boxes are added to or removed from the collection.
        /// </summary>
        event NotifyElementsCollectionChangedEventHandler CollectionChanged;

        void PasteFromClipboard();
        void CopySelectedToClipboard();
        void DeleteSelected();
        void CutSelectedToClipboard();
        void ResetBoxes();

        /// <param name="multipleValuesTextBox">Базовый текстбокс, от которого попытаемся найти следующий</param>
        /// <returns>Окажеться ли нулл, если от this`a нету распознаных элементов</returns>
        IMultipleValuesTextBox GetNextRecognizedBox(IMultipleValuesTextBox multipleValuesTextBox);
        IMultipleValuesTextBox GetFirstBox();
        IMultipleValuesTextBox GetFirstRecognizedBox();
        IEnumerable<IMultipleValuesTextBox> GetAllRecognBoxes();
        /// <summary>
        /// Unlike the editor's GetAllNotRecognBoxes, this one leaves out empty boxes.
        /// </summary>
        IEnumerable<IMultipleValuesTextBox> GetAllNotEmptyNotRecognBoxes();
        IEnumerable<IMultipleValuesTextBox> GetAllBoxes();
        /// <summary>
        /// Распознает значение путем выбора из списков при AutoSearch или пердоставлением объекта <paramref name="businessObject"/>
        /// </summary>
        IMultipleValuesTextBox RecognizeNewValue(string value, IBusinessObject businessObject);
        IMultipleValuesTextBox SetNewValue(string value, string type);
        void RecognizeItemListWithoutChangingFocus(Dictionary<IMultipleValuesTextBox, RecognizedObjectData> recognizedBoxes);
        void RecognizeItemListWithFocusing(Dictionary<IMultipleValuesTextBox, RecognizedObjectData> recognizedBoxes);
        IEnumerable<IMultipleValuesTextBox> BoxesWithTag { get; }
        
        void RefreshAppearance();
        void UpdateAutoSearch(IList<string> entityNames);
        void UpdateAutoSearchFilter(IAutoSearchFilter autoSearchFilter);
       
        void UpdateBoxesHighLight(System.Drawing.Color backColor);
        
        
        /// <summary>
        /// Must be called before auto-search is used, as with the editor's Init.
        /// </summary>
        void Init(List<string> autoSearchEntityNames, IAutoSearchFilter autoSearchFilter);
        

        IList<string> AutoSearchEntityNames { get; }
       
        /// <summary>
        /// Entry points that the view calls when the control is clicked or loses focus.
        /// </summary>
        void ProccessMultipleValuesControlMouseClick();
        PromptDragDrop DropCallback { get; set; }
        CleanBoxCheckCheck CleanBoxCheckCallback { get; set; }
        void SelectAll();
        void ProccessMultipleValuesControlLeave();
        void SelectNotResognizedBoxes();
        /// <summary>
        /// Выделение TextBox и установка фокуа в не мультиселект
        /// (диактивация активного)
        /// </summary>
        void SelectAndFocusOnBox(IMultipleValuesTextBox box);
    }
}
