using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   /// <summary>
   /// Entry point for client requests; results are delivered to the receiver under the given
   /// requestID, not returned.
   /// </summary>
   public interface IDataSource
   {
      /// <summary>
      /// Коммитит указанную транзакцию.
      /// </summary>
      /// <param name="transaction">Транзакция</param>
      void CommitTransaction(ITransactionEntry transaction);
      /// <summary>
      /// Выполнение запроса от внешнего клиента.
      /// </summary>
      /// <param name="request">Запрос</param>
      /// <param name="receiver">Обработчик</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <exception cref="ArgumentNullException">request = null или receiver = null</exception>
      void ProcessRequest(DataRequest request, IServerDataReceiver receiver,
                          long requestID);
      /// <summary>
      /// Выполнение запроса от внешнего клиента, в рамках уже существующей транзакции
      /// </summary>
      /// <param name="request">Запрос</param>
      /// <param name="receiver">Обработчик</param>
      /// <param name="requestID">Идентификатор запроса</param>
      /// <exception cref="ArgumentNullException">request = null или receiver = null</exception>
      void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver,
                          long requestID);
      /// <summary>
      /// Роллбечит указанную транзакцию.
      /// </summary>
      /// <param name="transaction">Транзакция</param>
      void RollbackTransaction(ITransactionEntry transaction);
   }
}
