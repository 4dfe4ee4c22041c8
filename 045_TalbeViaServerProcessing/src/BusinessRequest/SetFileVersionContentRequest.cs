/*
 * Replaces the stored content of one document version, found by its version ID, inside a
 * transaction that also covers the document lock. Execute wraps ExecuteNoCatch. ExecuteNoCatch
 * checks its input, then reads the version row for its document ID, server update time and
 * subversion number. It rejects the write if the client supplied a last-change time that differs
 * from the server's. Inside the transaction it takes the document lock unless the user already
 * holds it, writes content, size and status, releases only a lock it took itself, and completes
 * the transaction last.
 */
namespace TalbeVia.Server.Processing.BusinessRequest
{
    using System;
    using System.Data;
    using System.Reflection;
    using Common.Interfaces.Exceptions;
    using CommonTypes;
    using CommonTypes.Exceptions;
    using CommonTypes.Utils;
    using Common.Interfaces.CommonTypes.Utils;
    using DataLayer;
    using Repository;
    using Repository.Constraints;
    using Repository.Interfaces;
    using TalbeVia.Repository;
    using log4net;
    using RepositoryEntityNames = Constants.RepositoryEntityNames;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
    using ServerTypes = TalbeVia.CommonTypes.ServerTypes;

    /// <summary>
    /// Запрос на обновление содержимого файлового постредства по ID версии документа
    /// </summary>
    public sealed class SetFileVersionContentRequest : WriteRequest
    {
        /// <summary>
        /// ID версии документа
        /// </summary>
        private readonly long _versionID;
        /// <summary>
        /// Время последнего изменения
        /// </summary>
        private readonly DateTime? _lastChangeTime;
        /// <summary>
        /// Содержимое документа
        /// </summary>
        private readonly byte[] _content;

        /// <summary>
        /// Статус файла
        /// </summary>
        private readonly long _statusID;

        /// <summary>
        /// Логгер класса Request
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Конструктор класса SetFileVersionContentRequest
        /// </summary>
        /// <param name="container">Объект IObjectContainer, который проброшен как статика для запроса SetFileVersionContentRequest</param>
        /// <param name="user">Объект IUserData, который проброшен как статика для запроса SetFileVersionContentRequest</param>
        /// <param name="versionID">ID версии документа</param>
        /// <param name="lastChangeTime">Время последнего изменения</param>
        /// <param name="content">Содержимое документа</param>
        /// <param name="statusID">Статус файла</param>
        public SetFileVersionContentRequest(
            IObjectContainer container,
            IUserData user,
            long versionID,
            DateTime? lastChangeTime,
            byte[] content,
            long statusID)
            : base(container, user, null, versionID)
        {
            _versionID = versionID;
            _lastChangeTime = lastChangeTime;
            _content = content;
            _statusID = statusID;
        }

        /// <summary>
        /// Метод, выполняющий запрос
        /// </summary>
        public override void Execute()
        {
            // Exceptions that are already logged are logged once more with the version ID and
            // rethrown unchanged. Any other exception is wrapped in a ProcessingException built
            // with this class's logger, so callers see only these two kinds.
            try
            {
                ExecuteNoCatch();
            }
            catch(LoggedException)
            {
                log.ErrorFormat("Ошибка при выполнении запроса SetFileVersionContentRequest, id={0}", _versionID);
                throw;
            }
            catch(Exception ex)
            {
                throw new ProcessingException(log, ex, "Ошибка при выполнении запроса SetFileVersionContentRequest, id={0}", _versionID);
            }
        }

        private void ExecuteNoCatch()
        {
            // Input is checked before any data access. A zero or negative version ID, or null
            // content, fails at once. An empty array passes and is stored with Size 0.
            if (_versionID <= 0)
                throw new ProcessingException("_versionID <= 0", log);
            if (_content == null)
                throw new ProcessingException( "_content == null",log);

            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            const string entityName = "VERSION";
            var entity = repository.GetEntity(entityName);
            // Selects the version by its single model key. Only the first row is used below, and
            // an empty result ends the request before any transaction is opened.
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, entity.SingleModelKey, _versionID, true, false);
            var readQuery = new ReadQuery(entity, constraint);
            readQuery.AddAttribute("DocumentID");
            readQuery.AddAttribute("ServerLastUpdateTime");
            readQuery.AddAttribute("SubVerN");
            var result = SimpleDataLoader.GetData(Container.DataManager, readQuery);
            var data = result.Data.Tables[entity.Name];
            if (data.Rows.Count == 0)
                throw new ProcessingException(log, "Версия не найдена, id={0}", _versionID);
            long documentId = data.Rows[0].AsLong("DocumentID");
            var serverLastUpdateTime = data.Rows[0].AsDate("ServerLastUpdateTime");
            int subVerN = data.Rows[0].AsInt("SubVerN");

            // This is an optimistic concurrency check. A null client time skips it. Otherwise the
            // request fails when CommonUtils.DatesEqual finds the client time and
            // ServerLastUpdateTime unequal, so a client holding older data cannot overwrite newer
            // content.
            if (_lastChangeTime != null && !CommonUtils.DatesEqual(_lastChangeTime.Value, serverLastUpdateTime))
            {
                throw new ProcessingException(log, "Версия изменена, id={0}; client: {1:o}{1:zzz}, server: {2:o}{2:zzz}", _versionID, _lastChangeTime, serverLastUpdateTime);
            }

            using (var transaction = Container.DataManager.CreateTransaction())
            {
                string documentEntityName = "DOCUMENT";
                IServerEntity documentEntity = repository.GetEntity(documentEntityName);

                // If the user already holds the document lock, the rights check and the
                // lock/unlock pair are skipped, and the existing lock is left in place after the
                // write.
                bool isMyLock = Container.DataManager.IsMyLock(documentId, User.ID, documentEntity, transaction);
                if (!isMyLock)
                {
                    // Edit rights are checked for the current session against the document's
                    // journal before the lock is taken. A user without the EDITDOCUMENT operation
                    // therefore never locks the document.
                    var journalId = GetJournalID(documentId,ServerTypes.DocumentType.IsDocument);
                    const string operation = "EDITDOCUMENT";
                    bool checkOper = Container.DataManager.CheckOper( operation, User.SessionID, journalId,
                                                                     transaction);
                    if (!checkOper)
                    {
                        throw new AccessDeniedException(log, "Пользователь с ID = {0} не имеет права выполнять операцию с ID = {1}", User.ID, operation);
                    }
                    bool lockResult = Container.DataManager.Lock(documentId, User.ID, transaction);
                    if (!lockResult)
                    {
                        throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать документ с ID = {1}", User.ID, documentId);
                    }
                }

                log.InfoFormat("id={0}, documentID={1}, subversion={2}", _versionID, documentId, subVerN);
                // The update targets the same version key as the read. DocumentID and SubVerN are
                // written back with the values just read, so only Content, Size and StatusFile
                // take new values.
                var query = new WriteQuery(entity,new AttributeConstraint(ConstraintOperations.Equal, entity.SingleModelKey, _versionID, true, false));
                query.AddAttribute("Content", _content);
                query.AddAttribute("DocumentID", documentId);
                query.AddAttribute("SubVerN", subVerN);
                // Size is the byte count of the new content; for example, a 2048-byte array stores
                // 2048.
                query.AddAttribute("Size", _content.Length);

                // A zero or negative status falls back to the fixed value 1600. For example, 0 is
                // stored as 1600, while 7 is stored as 7.
                query.AddAttribute("StatusFile", _statusID <= 0 ? 1600L : _statusID);

                SimpleDataLoader.UpdateData(Container.DataManager, query, transaction);

                // The lock is released only when this request took it. A failed unlock throws, so
                // Complete below is not reached.
                if (!isMyLock)
                {
                    bool unlockResult = Container.DataManager.Unlock(documentId, User.ID, transaction);
                    if (!unlockResult)
                    {
                        throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с документа с ID = {1}", User.ID, documentId);
                    }
                }

                // Complete is the last step. An exception from the rights check, lock, update or
                // unlock skips it.
                transaction.Complete();

            }
        }
    }
}
