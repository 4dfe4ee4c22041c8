using System;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Интерфейс формы карточки регистрации
    /// </summary>
    public interface IDocCard : IFormWithFlexibleCard
    {
        /// <summary>
        /// Identifiers of parent files to be deleted.
        /// </summary>
        Int64[] ParentFilesToDelete { get; set; }

        /// <summary>
        /// Выбирает вкладку ординаров по ID ординара
        /// </summary>
        /// <param name="mailId">ID ординара, по которому необходимо выбрать вкладку</param>
        /// <returns>true - все нормально, false - нужно закрыть карточку.</returns>
        bool SelectInstructionsTab(Int64 mailId);        
    }
}
