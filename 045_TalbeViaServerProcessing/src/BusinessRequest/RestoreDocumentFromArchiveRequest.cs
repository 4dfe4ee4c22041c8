/*
 * Restores an archived document by setting its State to 1 inside a transaction. It follows the
 * same order as the archive request: lock, right check, update, unlock, commit. Unlike that
 * request, it checks neither the document's current state nor open instructions. It resolves the
 * entity from the Inner document kind and checks the DEARCHIVEDOCUMENT right.
 */
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// данный класс содержит команду на восстановление документа из архива
    /// </summary>
    public class RestoreDocumentFromArchiveRequest : WriteRequest
    {
        /// <summary>
        /// Log
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Выполняется только для ЛС
        /// </summary>
        const DocumentType documentType = DocumentType.Inner;
        /// <summary>
        /// ID документа, который требуется восстановить из архива
        /// </summary>
        private readonly long _documentID;

        /// <summary>
        /// Конструктор запроса востановления документа из архива.
        /// </summary>
        /// <param name="user">Данные о пользователе, который выполняет запрос.</param>
        /// <param name="documentID">Номер документа.</param>
        public RestoreDocumentFromArchiveRequest(IObjectContainer container, IUserData user, long documentID)
            : base(container, user, "DEARCHIVEDOCUMENT", documentID)
        {
            _documentID = documentID;
        }

        /// <summary>
        /// Выполнить запрос.
        /// </summary>
        public override void Execute()
        {
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
            // Выполнение запроса - создание транзакции.
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                // The journal is found from the document ID, and its document type ID selects a
                // per-type entity named "<base>_<typeID>" from the Inner kind's base name.
                int journalID = GetJournalID(_documentID);
                long documentTypeID = GetDocumentTypeID(journalID);

                string entityName = GetDocumentRequest.GetDocumentEntityName(documentType);
                entityName = string.Format("{0}_{1}", entityName, documentTypeID);
                var entity = repository.GetEntity(entityName);
                // Проверка факта блокировки восстанавливаемого документа текущим пользователем
                bool isMyLock = Container.DataManager.IsMyLock(_documentID, User.ID
                                                                                       , entity, transaction);
                // A lock the user already holds is kept and not released at the end; otherwise
                // this request takes the lock now and owes the matching unlock below.
                if (!isMyLock)
                {
                    // Блокировка восстанавливаемого документа
                    var isLocked = Container.DataManager.Lock(_documentID, User.ID, transaction);
                    if (!isLocked)
                        throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать документ с ID = {1}", User.ID, _documentID);
                }

                // Проверка прав у пользователя на восстановление из архива
                bool isAllowed = Container.DataManager.CheckOper("DEARCHIVEDOCUMENT", User.SessionID,
                                                                 journalID,
                                                                 transaction);
                // The right is checked only after the lock is taken; a refusal throws
                // AccessDeniedException with no extra Data, leaving the transaction uncommitted.
                if (!isAllowed)
                    throw new AccessDeniedException(log, "Нет прав на восстановление документ с ID = {1} из архива", User.ID, _documentID);

                // Only State changes, to 1; the single model key entry carries the document ID
                // that picks the row.
                var dataForUpdate = new Dictionary<string, object> { { entity.SingleModelKey.Name, _documentID } };
                WriteQuery query = new WriteQuery(entity, null);
                dataForUpdate["State"] = 1;
                BuildUpdateQuery(query, null, dataForUpdate, null);
                // Hints from the base request are attached before the update runs under the same
                // transaction and user.
                query.SetHints(Hints);
                SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User);

                // Снятие блокировки восстанавливаемого документа
                if (!isMyLock)
                {
                    // The unlock runs before the commit, so a failed unlock throws LockException
                    // and this request never commits the update.
                    var isUnlocked = Container.DataManager.Unlock(_documentID, User.ID, transaction);
                    if (!isUnlocked)
                        throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с документа с ID = {1}", User.ID, _documentID);
                }

                // Завершение транзакции.
                Container.DataManager.CommitTransaction(transaction);
                return;
            }
        }
    }
}
