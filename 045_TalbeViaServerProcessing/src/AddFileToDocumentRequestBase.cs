/*
 * Creates a new file record under an existing document, numbering it after the document's existing
 * files and keeping the document's FILEVERSIONNUMBER row in step. Execute takes a lock on the
 * document ID, rejects archived or logically deleted documents, and then works inside one
 * transaction. Within it, it checks edit rights unless the user already holds the document lock,
 * computes the next numbers, upserts the version-number row and lets the subclass add content. It
 * then creates the DOCUMENTFILE record, grants rights on it, clears the row's LocSessionID,
 * releases the document lock when it was not the user's own, and commits. The numbers from
 * CalculateNumberFileVersion live in fields that the later steps read, so it must run first.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

#endregion

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Base for requests that attach a file to a document; subclasses supply only AddContent, and
    /// on success Response holds the created file's object ID.
    /// </summary>
    public abstract class AddFileToDocumentRequestBase : WriteRequest
    {
        /// <summary>
        /// Attribute of the DOCUMENTFILE record that receives the creating user's ID.
        /// </summary>
        private const string creatorAttributeName = "CreatorRef";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly long documentID;

        private readonly long fileTypeID;

        private readonly string name;

        /// <summary>
        /// Value written to StatusFile; the five-argument constructor leaves it at 1600, the
        /// six-argument one overrides it.
        /// </summary>
        private int fileStatusID = 1600;
        /// <summary>
        /// Highest FileNumber among the document's existing files, or 0 when it has none; set by
        /// CalculateNumberFileVersion.
        /// </summary>
        private int numberMaxFile;
        /// <summary>
        /// Highest SubVerN among the document's existing files, or 0 when it has none; the new file
        /// gets this plus one.
        /// </summary>
        private int numberCurrentVersionOnCD;

        public AddFileToDocumentRequestBase(IObjectContainer container, IUserData user, long documentID,
            long fileTypeID, string name)
            : base(container, user, "NEWFILE", null)
        {
            this.documentID = documentID;
            this.fileTypeID = fileTypeID;
            this.name = name;
        }

        public AddFileToDocumentRequestBase(IObjectContainer container, IUserData user, long documentID,
            long fileTypeID, string name, int fileStatusID)
            : base(container, user, "NEWFILE", null)
        {
            this.documentID = documentID;
            this.fileTypeID = fileTypeID;
            this.fileStatusID = fileStatusID;
            this.name = name;
        }

        /// <summary>
        /// Called once the standard attributes are filled and before the create query is built;
        /// implementations add content entries to the dictionary and may overwrite existing ones,
        /// since everything in it is written.
        /// </summary>
        protected abstract void AddContent(Dictionary<string, object> reqAttributes);

        public override void Execute()
        {
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;

            var fileEntityName = "DOCUMENTFILE";
            var fileEntity = repository.GetEntity(fileEntityName);

            // The lock object is disposed when this block ends, whether after commit or on an
            // exception.
            using (var lockObject = Container.DataManager.LockService.LockIfFirst(documentID))
            {
                // Runs before the transaction is opened, so an archived or deleting document is
                // rejected without any write.
                CheckValidDocumentState(documentID, Container.DataManager);

                using (var transaction = Container.DataManager.CreateTransaction())
                {
                    var documentEntityName = "DOCUMENT";
                    var docEntity = repository.GetEntity(documentEntityName);
                    // When the user already holds the document lock, the rights check below is
                    // skipped and the document is not unlocked at the end.
                    var isMyLock = Container.DataManager.IsMyLock(documentID, User.ID, docEntity, transaction);
                    if (!isMyLock)
                    {
                        var journalId = GetJournalID(documentID, DocumentType.NOT_DEFINED);
                        // Without the user's own lock, the user needs EDITDOCUMENT on the
                        // document's journal, otherwise AccessDeniedException ends the request
                        // before any write.
                        var hasRights = Container.DataManager.CheckOper("EDITDOCUMENT", User.SessionID,
                            journalId, transaction);
                        if (!hasRights)
                            throw new Common.Interfaces.Exceptions.AccessDeniedException(log,
                                "Пользователь с ID = {0} не имеет права выполнять операцию с ID = {1}", User.ID,
                                "EDITDOCUMENT");
                    }
                    else
                    {
                        var journalId = GetJournalID(documentID, DocumentType.NOT_DEFINED);
                    }

                    // Order matters: the version-number row, the attribute dictionary and
                    // UnLockFile all read the fields set here. Example: existing FileNumbers 1 and
                    // 3 with SubVerN 2 and 5 give a new file with FileNumber 4 and SubVerN 6.
                    CalculateNumberFileVersion();
                    WriteToLDVersionNumber(transaction);

                    // OrdNum and VerN are fixed at 0 and 1 for a new file; only FileNumber and
                    // SubVerN depend on the existing files.
                    var attributeValues = new Dictionary<string, object>
                    {
                        {"OrdNum", 0},
                        {"FileNumber", numberMaxFile + 1},
                        {"VerN", 1},
                        {"SubVerN", numberCurrentVersionOnCD + 1},
                        {"StatusFile", fileStatusID},
                        {"FileType", fileTypeID},
                        {creatorAttributeName, User.ID},
                        {"DocumentID", documentID},
                        {"Name", name},
                        {"EditSessionID", User.SessionID}
                    };

                    AddContent(attributeValues);

                    var writeQuery = new WriteQuery(fileEntity, null);
                    BuildCreateQuery(writeQuery, fileEntity, null, attributeValues);
                    writeQuery.SetHints(Hints);
                    // CreateData returns the new record's object ID, which is used both as the
                    // response and for the rights grant.
                    var fileObjectID = SimpleDataLoader.CreateData(Container.DataManager, writeQuery, transaction, User);

                    // Response is set before the remaining steps; if any of them throws,
                    // CommitTransaction is not reached.
                    Response = fileObjectID;

                    // вручную вызывать триггер на создание прав
                    var result = Container.DataManager.CreateRightsOnFile(documentID, User.SessionID, fileObjectID,
                        transaction);

                    // A failed rights grant raises ProcessingException, so the file record is
                    // never committed without its rights.
                    if (!result)
                        throw new ProcessingException(log,
                            "Не удалось дать права на файл с ID = {0} документа с ID = {1} в рамках сессии {2}",
                            fileObjectID, documentID, User.SessionID);

                    // очищаем сессию загрузки-блокировки файла
                    UnLockFile(transaction);

                    // Releases the document lock in the same transaction; a failed release throws
                    // LockException and skips the commit.
                    if (!isMyLock)
                    {
                        // снимаем блокировку с документа
                        var res = Container.DataManager.Unlock(documentID, User.ID, transaction);
                        if (!res)
                            throw new Common.Interfaces.Exceptions.LockException(log,
                                "Пользователь с ID = {0} не смог снять блокировку с документа с ID = {1}",
                                User.ID, documentID);
                    }

                    // Commit is the last step, after the record, rights, version row and unlock
                    // have all succeeded.
                    Container.DataManager.CommitTransaction(transaction);
                }
            }
        }

        /// <summary>
        /// Throws OperationDeniedException with a Reason string for archived or deleting documents;
        /// every other state returns silently. Public and static, so it can be called outside
        /// Execute.
        /// </summary>
        public static void CheckValidDocumentState(long documentId, IDataManagerEx dataManager)
        {
            var documentState = GetDocumentState(documentId, dataManager);
            switch (documentState)
            {
                case DocStates.Archived:
                    var e1 =
                        new Common.Interfaces.Exceptions.OperationDeniedException(log,
                            "У документа ИД={0} невозможно изменить файлы: документ был перемешен в архив.",
                            documentId);
                    // Reason carries the enum member name as text.
                    e1.Reason =
                        Common.Interfaces.Exceptions.OperationDeniedReason.DOCUMENT_MOVED_IN_ARCHIVE
                            .ToString();
                    throw e1;

                case DocStates.Deleting:
                    var e2 =
                        new Common.Interfaces.Exceptions.OperationDeniedException(log,
                            "У документа ИД={0} невозможно изменить файлы: документ был логически удален.",
                            documentId);
                    e2.Reason =
                        Common.Interfaces.Exceptions.OperationDeniedReason.DOCUMENT_LOGICALY_REMOVED.ToString();
                    throw e2;
            }
        }

        /// <summary>
        /// Reads FileNumber and SubVerN of every DOCUMENTFILE row of the document, outside the
        /// transaction, and keeps the two maxima independently; they may come from different rows.
        /// </summary>
        private void CalculateNumberFileVersion()
        {
            IEntity entity = null;
            entity = Container.DataManager.RepositoryManager.CurrentRepository
                .GetEntity("DOCUMENTFILE");
            var query = new ReadQuery(entity, null);

            query.AddAttribute("FileNumber");
            query.AddAttribute("SubVerN");

            var documentAttr = entity.GetAttribute("DocumentID");
            var docAttrC = new AttributeConstraint(ConstraintOperations.Equal, documentAttr, documentID, false, false);
            query.AddConstraint(docAttrC);

            DataTable table = null;
            try
            {
                var load = SimpleDataLoader.GetData(Container.DataManager, query);
                table = load.DataTable;
            }
            catch (Exception e)
            {
                // Any read failure is wrapped with the document ID and the original exception.
                throw new ProcessingException(log, e,
                    "Возникли ошибки при определении максимального номера файла для документа с ID = {0}, запрос AddFileToDocumentRequest",
                    documentID);
            }

            // A null table or no rows leaves both numbers at 0, so the first file of a document
            // gets FileNumber 1 and SubVerN 1.
            if (table != null && table.Rows.Count != 0)
            {
                // The maxima start from 0, so the stored values are never below 0.
                var maxValue = 0;
                var currentValue = 0;
                foreach (DataRow row in table.Rows)
                {
                    currentValue = row.AsInt("FileNumber");
                    maxValue = currentValue > maxValue ? currentValue : maxValue;
                }
                numberMaxFile = maxValue;

                {
                    int currentV = 0, maxV = 0;
                    foreach (DataRow row in table.Rows)
                    {
                        currentV = row.AsInt("SubVerN");
                        maxV = currentV > maxV ? currentV : maxV;
                    }
                    numberCurrentVersionOnCD = maxV;
                }
            }
            else
            {
                numberMaxFile = 0;
                numberCurrentVersionOnCD = 0;
            }
        }

        /// <summary>
        /// Upserts the FILEVERSIONNUMBER row keyed by document and the new file number; creating
        /// the row also records the session in LocSessionID, while updating it leaves LocSessionID
        /// unchanged.
        /// </summary>
        private void WriteToLDVersionNumber(ITransactionEntry transaction)
        {
            if (ExistVersionNumber(Container, transaction, documentID, numberMaxFile + 1))
                UpdateLDVersionNumber(Container, transaction, documentID, numberMaxFile + 1, 1,
                    numberCurrentVersionOnCD + 1);
            else
                CreateLDVersionNumber(Container, transaction, documentID, numberMaxFile + 1, 1,
                    numberCurrentVersionOnCD + 1, User);
        }

        /// <summary>
        /// Writes an empty LocSessionID to the FILEVERSIONNUMBER row of this document and new file
        /// number, which WriteToLDVersionNumber has just ensured exists; a false result from
        /// UpdateData throws ProcessingException.
        /// </summary>
        private void UnLockFile(ITransactionEntry transaction)
        {
            var fileVersionNumberEntityName = "FILEVERSIONNUMBER";
            var entityFVN = Container.DataManager.RepositoryManager.CurrentRepository
                .GetEntity(fileVersionNumberEntityName);
            var writeQuery = new WriteQuery(entityFVN, null);
            writeQuery.AddAttribute("LocSessionID", string.Empty);

            var gr = new GroupConstraint(ConstraintGroups.And);
            var documentAttr = entityFVN.GetAttribute("DocumentID");
            var docAttrC = new AttributeConstraint(ConstraintOperations.Equal, documentAttr, documentID, false, false);
            gr.AddSubConstraint(docAttrC);

            var numberAttr = entityFVN.GetAttribute("FileNumber");
            var nAttrC = new AttributeConstraint(ConstraintOperations.Equal, numberAttr, numberMaxFile + 1, false,
                false);
            gr.AddSubConstraint(nAttrC);

            writeQuery.AddConstraint(gr);

            writeQuery.SetHints(Hints);

            var result = SimpleDataLoader.UpdateData(Container.DataManager, writeQuery, transaction);
            if (!result)
                throw new ProcessingException(
                    "Не удалось обновить запись в таблице LDVersionNumber и снять блокировку с файла, запрос AddFileToDocumentRequest",
                    log);
        }

        /// <summary>
        /// Inserts a FILEVERSIONNUMBER row with the given numbers; a null userData leaves
        /// LocSessionID unset. Throws ProcessingException when CreateData reports failure.
        /// </summary>
        public static void CreateLDVersionNumber(IObjectContainer container, ITransactionEntry transaction,
            long documentId, int nextFileNumber, int nextVersionNumber, int nextDsVersionNumber, IUserData userData)
        {
            var entity =
                container.DataManager.RepositoryManager.CurrentRepository.GetEntity(
                    "FILEVERSIONNUMBER");
            var writeQuery = new WriteQuery(entity, null);
            writeQuery.AddAttribute("FileNumber", nextFileNumber);
            writeQuery.AddAttribute("VerN", nextVersionNumber);
            writeQuery.AddAttribute("DSVerN", nextDsVersionNumber);
            writeQuery.AddAttribute("DocumentID", documentId);
            if (userData != null)
                writeQuery.AddAttribute("LocSessionID", userData.SessionID);
            var result = SimpleDataLoader.CreateData(container.DataManager, writeQuery, transaction);
            if (!result)
                throw new ProcessingException(
                    "Не удалось создать запись в таблице LDVersionNumber, запрос AddFileToDocumentRequest", log);
        }

        /// <summary>
        /// Returns true when at least one FILEVERSIONNUMBER row matches both the file number and
        /// the document; only DocumentID is read, as the rows' content is not needed.
        /// </summary>
        public static bool ExistVersionNumber(IObjectContainer objectContainer, ITransactionEntry transaction,
            long docId,
            int fileNum)
        {
            var entity = objectContainer.DataManager.RepositoryManager.GetEntity(
                "FILEVERSIONNUMBER");
            var numberAttr = entity.GetAttribute("FileNumber");
            var docAttr = entity.GetAttribute("DocumentID");

            var numberAC = AttributeConstraint.Equal(numberAttr, fileNum);
            var docAC = AttributeConstraint.Equal(docAttr, docId);

            var readQuery = new ReadQuery(entity,
                GroupConstraint.Combine(numberAC, docAC));
            readQuery.AddAttribute(docAttr);

            var collector = SimpleDataLoader.GetData(objectContainer.DataManager, readQuery, transaction);

            // A null table counts as no match.
            return collector.DataTable != null && collector.DataTable.Rows.Count > 0;
        }

        /// <summary>
        /// Rewrites VerN and DSVerN of the row matching document and file number; FileNumber is
        /// written with the same value it is matched on. Throws ProcessingException when UpdateData
        /// reports failure.
        /// </summary>
        public static void UpdateLDVersionNumber(IObjectContainer objectContainer,
            ITransactionEntry transaction,
            long _documentID,
            int fileNumber,
            int nextVersionNumber,
            int nextDsVersionNumber)
        {
            var entityFVN =
                objectContainer.DataManager.RepositoryManager.CurrentRepository.GetEntity(
                    "FILEVERSIONNUMBER");
            var writeQuery = new WriteQuery(entityFVN, null);

            writeQuery.AddAttribute("FileNumber", fileNumber);
            writeQuery.AddAttribute("VerN", nextVersionNumber);
            writeQuery.AddAttribute("DSVerN", nextDsVersionNumber);

            var documentAttr = entityFVN.GetAttribute("DocumentID");
            var docAttrC = AttributeConstraint.Equal(documentAttr, _documentID);
            var numberAttr = entityFVN.GetAttribute("FileNumber");
            var nAttrC = AttributeConstraint.Equal(numberAttr, fileNumber);
            writeQuery.AddConstraint(GroupConstraint.Combine(docAttrC, nAttrC));

            var result = SimpleDataLoader.UpdateData(objectContainer.DataManager, writeQuery,
                transaction);
            if (!result)
                throw new ProcessingException(
                    "Не удалось обновить запись в таблице LDVersionNumber, запрос AddVersionToFileRequest", log);
        }
    }
}
