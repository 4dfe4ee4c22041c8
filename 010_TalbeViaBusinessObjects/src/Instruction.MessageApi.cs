/*
 * Implements the message-facing side of an instruction: sending it either as a report or as an
 * ordinary instruction, moving it between folders, choosing which of the base document's files it
 * carries, and pushing the attached document and send type down to its personal instructions.
 * Static loaders fetch instruction rows from DataSource and keep ObjectManager in step with what
 * was found. Parent and GetChainHead walk the PARENTSHEAFS list, and Parent keeps its answer in
 * the shared InstructionCache. Private checks compare the FILES list with the base document's
 * files and versions, and test whether receivers can read those files. Most members read or write
 * the shared Attributes, the Data tables and the PersonalInstructions map.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Utils.AccessControlList;
using TalbeVia.BusinessObjects.Utils.Notifications;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Connection;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using log4net;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Исполнение поручения.
    /// </summary>
    public sealed partial class Instruction :
        ObjectList, IProject<IInstruction>, IProject<INotification>, INewArchitecture
    {
        #region Methods

        /// <inheritdoc />
        public IOperationResult Send(IWindowInfo windowInfo)
        {
            // The result starts as Information with no message, and only the failure branches
            // switch it to Error, so a caller can treat any result that is not Error as success.
            var result = new OperationResult(MessageType.Information);
            if (IsReport)
            {
                // Confirm maps to the Completed mail result, and any other Result value maps to
                // Canceled.
                var state = SendReport(Result == ReportResult.Confirm ? InstructionConstants.MailResult.Completed : InstructionConstants.MailResult.Canceled, null, windowInfo);

                // SendReport reports only a bool, so a failed report gets a fixed message with no
                // details.
                if (!state)
                {
                    result.Message = "В ходе отправки отчета возникли ошибки";
                    result.InfoType = MessageType.Error;
                }
            }
            else
            {
                // Ordinary instructions go through the other Send overload, and its result
                // supplies both the error text and the ID of the sent object.
                var sendResult = Send(false, null, windowInfo);
                if (!sendResult.Successful)
                {
                    result.Message = sendResult.Error.Message;
                    result.InfoType = MessageType.Error;
                }
                else
                {
                    // Return provided object id to form that calls api method
                    result.ID = sendResult.ID.ToString();
                }
            }

            return result;
        }
        /// <inheritdoc />
        public void Move(IMessageFolder folder)
        {
            // Convenience overload that passes no window info to the full Move.
            Move(folder, null);
        }
        /// <inheritdoc />
        public void Move(IMessageFolder folder, IWindowInfo windowInfo)
        {
            // The source is the folder the instruction currently sits in. The target is cast with
            // "as", so a folder that is not an InstructionFolder reaches MoveToFolder as null.
            var parentFolder = GetCurrentFolder();
            var result = MoveToFolder(parentFolder, folder as InstructionFolder, null, windowInfo);
        }
        public void SetFiles(IEnumerable<IFile> files)
        {
            // Files may only be chosen from the attached base document, so without one there is
            // nothing to validate against.
            if (Attachment == null) throw new AttachmentNotDefindedExeption("Не определен документ-основание", log);
            IObjectList objectList = this["FILES"];
            List<IFile> tmpList = new List<IFile>();
            // Every file is checked before the list is touched, so one file outside the document
            // throws and leaves FILES as it was. For example, passing A (a document file) and X
            // (not one) logs X and throws before A is added.
            foreach (IFile file in files)
            {
                if (Attachment.Files.Contains(file.ID))
                    tmpList.Add(file);
                else
                {
                    log.Error(string.Format("Файл {0} не содержался в искомом наборе. ID файла: {1}", file.FileName, file.ID));
                    throw new DocumentFileNotFoundException("Файл не содержался в искомом набре файлов документа", log);
                }
            }

            var listContainsKeys = new List<long>();
            // Clearing the backing table makes the call a full replace, not a merge, and an empty
            // input leaves FILES empty.
            var objData = Data.Tables[GetListTableName("FILES")];
            objData.Clear();
            foreach (IFile file in tmpList)
            {
                // The rows and the FILES child-id attribute are filled from the same list, so both
                // views of the selection hold the same IDs.
                AddToList("FILES", file);
                listContainsKeys.Add(file.ID);
            }
            Attributes.SetManyChild("FILES", listContainsKeys);
        }
        /// <summary>
        /// Получить список получателей, которым данная работа может быть разослана.
        /// </summary>
        public IReceiversList GetAllowedReceivers()
        {
            // Receivers are served straight from ReceiversManager, which is also the receivers
            // list itself.
            return ReceiversManager;
        }

        /// <inheritdoc />
        public void DeleteObject()
        {
            DeleteInstruction();
        }

        #endregion

        #region API stuff
        public string Text
        {
            // Stored in the "Text" attribute and read back through GetString.
            get { return Attributes.GetString("Text"); }
            set { Attributes["Text"] = value; }
        }
        /// <summary>
        /// Order
        /// </summary>
        public int Order
        {
            // Stored in the "Order" attribute and read back through GetInt.
            get { return Attributes.GetInt("Order"); }
            set { Attributes["Order"] = value; }
        }
        #endregion

        public void SetDocument(Document document)
        {
            // The new document is kept in the field, and ObjectID is cleared on the instruction
            // and on each personal instruction it handles, so the document link is rebuilt from
            // the new attributes.
            _attachedDocument = document;
            Attributes["ObjectID"] = null;
            foreach (var personalInstruction in PersonalInstructions)
            {
                // DocumentCopyId is reset on every non-null entry, and this includes the
                // Guid.Empty entry, which is then skipped for the remaining updates.
                if (personalInstruction.Value != null)
                    personalInstruction.Value.DocumentCopyId = 0;
                if (personalInstruction.Key == Guid.Empty)
                    continue;
                var current = personalInstruction.Value;
                current.Attributes["ObjectID"] = null;
                // A null document clears all document-derived attributes. Otherwise they are
                // copied from the document: ID, Title as BaseDocumentNumber, and Annotation.
                if (document == null)
                {
                    current.Attributes["DocumentID"] = null;
                    current.Attributes["BaseDocumentNumber"] = null;
                    current.Attributes["Annotation"] = null;
                    // Reports keep their ERCID; only non-report personal instructions have it
                    // cleared or set.
                    if (!current.IsReport)
                        current.Attributes["ERCID"] = null;
                }
                else
                {
                    current.Attributes["DocumentID"] = document.ID;
                    current.Attributes["BaseDocumentNumber"] = document.Title;
                    current.Attributes["Annotation"] = document.Attributes["Annotation"];
                    if (!current.IsReport)
                        current.Attributes["ERCID"] = document.ID;
                }
            }
        }

        /// <summary>
        /// Gets the number of files attached to List
        /// </summary>
        public int FilesCount
        {
            get
            {
                // Rows are counted only if the ListName table already exists, so asking for the
                // count never forces a load and returns 0 before one.
                return Data.Tables.Contains(ListName) ? Data.Tables[ListName].Rows.Count : 0;
            }
        }
        /// <summary>
        /// Publicly visible files collection
        /// </summary>
        public IObjectList<IFile> Files
        {
            get
            {
                // Files exposes InternalList under the typed interface. FileVersions casts each
                // element to FileVersion and builds a new list on every call.
                return (IObjectList<IFile>)InternalList;
            }
        }

        public List<FileVersion> FileVersions
        {
            get { return Files.Cast<FileVersion>().ToList(); }
        }

        ///<summary>
        /// Устанавливает признаки отдельных действий, относящихся к поручению.
        ///</summary>
        /// <param name="isFan">признак массового запуска</param>
        /// <param name="withResponsible">признак запуска с контролем согласования</param>
        public void SetSendType(bool isFan, bool withResponsible)
        {
            // The builder starts from the current SendTypeId, so flags not named here keep their
            // values. A fan send (isFan true) means the chain flag is off.
            var sendType = new SendTypeBuilder(SendTypeId);
            sendType.IsChain = !isFan;
            sendType.HasResponsibleExecutive = withResponsible;
            SetSendType(sendType);
        }

        ///<summary>
        /// Устанавливает способ отправки поручения, в том числе и всех персональных поручений
        ///</summary>
        /// <param name="sendType">настроенный объект, задающий способ отправки</param>
        private void SetSendType(SendTypeBuilder sendType)
        {
            // The combined send type ID is written to the instruction and then to every personal
            // instruction, so all of them share one send type.
            SendTypeId = sendType.SendTypeID;
            SendTypeId = sendType.SendTypeID;
            foreach (var pair in PersonalInstructions)
            {
                pair.Value.SendTypeId = sendType.SendTypeID;
            }
        }

        ///<summary>
        /// Устанавливает признак того, что нужно посылать отчеты об исполнении на контроллера выполнения работы
        ///</summary>
        /// <param name="reportToResponsible">признак вместо отправки в поручении</param>
        public void SetReportsToResponsExec(bool reportToResponsible)
        {
            // Only the report-to-responsible flag changes, and the other flags carry over from the
            // current SendTypeId.
            var sendType = new SendTypeBuilder(SendTypeId);
            sendType.ReportToResposibleExecutive = reportToResponsible;
            SetSendType(sendType);
        }

        private static Instruction LoadReportForTask(long baseTaskID)
        {
            // Looks for an instruction whose INSTRUCTIONTYPE is 132 and whose ParentID is the
            // given task. Only the first row is used, and null is returned when the table is
            // missing or empty.
            var constraint1 = AttributeConstraint.Equal("INSTRUCTIONTYPE", 132);
            var constraint2 = AttributeConstraint.Equal("ParentID", baseTaskID);
            var constraint = GroupConstraint.Combine(constraint1, constraint2);

            var data = DataSource.GetObjectsList(InstructionEntityName, -1, -1, GroupAttributes.Core, null, constraint.ConstraintSave(), null);

            if (data.Tables[InstructionEntityName] != null && data.Tables[InstructionEntityName].Rows.Count > 0)
            {
                var row = data.Tables[InstructionEntityName].Rows[0];
                return GetWithoutRelationObject(row);
            }

            return null;
        }

        public static Instruction LoadInstruction(long id)
        {
            var constraint = AttributeConstraint.Equal("ID", id);

            var data = DataSource.GetObjectsList(InstructionEntityName, -1, -1, GroupAttributes.Core, null, constraint.ConstraintSave(), null);

            if (data.Tables[InstructionEntityName] != null && data.Tables[InstructionEntityName].Rows.Count > 0)
            {
                var row = data.Tables[InstructionEntityName].Rows[0];
                var inst = GetWithoutRelationObject(row);
                // The execution date interval is adjusted before the instance is registered, so
                // the registered object already holds the adjusted values.
                inst.AdjustExecDateInterval();

                // The new instance replaces any object registered under this id and is marked
                // Saved, so it starts with no pending changes. When no row is found, the id is
                // unregistered instead.
                ObjectManager.Instance.ReplaceObject(inst, id, InstructionEntityName);
                inst.State = ObjectState.Saved;
                return inst;
            }
            else
            {
                ObjectManager.Instance.UnregisterObject(id, InstructionEntityName);
                return null;
            }
        }

        public static Instruction GetInstance(long id)
        {
            // Returns whatever ObjectManager holds for the id, cast to Instruction, and does not
            // query the data source itself.
            return (Instruction)ObjectManager.Instance.GetBusinessObject(id, InstructionEntityName);
        }

        /// <summary>
        /// Родительское поручение (для цепочек поручений)
        /// </summary>
        public Instruction Parent
        {
            get
            {
                // The cache entry has three meanings: no value means unknown, 0 means the
                // instruction is known to have no parent, and any other value is the parent ID.
                // For example, a cached 0 returns null with no database access, while a cached
                // parent that is now deleted falls through to a reload.
                var cache = ObjectManager.Instance.InstructionCache;
                var parentId = cache.GetParentId(ID);
                Instruction parent;
                if (parentId.HasValue)
                {
                    log.InfoFormat("Parent. get. Cached id={0}, parent={1}", ID, parentId.Value);
                    if (parentId.Value == 0)
                        return null;
                    parent = GetInstruction(parentId.Value);
                    if (!parent.IsDeleted)
                        return parent;

                    log.InfoFormat("Parent. get. Cached parent deleted. id={0}, parent={1}", ID, parentId.Value);
                }

                log.InfoFormat("Parent. get. Load from DB. id={0}", ID);
                // PARENTSHEAFS is loaded in List mode. The first member that is not deleted
                // becomes the parent, and its ID is cached.
                var objectList = this["PARENTSHEAFS"];
                objectList.LoadGeneric(GroupAttributes.List);
                var items = objectList.SelectMembers("ID", String.Empty);
                foreach (var item in items)
                {
                    var id = item.GetLong("ID");

                    parent = GetInstruction(id);
                    if (!parent.IsDeleted)
                    {
                        cache.SetParentId(ID, id);
                        log.InfoFormat("Parent. get. id={0}, set parent={1}", ID, id);
                        return parent;
                    }
                }

                log.InfoFormat("Parent. get. id={0}, set parent null", ID);
                // Caching 0 records that there is no parent, so the next call returns null at
                // once.
                cache.SetParentId(ID, 0);
                return null;
            }
        }
        /// <summary>
        /// Получить голову цепочки
        /// </summary>
        ///<returns> Голова цепочки </returns>
        public Instruction GetChainHead()
        {
            // Recurses up the chain until an instruction has no chain parent, so the depth of the
            // recursion equals the chain length.
            Instruction parentInstr = GetParentInstructionInChain();
            return parentInstr == null ? this : parentInstr.GetChainHead();
        }

        /// <summary>
        /// Получить родительское поручение
        /// </summary>
        private Instruction GetParentInstructionInChain()
        {
            Load();
            // Unlike Parent, this skips PARENTSHEAFS members whose SheafTypeChild is 2. Each
            // candidate loads its State before the IsDeleted test, and the first one still alive
            // is returned.
            var parentCriteria = new AttributeCriteria("SheafTypeChild", ConstraintOperations.In, new[] { 2 });
            var notParentCriteria = new NotCriteria(parentCriteria);

            IObjectList objectList = this["PARENTSHEAFS"];
            foreach (Instruction instr in objectList.Select(notParentCriteria, ValueCompareOptions.ConvertDbNull))
            {
                instr.LoadGeneric(GroupAttributes.Custom, "State");
                if (!instr.IsDeleted)
                {
                    return instr;
                }
            }

            return null;
        }

        /// <summary>
        /// Получить родительское поручение
        /// </summary>
        public Instruction GetParentProject(GroupAttributes loadMode)
        {
            // Resolves the ParentID reference in the requested load mode and casts it to
            // Instruction.
            var referenceEntity = GetReference("ParentID", loadMode);
            return (Instruction)referenceEntity;
        }

        private bool CheckChangesFiles()
        {
            // Returns false when FILES is absent or empty. Returns true when there is no base
            // document, or when a file row has no VERSIONS entry or its ID differs from that
            // entry's FileID.
            if (!Contains("FILES"))
                return false;
            DataTable filesTable = this["FILES"]._GetContent();
            if (filesTable == null || filesTable.Rows.Count == 0)
                return false;

            var baseDocument = (Document)CurrentAttachedDocument;
            if (baseDocument == null)
                return true;

            var versionList = baseDocument.CreateStandaloneList("VERSIONS");
            try
            {
                versionList.LoadGeneric(GroupAttributes.AllAttributes);
            }
            finally
            {
                // The standalone list is released in finally even if loading fails. Its content is
                // then read after the release.
                baseDocument.ReleaseStandaloneList(versionList);
            }
            var versionTable = versionList._GetContent();

            foreach (DataRow saveRow in filesTable.Rows)
            {
                var oldID = saveRow["ID"];
                var versionRow = versionTable.Rows.FindEx(oldID);
                if (versionRow == null)
                    return true;

                if (!oldID.Equals(versionRow["FileID"]))
                    return true;
            }
            return false;
        }

        private bool CheckChangesFileList()
        {
            // Same empty-list rule as CheckChangesFiles. Here the document is loaded fully and the
            // list counts as changed when the document has no files or a different number of
            // files.
            if (!Contains("FILES"))
                return false;
            var filesTable = dsInstruction.FILES;
            if (filesTable == null || filesTable.Rows.Count == 0)
                return false;

            var baseDocument = (Document)CurrentAttachedDocument;
            if (baseDocument == null)
                return true;
            // Ensure all files are loaded. Not just ID as they can be empty on some clients
            baseDocument.Load("AllAttributes");
            if (!baseDocument.Contains("FILES"))
                return true;
            var files = baseDocument.Files.ToArray();
            if (!files.Any())
                return true;

            // For example, a document with 2 files and 3 FILES rows reports a change without any
            // per-row check.
            if (filesTable.Rows.Count != files.Count())
                return true;

            foreach (var fileRow in filesTable)
            {
                // A row matches when its F_FileID is either a document file ID or the ID of one of
                // that file's versions.
                if (!files.Any(f => f.ID == fileRow.F_FileID ||
                    f.Versions.OfType<FileVersion>().Any(v => v.ID == fileRow.F_FileID)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Возвращает список файлов, доступ к которым не имеет получатель
        /// </summary>
        ///<returns>Файлы, доступ к которым не имеет получатель</returns>
        internal List<string> CheckReportReceiverFileAccess()
        {
            List<string> list = new List<string>();

            // Each version loads fully and then loads its parent file in List mode. A file whose
            // read access for ReceiverID is not Granted is added by FullName.
            foreach (FileVersion file in FileVersions)
            {
                file.EnsureMode(GroupAttributes.AllAttributes);
                var docFile = file.GetParentFile(GroupAttributes.Core);
                docFile.EnsureMode(GroupAttributes.List);

                var state = docFile.GetReadAccessState(ReceiverID);
                if (state != AccessState.Granted)
                    list.Add(docFile.FullName);
            }

            return list;
        }

        private DataTable CheckReceiversFileAccess()
        {
            // Returns null when there is nothing to check: no receivers, no base document or no
            // files. Otherwise the table has two columns with localized captions, and an empty
            // table means every check passed.
            if (ReceiverList == null)
                return null;

            ReceiverCollection subjectList = ReceiverList;
            if (subjectList.Count == 0)
                return null;

            if (Attachment == null || FilesCount == 0)
                return null;

            var dataTable = new DataTable();
            var subjectNameCaption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionReceiverName");
            var fileNameCaption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionFileName");
            dataTable.Columns.Add(subjectNameCaption);
            dataTable.Columns.Add(fileNameCaption);

            // Several versions can share one parent file, and this set keeps each parent file from
            // being loaded twice.
            var loadedDocuments = new HashSet<long>();
            foreach (FileVersion file in FileVersions)
            {
                file.LoadGeneric(GroupAttributes.AllAttributes);
                var docFile = (DocumentFile)file.GetParentFile(GroupAttributes.Core);

                if (!loadedDocuments.Contains(docFile.ID))
                {
                    docFile.Load("List"); // чтобы гарантированно получить ID версии файла, а не ID самого файла
                    loadedDocuments.Add(docFile.ID);
                }
                foreach (SubjectInfo subject in subjectList)
                {
                    // Only subjects of type User or Role are checked; all other subject types are
                    // skipped.
                    if (subject.Type != "User" && subject.Type != "Role")
                        continue;

                    var state = docFile.GetReadAccessState(subject.ID);
                    // A subject whose access is not Granted gets one row. A role that is granted
                    // is expanded into its users, and a user is listed as "user (role)" only when
                    // its state is Denied.
                    if (state != AccessState.Granted)
                    {
                        DataRow row1 = dataTable.NewRow();
                        row1[subjectNameCaption] = subject.FullName;
                        row1[fileNameCaption] = docFile.FileName;
                        dataTable.Rows.Add(row1);
                    }
                    else if (subject.Type == "Role")
                    {
                        var receiverCollection = new ReceiverCollection();
                        ReceiverList.AddUsersFromRole(subject, receiverCollection);
                        if (receiverCollection.Count == 0)
                        {
                            continue;
                        }
                        else
                        {
                            foreach (SubjectInfo subRc in receiverCollection)
                            {
                                var state2 = docFile.GetReadAccessState(subRc.ID);
                                if (state2 == AccessState.Denied)
                                {
                                    DataRow row2 = dataTable.NewRow();
                                    row2[subjectNameCaption] = subRc.FullName + " (" + subject.FullName + ")";
                                    row2[fileNameCaption] = docFile.FileName;
                                    dataTable.Rows.Add(row2);
                                }
                            }
                        }
                    }
                }
            }

            return dataTable;
        }

        private void UpdateFileVersions()
        {
            // Each FILES row's F_FileID is looked up in the document's VERSIONS list. When that
            // entry's ObjectType is 21, the row takes the entry's FILE attribute instead.
            var files = ((Document)Attachment)["VERSIONS"];
            var grids = dsInstruction.FILES;
            foreach (var row in grids)
            {
                var obj = files[row.F_FileID];
                if (obj.Attributes.GetDecimal("ObjectType") == 21)
                {
                    row.F_FileID = obj.Attributes.GetLong("FILE");
                }
            }
            // AcceptChanges commits the rewritten IDs, so they no longer show as pending row
            // changes.
            grids.AcceptChanges();
        }
        ///<summary>
        /// Find file version in Instruction's document object list by Version's ID
        ///</summary>
        ///<param name="versionId">Id of document version</param>
        /// <param name="owner">родительское окно</param>
        public FileVersion GetFileVersionById(IWindowInfo owner, Guid versionId)
        {
            // Returns null with a warning when no base document is attached.
            if (Attachment == null)
            {
                log.WarnFormat("GetFileVersionById(): в поручении нет документа основания. versionId: {0}", versionId);
                return null;
            }

            var doc = Attachment.Cast<Document>();
            // Check if we have access to the document before attempting to load its files
            if (!doc.CheckAccessLevel())
            {
                string docNumber = Attributes.GetString("BaseDocumentNumber");

                var data = new OperationResult(MessageType.Error, "errWrongAccessLevel", OperationResult.MessageButtonsType.OK, new object[] { docNumber });
                BusinessLayerContext.ShowUserMessage(owner, data);
                return null;
            }
            var files = doc[ListName];
            var filesIDs = files.SelectMembers("ID");

            // An empty file list triggers a single document load. If the list is still empty after
            // that, null is returned.
            if (filesIDs.Count == 0)
                doc.Load();

            filesIDs = files.SelectMembers("ID");
            if (filesIDs.Count == 0)
                return null;

            // Searches every DocumentFile and its versions in List mode, skipping members that are
            // not DocumentFile. The first version whose ID matches is returned, or null if none
            // does.
            for (int i = 0; i < filesIDs.Count; i++)
            {
                long fileID = filesIDs[i].GetLong("ID");

                var file = files[fileID] as DocumentFile;
                if (file == null)
                    continue;

                var versions = CommonUtils.Cast<IRuntimeObjectList>(file.Versions);
                versions.EnsureMode(GroupAttributes.List);
                var vrIDs = versions.SelectMembers("ID");
                for (int j = 0; j < vrIDs.Count; j++)
                {
                    if (!versionId.Equals(vrIDs[j].GetGuid("ID")))
                        continue;
                    long currentRequestedVersionId = vrIDs[j].GetLong("ID");
                    FileVersion version = versions[currentRequestedVersionId].Cast<FileVersion>();
                    return version;
                }
            }
            return null;
        }
    }
}
