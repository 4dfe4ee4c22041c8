using System;
using System.Drawing;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// Extends the editor with the event raisers and factory methods that the boxes and the
    /// presenter call.
    /// </summary>
    public interface IMultipleValuesEditorInternal : IMultipleValuesEditor
    {
        void OnTabPress(MvTextBoxEventArgs e);
        void OnAutoSearchItemSelected(MvTextBoxAutoSearchSelectionEventArgs e);
        void OnRecognized(MvTextBoxEventArgs e);
        void OnUnrecognized(MvTextBoxEventArgs e);
        void OnBoxMouseDown(MvTextBoxMouseEventArgs e);
        void OnBoxCreated(MvTextBoxEventArgs e);
        void OnEnterOnUnresolved(MvTextBoxEventArgs e);
        /// <summary>
        /// The returned IDisposable marks a batch of UI updates, which ends when it is disposed, so
        /// use it in a using block.
        /// </summary>
        IDisposable PacketUIUpdate();
        /// <summary>
        /// Creates the auto-search engine for one box with the given filter.
        /// </summary>
        IAutoSearchStruct CreateAutoSearchEngine(IAutoSearchFilter autoSearchFilter
                                                , IMultipleValuesTextBox multipleValuesTextBox);
        
        /// <summary>
        /// Создает новый компонент MultipleValuesTextBoxInstance, инициализируя необходимые подписки
        /// и настройки 
        /// </summary>       
        IMultipleValuesTextBoxInternal CreateNewMultipleValuesTextBoxInstance();

        /// <summary>
        /// Возвращает следующий по ходу печатания компонент процента, 
        /// относительно заданного компонента. В случае отсутствия последнего, метод вернет его
        /// </summary>
        IMultipleValuesTextBox GetNewBoxByOldBoxLocation(IMultipleValuesTextBox oldBox, Point locationInOldBox);
        /// <summary>
        /// ContainsFocus and Focus follow the Control members of the same name.
        /// </summary>
        bool ContainsFocus { get;  }
        bool Focus();
    }
}
