using System.Windows.Forms;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Интерфейс форм, работающих с карточками (состоящими из вкладок).
    /// Используется для работы с формами карточек регистрации, ординаров и задач.
    /// </summary>
    public interface IFormWithFlexibleCard
    {
        /// <summary>
        /// Добавляет дополнительный объект, связанный с открытым окном.
        /// Если передать повторно объект с другой формой, то произойдет исключение.
        /// </summary>
        void AddCustomContext(object context, Form owner);

        /// <summary>
        /// Вызывается из карточек записей в случае успешного сохранения.
        /// Освобождает все ассоциации переданного окна с объектами контекста.
        /// </summary>
        void ReleaseCustomContexts(Form owner);
    }
}
