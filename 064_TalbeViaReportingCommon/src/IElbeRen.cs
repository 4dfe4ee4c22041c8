using System;
using System.Collections.Generic;
using System.ServiceModel;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;
using TalbeVia.Common.Interfaces.Faults;
using TalbeVia.Reporting.Common.Faults;

namespace TalbeVia.Reporting.Common
{
    /// <summary>
    /// Контракт сервиса, предоставляющего возможность генерации и вывода печатных форм документов.
    /// </summary>
    [ServiceContract]
    public interface IElbeRen
    {
        /// <summary>
        /// Получить версию сервера печати.
        /// </summary>
        /// <returns>Версия сервера.</returns>
        [OperationContract]
        Version GetServerVersion();

        /// <summary>
        /// Завершить работу сервера печати.
        /// </summary>
        [OperationContract]
        void Exit();

        /// <summary>
        /// Проверить состояние сервера.
        /// </summary>
        [OperationContract]
        void Ping();

        /// <summary>
        /// Получить ответ на запрос получения формы документа.
        /// </summary>
        /// <param name="request">Идентификатор запроса.</param>
        /// <returns>Запрос получения.</returns>
        [OperationContract]
        [FaultContract(typeof(ReportingFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        ReportCompletionResponse CheckReportCompletion(ReportCompletionRequest request);

        /// <summary>
        /// Получить состояния документов из сервера печати.
        /// </summary>
        /// <returns>Коллекция документов с параметрами состояния.</returns>
        [OperationContract]
        [FaultContract(typeof(ReportingFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        List<ReportInfo> GetReportsState(Int64 userId);

        /// <summary>
        /// Получить идентификаторы готовых документов.
        /// </summary>
        /// <returns>Коллекция идентификаторов документов.</returns>
        [OperationContract]
        [FaultContract(typeof(ReportingFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        List<Guid> GetCompletedReports(Int64 userId);

        /// <summary>
        /// Подготовить печатную форму документа.
        /// </summary>
        /// <param name="request">Запрос на печать.</param>
        /// <returns>Асинхронный код ожидания готовности результата.</returns>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(ReportingFault))]
        [FaultContract(typeof(ReportingTemplateNotFoundFault))]
        [FaultContract(typeof(ReportingStoreFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        IAsyncResult BeginPrepareReport(ReportRequest request, AsyncCallback callback, object state);
        /// <summary>
        /// The End method carries no OperationContract, because WCF pairs it with
        /// BeginPrepareReport by name. Both methods form the single PrepareReport operation. The
        /// Begin attributes, including the fault contracts, cover the whole operation.
        /// </summary>
        ReportCompletionResponse EndPrepareReport(IAsyncResult result);

        /// <summary>
        /// Отменить выполнение запроса на печать.
        /// </summary>
        /// <param name="userId">Ид пользователя.</param>
        /// <param name="reportId">Ид запроса на печать.</param>
        [OperationContract]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(ReportingFault))]
        [FaultContract(typeof(ReportingTemplateNotFoundFault))]
        [FaultContract(typeof(ReportingStoreFault))]
        void CancelPrepareReport(Int64 userId, Guid reportId);
    }
}
