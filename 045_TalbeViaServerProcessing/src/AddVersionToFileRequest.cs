/*
 * Adds a new version to an existing document file from new content. The base Execute resolves the
 * file and its document, locks them, and reads the current file number and version numbers. It
 * copies the data of the file's lowest-VerN row in VERSION, rewrites the file's OBJECT type, and
 * creates a VERSION row with incremented numbers. It then copies the file's rights onto that row
 * and commits. The counters live in instance fields that the helper methods fill and read, so the
 * helpers must run in the order Execute calls them. The two subclasses differ only in whether the
 * content comes as a byte array or a stream.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using log4net;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
    public abstract class AddVersionToFileRequestBase : WriteRequest
    {
        /// <summary>
        /// Column that holds the creator; used as the key when reading the source version row and
        /// when writing the new one.
        /// </summary>
        private const string CreatorAttributeName = "CreatorRef";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raw id passed in by the caller; Execute resolves it through GetFileRequest.GetFileID
        /// before using it.
        /// </summary>
        private readonly long _fileID;

        // threads unsafe!
        private int numberCurrentFile;
        /// <summary>
        /// VerN of the file row, set by CalculateNumberFileVersion; the new version gets this value
        /// plus one.
        /// </summary>
        private int numberCurrentVersion;
        /// <summary>
        /// Highest SubVerN among the document's files, set by CalculateCurrentVersionOnCD; if that
        /// query returns no rows it keeps its prior value, which is zero on a new instance.
        /// </summary>
        private int numberCurrentVersionOnCD;

        public AddVersionToFileRequestBase(IObjectContainer container, IUserData user, long fileID)
            : base(container, user, "NEWVERSION", fileID)
        {
            _fileID = fileID;
        }

        /// <summary>
        /// Called after the common attributes are collected and before the create query is built;
        /// implementations add the Size and Content entries.
        /// </summary>
        protected abstract void AddContent(Dictionary<string, object> reqAttributes);

        public override void Execute()
        {
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;

            var entName = "VERSION";
            IServerEntity ent = repository.GetEntity(entName);

            using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
            {
                // The resolved file id, not _fileID, is used for every lock, query and rights call
                // below.
                var fileId = GetFileRequest.GetFileID(Container.DataManager, _fileID);
                var documentID = GetDocumentID(fileId);

                // Exclusive lock on the file and shared lock on its document; everything up to the
                // commit runs inside it.
                using (Container.DataManager.LockService.LockIfFirst(fileId, LockType.Exclusive, documentID, LockType.Shared))
                {
                    AddFileToDocumentRequestBase.CheckValidDocumentState(documentID, Container.DataManager);
                    // Must precede LockFile and WriteToLDVersionNumber, because both filter or
                    // write by numberCurrentFile and use numberCurrentVersion.
                    CalculateNumberFileVersion(fileId);
                    LockFile(transaction, documentID);
                    // Must run before WriteToLDVersionNumber, which writes
                    // numberCurrentVersionOnCD + 1 as SubVerN.
                    CalculateCurrentVersionOnCD(documentID);
                    // Writes the same VerN and SubVerN values that the new VERSION row gets
                    // further down, so both tables agree.
                    WriteToLDVersionNumber(transaction, documentID);

                    var fileEntName = "DOCUMENTFILE";
                    IServerEntity fileEnt = repository.GetEntity(fileEntName);
                    // A user who already holds the DataManager lock skips the rights check and the
                    // Lock call; the Unlock further down runs in both cases.
                    bool isMyLock = Container.DataManager.IsMyLock(fileId, User.ID, fileEnt, transaction);
                    if (!isMyLock)
                    {
                        // если файл мой и заблокирован, то сразу все удачно прошло и выходим
                        bool rightID = Container.DataManager.CheckFileRight("GETVERSIONTOEDIT", User.SessionID, fileId, transaction);
                        if (!rightID)
                            throw new AccessDeniedException(log, "Пользователь с ID = {0} не имеет права выполнять операцию с ID = {1}", User.ID, "GETVERSIONTOEDIT");

                        // A false result, for example because another user holds the lock, becomes
                        // a LockException.
                        bool isLocked = Container.DataManager.Lock(fileId, User.ID, transaction);
                        if (!isLocked)
                            throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать файл с ID = {1}", User.ID, fileId);
                    }

                    // запрос для чтения данных версии файла, из которого создается версия
                    var fileName = string.Empty;
                    // Sentinel values; all of them are replaced, because an empty result throws
                    // before any are used.
                    var fileStatus = -1;

                    decimal createdOn = -1;
                    string createData = string.Empty;
                    int createOrder = -1;
                    string ext = string.Empty;

                    var readQuery = new ReadQuery(ent);
                    readQuery.AddAttribute("Name");
                    readQuery.AddAttribute("StatusFile");
                    readQuery.AddAttribute("CreatorRef");
                    readQuery.AddAttribute("CreateData");
                    readQuery.AddAttribute("OrdNum");
                    readQuery.AddAttribute("FileType");
                    readQuery.AddAttribute("VerN");

                    // Selects all VERSION rows of this document with the same file number, that
                    // is, every stored version of this file.
                    var groupConstraint = new GroupConstraint(ConstraintGroups.And);
                    var myDocIDAttr = ent.GetAttribute("DocumentID");
                    var documentIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, myDocIDAttr,
                                                                       documentID);
                    groupConstraint.AddSubConstraint(documentIDConstraint);

                    var subVerNAttr = ent.GetAttribute("FileNumber");
                    var subVerNConstraint = new AttributeConstraint(ConstraintOperations.Equal, subVerNAttr,
                                                                    numberCurrentFile);
                    groupConstraint.AddSubConstraint(subVerNConstraint);
                    readQuery.AddConstraint(groupConstraint);

                    DataTable tableVersion;
                    try
                    {
                        tableVersion = SimpleDataLoader.GetData(Container.DataManager, readQuery, transaction).DataTable;
                    }
                    catch (Exception e)
                    {
                        throw new ProcessingException("Возникли ошибки при чтении версий файлов, запрос AddVersionToFileRequest", e, log);
                    }

                    if (tableVersion != null && tableVersion.Rows.Count != 0)
                    {
                        var rowVersion = tableVersion.Rows[0];

                        // Picks the row with the smallest VerN: for VerN values 3, 1, 2 the
                        // minimum moves from 3 to 1 at index 1, so row 1 is used. On ties the
                        // first row wins, because the comparison is strict.
                        var minLastVersion = Int32.Parse(rowVersion["VerN"].ToString());
                        var index = 0;
                        var minIndex = 0;
                        foreach (DataRow row in tableVersion.Rows)
                        {
                            var version = Int32.Parse(row["VerN"].ToString());
                            if (version < minLastVersion)
                            {
                                minLastVersion = version;
                                minIndex = index;
                            }
                            ++index;
                        }
                        rowVersion = tableVersion.Rows[minIndex];

                        fileName = rowVersion["Name"].ToString();
                        fileStatus = Int32.Parse(rowVersion["StatusFile"].ToString());

                        // The creator defaults to the current user. A non-empty CreatorRef
                        // replaces it, converted from a Guid when the column is typed as Guid and
                        // parsed as a decimal otherwise.
                        createdOn = (decimal)User.ID;
                        var creatorID = rowVersion[CreatorAttributeName].ToString();
                        if (!string.IsNullOrEmpty(creatorID))
                        {
                            if (tableVersion.Columns[CreatorAttributeName].DataType == typeof(Guid))
                                createdOn = GuidHelper.ConvertToDecimal(GuidHelper.GetGuid(creatorID));
                            else
                                createdOn = decimal.Parse(creatorID);
                        }


                        // The cast assumes CreateData holds a DateTime; a DBNull value makes it
                        // throw InvalidCastException. The date is stored as a sortable text
                        // string.
                        createData = ((DateTime)rowVersion["CreateData"]).ToString("yyyy-MM-dd HH:mm:ss");
                        createOrder = Int32.Parse(rowVersion["OrdNum"].ToString());
                        ext = rowVersion["FileType"].ToString();
                    }
                    else
                        throw new ProcessingException(log, "Не удалось прочитать список версий файла с номером {0} для документа с ID = {1}, запрос AddVersionToFileRequest", numberCurrentFile, documentID);


                    // запрос на изменение типа файла из файла в версию файла
                    var objectEntName = "OBJECT";
                    IServerEntity objectEnt = repository.GetEntity(objectEntName);
                    WriteQuery changeQuery = new WriteQuery(objectEnt);
                    // The OBJECT row keyed by fileId gets ObjectType 21; a false update result
                    // aborts the request.
                    changeQuery.AddAttribute("ObjectType", 21);

                    //условие
                    var fileIDAttr = objectEnt.SingleModelKey;
                    var fileIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, fileIDAttr, fileId);
                    changeQuery.AddConstraint(fileIDConstraint);
                    changeQuery.SetHints(Hints);

                    var successful = SimpleDataLoader.UpdateData(Container.DataManager, changeQuery, transaction);
                    if (!successful)
                        throw new ProcessingException(log, "Не удалось изменить тип объекта: из файла с ID = {0} сделать версию, запрос AddVersionToFileRequest", fileId);


                    // запрос для создания записи в таблице Version с новой версией файла, копируется версия из которой добавили версию файла
                    var reqAttributes = new Dictionary<string, object>
                    {
                        {"OrdNum", createOrder},
                        {"FileNumber", numberCurrentFile},
                        {"VerN", numberCurrentVersion + 1},
                        {"SubVerN", numberCurrentVersionOnCD + 1},
                        {"StatusFile", fileStatus},
                        {"FileType", ext},
                        {CreatorAttributeName, createdOn},
                        {"DocumentID", documentID},
                        {"Name", fileName},
                        {"ObjectType", 53},
                        {"CreateData", createData}
                    };

                    // Subclass content is added last, so adding a key that is already present,
                    // such as Size, would throw ArgumentException.
                    AddContent(reqAttributes);

                    WriteQuery query = new WriteQuery(ent);
                    BuildCreateQuery(query, ent, null, reqAttributes);
                    query.SetHints(Hints);

                    // The id of the created VERSION row becomes the response, and rights are
                    // copied onto this id below.
                    var id = SimpleDataLoader.CreateData(Container.DataManager, query, transaction, User);

                    // Response is set before the unlock, rights copy and commit, so a later
                    // failure throws after it has already been assigned.
                    Response = id;

                    var unLocked = Container.DataManager.Unlock(fileId, User.ID, transaction);
                    if (!unLocked)
                        throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с файла с ID = {1}", User.ID, fileId);


                    // копируем права на файл
                    var copySuccessfull = Container.DataManager.CopyRightsOnFile(id, fileId, transaction);
                    if (!copySuccessfull)
                        throw new ProcessingException(log, "Не удалось скопировать права с файла с ID = {0} на новую версию файла с ID = {1}", fileId, id);

                    // Clears LocSessionID set by LockFile; it runs only on the success path,
                    // before the commit.
                    UnLockFile(transaction, documentID);

                    Container.DataManager.CommitTransaction(transaction);
                }
            }
        }


        /// <summary>
        /// Updates the FILEVERSIONNUMBER record for this file number if one exists and creates it
        /// otherwise. For VerN 4 and a document maximum SubVerN of 7, it writes 5 and 8.
        /// </summary>
        private void WriteToLDVersionNumber(ITransactionEntry transaction, long documentId)
        {
            // проверка, есть ли запись с таким номером файла в таблице Version документа
            if (AddFileToDocumentRequestBase.ExistVersionNumber(Container, transaction, documentId, numberCurrentFile))
                AddFileToDocumentRequestBase.UpdateLDVersionNumber(Container, transaction, documentId, numberCurrentFile, numberCurrentVersion + 1, numberCurrentVersionOnCD + 1);
            else
                AddFileToDocumentRequestBase.CreateLDVersionNumber(Container, transaction, documentId, numberCurrentFile, numberCurrentVersion + 1, numberCurrentVersionOnCD + 1,
                                                                   User);
        }

        /// <summary>
        /// Reads FileNumber and VerN of the DOCUMENTFILE row keyed by the file id, and throws if
        /// none is found. The read is called without the transaction.
        /// </summary>
        private void CalculateNumberFileVersion(long fileId)
        {
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;

            var entName = "DOCUMENTFILE";
            IServerEntity ent = repository.GetEntity(entName);

            IAttribute fileIDAttr = ent.SingleModelKey;
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, fileIDAttr, fileId, true, false);
            var readQuery = new ReadQuery(ent, constraint);
            readQuery.AddAttribute("FileNumber");
            readQuery.AddAttribute("VerN");

            DataTable table;
            try
            {
                table = SimpleDataLoader.GetData(Container.DataManager, readQuery).DataTable;
            }
            catch (Exception e)
            {
                throw new ProcessingException(log, e, "Возникли ошибки при определении номера файла и номера версии для файла с ID = {0}, запрос AddVersionToFileRequest", fileId);
            }

            if (table != null && table.Rows.Count != 0)
            {
                // Only the first row is used; with a key constraint at most one is expected.
                var rowFile = table.Rows[0];
                numberCurrentFile = DataSetTools.AsInt(rowFile, "FileNumber");
                numberCurrentVersion = DataSetTools.AsInt(rowFile, "VerN");
            }
            else
                throw new ProcessingException(log, "Не удалось определить номер файла и номер версии файла с ID = {0}, запрос AddVersionToFileRequest", fileId);
        }

        /// <summary>
        /// Определить номер последней версии на КД
        /// </summary>
        /// <param name="_documentID"></param>
        private void CalculateCurrentVersionOnCD(long _documentID)
        {
            var entName = "DOCUMENTFILE";
            var ent = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entName);

            var myDocIDAttr = ent.GetAttribute("DocumentID");
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, myDocIDAttr, _documentID, true, false);
            var readQuery = new ReadQuery(ent, constraint);
            readQuery.AddAttribute("SubVerN");

            DataTable table;
            try
            {
                table = SimpleDataLoader.GetData(Container.DataManager, readQuery).DataTable;
            }
            catch (Exception e)
            {
                throw new ProcessingException(log, e, "Возникли ошибки при поиске файлов документа с ID = {0}, запрос AddVersionToFileRequest", _documentID);
            }

            if (table != null && table.Rows.Count != 0)
            {
                var verNOnCD = 0;
                foreach (DataRow row in table.Rows)
                {
                    var version = DataSetTools.AsInt(row, "SubVerN");
                    verNOnCD = version > verNOnCD ? version : verNOnCD;
                }
                numberCurrentVersionOnCD = verNOnCD;
            }
        }

        /// <summary>
        /// Marks the file as being edited by writing this session's id into LocSessionID of the
        /// FILEVERSIONNUMBER row for the document and file number. It throws if the row is missing
        /// or if LocSessionID is already non-empty.
        /// </summary>
        private void LockFile(ITransactionEntry transaction, long _documentID)
        {
            // попытаемся заблокировать файл для изменения
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;

            var verNumEntName = "FILEVERSIONNUMBER";
            IServerEntity verNumEnt = repository.GetEntity(verNumEntName);

            var myDocIDAttr = verNumEnt.GetAttribute("DocumentID");
            // The read below and the update share this constraint, so the update touches exactly
            // the rows that were checked.
            var docIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, myDocIDAttr, _documentID, true, false);

            var myFileNumAttr = verNumEnt.GetAttribute("FileNumber");
            var fileNumConstraint = new AttributeConstraint(ConstraintOperations.Equal, myFileNumAttr, numberCurrentFile, true, false);

            var constraint = new GroupConstraint(ConstraintGroups.And, docIDConstraint, fileNumConstraint);
            var readQuery = new ReadQuery(verNumEnt, constraint);
            readQuery.AddAttribute("DSVerN");
            readQuery.AddAttribute("LocSessionID");
            readQuery.AddAttribute("VerN");

            DataTable table;
            try
            {
                // The check is made without the transaction, while the update below runs inside
                // it.
                table = SimpleDataLoader.GetData(Container.DataManager, readQuery).DataTable;
            }
            catch (Exception e)
            {
                throw new ProcessingException("Возникли ошибки при чтении версии файла документа, запрос AddVersionToFileRequest", e, log);
            }

            if (table != null && table.Rows.Count != 0)
            {
                var rowVNum = table.Rows[0];
                var locSessionID = rowVNum["LocSessionID"].ToString();
                // Any non-empty session id counts as locked, including this session's own id left
                // from an earlier call.
                if (!string.IsNullOrEmpty(locSessionID))
                    throw new ProcessingException(log, "Файл с номером {0}, документа с ID = {1} заблокирован, запрос AddVersionToFileRequest", numberCurrentFile, _documentID);
            }
            // With the non-empty case handled above, this branch is reached only for a missing
            // table or zero rows.
            if (table == null || (table != null && table.Rows.Count == 0))
                throw new ProcessingException(log, "Обнаружена нецелостность БД. В таблице LDVersionNumber не найдена запись с номером файла {0} для документа с ID = {1}, запрос AddVersionToFileRequest", numberCurrentFile, _documentID);

            // попытаемся заблокировать файл для изменения в таблице LDVersionNumber
            WriteQuery query = new WriteQuery(verNumEnt);
            query.AddAttribute("LocSessionID", User.SessionID);
            query.AddConstraint(constraint);
            readQuery.SetHints(Hints);

            var successful = SimpleDataLoader.UpdateData(Container.DataManager, query, transaction);
            if (!successful)
                throw new ProcessingException(log, "Не удалось заблокировать файл с номером {0} документа с ID = {1}, запрос AddVersionToFileRequest", numberCurrentFile, _documentID);
        }

        /// <summary>
        /// Counterpart of LockFile: resets LocSessionID to an empty string for the same document
        /// and file number inside the transaction. It throws when the update reports failure.
        /// </summary>
        private void UnLockFile(ITransactionEntry transaction, object _documentID)
        {
            // разблокировка файла
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            var entName = "FILEVERSIONNUMBER";
            IServerEntity ent = repository.GetEntity(entName);

            WriteQuery query = new WriteQuery(ent);
            query.AddAttribute("LocSessionID", string.Empty);

            //условие
            GroupConstraint groupConstraint = new GroupConstraint(ConstraintGroups.And);

            var myDocumentIDAttr = ent.GetAttribute("DocumentID");
            // The flags differ from the ones LockFile passes to its constraints; the filter
            // columns and values are the same.
            var fileIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, myDocumentIDAttr, _documentID, false, false);
            groupConstraint.AddSubConstraint(fileIDConstraint);
            var myFileIDAttr = ent.GetAttribute("FileNumber");
            var fileNumberConstraint = new AttributeConstraint(ConstraintOperations.Equal, myFileIDAttr, numberCurrentFile, false, false);
            groupConstraint.AddSubConstraint(fileNumberConstraint);

            query.AddConstraint(groupConstraint);
            query.SetHints(Hints);

            var successful = SimpleDataLoader.UpdateData(Container.DataManager, query, transaction);
            if (!successful)
                throw new ProcessingException("Не удалось обновить запись в таблице LDVersionNumber и снять блокировку с файла, запрос AddVersionToFileRequest", log);
        }
    }

    public class AddVersionToFileRequest : AddVersionToFileRequestBase
    {
        /// <summary>
        /// Whole new content held in memory; a null array makes AddContent throw on Length.
        /// </summary>
        private Byte[] _content;

        public AddVersionToFileRequest(IObjectContainer container, IUserData user, long fileID, Byte[] content) :
            base(container, user, fileID)
        {
            _content = content;
        }

        protected override void AddContent(Dictionary<string, object> reqAttributes)
        {
            // Size is the byte count of the array.
            reqAttributes.Add("Size", _content.Length);
            reqAttributes.Add("Content", _content);
        }
    }

    public class AddVersionToFileRequestStreamed : AddVersionToFileRequestBase
    {
        /// <summary>
        /// The stream is only stored and handed on as Content; it is not read or disposed here.
        /// </summary>
        private Stream _content;

        public AddVersionToFileRequestStreamed(IObjectContainer container, IUserData user, long fileID, Stream content) :
            base(container, user, fileID)
        {
            _content = content;
        }

        protected override void AddContent(Dictionary<string, object> reqAttributes)
        {
            // Length must be available; for a stream that cannot seek, Stream.Length throws
            // NotSupportedException.
            reqAttributes.Add("Size", _content.Length);
            reqAttributes.Add("Content", _content);
        }
    }
}
