namespace TalbeVia.VisualControls.Interfaces
{
    using System.Collections.Generic;
    using System.Windows.Forms;


    /// <summary>
    /// Результат выбора объекта в диалоге.
    /// </summary>
    public interface ISelectDialogResult
    {
        #region Public Properties

        /// <summary>
        /// Выбранные объекты
        /// </summary>
        IList<long> SelectedObjectsIds { get; }

        /// <summary>
        /// Результат диалогового окна
        /// </summary>
        DialogResult Result { get; set; }

        #endregion

    }
}
