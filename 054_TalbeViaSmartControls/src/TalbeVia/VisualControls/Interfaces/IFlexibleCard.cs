using DevExpress.XtraLayout;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces.Helpers;
using TalbeVia.Repository;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    ///     Интерфейс карточки
    /// </summary>
    public interface IFlexibleCard : IController
    {
        /// <summary>
        ///     Текущее состояние документа
        /// </summary>
        DocumentMode CurrentOperation { get; set; }

        /// <summary>
        ///     Подключенный объект
        /// </summary>
        IViewableObject BusinessObject { get; set; }

        /// <summary>
        ///     Список
        /// </summary>
        IObjectListContainer VocabulariesList { get; set; }

        /// <summary>
        ///     Текущий пользователь
        /// </summary>
        BaseUserBusinessObject CurrentUser { get; set; }
        /// <summary>
        ///     При сохранении только обновляет данные без закрытия
        /// </summary>
        bool KeepOpenAfterSave { get; set; }
    }
}
