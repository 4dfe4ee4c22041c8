using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.Processing
{
    public interface IBusinessRequestManager
    {
        /// <summary>
        /// Runs a business request synchronously on the caller's thread.
        /// </summary>
        void Execute(IRequest request);
        /// <summary>
        /// Выполняет перенос результата запроса в запрос-получатель результата по настройкам, указанным на сервере. 
        /// Отличие данного метода от метода ReturnTransferToRequest() заключается в том, что рассчитываемый результат останется в памяти и, следовательно,
        /// после завершения данного метода на запрос-получатель может применяться последующий перенос результата по настройкам сервера
        /// <param name="request">Запрос в результате которого ожидается применение переноса результата на другой запрос в соответствии с настройками сервера. Так же это запрос-источник результата</param>
        /// </summary>
        void TransferToRequest(IRequest request);
        /// <summary>
        /// Выполняет перенос результата запроса в запрос-получатель результата по настройкам, указанным в вызове метода. 
        /// Если в ряде следующих переносов результат трансферта не был использован, то фреймворк сам спросит сервер об очередной настройке переноса
        /// <param name="currentRequest">Запрос-источник результата</param>
        /// <param name="nextRequest">Запрос-получатель результата</param>
        /// </summary>
        void ReturnTransferToRequest(IRequest currentRequest, IRequest nextRequest);
    }
}
