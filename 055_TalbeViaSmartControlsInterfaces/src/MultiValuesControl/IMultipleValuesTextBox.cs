using System;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.SmartControls.Interfaces.AutoSearch;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// One value box inside the multi-value editor. It holds the text and the business object
    /// recognized for that text.
    /// </summary>
    public interface IMultipleValuesTextBox:IDisposable
    {
        Cursor Cursor { get; set; }
        ISearchableControl GetSearchAdapter(ISearchAdapterFactory factory);
        bool IsSelectionStartsFromBegining();
        bool IsSelectionStartsAtEnding();
        /// <summary>
        /// This also counts a caret placed just before a delimiter as being at the end.
        /// </summary>
        bool IsSelectionStartsAtEndingOrBeforeDelimiter();
        bool IsSelectionEndsAtEnding();
        
        /// <summary>
        /// Получение/установка связанного с данным контролом объекта
        /// </summary>
        object TagObject { get; set; }
        /// <summary>
        /// Показывает, сфокусирован ли  TextBox
        /// </summary>
        bool IsFocused { get; }
        
        /// <summary>
        /// Универсальный объект в котором храниться распознанное значение
        /// </summary>        
        IBusinessObject RecognizedObject { get; set; }
        
        /// <summary>
        /// Устаналивает значение, обновляет начало выделения.
        /// </summary>
        /// <param name="value">Значение</param>
        /// <param name="startSelectionPosition">Начало выделения</param>
        void SetTextUpdateStartSelection(string value
                                                , int? startSelectionPosition);

        void FocusOnElement();
        
        /// <summary>
        /// A key-value store attached to the box for extra per-box data.
        /// </summary>
        void SetCustomVariable(string key, object value);
        object GetCustomVariable(string key);
        /// <summary>
        /// Жирное ли начертание шрифта
        /// </summary>
        bool FontBold { get; set; }
        
        /// <summary>
        /// Caret or selection start, given as a character index.
        /// </summary>
        int StartSelection { get;set; }
        
        /// <summary>
        /// Both UpdateHighLight and UpdateHightLight are declared, so an implementation must
        /// provide both.
        /// </summary>
        void UpdateHighLight();
        
        Color RecognizedForeColor { get; set; }
        /// <summary>
        /// На справочный объект есть ссылка
        /// </summary>
        bool Recognized { get;}
        /// <summary>
        /// Обновляет цвет заливки и цвет текста
        /// </summary>
        void RefreshAppearance();
        
        /// <summary>
        /// Исключаемые распознавания значения
        /// </summary>
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Guid, string>> ExceptItems { get; set; }
        
         /// <summary>
         /// Value has only a getter while Text can be set, so the two are kept apart.
         /// </summary>
         string Value { get; }
        string Text { get; set; }
        /// <summary>
        /// Sets the text and the recognized object in one call.
        /// </summary>
        void Recognize(string newText, IBusinessObject recognizedObject);
        void ResetSelection();
        void SelectAll();

        /// <summary>
        /// Внутренний класс автопоиска
        /// </summary>
        IAutoSearchStruct AutoSearchData { get; set; }
        Color BackColor { get;  set; }
        /// <summary>
        /// Выделен ли данный TextBox
        /// </summary>
        bool Highlighted { get; set; }

        /// <summary>
        /// Устанавливает цветовое оформление для контрола в соответсии с цветовой схемой пользователя
        /// </summary>
        void SetSkinColors(Color backColor);
        /// <summary>
        /// Lets callers check for a disposed box before using it.
        /// </summary>
        bool Disposed { get;  }
        void Detach();
        void ClearBox();
        /// <summary>
        /// Moves the caret to the character under the given point.
        /// </summary>
        void ChangeCharIndexFromPosition(Point p);
        void UpdateHightLight();
        
        /// <summary>
        /// True when the box holds no value.
        /// </summary>
        bool IsEmptyBox();

        /// <summary>
        /// Имя контрола
        /// </summary>
        string Name { get; set; }
    }
}
