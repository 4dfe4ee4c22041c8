/*
 * Updates the requisites of one document whose entity name is built from the document type and its
 * journal's type ID. The update runs in one transaction. Changes to a logically deleted document
 * are refused unless they touch only State. If the user does not already hold the document lock,
 * the EDITDOCUMENT right is checked and the lock is taken, then released after the write. Any
 * failure sets Response to false and is rethrown as a ProcessingException.
 */
using System.Collections.Generic;
using System.Reflection;

using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

using DataType = TalbeVia.CommonTypes.DataType;
using DocumentType = TalbeVia.CommonTypes.ServerTypes.DocumentType;
using StateName = TalbeVia.CommonTypes.ServerTypes.StateName;

namespace TalbeVia.Server.Processing
{
    public class UpdateDocumentRequest : WriteRequest
    {
        /// <summary>
        /// Held by reference. Execute replaces the RegistrationNumber entry in place, so the
        /// caller's dictionary sees the built number.
        /// </summary>
        private readonly IDictionary<string, object> _members;
        private readonly long _documentID;
        private readonly DocumentType _documentType;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Создает новый запрос обновления документа
        /// </summary>
        /// <param name="documentID">ИД обновляемого документа</param>
        /// <param name="members">Значения реквизитов, ключи элементов - наименования реквизитов REQREQUISITE.NAME,
        /// класс DocumentRequisiteNames</param>
        public UpdateDocumentRequest(IObjectContainer container, IUserData user, long documentID, IDictionary<string, object> members, DocumentType documentType)
            : base(container, user, "EDITDOCUMENT", documentID)
        {
            _documentID = documentID;
            _members = members;
            _documentType = documentType;
        }

        public override void Execute()
        {
            var repo = Container.DataManager.RepositoryManager.CurrentRepository;
            using (ITransactionEntry t = Container.DataManager.CreateTransaction())
                try
                {
                    var journalID = GetJournalID(_documentID);
                    var journalTypeID = GetDocumentTypeID(journalID);
                    var entityname = GetDocumentRequest.GetDocumentEntityName(_documentType);
                    // For example, a document entity name "DOC" and journal type ID 3 give the
                    // entity "DOC_3".
                    entityname = string.Format("{0}_{1}", entityname, journalTypeID);
                    var entity = repo.GetEntity(entityname);
                    // This check runs before any lock or rights check, so a refused update never
                    // takes a lock.
                    if (!CheckLogicalDeletedMembers())
                    {
                        throw new OperationDeniedException(string.Format(
                                                            "Невозможно изменить параметры документа ИД={0} в журнале ИД={1}: документ логически удален.",
                                                            _documentID, journalID), log) { Reason = OperationDeniedReason.DocumentLogicalDeleted.ToString()};
                    }
                    bool needToUnlockDocument;
                    {
                        // Rights are checked and the lock is taken only when the user does not
                        // already hold it. needToUnlockDocument then makes sure that only a lock
                        // taken here is released below.
                        needToUnlockDocument = !Container.DataManager.IsMyLock(_documentID, User.ID, entity, t);
                        if (needToUnlockDocument)
                        {
                            // The EDITDOCUMENT right is checked against the journal, not the
                            // document.
                            if (!Container.DataManager.CheckOper("EDITDOCUMENT", User.SessionID, journalID,
                                                                 t))
                            {
                                throw new AccessDeniedException(log,
                                                                "Пользователь с ID = {0} не имеет права выполнять операцию с ID = {1}",
                                                                User.ID, "EDITDOCUMENT");
                            }

                            var isLocked = Container.DataManager.Lock(_documentID, User.ID, t);
                            if (!isLocked)
                            {
                                throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать документ с ID = {1}",
                                                   User.ID, _documentID);
                            }

                        }

                        if (_members.ContainsKey("RegistrationNumber"))
                        {
                            // The stored value is replaced by the result of
                            // RegNumberBuilder.Build. A value that is not a string reaches the
                            // builder as null because of the "as" cast.
                            _members["RegistrationNumber"] =
                                RegNumberBuilder.Build(Container.DataManager, journalID, _members["RegistrationNumber"] as string);
                        }

                        // The update is restricted to the single row whose model key equals the
                        // document ID.
                        var constraints = new Dictionary<string, object>() { { entity.SingleModelKey.Name, _documentID } };

                        var wq = new WriteQuery(entity, null);
                        BuildUpdateQuery(wq, _members, constraints);
                        wq.SetHints(Hints);
                        Response = SimpleDataLoader.UpdateData(Container.DataManager, wq, t, User);
                        // The unlock comes before the commit. An unlock failure therefore throws
                        // into the catch below without committing the write.
                        if (needToUnlockDocument)
                        {
                            var isUnlocked = Container.DataManager.Unlock(_documentID, User.ID, t);
                            if (!isUnlocked)
                            {
                                throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с документа с ID = {1}",
                                                   User.ID, _documentID);
                            }
                        }
                        Container.DataManager.CommitTransaction(t);
                    }
                }
                catch (System.Exception ex)
                {
                    // The catch also wraps the OperationDeniedException, AccessDeniedException and
                    // LockException thrown above. Callers receive a ProcessingException with the
                    // original passed to its constructor.
                    Response = false;
                    throw new ProcessingException(string.Format("Возникли ошибки при обновлении реквизитов документа, запрос UpdateDocumentRequest, ID={0}",
                                      _documentID), ex, log);
                }
        }

        /// <summary>
        /// Only logically deleted documents are restricted. For them, an empty dictionary or one
        /// holding only "State" passes, so {State} is allowed and {State, Title} is refused. A
        /// document in any other state always passes.
        /// </summary>
        private bool CheckLogicalDeletedMembers()
        {
            var state = GetDocumentState(_documentID);
            if (state == (long)StateName.LogicalDeleted)
            {
                if ((_members.Count == 1 && _members.ContainsKey("State")) || _members.Count == 0)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
    }
}
