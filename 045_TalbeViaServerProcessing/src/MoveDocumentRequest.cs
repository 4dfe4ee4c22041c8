/*
 * Moves a registered document into another journal for the requesting user and can also renumber
 * it. Execute takes a lock-service guard on the document ID and rejects documents in the Deleting
 * state. Then, inside one transaction, it checks move rights on both the target and the current
 * journal, locks the document unless the user already holds the lock, calls MoveDocument, and,
 * when asked, rewrites the registration number and number expression. Finally it releases only a
 * lock it took itself and commits. The Response is the ID returned by MoveDocument, converted to
 * int.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using log4net;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository;

namespace TalbeVia.Server.Processing
{
    public sealed class MoveDocumentRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly long _documentID;
        private readonly long _journalID;
        private readonly string _regNumber;
        private readonly int _seqNumber;
        private readonly bool _renumber;

        public MoveDocumentRequest(IObjectContainer container, IUserData user,
            long documentID, long journalID, string regNumber, int seqNumber, bool renumber)
            : base(container, user, "MOVEDOCUMENT", documentID)
        {
            _documentID = documentID;
            _journalID = journalID;
            _regNumber = regNumber;
            _seqNumber = seqNumber;
            _renumber = renumber;
            // ObjectID is set from documentID through ConvertTo<int>, in addition to the
            // documentID passed to the base constructor.
            ObjectID = CommonUtils.ConvertTo<int>(documentID);
        }

        public override void Execute()
        {
            var ls = Container.DataManager.LockService;

            // The guard returned by LockIfFirst is disposed when this using block ends, after the
            // transaction has been committed or abandoned.
            using (ls.LockIfFirst(_documentID))
            {
                // The deletion state is checked before any transaction or rights check, so a
                // deleted document is rejected straight away.
                long documentState = GetDocumentState(_documentID);
                if (documentState == DocStates.Deleting)
                {
                    throw new OperationDeniedException(
                        "Невозможно переместить документ ИД=" + _documentID
                        + ": документ был логически удален.", log) { Reason = OperationDeniedReason.DocumentIsDeleted.ToString() };
                }

                using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
                {
                    CheckMoveRights(transaction);

                    long documentID = _documentID;
                    long journalID = _journalID;

                    // The entity name comes from the target journal's document type; for example,
                    // type 12 gives REGISTEREDDOCUMENT_12.
                    long documentTypeID = GetDocumentTypeID(journalID);

                    IServerRepository repo = Container.DataManager.RepositoryManager.CurrentRepository;
                    string documentEntityName = SystemEntities.REGISTEREDDOCUMENT + "_" + documentTypeID;
                    var documentEntity = repo.GetEntity(documentEntityName);

                    // needUnlock is true only when this request placed the lock, so a lock the
                    // user already held is still in place after the move.
                    bool needUnlock = LockDocument(documentID, documentEntity, transaction);

                    long resultDocumentID = Container.DataManager.MoveDocument(documentID, journalID, _regNumber, _seqNumber, transaction);
                    // Convert.ToInt32 throws OverflowException if the returned ID is outside the
                    // int range.
                    Response = Convert.ToInt32(resultDocumentID);

                    if (_renumber)
                    {
                        // The update is keyed on the original documentID, and VIEWERS is set to
                        // the user ID wrapped in commas, such as ",42," for user 42.
                        var columnValues = new Dictionary<string, object>();
                        columnValues.Add(documentEntity.SingleModelKey.Name, documentID);
                        columnValues.Add(AttributeNames.VIEWERS, "," + User.ID + ",");

                        string registrationNumber = RegNumberBuilder.Build(Container.DataManager, journalID);
                        columnValues.Add("RegistrationNumber", registrationNumber);

                        string numberExpr = documentEntity.GetAttribute(AttributeNames.NUMBER).ExprForCreation;
                        // The %ParentRequestID% placeholder is replaced with the target journal
                        // ID; for example, with journal 15 "X-%ParentRequestID%" becomes "X-15".
                        if (numberExpr.IndexOf("%ParentRequestID%") >= 0)
                        {
                            numberExpr = numberExpr.Replace("%ParentRequestID%", journalID.ToString());
                        }

                        columnValues.Add(AttributeNames.NUMBER, numberExpr);

                        // Lists the two columns to update, while the key value travels in
                        // columnValues.
                        var columnList = new string[] { "RegistrationNumber", AttributeNames.NUMBER };

                        var query = new WriteQuery(documentEntity, null);
                        BuildUpdateQuery(query, null, columnValues, columnList);
                        query.SetHints(Hints);
                        SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User);
                    }

                    // The unlock runs inside the same transaction before the commit; an exception
                    // anywhere earlier skips both the unlock and the commit.
                    if (needUnlock)
                    {
                        UnlockDocument(documentID, transaction);
                    }

                    Container.DataManager.CommitTransaction(transaction);
                }
            }
        }

        private void UnlockDocument(long documentID, ITransactionEntry transaction)
        {
            bool unlocked = Container.DataManager.Unlock(documentID, User.ID, transaction);
            if (!unlocked)
            {
                // A failed unlock throws LockException, which also prevents the commit in Execute.
                throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с документа с ID = {1}",
                                        User.ID, documentID);
            }
        }

        private bool LockDocument(long documentID, IServerEntity entity, ITransactionEntry transaction)
        {
            // If the user already holds the lock, no edit-right check is made and false is
            // returned.
            bool locked = Container.DataManager.IsMyLock(documentID, User.ID, entity, transaction);
            if (!locked)
            {
                // проверка права на редактирование журнала
                long journalID = GetJournalID(documentID);
                // EDITDOCUMENT is checked on the document's current journal, which GetJournalID
                // looks up.
                bool result = Container.DataManager.CheckOper("EDITDOCUMENT", User.SessionID, journalID, transaction);
                if (!result)
                {
                    log.ErrorFormat("Пользователь с ID = {0} не имеет права выполнять операцию с ID = {1}", User.ID, "EDITDOCUMENT");
                    throw new AccessDeniedException("Нет прав на редактирование документа", log);
                }

                locked = Container.DataManager.Lock(documentID, User.ID, transaction);
                if (!locked)
                {
                    throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать документ с ID = {1}",
                                            User.ID, documentID);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the target journal first and then the document's current journal; a failure on
        /// either throws AccessDeniedException with RIGHT set to 509 in its Data.
        /// </summary>
        private void CheckMoveRights(ITransactionEntry transaction)
        {
            // проверка прав на журнал, в который перемещается документ
            bool result = Container.DataManager.CheckOper("MOVEDOCUMENT", User.SessionID, _journalID, transaction);
            if (!result)
            {
                var exc = new AccessDeniedException(log, "Нет прав на перемещение документа с ID = {1} в журнал (ID = {2})",
                                                    User.ID, _documentID, _journalID);
                const int rightCode = 509; // из Journal.cs
                exc.Data.Add("RIGHT", rightCode);
                throw exc;
            }

            // проверка прав на текущий журнал документа
            int journalID = GetJournalID(_documentID);
            result = Container.DataManager.CheckOper("MOVEDOCUMENT", User.SessionID, journalID, transaction);
            if (!result)
            {
                var exc = new AccessDeniedException(log, "Нет прав на перемещение документа с ID = {1} из журнала (ID = {2})",
                                                    User.ID, _documentID, journalID);
                const int rightCode = 509; // из Journal.cs
                exc.Data.Add("RIGHT", rightCode);
                throw exc;
            }
        }
    }
}
