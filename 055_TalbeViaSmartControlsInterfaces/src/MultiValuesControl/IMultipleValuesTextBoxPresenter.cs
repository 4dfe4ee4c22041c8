using System;
using TalbeVia.BusinessObjects.Interfaces;
using Drawing = System.Drawing;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// Внутренний интерфейс TextBox-а включения значений для многозначного логического состояния
    /// </summary>
    public interface IMultipleValuesTextBoxPresenter : IDisposable
    {
        /// <summary>
        /// Цвет текста
        /// </summary>
        Drawing.Color RecognizedForeColor { get; set; }

        /// <summary>
        /// Установка текста и позиции начала
        /// </summary>
        /// <param name="value">Текст</param>
        /// <param name="startSelectionPosition">Позиция начала выделения. Null - в конец.</param>
        void SetTextUpdateStartSelection(string value, int? startSelectionPosition);

        /// <summary>
        /// Обновление внешнего вида
        /// </summary>
        void RefreshAppearance();

        /// <summary>
        /// Очистка
        /// </summary>
        void ClearBox();

        /// <summary>
        /// Включение/отключение подсветки блока
        /// </summary>
        bool Highlighted { get; set; }

        /// <summary>
        /// Является ли блок пустым
        /// </summary>
        /// <returns>true - пустым</returns>
        bool IsEmptyBox();

        /// <summary>
        /// Любой объект, который при необходимости хранится в контроле. Обеспечивает связь с бизнес-объектом.
        /// </summary>
        object TagObject { get; set; }

        /// <summary>
        /// Выделение всего текста в контроле
        /// </summary>
        void SelectAll();

        /// <summary>
        /// Выделение начинается в конце
        /// </summary>
        /// <returns>true - начинается в конце</returns>
        bool IsSelectionStartsAtEnding();

        /// <summary>
        /// Выделение начинается в позиции конца или перед разделителем
        /// </summary>
        /// <returns>true - начинается в позиции конца или перед разделителем</returns>
        bool IsSelectionStartsInEndPositionOrBeforeDelimiter();

        /// <summary>
        /// Выделение заканчивается в конце
        /// </summary>
        /// <returns>true - заканчивается в конце</returns>
        bool IsSelectionEndsInEndPosition();

        /// <summary>
        /// Выделение начинается в начале
        /// </summary>
        /// <returns>true - начинается в начале</returns>
        bool IsSelectionStartsInBeginPosition();

        /// <summary>
        /// Попытка передачи фокуса элементу внутри
        /// </summary>
        void FocusOnElement();

        /// <summary>
        /// Связанный с блоком объект БД
        /// </summary>
        IBusinessObject RecognizedObject { get; set;}

        /// <summary>
        /// Сбросить выделение
        /// </summary>
        void ResetSelection();

        /// <summary>
        /// Получает переменные пресентера
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <returns>Значение</returns>
        object GetCustomVariable(string key);

        /// <summary>
        /// Устанавливает переменные пресентера
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="value">Значение</param>
        void SetCustomVariable(string key, object value);
        
        /// <summary>
        /// Можно ли обрабатывать нажатия клавиш для EditControl-а.
        /// </summary>
        bool CanProccessTextEditControlKeyDown();

        /// <summary>
        /// Необходимо ли валидировать блок при нажатии Enter
        /// </summary>
        bool ValidateOnEnter { get; }

        /// <summary>
        /// Быстрое распознавание блока
        /// </summary>
        /// <param name="newText">Отображение блока</param>
        /// <param name="recognizedObject">Связанный объект</param>
        void Recognize(string newText, IBusinessObject recognizedObject);

        /// <summary>
        /// Отображение блока
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Значение блока
        /// </summary>
        string Value { get; }

        /// <summary>
        /// True - в блок был подставлен какой-то объект, Text должно соответствовать этому объекту (если это положение)
        /// или не соответствовать (если это отрицание). False - произвольный ввод, его необходимо валидировать перед
        /// обработкой.
        /// </summary>
        bool Recognized { get; }

        /// <summary>
        /// Обновление подсветки контрола
        /// </summary>
        void UpdateHightLight();

        /// <summary>
        /// Установить жирность шрифта
        /// </summary>
        /// <param name="value">True - жирным, false - обычным</param>
        void SetBoldFont(bool value);
    }
}
