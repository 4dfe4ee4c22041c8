using System;
using System.Data;
using System.IO;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Offline.Tools.Requests;
using TalbeVia.Repository;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Недостающие члены локального менеджера. Операции, которые выполняет только сервер: локальное хранилище их данных не хранит, и
    /// запросов для отложенной отправки на сервер для них нет (<see cref="OfflineDataFilter"/> всегда
    /// направляет их онлайн-менеджеру).
    /// </summary>
    public partial class LocalDataManager
    {
        /// <summary>
        /// В локальном режиме сессии на сервере нет.
        /// </summary>
        public Guid GetSessionId()
        {
            return Guid.Empty;
        }

        public void MoveInstructionToFolder(long instructionID, long sourceFolderID, long destinationFolderID)
        {
            throw NotAvailableOffline("MoveInstructionToFolder");
        }

        public void GetUnreadInstructionsCount(InstructionType instructionType, bool sync, Callback<long> callback)
        {
            throw NotAvailableOffline("GetUnreadInstructionsCount");
        }

        public void GetUnreadFolderInstructionsCount(long folderId, bool sync, Callback<long> callback)
        {
            throw NotAvailableOffline("GetUnreadFolderInstructionsCount");
        }

        public void GetInstructionsTreeData(long[] instructionIds, Callback<DataSet> callback, bool sync)
        {
            throw NotAvailableOffline("GetInstructionsTreeData");
        }

        public void GetTask(Guid taskID, GroupAttributes groupAttributes, string[] members, DataSetCallback callback, bool sync)
        {
            throw NotAvailableOffline("GetTask");
        }

        public void GetDocumentList(DocumentType documentType, long journalId, int startPosition, int itemCount,
            bool isSearchFolder, bool skipFullTextSearch, GroupAttributes groupAttributes, string[] members, string constraint, DataSetCallback callback, bool sync)
        {
            throw NotAvailableOffline("GetDocumentList");
        }

        public IReportParametersRuntime GetNewReportParameters(int reportID, string languagePrefix)
        {
            throw NotAvailableOffline("GetNewReportParameters");
        }

        public Stream GetReport(int reportId, ReportParameters parameters, Guid reportSessionId)
        {
            throw NotAvailableOffline("GetReport");
        }

        public void CancelReport(Guid reportSessionId)
        {
            throw NotAvailableOffline("CancelReport");
        }

        /// <summary>
        /// Подписчики <see cref="SessionInvalidation"/>. Локальный менеджер сессии на сервере не
        /// держит, поэтому событие не возникает.
        /// </summary>
        private EventHandler sessionInvalidation;

        /// <summary>
        /// Регистрирует запрос без связанных объектов и файлов.
        /// </summary>
        private CreateRequestData SynchronizedRegistrationRequest(IRequest request)
        {
            return SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized, null);
        }

        /// <summary>
        /// Регистрирует запрос без основного объекта.
        /// </summary>
        private CreateRequestData SynchronizedRegistrationRequest(IRequest request, BusinessObjectKey[] contains, BusinessObjectKey[] depends, long[] files, bool pinFiles, RequestSubType subType)
        {
            return SynchronizedRegistrationRequest(request, contains, depends, files, pinFiles, subType, null);
        }

        private static NotSupportedException NotAvailableOffline(string method)
        {
            var ex = new NotSupportedException(string.Format("Метод <{0}> выполняется только сервером и недоступен в локальном режиме.", method));
            log.Debug(ex.Message, ex);
            return ex;
        }
    }
}
