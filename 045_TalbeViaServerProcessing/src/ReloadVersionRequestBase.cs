/*
 * Replaces the content of an existing file version with content and size supplied by subclasses
 * through FileContent and FileSize. Execute takes the document lock, checking EDITDOCUMENT rights
 * and locking only when the user does not already hold it. It then fills the file number,
 * subversion and version fields via CalculateNumberFileVersion, marks the FILEVERSIONNUMBER row
 * with the session via LockFile, and takes the file lock after a GETVERSIONTOEDIT check. The
 * VERSION row keyed by the file ID is updated with a name and file type taken from the
 * lowest-numbered existing version of that file number. Finally the file lock and session mark are
 * released, the document lock is released if this call took it, and the transaction is committed.
 */
using System;
using System.Collections.Generic;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.Constants.Users;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using ConstraintOperations = TalbeVia.Repository.ConstraintOperations;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Замена по любому ID версии на новую версию с указанным ID файла.корневого документа
    /// </summary>
    public abstract class ReloadVersionRequestBase : WriteRequest
    {
        /// <summary>
        /// Имя атрибута создателя
        /// </summary>
        private const string creatorAttributeName = "CreatorRef";

        /// <summary>
        /// ID редактируемого файла type_check = docfileid
        /// </summary>
        private long fileID;

        /// <summary>
        /// ID документа
        /// </summary>
        private long documentID;

        /// <summary>
        /// Текущая версия файла (вычисляется в запросе, если равняется -1) type_check = int
        /// </summary>
        private int currentVersion;

        /// <summary>
        /// Номер текущего файла
        /// </summary>
        private int numberCurrentFile;

        /// <summary>
        /// Номер подверсии
        /// </summary>
        private int subVersionN;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="container">Контейнер менеджеров.</param>
        /// <param name="user">Информация о пользователе.</param>
        /// <param name="fileID">ID редактируемого файла type_check = docfileid</param>
        /// <param name="currentVersion">Текущая версия файла (вычисляется в запросе, если равняется -1) type_check = int</param>
        public ReloadVersionRequestBase(IObjectContainer container, IUserData user, long fileID, int currentVersion)
            : base(container, user, "GETVERSIONTOEDIT", fileID)
        {
            // Only the file ID and requested version are stored; documentID, numberCurrentFile and
            // subVersionN are filled in by Execute and CalculateNumberFileVersion.
            this.fileID = fileID;
            // A value of -1 means the version is read from the DOCUMENTFILE row; any other value
            // is written as given.
            this.currentVersion = currentVersion;
        }
        /// <summary>
        /// Subclasses supply the new content, which is written into the Content field of the
        /// VERSION row.
        /// </summary>
        protected abstract object FileContent { get; }
        /// <summary>
        /// Subclasses supply the size written into the Size field alongside the content.
        /// </summary>
        protected abstract long FileSize { get; }

        /// <summary>
        /// Выполнение запроса.
        /// </summary>
        public override void Execute()
        {
            IServerRepository repo = Container.DataManager.RepositoryManager.CurrentRepository;
            string svName = "VERSION";
            IServerEntity svEnt = repo.GetEntity(svName);
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                string doName = "DOCUMENT";
                IServerEntity doEnt = repo.GetEntity(doName);
                // The owning document is looked up from the file ID, and it is stored in the field
                // because LockFile and UnLockFile filter on it.
                documentID = GetDocumentID(fileID);
                ILockServiceClient lockMan = Container.DataManager.LockService;
                // The lock record from LockIfFirst is disposed when this block ends, including
                // when an exception leaves it, so every later step runs while it is held.
                using (var lockRecord = lockMan.LockIfFirst(documentID))
                {
                    // lockByMe records whether the user already held the document lock. It decides
                    // both whether to check rights and lock here, and whether to unlock the
                    // document at the end.
                    bool lockByMe = Container.DataManager.IsMyLock(documentID, User.ID, doEnt, transaction);
                    if (!lockByMe)
                    {
                        // The EDITDOCUMENT right is checked against the journal that holds the
                        // document, not against the document itself.
                        int journalID = GetJournalID(documentID);
                        bool opPermit = Container.DataManager.CheckOper("EDITDOCUMENT", User.SessionID, journalID, transaction);
                        if (!opPermit)
                        {
                            throw new ProcessingException(log, "Пользователь с ID = {0} не имеет права выполнять операцию с ID = {1}",
                                User.ID, "EDITDOCUMENT");
                        }

                        // The document is locked for the user only after the right check passes; a
                        // failed lock raises a LockException.
                        bool lockResult = Container.DataManager.Lock(documentID, User.ID, transaction);
                        if (lockResult == false)
                        {
                            throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать документ с ID = {1}",
                                User.ID, documentID);
                        }
                    }

                    // This must run before LockFile and the version read, because both filter on
                    // numberCurrentFile, which this call sets.
                    CalculateNumberFileVersion();
                    // LockFile throws if another session already holds the version row, so the
                    // file-lock checks below are reached only for a free row.
                    LockFile(transaction);
                    string fileName = "DOCUMENTFILE";
                    IServerEntity fileEntity = repo.GetEntity(fileName);
                    // As with the document, the GETVERSIONTOEDIT right is checked and the file is
                    // locked only when the user does not already hold the file lock.
                    bool fileLockByMe = Container.DataManager.IsMyLock(fileID, User.ID, fileEntity, transaction);
                    if (fileLockByMe == false)
                    {
                        bool fOpPermit = Container.DataManager.CheckFileRight("GETVERSIONTOEDIT", User.SessionID, fileID, transaction);
                        if (!fOpPermit)
                        {
                            throw new AccessDeniedException(log, "Пользователь с ID = {0} не имеет права выполнять операцию с ID = {1}",
                                User.ID, "GETVERSIONTOEDIT");
                        }
                        bool rt = Container.DataManager.Lock(fileID, User.ID, transaction);
                        if (rt == false)
                        {
                            throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать файл с ID = {1}", User.ID, fileID);
                        }
                    }
                    // Both values stay empty only if no version row is found, and that case throws
                    // before they are used.
                    string fileType = string.Empty;
                    string updateName = string.Empty;

                    // Описание запроса #1 (Read)
                    var query = new ReadQuery(svEnt);
                    query.AddAttribute("Name");
                    query.AddAttribute("StatusFile");
                    query.AddAttribute(creatorAttributeName);
                    query.AddAttribute("CreateData");
                    query.AddAttribute("OrdNum");
                    query.AddAttribute("FileType");
                    query.AddAttribute("VerN");

                    // The group combines the DocumentID and FileNumber conditions, selecting every
                    // version row of this file within the document.
                    var constraint = new GroupConstraint();
                    var doAtr = svEnt.GetAttribute("DocumentID");
                    var docConstraint = new AttributeConstraint(ConstraintOperations.Equal, doAtr, documentID);
                    constraint.AddSubConstraint(docConstraint);
                    var versionAtr = svEnt.GetAttribute("FileNumber");
                    var verConstraint = new AttributeConstraint(ConstraintOperations.Equal, versionAtr, numberCurrentFile);
                    constraint.AddSubConstraint(verConstraint);
                    query.AddConstraint(constraint);

                    SyncDataCollector result = null;
                    System.Data.DataTable table = null;
                    try
                    {
                        // The read runs inside the transaction, and any failure is rethrown as a
                        // ProcessingException with the original as inner exception.
                        result = SimpleDataLoader.GetData(Container.DataManager, query, transaction);
                        table = result.DataTable;
                    }
                    catch (Exception ex)
                    {
                        throw new ProcessingException("Возникли ошибки при чтении версий файлов, запрос ReloadVersionRequest", ex, log);
                    }
                    if (table != null && table.Rows.Count > 0)
                    {
                        var row = table.Rows[0];

                        // Scans for the row with the smallest VerN. For rows with VerN 3, 1 and 2,
                        // verN starts at 3, drops to 1 at index 1, and minIndex ends as 1.
                        int verN = int.Parse(row["VerN"].ToString());
                        int index = 0, minIndex = 0;
                        foreach (System.Data.DataRow row1 in table.Rows)
                        {
                            int verN1 = int.Parse(row1["VerN"].ToString());
                            if (verN1 < verN)
                            {
                                verN = verN1;
                                minIndex = index;
                            }
                            index++;
                        }
                        row = table.Rows[minIndex];
                        // The existing name and file type of that lowest version are kept in the
                        // update, so the update keeps the name and type of the existing file.
                        updateName = row["Name"].ToString();
                        int statusFile = int.Parse(row["StatusFile"].ToString());
                        string creator = row[creatorAttributeName].ToString();
                        if (!string.IsNullOrEmpty(creator))
                        {
                            var creatorType = table.Columns[creatorAttributeName].DataType;
                            if (creatorType == typeof(Guid))
                            {
                                var cr = GuidHelper.ConvertToDecimal(GuidHelper.GetGuid(creator));
                            }
                            else
                            {
                                var cr = decimal.Parse(creator);
                            }
                        }

                        DateTime createData = (DateTime)row["CreateData"];
                        string createDataText = createData.ToString("yyyy-MM-dd HH:mm:ss");
                        int ordNum = int.Parse(row["OrdNum"].ToString());
                        fileType = row["FileType"].ToString();
                    }
                    else
                    {
                        // Finding no version rows for the document and file number aborts the
                        // request before any update.
                        throw new ProcessingException(log, "Не удалось прочитать список версий файла с номером {0} для документа с ID = {1}, запрос ReloadVersionRequest",
                                                                    fileID, documentID);
                    }

                    // Описание запроса #2 (UPDATE)
                    var fieldValueHash = new Dictionary<string, object>();
                    // The key value is the file ID; the same key also forms the update constraint
                    // below, so only the row with that key is changed.
                    var keyAttr = svEnt.SingleModelKey;
                    fieldValueHash.Add(keyAttr.Name, fileID);
                    fieldValueHash.Add("FileNumber", numberCurrentFile);
                    // currentVersion is either the constructor value or, when that was -1, the
                    // VerN read from DOCUMENTFILE.
                    fieldValueHash.Add("VerN", currentVersion);
                    fieldValueHash.Add("SubVerN", subVersionN);
                    fieldValueHash.Add("Size", FileSize);
                    fieldValueHash.Add("FileType", fileType);
                    fieldValueHash.Add("DocumentID", documentID);
                    fieldValueHash.Add("Name", updateName);
                    fieldValueHash.Add("Content", FileContent);
                    fieldValueHash.Add("ObjectType", 53);
                    // Viewers is written as the user ID wrapped in commas, so user 42 gives
                    // ",42,".
                    var vwrs = "," + User.ID + ",";
                    fieldValueHash.Add("Viewers", vwrs);
                    var uptConstraint = new AttributeConstraint(ConstraintOperations.Equal, keyAttr, fileID, true, true);
                    WriteQuery q = new WriteQuery(svEnt, uptConstraint);
                    q.CheckAttributesForUpdateQuery(fieldValueHash);
                    q.CheckForDep();
                    q.SetHints(Hints);

                    // Response is set only after the update succeeds.
                    SimpleDataLoader.UpdateData(Container.DataManager, q, transaction, User);
                    Response = fileID;
                    // The file lock is released first, then the session mark on the
                    // FILEVERSIONNUMBER row, and last the document lock.
                    bool rUnLock = Container.DataManager.Unlock(fileID, User.ID, transaction);
                    if (rUnLock == false)
                    {
                        throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с файла с ID = {1}",
                                                       User.ID, fileID);
                    }
                    UnLockFile(transaction);
                    // The document is unlocked only if this call locked it; a lock the user
                    // already held is left in place.
                    if (!lockByMe)
                    {
                        bool rtUnLock = Container.DataManager.Unlock(documentID, User.ID, transaction);
                        if (rtUnLock == false)
                        {
                            throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с документа с ID = {1}",
                                User.ID, documentID);
                        }
                    }
                    // The commit is reached only if every step above succeeded; any exception
                    // skips it.
                    Container.DataManager.CommitTransaction(transaction);
                }
            }
        }



        /// <summary>
        /// Вычисление номера файла и номера версии файла для запроса
        /// </summary>
        private void CalculateNumberFileVersion()
        {
            // Reads FileNumber, SubVerN and VerN from the DOCUMENTFILE row whose key equals
            // fileID. The read runs without the transaction argument, and a missing row raises a
            // ProcessingException.
            IServerEntity svEnt = null;
            IServerRepository repo = Container.DataManager.RepositoryManager.CurrentRepository;
            string svName = "DOCUMENTFILE";
            svEnt = repo.GetEntity(svName);
            ReadQuery query = new ReadQuery(svEnt);
            query.AddAttribute("FileNumber");
            query.AddAttribute("VerN");
            query.AddAttribute("SubVerN");
            var keyAttr = svEnt.SingleModelKey;
            var docConstraint = new AttributeConstraint(ConstraintOperations.Equal, keyAttr, fileID);
            query.AddConstraint(docConstraint);
            System.Data.DataTable table = null;
            try
            {
                table = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;
            }
            catch (Exception ex)
            {
                throw new ProcessingException(log, ex, "Возникли ошибки при определении номера файла и номера версии для файла с ID = {0}, запрос ReloadVersionRequest",
                    fileID);
            }
            if (table != null && table.Rows.Count > 0)
            {
                System.Data.DataRow row = table.Rows[0];
                numberCurrentFile = int.Parse(row["FileNumber"].ToString());
                subVersionN = int.Parse(row["SubVerN"].ToString());
                // With -1 passed in and a stored VerN of 4, currentVersion becomes 4; with 2
                // passed in, it stays 2.
                if (currentVersion == -1)
                {
                    currentVersion = int.Parse(row["VerN"].ToString());
                }
            }
            else
            {
                throw new ProcessingException(log, "Не удалось определить номер файла и номер версии файла с ID = {0}, запрос ReloadVersionRequest",
                                                            fileID);
            }
        }
        /// <summary>
        /// Блокируем файл
        /// </summary>
        private void LockFile(ITransactionEntry transaction)
        {
            // Marks the FILEVERSIONNUMBER row for this document and file number as held by the
            // current session, after checking that no session holds it.
            string svName = "FILEVERSIONNUMBER";
            IServerEntity svEnt = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(svName);
            ReadQuery query = new ReadQuery(svEnt);
            query.AddAttribute("DSVerN");
            query.AddAttribute("LocSessionID");
            query.AddAttribute("VerN");
            var constraint = new GroupConstraint();
            var dstAtr = svEnt.GetAttribute("DocumentID");
            var docConstraint = new AttributeConstraint(ConstraintOperations.Equal, dstAtr, documentID);
            constraint.AddSubConstraint(docConstraint);
            var serAtr = svEnt.GetAttribute("FileNumber");
            var verConstraint = new AttributeConstraint(ConstraintOperations.Equal, serAtr, numberCurrentFile);
            constraint.AddSubConstraint(verConstraint);
            query.AddConstraint(constraint);
            System.Data.DataTable table = null;
            try
            {
                table = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;
            }
            catch (Exception ex)
            {
                throw new ProcessingException("Возникли ошибки при чтении версии файла документа, запрос ReloadVersionRequest", ex, log);
            }
            if (table != null && table.Rows.Count > 0)
            {
                System.Data.DataRow row = table.Rows[0];
                // A database null converts to an empty string, so an unset LocSessionID counts as
                // free.
                string locSessionID = row["LocSessionID"].ToString();
                // Any non-empty session ID, including one from the current session, makes the call
                // fail.
                if (!string.IsNullOrEmpty(locSessionID))
                {
                    throw new ProcessingException(log, "Файл с номером {0}, документа с ID = {1} заблокирован, запрос ReloadVersionRequest",
                                                                    fileID, documentID);
                }

            }
            // A missing FILEVERSIONNUMBER row is reported as a database consistency error rather
            // than treated as unlocked.
            if ((table == null) || (table != null && table.Rows.Count == 0))
            {
                throw new ProcessingException(log, "Обнаружена нецелостность БД. В таблице LDVersionNumber не найдена запись с номером файла {0} для документа с ID = {1}, запрос ReloadVersionRequest",
                                                                    fileID, documentID);
            }
            // The write reuses the same DocumentID and FileNumber constraint, so it stamps exactly
            // the rows that were checked.
            WriteQuery query1 = new WriteQuery(svEnt, null);
            query1.AddAttribute("LocSessionID", User.SessionID);
            query1.AddConstraint(constraint);
            query.SetHints(Hints);
            // A false result from the update is turned into a ProcessingException.
            bool lockResult = SimpleDataLoader.UpdateData(Container.DataManager, query1, transaction);
            if (lockResult == false)
            {
                throw new ProcessingException(log, "Не удалось заблокировать файл с номером {0} документа с ID = {1}, запрос ReloadVersionRequest",
                                                                fileID, documentID);
            }
        }




        /// <summary>
        /// Разблокируем файл: обнуляем сессию блокировки в таблице версий
        /// </summary>
        private void UnLockFile(ITransactionEntry transaction)
        {
            // Undoes LockFile by writing an empty LocSessionID to the rows matching the document
            // and file number, inside the request's transaction.
            string svName = "FILEVERSIONNUMBER";
            IServerEntity svEnt = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(svName);
            WriteQuery query = new WriteQuery(svEnt, null);
            // An empty string is what LockFile treats as free, so after this the file can be
            // locked again.
            query.AddAttribute("LocSessionID", string.Empty);
            var constraint = new GroupConstraint();
            var dstAtr = svEnt.GetAttribute("DocumentID");
            var docConstraint = new AttributeConstraint(ConstraintOperations.Equal, dstAtr, documentID);
            constraint.AddSubConstraint(docConstraint);
            var verAtr = svEnt.GetAttribute("FileNumber");
            var verConstraint = new AttributeConstraint(ConstraintOperations.Equal, verAtr, numberCurrentFile);
            constraint.AddSubConstraint(verConstraint);
            query.AddConstraint(constraint);
            bool unlockResult = SimpleDataLoader.UpdateData(Container.DataManager, query, transaction);
            if (unlockResult == false)
            {
                throw new ProcessingException("Не удалось обновить запись в таблице LDVersionNumber и снять блокировку с файла, запрос ReloadVersionRequest", log);
            }
        }

        /// <summary>
        /// One static logger, created for the declaring type, is shared by this base class and its
        /// subclasses' calls into it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
