using System.Collections.Generic;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Интерфейс для регистрации пользовательских данных в локальном контексте
    /// </summary>
    public interface ICustomContext
    {
        /// <summary>
        /// Текущий объект пользовательских данных. Объект, к которому планируется обращаться из кода
        /// </summary>
        object Current { get; }

        /// <summary>
        /// Все зарегистрированные в данном контексте объекты после использования RegisterAdditionalCurrent
        /// Есть свойство Current. Обращаться к нему намного удобнее
        /// </summary>
        IList<object> All { get; }
    }
}
