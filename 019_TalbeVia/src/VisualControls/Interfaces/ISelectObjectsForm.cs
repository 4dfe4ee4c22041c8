namespace TalbeVia.VisualControls.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;


    /// <summary>
    /// Форма выбора объектов
    /// </summary>
    public interface ISelectObjectsForm: IDisposable
    {
        #region Public Properties


        /// <summary>
        /// Список доступных типов объектов для выбора
        /// </summary>
        string[] AvailableObjectTypes { get; }

        /// <summary>
        /// Словарь выбранных адресатов: ключ - выделенная строка таблицы (var idColumn = selectedInfo.Cells.Find("ID") as UltraGridCell;), значение - типка объекта (Корреспондент/Внутренний адресат/...)
        /// </summary>
        Dictionary<DataRow, string> SelectedReceivers { get; }

        /// <summary>
        /// Можно или нет выбирать несоклько объектов
        /// </summary>
        bool MultiSelect { get; set; }

        #endregion


        /// <summary>
        /// Восстановить состояние формы для дальнейей работы
        /// </summary>
        void SetSelectedItems(long[] ids);

        /// <summary>
        /// Показать диалог
        /// </summary>
        /// <returns>Пользователь нажал ок?</returns>
        DialogResult ShowDialogForeground(IWin32Window ownerForm);
    }
}
