/*
 * Archives a document by setting its State to 5 inside a transaction. Before the update, Execute
 * rejects documents in the Deleting state, secures a lock and checks the ARCHIVEDOCUMENT right on
 * the document's journal. When the caller asks for it, Execute also rejects documents that still
 * have open instructions. The steps run in a fixed order: the state check comes before any
 * transaction is opened, the lock is taken before the right is checked, and the instruction check
 * runs last. A refusal at any step throws before the update is issued and before CommitTransaction
 * is reached.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using TalbeVia.Server.DataLayer.Interfaces;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// данный класс содержит команду на перемещение документа в архив
    /// </summary>
    public class MoveDocumentToArchiveRequest : WriteRequest
    {
        /// <summary>
        /// Log
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// ID документа, который требуется перенести в архив
        /// </summary>
        private readonly long _documentID;

        /// <summary>
        /// Флаг необходимости проверки на наличие активного контрола
        /// </summary>
        private readonly bool _checkActiveInstruction;

        /// <summary>
        /// Конструктор запроса перемещения документа в архив.
        /// </summary>
        /// <param name="user">Данные о пользователе, который выполняет запрос.</param>
        /// <param name="documentID">Номер документа.</param>
        /// <param name="checkActiveInstruction">Проверять ли на наличие актвного контрола</param>
        public MoveDocumentToArchiveRequest(IObjectContainer container, IUserData user, long documentID, bool checkActiveInstruction)
            : base(container, user, "ARCHIVEDOCUMENT", documentID)
        {
            _documentID = documentID;
            _checkActiveInstruction = checkActiveInstruction;
        }

        /// <summary>
        /// The entity is resolved from the Active document kind, so only documents stored under
        /// that kind's per-type entity are updated here.
        /// </summary>
        const DocumentType documentType = DocumentType.Active;

        /// <summary>
        /// Выполнить запрос.
        /// </summary>
        public override void Execute()
        {
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
            // State is read outside the transaction, and a Deleting document is rejected with
            // reason DOCUMENT_DELETED before any lock is taken, so nothing needs releasing.
            var state = GetDocumentState(_documentID);
            if (state == DocStates.Deleting)
            {
                throw new OperationDeniedException(
                    String.Format("Невозможно переместить в архив документ ИД={0}: документ был логически удален."
                      , _documentID), log)
                          {Reason = OperationDeniedReason.DOCUMENT_DELETED.ToString()};
            }
            // Выполнение запроса - создание транзакции.
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                int journalID = GetJournalID(_documentID);
                long documentTypeID = GetDocumentTypeID(journalID);
                string entityName = GetDocumentRequest.GetDocumentEntityName(documentType);
                // The entity name is the kind's base name, "_" and the journal's document type ID;
                // a base name "DOC" and type ID 7 would give "DOC_7".
                entityName = string.Format("{0}_{1}", entityName, documentTypeID);
                var entity = repository.GetEntity(entityName);

                // Проверка факта блокировки удаляемого документа текущим пользователем
                bool isMyLock = Container.DataManager.IsMyLock(_documentID, User.ID
                                                               , entity, transaction);
                // A lock the user already holds is neither taken again nor released at the end, so
                // it survives this request; otherwise the lock is taken here, and a failure throws
                // LockException.
                if (!isMyLock)
                {
                    // Блокировка удаляемого документа
                    var isLocked = Container.DataManager.Lock(_documentID, User.ID, transaction);
                    if (!isLocked)
                        throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать документ с ID = {1}", User.ID, _documentID);
                }

                // Проверка прав у пользователя на архивирование
                bool isAllowed = Container.DataManager.CheckOper("ARCHIVEDOCUMENT", User.SessionID,
                                                                 journalID, transaction);
                if (!isAllowed)
                {
                    // The RIGHT entry with value 531 travels in the exception's Data collection,
                    // so a handler can read it from there.
                    var accessDenied = new AccessDeniedException(log, "Нет прав на восстановление документ с ID = {1} из архива", User.ID, _documentID);
                    accessDenied.Data.Add("RIGHT", 531);
                    throw accessDenied;
                }

                // This runs after the lock and the right check, so a user without the right gets
                // AccessDeniedException before the instruction query is issued; when the flag is
                // false it does nothing.
                CheckActiveInstruction();

                // The row holds the entity's single model key set to the document ID, which picks
                // the row, plus State as the only changed value.
                var dataForUpdate = new Dictionary<string, object> { { entity.SingleModelKey.Name, _documentID } };
                WriteQuery query = new WriteQuery(entity, null);
                dataForUpdate["State"] = 5;
                BuildUpdateQuery(query, null, dataForUpdate, null);
                query.SetHints(Hints);
                SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User);

                // Снятие блокировки удаляемого документа
                if (!isMyLock)
                {
                    // Only a lock taken by this request is released, and before the commit, so a
                    // failed unlock throws LockException and CommitTransaction is not reached.
                    var isUnlocked = Container.DataManager.Unlock(_documentID, User.ID, transaction);
                    if (!isUnlocked)
                        throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с документа с ID = {1}", User.ID, _documentID);
                }
                // Завершение транзакции.
                Container.DataManager.CommitTransaction(transaction);
                return;
            }
        }

        private void CheckActiveInstruction()
        {
            //Если не задан флаг - прекращаем выполнение
            if (!_checkActiveInstruction)
                return;
            //Проверка наличия связанного актива
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
            var instructionEntity = repository.GetEntity("INSTRUCTION");
            var instructionStateAttribute = instructionEntity.GetAttribute("State");
            // The constraint reads DocumentID = document AND (State = TASK_NOTSIGNED OR State =
            // TASK_SIGNED OR (UseControl = "+" AND (State = NEW OR State = PASSED))). For example,
            // an instruction in NEW whose UseControl is not "+" does not block archiving.
            var query = new ReadQuery(instructionEntity, new GroupConstraint(ConstraintGroups.And,
                                        new AttributeConstraint(ConstraintOperations.Equal,
                                            instructionEntity.GetAttribute("DocumentID"), _documentID, true, false),
                                        new GroupConstraint(ConstraintGroups.Or,
                                            new AttributeConstraint(ConstraintOperations.Equal,instructionStateAttribute , MailState.TASK_NOTSIGNED),
                                            new AttributeConstraint(ConstraintOperations.Equal, instructionStateAttribute, MailState.TASK_SIGNED),
                                            new GroupConstraint(ConstraintGroups.And,
                                                new AttributeConstraint(ConstraintOperations.Equal,instructionEntity.GetAttribute("UseControl"), "+"),
                                                new GroupConstraint(ConstraintGroups.Or,
                                                    new AttributeConstraint(ConstraintOperations.Equal, instructionStateAttribute, MailState.NEW),
                                                    new AttributeConstraint(ConstraintOperations.Equal, instructionStateAttribute, MailState.PASSED)))
                                            )));

            // A single matching instruction is enough to throw with reason HAS_ACTIVE_INSTRUCTION;
            // the count query is run without the Execute transaction.
            if (SimpleDataLoader.GetCount(Container.DataManager, query) > 0)
                throw new OperationDeniedException(OperationDeniedReason.HAS_ACTIVE_INSTRUCTION.ToString(), log,
                                                   "По документу (id={0}) есть непринятые задания либо непрочитанные уведомления",
                                                   _documentID);
        }
    }
}
