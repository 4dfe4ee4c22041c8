/*
 * Deletes a document file together with all of its versions. Execute first resolves the requested
 * file ID to the current file and its document through GetFileRequest.GetVersionInfo, and refuses
 * the request if the document is archived or logically deleted. It then takes a lock-service lock
 * and re-reads the version info; if the actual ID changed in the meantime, the work is handed to a
 * new redirected request. Otherwise, in one transaction, it checks the DELFILE right, locks the
 * file and each other version, removes the file-number record and then the versions, and commits.
 * A document lock the user did not already hold is released afterwards.
 */
using System;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.Server.Processing.BusinessRequest;
using System.Data;
using TalbeVia.Server.DataLayer;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// Запрос на удаление файла из операции "УДАЛИТЬ ФАЙЛ"
    /// </summary>
    public class DeleteFileRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// File ID as passed in. It may be stale, so Execute works from the actual ID that
        /// GetVersionInfo returns.
        /// </summary>
        private readonly long __fileID;
        /// <summary>
        /// True only for a request created by the redirect branch of Execute. A second mismatch in
        /// such a request throws, so redirection goes at most one hop.
        /// </summary>
        private readonly bool _redirected;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="container"></param>
        /// <param name="user"></param>
        /// <param name="fileID"></param>
        public DeleteFileRequest(IObjectContainer container, IUserData user, long fileID)
            : this(container, user, fileID, false)
        { }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="redirected">Указывает, что запрос транслирован на актуальный ID файла</param>
        public DeleteFileRequest(IObjectContainer container, IUserData user, long fileID, bool redirected)
            : base(container, user, "DELFILE", fileID)
        {
            __fileID = fileID;
            _redirected = redirected;
        }

        /// <summary>
        /// Выполнить запрос
        /// </summary>
        public override
            void Execute()
        {
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            var documentEntityName = ObjectTypes.DOCUMENTFILE.ToString();
            var documentEntity = repository.GetEntity(documentEntityName);
            if (documentEntity == null)
                throw new LoggedException(String.Format("Не удалось определить репозиторную сущность для объекта типа {0}", ObjectTypes.DOCUMENTFILE), log);

            long documentID;
            bool nolocks;
            // First read, taken outside any lock. It gives the owning document, used for the state
            // check and the lock key, and the actual file ID, which can differ from the requested
            // one.
            VersionInfo versionInfo = GetFileRequest.GetVersionInfo(Container.DataManager, __fileID);
            documentID = versionInfo.DocumentID;
            long actualID = versionInfo.FileID;
            if (actualID != __fileID)
            {
                log.InfoFormat("Execute. Adjust file ID. Actual FileID = {0}, requestedID={1}", actualID, __fileID);
            }
            long documentState = GetDocumentState(documentID);
            // Only the archived and logically deleted states stop the request; any other state
            // falls through. Reason carries the enum name so callers can tell the two cases apart.
            switch (documentState)
            {
                case (long)CurrentDocStates.CDS_LDOLD:
                    var overriden = new OperationDeniedException(log, "У документа ИД={0} невозможно удалить файл: документ был перемешен в архив.", documentID);
                    overriden.Reason = OperationDeniedReason.InArchive.ToString();
                    throw overriden;
                case (long)CurrentDocStates.CDS_LDDELETED:
                    var deleted = new OperationDeniedException(log, "У документа ИД={0} невозможно удалить файл: документ был логически удален.", documentID);
                    deleted.Reason = OperationDeniedReason.WasDeleted.ToString();
                    throw deleted;
            }

            var lockServiceClient = Container.DataManager.LockService;
            // The lock-service handle covers the re-read and the whole transaction, and is
            // released when the using block ends.
            using (lockServiceClient.LockIfFirst(documentID, actualID))
            {
                // Re-read under the lock. If another request changed the current file between the
                // first read and taking the lock, FileID here no longer equals actualID.
                versionInfo = GetFileRequest.GetVersionInfo(Container.DataManager, actualID);
                if (versionInfo.FileID != actualID)
                {
                    if (_redirected)
                        throw new InternalServerException(log, "Execute. повторное обращение к неактуальному файлу для ID={0}", actualID);
                    else
                    {
                        var redirectedRequest = new DeleteFileRequest(Container, User, versionInfo.FileID, true);
                        log.InfoFormat("Execute. Redirect to actual file ID. Actual FileID = {0}, requestedID={1}", versionInfo.FileID, actualID);
                        // Hands execution over to the redirected request for the newer file ID and
                        // returns. Nothing below runs in this request, so no unlock is attempted
                        // here.
                        Container.BusinessRequestManager.ReturnTransferToRequest(this, redirectedRequest);
                        return;
                    }
                }
                else
                {
                    using (var transaction = Container.DataManager.CreateTransaction())
                    {
                        var hasRight = Container.DataManager.CheckFileRight("DELFILE", User.SessionID, actualID, transaction);
                        if (!hasRight)
                            throw new AccessDeniedException(log, "Пользователь с ID = {0} не имеет права выполнять операцию с ID = {1}", User.ID, "DELFILE");

                        // Records whether the user already held the lock on the document before
                        // this request. The document is unlocked after the transaction only when
                        // this is false.
                        nolocks = Container.DataManager.IsMyLock(documentID, User.ID, documentEntity, transaction);

                        // The file row is locked only if the user does not hold it yet. A failed
                        // lock aborts before anything is deleted or committed.
                        if (!(Container.DataManager.IsMyLock(actualID, User.ID, documentEntity, transaction)))
                        {
                            if (!Container.DataManager.Lock(actualID, User.ID, transaction))
                                throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать файл с ID = {1}", User.ID, documentID);
                        }

                        // Order matters: every version is locked before any row is removed, then
                        // the file-number record is deleted, then the versions, and only then the
                        // commit. An exception at any step leaves CommitTransaction unreached.
                        LockAllVersions(transaction, versionInfo);
                        DeleteLDVersionNumber(transaction, documentID, versionInfo.FileNumber);
                        DeleteFileVersions(transaction, versionInfo);
                        Container.DataManager.CommitTransaction(transaction);
                    }
                }
            }
            // Reached only through the committing branch, where nolocks was set. A failed unlock
            // is only logged, since the deletion is already committed.
            if (!nolocks)
            {
                var unlocked = Container.DataManager.Unlock(documentID, User.ID);
                if (!unlocked)
                    log.WarnFormat("Пользователь с ID = {0} не смог снять блокировку с объекта с ID = {1}", User.ID, documentID);
            }
        }

        /// <summary>
        ///     Блокирует все версии удаляемого файла, кроме, возможно, версии текущего пользователя
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="fileInfo"></param>
        private void LockAllVersions(ITransactionEntry transaction, VersionInfo fileInfo)
        {
            // Reads ID and CUREDITOR of each version of the file, within the given transaction.
            DataTable subVers = GetFileRequest.ReadFileVersions(Container.DataManager, fileInfo, "ID", "CUREDITOR");

            foreach (DataRow row in subVers.Rows.Cast<DataRow>())
            {
                // A version whose current editor is this user is skipped, so the user's own
                // working copy is not locked again.
                if (DataSetTools.AsLong(row, "CUREDITOR") == User.ID)
                    continue;
                var lockedID = DataSetTools.AsLong(row, "ID");
                // Any version that cannot be locked throws LockException and stops the deletion.
                if (!Container.DataManager.Lock(lockedID, User.ID, transaction))
                    throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать версию с ID = {1}", User.ID, lockedID);
            }
        }
        
        /// <summary>
        /// Удаляет запись о номере файла документа
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="_documentID"></param>
        /// <param name="_fileNumber"></param>
        private void DeleteLDVersionNumber(ITransactionEntry transaction, long _documentID, int _fileNumber)
        {
            // Deletes the FILEVERSIONNUMBER row matched by both the file number and the document
            // ID, inside the caller's transaction, so only that file's number record in that
            // document is removed.
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            var entity = repository.GetEntity(ObjectTypes.FILEVERSIONNUMBER.ToString());
            var deleteQuery = new DeleteQuery(entity,null);
            deleteQuery.AddAttribute("FileNumber", _fileNumber);
            deleteQuery.AddAttribute("DocumentID", _documentID);
            deleteQuery.Hints.Trusted();
            SimpleDataLoader.DeleteData(Container.DataManager, deleteQuery, transaction, User);
        }

        /// <summary>
        /// Deletes all versions of the file in one pass. Every row other than the current file is
        /// deleted first; the current file is deleted last, using the SubVerN remembered from its
        /// own row.
        /// </summary>
        private void DeleteFileVersions(ITransactionEntry transaction, VersionInfo version)
        {
            DataTable subVers = GetFileRequest.ReadFileVersions(Container.DataManager, version, "DocumentID", "SubVerN", "ID");
            // Stays -1 when the current file's row is not among the read versions, in which case
            // the final delete is called with -1.
            long currentFileSubVerN = -1;
            int result;

            foreach (DataRow row in subVers.Rows)
            {
                var docID = DataSetTools.AsLong(row, "DocumentID");
                var fileSubVerN = DataSetTools.AsLong(row, "SubVerN");
                var verID = DataSetTools.AsLong(row, "ID");

                // The current file is skipped in the loop so that it is removed only after all of
                // its other versions.
                if (verID == version.FileID)
                {
                    currentFileSubVerN = fileSubVerN;
                    continue;
                }

                result = Container.DataManager.DeleteFileVersion(docID, verID, fileSubVerN, User.ID, transaction);
                // Any non-Success result from DeleteFileVersion throws ProcessingException and
                // stops the deletion before commit.
                if (result != (int)ProcessingResult.Success)
                    throw new ProcessingException(log, "Не удалось удалить версию {1} файла {2} документа {0}", docID, fileSubVerN, version.FileID);
            }
            result = Container.DataManager.DeleteFileVersion(version.DocumentID, version.FileID, currentFileSubVerN, User.ID, transaction);
            if (result != (int)ProcessingResult.Success)
                throw new ProcessingException(log, "Не удалось удалить сам файл {1} документа {0}", version.DocumentID, version.FileID);
        }
    }
}
