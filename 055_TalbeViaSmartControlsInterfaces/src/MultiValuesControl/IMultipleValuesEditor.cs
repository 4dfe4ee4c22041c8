/*
 * Declares an editor that holds a list of IMultipleValuesTextBox boxes, each with text and, once
 * recognized, an IBusinessObject. Callers set it up with Init, passing auto-search entity names
 * and an IAutoSearchFilter. They can later update these through UpdateAutoSearch and
 * UpdateAutoSearchFilter. Values enter through RecognizeNewValue, RecognizeNewValueList or
 * SetNewValue, which return boxes, and are read back through the Get queries and the clipboard
 * members. Events report tab presses, recognition changes, box creation, mouse-down and
 * auto-search selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// Extends IDisposable, so its owner disposes it after use.
    /// </summary>
    public interface IMultipleValuesEditor : IDisposable
    {
        event EventHandler<MvTextBoxEventArgs> TabPress;
        event EventHandler<MvTextBoxEventArgs> EnterOnUnresolved;
        /// <summary>
        /// Uses the standard CancelEventHandler, so a handler can set Cancel on its arguments.
        /// </summary>
        event System.ComponentModel.CancelEventHandler Validating;
        event EventHandler<MvTextBoxAutoSearchSelectionEventArgs> AutoSearchItemSelected;
        event EventHandler<MvTextBoxEventArgs> Recognized;
        event EventHandler<MvTextBoxEventArgs> Unrecognized;
        event EventHandler<MvTextBoxMouseEventArgs> BoxMouseDown;
        event EventHandler<MvTextBoxEventArgs> BoxCreated;
        void SelectAndFocusOnFirstRecognizedBox();
        void SelectAndFocusOnBox(IMultipleValuesTextBox box);

        System.Func<bool> CanLeaveCallback { get; set; }
        System.Collections.Generic.IEnumerable<IMultipleValuesTextBox> GetSelectedNotEmptyBoxes();
        bool IsAnyTextToCopy();
        bool Enabled { get; set; }
        
        /// <summary>
        /// Фон окна
        /// </summary>
        /// <value>The back color.</value>
        Color BackColor { get; set; }
        
        /// <summary>
        /// Цвет текста
        /// </summary>
        /// <value>The color of the fore.</value>
        Color ForeColor { get; set; }
        
        /// <summary>
        /// Использует для DragDrop как способ выборки объекта
        /// </summary>
        ContextMenu ContextMenu { get; set; }
        
        IMultipleValuesTextBox GetFirstRecognizedBox();
        
        PromptDragDrop DropCallback { get; set; }
        /// <summary>
        /// Holds a CleanBoxCheckCheck, a predicate that receives one box and returns a bool.
        /// </summary>
        CleanBoxCheckCheck CleanBoxCheckCallback { get; set; }
        System.Collections.Generic.IList<string> AutoSearchEntityNames { get; }
        bool UseAutoSearchAttributes { get; set; }
        /// <summary>
        /// Init takes a concrete List&lt;string&gt;, while AutoSearchEntityNames exposes an
        /// IList&lt;string&gt;.
        /// </summary>
        void Init(System.Collections.Generic.List<string> autoSearchEntityNames
            , IAutoSearchFilter autoSearchFilter
            );

        void UpdateAutoSearchFilter(IAutoSearchFilter autoSearchFilter);
        void ResetBoxes();
        IMultipleValuesTextBox GetFirstBox();
        System.Collections.Generic.IEnumerable<IMultipleValuesTextBox> GetAllRecognBoxes();
        System.Collections.Generic.IEnumerable<IMultipleValuesTextBox> GetAllNotRecognBoxes();
        System.Collections.Generic.IEnumerable<IMultipleValuesTextBox> GetAllBoxes();
        IMultipleValuesTextBox RecognizeNewValue(string value, IBusinessObject businessObject);
        System.Collections.Generic.IEnumerable<IMultipleValuesTextBox> RecognizeNewValueList(
            System.Collections.Generic.IEnumerable<ValueBusinessObject> addingData);
        IMultipleValuesTextBox SetNewValue(string value, string type);
        /// <summary>
        /// Dictionary keys are boxes, so one call can carry at most one RecognizedObjectData per
        /// box.
        /// </summary>
        void RecognizeItemListWithoutChangingFocus(System.Collections.Generic.Dictionary<IMultipleValuesTextBox, RecognizedObjectData> recognizedBoxes);
        void RecognizeItemListWithFocusing(System.Collections.Generic.Dictionary<IMultipleValuesTextBox, RecognizedObjectData> recognizedBoxes);
        System.Collections.Generic.IEnumerable<IMultipleValuesTextBox> BoxesWithTag { get; }
        
        void RefreshAppearance();
        void UpdateAutoSearch(System.Collections.Generic.IList<string> entityNames);
        void PasteFromClipboard();
        void CopySelectedToClipboard();
        void DeleteSelected();
        void CutSelectedToClipboard();
        
        /// <summary>
        /// Выделение только распознаных или только не распознаных мульти боксов
        /// </summary>
        void SelectAll();
        void SelectNotResognizedBoxes();
        /// <summary>
        /// Takes the background color as an argument, unlike UpdateHighLight on a single box, which
        /// takes none.
        /// </summary>
        void UpdateBoxesHighLight(Color backColor);
    }
}
