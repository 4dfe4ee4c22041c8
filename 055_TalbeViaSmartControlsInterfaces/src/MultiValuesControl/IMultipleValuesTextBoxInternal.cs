using System;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs;
using Drawing = System.Drawing;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// Делегат обработчиков событий внутреннего интерфейса IMultipleValuesTextBoxInternal
    /// </summary>
    /// <param name="sender">Объект, вызвавший событие</param>
    /// <param name="e">Аргументы события</param>
    public delegate void IMultipleValuesTextBoxInternalEventHandler(IMultipleValuesTextBoxInternal sender, EventArgs e);

    /// <summary>
    /// Делегат обработчиков событий внутреннего интерфейса IMultipleValuesTextBoxInternal
    /// </summary>
    /// <typeparam name="TEventArgs">Тип аргументов события</typeparam>
    /// <param name="sender">Объект, вызвавший событие</param>
    /// <param name="e">Аргументы события</param>
    public delegate void IMultipleValuesTextBoxInternalEventHandler<TEventArgs>(IMultipleValuesTextBoxInternal sender, TEventArgs e);

    /// <summary>
    /// Внутренний интерфейс TextBox-а включения значений для многозначного текста
    /// </summary>
    public interface IMultipleValuesTextBoxInternal : IMultipleValuesTextBox, IDisposable
    {
        /// <summary>
        /// Событие ввода символа в TextBox
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler<KeyPressEventArgs> MVTextBoxTextKeyPress;

        /// <summary>
        /// Событие нажатия клавиши KeyDown
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler<KeyEventArgs> MVTextBoxKeyDown;

        /// <summary>
        /// Событие отпускания клавиши KeyUp
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler<KeyEventArgs> MVTextBoxKeyUp;

        /// <summary>
        /// Событие MouseDown
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler<MouseEventArgs> MVTextBoxMouseDown;

        /// <summary>
        /// Событие MouseUp
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler<MouseEventArgs> MVTextBoxMouseUp;

        /// <summary>
        /// Событие MouseMove
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler<MouseEventArgs> MVTextBoxMouseMove;
        
        /// <summary>
        /// Событие GotFocus для MVTextBox-а
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler MVTextBoxGottingFocus;

        /// <summary>
        /// Событие LostFocus для MVTextBox-а
        /// </summary>
        new event EventHandler LostFocus;

        /// <summary>
        /// Событие вставки разделителя в текст
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler<InsertDelimiterEventArgs> MVTextBoxInsertDelimitersInText;
       
        /// <summary>
        /// Событие очистки TextBox-а
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler MVTextBoxEmpted;

        /// <summary>
        /// Событие нажатия Enter в нераспознанном состоянии
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler MVTextBoxUnrecognized;

        /// <summary>
        /// Событие автопоиска
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler<AutoSearchSelectionEventArgs> MVTextBoxAutoSearchItemSelected;

        /// <summary>
        /// Событие нажатия Enter на неразрешённом блоке
        /// </summary>
        event IMultipleValuesTextBoxInternalEventHandler MVTextBoxEnterOnUnresolved;

        /// <summary>
        /// Подписка на KeyDown EditControl-а заданного порядка
        /// </summary>
        /// <param name="order">Порядок подписчика</param>
        /// <param name="editControlOnKeyDown">Обработчик</param>
        /// <returns>Подписка</returns>
        IOrderedSubscription GetEditControlKeyDownSubscription(int order, KeyEventHandler editControlOnKeyDown);

        #region Объявление запрошенных для проксирования из ITalbeViaTextBox событий и методов

        #region События

        /// <summary>
        /// Событие нажатия клавиши (контекст Form)
        /// </summary>
        new event KeyPressEventHandler KeyPress;

        /// <summary>
        /// Событие получения фокуса
        /// </summary>
        event EventHandler GotFocus;

        /// <summary>
        /// Событие нажатия кнопки мыши
        /// </summary>
        event MouseEventHandler MouseDown;

        /// <summary>
        /// Событие отпускания кнопки мыши
        /// </summary>
        event MouseEventHandler MouseUp;

        /// <summary>
        /// Событие перемещения мыши
        /// </summary>
        event MouseEventHandler MouseMove;

        /// <summary>
        /// Событие нажатия клавиши
        /// </summary>
        event KeyEventHandler KeyDown;

        /// <summary>
        /// Событие отпускания клавиши
        /// </summary>
        event KeyEventHandler KeyUp;

        /// <summary>
        /// Событие изменения текста
        /// </summary>
        event EventHandler TextChanged;

        /// <summary>
        /// Событие ухода с контрола
        /// </summary>
        event EventHandler Leave;

        #endregion
        #endregion
        
        #region Методы

        /// <summary>
        /// Поднять событие KeyPress
        /// </summary>
        void OnMVTextBoxTextKeyPress(KeyPressEventArgs e);

       /// <summary>
        /// Поднять событие MVTextBoxKeyDown
        /// </summary>
        void OnMVTextBoxKeyDown(KeyEventArgs key);

        /// <summary>
        /// Поднять событие MVTextBoxKeyUp
        /// </summary>
        void OnMVTextBoxKeyUp(KeyEventArgs key);
      
        /// <summary>
        /// Поднять событие MVTextBoxMouseUp
        /// </summary>
        void OnMVTextBoxMouseUp(MouseEventArgs key);

        /// <summary>
        /// Поднять событие  MVTextBoxMouseDown
        /// </summary>
        void OnMVBoxMouseDown(MouseEventArgs key);
        
        /// <summary>
        /// Поднять событие MVTextBoxMouseMove
        /// </summary>
        void OnMVTextBoxMouseMove(MouseEventArgs key);
        
        /// <summary>
        /// Поднять событие вставки разделителя
        /// </summary>
        void OnMVTextBoxInsertDelimitersInText(InsertDelimiterEventArgs e);

        /// <summary>
        /// Поднять событие очистки TextBox-а
        /// </summary>
        void OnMVTextBoxEmpted(EventArgs e);

        /// <summary>
        /// Поднять событие нажатия Enter в нераспознанном состоянии
        /// </summary>
        void OnMVTextBoxUnrecognized(EventArgs e);

        /// <summary>
        /// Поднять событие автопоиска
        /// </summary>
        void OnMVTextBoxAutoSearchItemSelected(AutoSearchSelectionEventArgs e);
        
        /// <summary>
        /// Поднять событие нажатия Enter на неразрешённом блоке
        /// </summary>
        void OnMVTextBoxEnterOnUnresolved(EventArgs e);

        /// <summary>
        /// Поднять событие перехода контекста ввода с блока
        /// </summary>
        void OnMVTextBoxGottingFocus(EventArgs e);
        #endregion
        #region Свойства

        /// <summary>
        /// Длина выделенного текста в EditControl-е
        /// </summary>
        int SelectionLenghtForEditControl { get; }

        #endregion
        #region Проксированные из контрола
        /// <summary>
        /// Проксировать форецолор из контрола на верх
        /// </summary>
        Drawing.Color ControlForeColor { get; set; }
        
        /// <summary>
        /// Проксировать текст из контрола на верх
        /// </summary>
        string ControlText { get; set; }

        /// <summary>
        /// Установить режим отображения контрола
        /// </summary>
        void SetVisibilityMode(MVTextBoxVisibilityMode mode);
        
        /// <summary>
        /// Выделить весь текст в EditControl-е
        /// </summary>
        void SelectAllInEditControl();

        /// <summary>
        /// Начало выделения в EditControl-е
        /// </summary>
        int SelectionStartForEditControl { get; }

        #endregion

        /// <summary>
        /// Попытаться отдать контекст ввода
        /// </summary>
        void FocusOnControl();

        /// <summary>
        /// Шрифт контрола.
        /// </summary>
        Drawing.Font Font { get; set; }

        /// <summary>
        /// Позволяет переместить каретку в текущее положение для текущего контрола. Может быть необходимо использовать для Maskd-Box-ов.
        /// </summary>
        void ResetSelectionLeaveCurrentPositionInEditControl();
    }

}
