using System;
using System.Windows.Forms;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic
{
    /// <summary>
    /// Менеджер для отображения диалоговых окон
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// возвращает диалог выбора формата файла документа
        /// </summary>
        /// <param name="saveParams">текущие параметры сохранения</param>
        /// <param name="pageCount">текущее количество страниц в документе</param>
        /// <returns>диалоговое окно выбора формата файла</returns>
        IFenreMexDialogForm GetChooseFileFormatForm(SavingParameters saveParams, int pageCount);

        /// <summary>
        /// Возвращает диалоговое окно обычного сообщения в зависимости от MesID
        /// </summary>
        /// <param name="MesID"></param>
        /// <param name="MessParam1"></param>
        /// <param name="MessParam2"></param>
        /// <returns></returns>
        DialogResult GetDialogMessage(int MesID, string MessParam1, string MessParam2);


        /// <summary>
        /// Показывает диалоговое окно с просьбой подтверждения действия.
        /// </summary>
        /// <param name="owner">Родительское окно.</param>
        /// <param name="message">Текст сообщения.</param>
        /// <returns>Результат выбора в диалоговом окне.</returns>
        DialogResult ShowQuestion(IWin32Window owner, String message);


        /// <summary>
        /// Показывает диалоговое окно с сообщением об ошибке
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        void ShowError(String message);


        /// <summary>
        /// Показывает диалоговое окно с сообщением об ошибке
        /// </summary>
        /// <param name="owner">Родительское окно.</param>
        /// <param name="message">Текст сообщения</param>
        void ShowError(IWin32Window owner, String message);

        /// <summary>
        /// Показывает диалоговое окно с предупреждением
        /// </summary>
        /// <param name="owner">Родительское окно</param>
        /// <param name="message">Текст сообщения</param>
        void ShowWarning(IWin32Window owner, String message);
    }
}
