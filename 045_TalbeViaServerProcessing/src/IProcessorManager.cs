using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Менеджер процессоров.
    /// </summary>
    public interface IProcessorManager
    {
        /// <summary>
        /// Создает процессор.
        /// </summary>
        /// <param name="action">Действие.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="transaction">Транзакция.</param>
        /// <param name="parentProcessor">Родительский процессор.</param>
        /// <returns>Процессор.</returns>
        IProcessor CreateProcessor(ActionInfo action, RequestInfo request, ITransactionEntry transaction, IProcessor parentProcessor);

        /// <summary>
        /// Проверялка прав. Фактически она здесь просто записана.
        /// </summary>
        IRightChecker RightChecker { get; }

        /// <summary>
        /// Отменяет запрос с указанным ID
        /// </summary>
        /// <param name="ID">ID отменяемого запроса</param>
        void Cancel(long ID);

        /// <summary>
        /// Выполняет запрос на запись.
        /// </summary>
        /// <param name="request">Данные запроса.</param>
        void Execute(RequestInfo request);
    }
}
