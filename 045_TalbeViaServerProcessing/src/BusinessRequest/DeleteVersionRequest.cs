/*
 * Deletes one version of a file attached to a document, then renumbers the versions that remain.
 * Execute re-reads the version under a shared document lock and exclusive file and version locks.
 * It hands the work to another request when the file ID has moved or only one version is left, and
 * it refuses archived or logically deleted documents. Otherwise it checks the DELVERSION right,
 * takes user locks, deletes the version, rewrites the numbering record and commits.
 * CalculateNumberFileVersion must run before WriteToLDVersionNumber, because it fills the instance
 * fields that WriteToLDVersionNumber writes and that Execute returns as Response.
 */
using System;
using System.Reflection;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class DeleteVersionRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly long _versionID;
        /// <summary>
        /// Display version number (VerN) of the remaining version with the highest SubVerN; it is
        /// set only by CalculateNumberFileVersion.
        /// </summary>
        private int numberCurrentVersion;
        /// <summary>
        /// ID of that same remaining version, returned as Response; it stays 0 when no version rows
        /// are read.
        /// </summary>
        private long idCurrentFileOnDS;
        /// <summary>
        /// True when this request was created by a redirect, so a second file-ID mismatch throws
        /// instead of redirecting again and the redirect happens at most once.
        /// </summary>
        private readonly bool _redirected;

        public DeleteVersionRequest(IObjectContainer container, IUserData user, long versionID)
            : this(container, user, versionID, false)
        {
        }

        /// <summary>
        /// Highest SubVerN among the remaining versions; -1 means CalculateNumberFileVersion read
        /// no rows, which makes WriteToLDVersionNumber delete the numbering record instead of
        /// updating it.
        /// </summary>
        private int numberCurrentVersionOnDS = -1;

        /// <summary>
        /// Passes the DELVERSION operation code and the version ID to the base write request.
        /// </summary>
        public DeleteVersionRequest(IObjectContainer container, IUserData user, long versionID, bool redirected) : base(container, user, "DELVERSION", versionID)
        {
            _versionID = versionID;
            _redirected = redirected;
        }

        public override void Execute()
        {
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            var versionEntity = repository.GetEntity("VERSION");
            // Read before any lock is taken, so the values may be stale; they are checked again
            // under the locks below.
            var versionInfo = GetFileRequest.GetVersionInfo(Container.DataManager, _versionID);
            var docEntity = repository.GetEntity("DOCUMENT");
            bool fileLockExists;
            // Starts true so that, when the version is the file's own row and no separate version
            // lock is taken, nothing is unlocked for it at the end.
            bool versionLockExists = true;

            // Locks the document as shared and both the file and the version as exclusive for the
            // whole delete; the lock object is disposed when the block ends.
            using (Container.DataManager.LockService.SmartLock(versionInfo.DocumentID, LockType.Shared,
                                                                versionInfo.FileID, LockType.Exclusive,
                                                                _versionID, LockType.Exclusive))
            {
                // а если там новая версия вставилась после чтения наше документа - проверяем
                var versionInfo2 = GetFileRequest.GetVersionInfo(Container.DataManager, _versionID);
                // A different FileID means the version now belongs to another file than the one
                // locked above, so these locks do not cover it.
                if (versionInfo2.FileID != versionInfo.FileID)
                {
                    if (_redirected)
                    {
                        throw new InternalServerException(log,
                                                            "Execute. повторное обращение к неактуальному файлу для ID={0}",
                                                            _versionID);
                    }

                    // The replacement request is marked as redirected and starts again from fresh
                    // version info.
                    var deleteFileRequest = new DeleteVersionRequest(Container, User, _versionID, true);
                    log.InfoFormat(
                        "Execute. Redirect due to change of file ID. Actual FileID = {0}, cached fileID ={1}",
                        versionInfo2.FileID, versionInfo.FileID);
                    // This request returns right after the hand-over, so it deletes nothing
                    // itself.
                    Container.BusinessRequestManager.ReturnTransferToRequest(this, deleteFileRequest);
                    return;
                }

                // если последняя версия в файле, запускаем удаление файла
                if (versionInfo.FileID == _versionID)
                {
                    // A version ID equal to the FileID marks the file's own row; only then are the
                    // file's versions counted, reading just their ID column.
                    var tblVersions = GetFileRequest.ReadFileVersions(Container.DataManager, versionInfo, new[] { "ID" });

                    // A single row means this is the file's last version, so the work goes to
                    // DeleteFileRequest instead of leaving a file with no versions.
                    if (tblVersions.Rows.Count == 1)
                    {
                        log.InfoFormat("Execute. Single version detected id={0}. Transfer to delete file.", _versionID);
                        var deleteFileRequest = new DeleteFileRequest(Container, User, _versionID);
                        Container.BusinessRequestManager.ReturnTransferToRequest(this, deleteFileRequest);
                        return;
                    }
                }

                // Only archived and logically deleted documents are refused; any other state falls
                // through to the delete.
                switch (GetDocumentState(versionInfo.DocumentID))
                {
                    // на архивном документе нельзя удалить файл и его версии
                    case DocStates.Archived:
                        var exception =
                            new OperationDeniedException(log,
                                                            "У документа ИД={0} невозможно удалить версию файла: документ был перемешен в архив.",
                                                            versionInfo.DocumentID);
                        // The Reason string lets the caller tell this refusal apart from the
                        // deleted-document case.
                        exception.Reason = OperationDeniedReason.DOCUMENT_ARCHIVED.ToString();
                        throw exception;
                    // документ помечен к удалению (завести файл можно, но удалить никак)
                    case DocStates.Deleting:
                        var exception2 = new OperationDeniedException(log,
                                                                        "У документа ИД={0} невозможно удалить версию файла: документ был логически удален.",
                                                                        versionInfo.DocumentID);
                        exception2.Reason = OperationDeniedReason.DOCUMENT_DELETED.ToString();
                        throw exception2;
                }

                using (var transaction = Container.DataManager.CreateTransaction())
                {
                    // The right is checked on the file, not on the version, inside the same
                    // transaction as the delete.
                    var rightExists = Container.DataManager.CheckFileRight(
                        "DELVERSION", User.SessionID, versionInfo.FileID, transaction);
                    if (!rightExists)
                        throw
                            new AccessDeniedException(log,
                                "Пользователь с ID={0} не имеет права выполнять операцию с OperTypeID={1} над объектом с ID={2}",
                                User.ID, "DELVERSION", versionInfo.FileID);
                    // лочим файл - если он не был заблокирован нами же
                    fileLockExists = Container.DataManager.IsMyLock(versionInfo.FileID, User.ID, docEntity,
                                                                    transaction);
                    // A lock this user already holds is left alone, and since fileLockExists stays
                    // true it is not released at the end either.
                    if (!fileLockExists)
                    {
                        var flockRs = Container.DataManager.Lock(versionInfo.FileID, User.ID, transaction);
                        if (!flockRs) throw new LockException(log, 
                            "Пользователь с ID = {0} не смог заблокировать объект с ID = {1}", User.ID, versionInfo.FileID);
                    }

                    // лочим версию если на нее не была наложена блокировка нами же
                    if (versionInfo.FileID != _versionID)
                    {
                        // Runs only when the version is not the file's own row; otherwise the same
                        // ID was already locked as the file.
                        versionLockExists = Container.DataManager.IsMyLock(_versionID, User.ID, docEntity, transaction);
                        if (!versionLockExists)
                        {
                            var vlockRs = Container.DataManager.Lock(_versionID, User.ID, transaction);
                            if (!vlockRs) throw new LockException(log,
                                "Пользователь с ID = {0} не смог заблокировать объект с ID = {1}", User.ID, _versionID);
                        }
                    }

                    var dsVersionNumber = versionInfo.DSVersionNumber;
                    var fileNumber = versionInfo.FileNumber;

                    // A non-zero result code throws, which leaves the using block before
                    // CommitTransaction runs.
                    int resCode = Container.DataManager.DeleteFileVersion(versionInfo.DocumentID, _versionID,
                                                                            dsVersionNumber, User.ID, transaction);

                    if (resCode != 0)
                    {
                        throw new ProcessingException(log, "Не удалось удалить версию {0} файла {1} документа {2} "+
                            "(dsVersionID {3})", _versionID, fileNumber, versionInfo.DocumentID, dsVersionNumber);
                    }

                    // перегенерация номеров версий
                    CalculateNumberFileVersion(versionInfo.DocumentID, versionInfo.FileNumber);

                    // запись в ldversionnumber
                    WriteToLDVersionNumber(versionInfo.DocumentID, transaction, versionInfo.FileNumber);
                    // Response is the ID of the surviving version with the highest SubVerN,
                    // computed just above.
                    Response = idCurrentFileOnDS;
                    // Commit is the last step, so an exception anywhere earlier in the block
                    // leaves the work uncommitted.
                    Container.DataManager.CommitTransaction(transaction);
                }
            }

            // снимаем блокировки
            if (!fileLockExists)
            {
                // Unlocking runs with a null transaction after the transaction has ended; a
                // failure only logs a warning, because the version is already deleted.
                var unl =
                    Container.DataManager.Unlock(versionInfo.FileID, User.ID, null);
                if (!unl)
                {
                    log.WarnFormat("Пользователь с ID = {0} не смог снять блокировку с объекта с ID = {1}", User.ID,
                                     versionInfo.FileID);
                }
            }
            // False only when a separate version lock was taken above.
            if (!versionLockExists)
            {
                var unl =
                    Container.DataManager.Unlock(_versionID, User.ID, null);
                if (!unl)
                {
                    log.WarnFormat("Пользователь с ID = {0} не смог снять блокировку с объекта с ID = {1}", User.ID,
                                     _versionID);
                }
            }
        }


        /// <summary>
        /// Keeps the FILEVERSIONNUMBER record for this document and file number in step with the
        /// remaining versions, using the fields set by CalculateNumberFileVersion.
        /// </summary>
        private void WriteToLDVersionNumber(long documentID, ITransactionEntry transaction, int numberCurrentFile)
        {
            // The value stays -1 only when no version rows were read for this document and file
            // number, so the record is removed.
            if (numberCurrentVersionOnDS == -1)   //если после рассчета данные по версиям не изменились, то удаляем запись о файле
            {
                var numberVersionEntity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity("FILEVERSIONNUMBER");
                var query = new DeleteQuery(numberVersionEntity, null);
                query.AddAttribute("FileNumber", numberCurrentFile);
                query.AddAttribute("DocumentID", documentID);
                SimpleDataLoader.DeleteData(Container.DataManager, query, User);
            }
            else
            {
                var numberVersionEntity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity("FILEVERSIONNUMBER");
                var query = new WriteQuery(numberVersionEntity, null);
                query.AddAttribute("FileNumber", numberCurrentFile);
                // VerN and DSVerN take the values of the remaining version with the highest
                // SubVerN.
                query.AddAttribute("VerN", numberCurrentVersion);
                query.AddAttribute("DSVerN", numberCurrentVersionOnDS);
                // The update touches only the record that matches both this document and this file
                // number.
                var groupConstraint = new GroupConstraint(ConstraintGroups.And);
                var docIDAttr = numberVersionEntity.GetAttribute("DocumentID");
                var documentIDConstraint =
                    new AttributeConstraint(ConstraintOperations.Equal, docIDAttr, documentID, false, false);
                groupConstraint.AddSubConstraint(documentIDConstraint);
                var fileAttr = numberVersionEntity.GetAttribute("FileNumber");
                var fileNumberConstraint =
                    new AttributeConstraint(ConstraintOperations.Equal, fileAttr, numberCurrentFile, false, false);
                groupConstraint.AddSubConstraint(fileNumberConstraint);
                query.AddConstraint(groupConstraint);
                query.SetHints(Hints);
                var res = SimpleDataLoader.UpdateData(Container.DataManager, query, transaction);
                // A false result throws, which also leaves Execute before its commit.
                if (!res)
                    throw new ProcessingException(
                        "Не удалось обновить запись в таблице LDVersionNumber, запрос AddVersionToFileRequest", log);
            }
        }


        /// <summary>
        /// Reads every version row of this file and keeps the one with the largest SubVerN. For
        /// rows with SubVerN 1, 3, 3 the first row with 3 wins because the comparison is strict:
        /// its VerN and ID fill numberCurrentVersion and idCurrentFileOnDS, and
        /// numberCurrentVersionOnDS becomes 3.
        /// </summary>
        private void CalculateNumberFileVersion(long documentID, int numberCurrentFile)    //номер подверсии определяется его номером в файле по его атрибуту SubVerN и номер версии так же определяется через SubVerN
        {
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            var versionEntity = repository.GetEntity("VERSION");
            var query = new ReadQuery(versionEntity, null);
            query.AddAttribute("FileNumber");
            query.AddAttribute("VerN");
            query.AddAttribute("SubVerN");
            var singleModelKey = versionEntity.SingleModelKey;
            query.AddAttribute(singleModelKey);
            var docIDAttr = versionEntity.GetAttribute("DocumentID");
            var documentIDConstraint =
                new AttributeConstraint(ConstraintOperations.Equal, docIDAttr, documentID, false, false);
            var fileAttr = versionEntity.GetAttribute("FileNumber");
            var fileNumberConstraint = new AttributeConstraint(ConstraintOperations.Equal, fileAttr, numberCurrentFile,
                                                                    false, false);
            var groupConstraint = new GroupConstraint(ConstraintGroups.And);
            groupConstraint.AddSubConstraint(documentIDConstraint);
            groupConstraint.AddSubConstraint(fileNumberConstraint);
            query.AddConstraint(groupConstraint);
            var dtVersionNumb = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;

            // With no rows the fields are left unchanged, so numberCurrentVersionOnDS keeps -1.
            if (dtVersionNumb == null || dtVersionNumb.Rows.Count == 0)
                return;
            // Starts at 0, so a row whose SubVerN is 0 or below never wins; if every row is like
            // that, both the DS number and the ID end as 0.
            var maxVersionNumber = 0;
            long currentFileOnDS = 0;
            foreach (System.Data.DataRow row in dtVersionNumb.Rows)
            {
                var vernOnDS = row.AsInt("SubVerN");
                if (vernOnDS > maxVersionNumber)
                {
                    maxVersionNumber = vernOnDS;
                    numberCurrentVersion = row.AsInt("VerN");
                    currentFileOnDS = row.AsLong("ID");
                }
            }
            numberCurrentVersionOnDS = maxVersionNumber;
            idCurrentFileOnDS = currentFileOnDS;
        }
    }
}
