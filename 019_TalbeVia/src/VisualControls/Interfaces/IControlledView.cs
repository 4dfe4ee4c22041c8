namespace TalbeVia.VisualControls.Interfaces
{
    using System.Windows.Forms;
    using TalbeVia.BusinessObjects.Interfaces;

    /// <summary>
    /// Прдставление для кторллера.
    /// </summary>
    public interface IControlledView
    {
        #region Common

        /// <summary>
        /// Представление.
        /// </summary>
        Control Control { get; }

        /// <summary>
        /// Тип класса, используемого контроллером.
        /// </summary>
        IAttributeControllerFactory ControllerType { get; set; }

        /// <summary>
        /// Контроллер для экранного представление - управляет состоянием представления (загружает и сохраняет данные). 
        /// </summary>
        IController Controller { get; set; }

        /// <summary>
        /// Объект, для которого отображаются данные.
        /// </summary>
        IViewableObject BusinessObject { get; set; }

        #endregion

        /// <summary>
        /// Инициализирует контроллер и карточку.
        /// </summary>
        /// <param name="editMode"> Признак режима редактирования. </param>
        void Initialize(bool editMode);
    }
}
