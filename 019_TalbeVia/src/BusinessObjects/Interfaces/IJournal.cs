using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Определяет метод, позволяющий проверить есть ли у пользователя право на
    /// выполнения операции над объектом.
    /// </summary>
    public interface IJournal : IStorableBusinessObject, IObjectListContainer
    {
        /// <summary>
        /// Документы, зарегистрированные в журнале
        /// </summary>
        IModifiableList<IDocument> Documents { get; }

        /// <summary>
        /// Определяет, есть ли у пользователя указанное право. Использует внутренние виртуальные функции, поэтому не нуждается в обращении к серверу.
        /// </summary>
        /// <param name="rightID">Идентификатор права.</param>
        /// <returns><value>true</value>, если у текущего пользователя есть право.</returns>
        bool CheckRight(long rightID);

        /// <summary>
        /// Определяет, есть ли у заданного пользователя указанное право. Использует внутренние виртуальные функции, поэтому не нуждается в обращении к серверу.
        /// </summary>
        /// <param name="rightID">Идентификатор права.</param>
        /// <param name="userID">Идентификатор пользователя.</param>
        /// <returns><value>true</value>, если у пользователя есть право.</returns>
        bool CheckRight(long rightID, long userID);
    }
}
