/*
 * Receives and reconciles server data for a document: each incoming data set may switch the
 * document's state strategy, recompute file full names, remap local file rows to server IDs, push
 * versions to file objects and rebuild the combined sheafs list from the parent and child link
 * tables. Sheaf loading is split into two asynchronous list loads whose callbacks share captured
 * locals and merge only after both have reported. The same partial also signs through the current
 * state strategy, checks external version signatures, looks documents up by ID, builds entity
 * names and refreshes sheafs and instructions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using log4net;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

using CommonUtils = TalbeVia.CommonTypes.Utils.CommonUtils;

namespace TalbeVia.BusinessObjects
{
    public partial class Document : CardDescribed, IRuntimeDocument
    {
        /// <summary>
        /// Checks every row of the external signatures list and does not stop at the first failure,
        /// so each problem is logged. The result turns false if a version is missing, its check
        /// returns false, or the check throws; the exception is logged and the loop goes on.
        /// </summary>
        private bool CheckExternalVersionsSignatures()
        {
            bool result = true;
            IObjectList objectList = (IObjectList)this["VersionsExternalSignatures"];
            objectList.Load(null, null, true, null, null);
            if (objectList.Count < 0)
                throw new BusinessLayerException("Внешнии подписи не загрузились", Document.log);
            // Row updates are bracketed by BeginLoadData/EndLoadData, and AcceptChanges then marks
            // any row edits made during the checks as unchanged, so they are not seen as pending
            // client changes.
            objectList._GetContent().BeginLoadData();
            foreach (DataRow row in objectList._GetContent().Rows)
            {
                Guid guid = GuidHelper.GetGuid(row["VersionID"]);
                // The version is looked up through the document indexer by the row's VersionID; a
                // null result is counted as a missing version.
                IFileSource fileSource = CommonUtils.Cast<IFileSource>(this[(CompoundKey)guid], true);
                if (fileSource == null)
                {
                    Document.log.WarnFormat("Версия отсутствует {0}", guid);
                    result = false;
                }
                else
                {
                    try
                    {
                        if (!fileSource.CheckExternalSignature(row))
                            result = false;
                    }
                    catch (Exception ex)
                    {
                        Document.log.Error("Ошибка при проверке внешней подписи CheckExternalVersionsSignatures", ex);
                        result = false;
                    }
                }
            }
            objectList._GetContent().EndLoadData();
            objectList._GetContent().AcceptChanges();
            return result;
        }

        /// <summary>
        /// Same as the full overload with empty notes and instruction ID 0.
        /// </summary>
        public bool Sign(string operTypeName, ICollection<IFileSource> versions)
        {
            return this.Sign(operTypeName, versions, string.Empty, 0L);
        }

        public bool Sign(string operTypeName, ICollection<IFileSource> versions, string notes, long instructionID)
        {
            // Signing is delegated to the current StateStrategy, so its behaviour follows whatever
            // strategy UpdateStrategy last installed after an entity-name or state change.
            return this.StateStrategy.Sign(operTypeName, versions, notes, instructionID);
        }

        public IObjectList Signatures
        {
            get
            {
                return (IObjectList)this["DOCUMENTESIGNS"];
            }
        }

        /// <summary>
        /// Only items of the FILES list get extra handling: a null result throws
        /// DocumentFileException, and a created file gets its DocumentID reference set to this
        /// document. Other lists return the base result as is, including null.
        /// </summary>
        protected override StorableObject CreateObjectInstance(string listName, DataRow data)
        {
            Document.log.Debug("Метод CreateObjectInstance");
            if (listName != "FILES")
                return base.CreateObjectInstance(listName, data);
            StorableObject businessObject = base.CreateObjectInstance(listName, data);
            if (businessObject == null)
            {
                throw new DocumentFileException("Новый файл не создан", Document.log);
            }
            else
            {
                ((BusinessObject)businessObject).SetReference("DocumentID", (IIdentifiableBusinessObject)this);
                return businessObject;
            }
        }

        /// <summary>
        /// Loads with GroupAttributes.GENERAL by default.
        /// </summary>
        public static Document GetInstance(long documentID)
        {
            return Document.GetInstance(documentID, GroupAttributes.GENERAL);
        }

        public static Document GetInstance(long documentID, GroupAttributes loadMode)
        {
            return Document.GetDocumentById(documentID, loadMode);
        }

        /// <summary>
        /// Возвращает документ с заданным идентификатором, загруженный в заданном режиме.
        /// </summary>
        public static Document GetDocumentById(long documentID, GroupAttributes loadMode)
        {
            // Always resolves through the REGISTEREDDOCUMENT entity, whatever the document's type.
            return (Document)BusinessObject.GetInstance(documentID, "REGISTEREDDOCUMENT", loadMode);
        }

        /// <summary>
        /// Joins a type-specific prefix and the card ID converted to int with an underscore; for a
        /// Project whose card ID converts to 5 the result is "DOCUMENTPROJECT_5". A type outside
        /// the three cases leaves the prefix empty, giving "_5".
        /// </summary>
        public static string BuildDocumentEntityName(DocumentType type, Guid cardID)
        {
            string entityPrefix = "";
            switch (type)
            {
                case DocumentType.Registered:
                    entityPrefix = "REGISTEREDARCHIVEDOCUMENT";
                    break;
                case DocumentType.Unregistered:
                    entityPrefix = "REGISTEREDDOCUMENT";
                    break;
                case DocumentType.Project:
                    entityPrefix = "DOCUMENTPROJECT";
                    break;
            }
            return entityPrefix + "_" + CommonUtils.ConvertTo<int>(cardID);
        }

        protected override void RequestFinished(IAsyncResultEx request)
        {
            string requestAction = base.Requests.GetRequestAction(request.UID);
            // Sheafs are rebuilt only for a create, delete, read, update, link or unlink request
            // whose ID was recorded by the request-ID ReceiveData overload as carrying parent or
            // child link tables.
            if (Document.NeedToUpdateSheafs(requestAction) && request.UID == this.newSheafsRequestID)
            {
                this.BuildSheafsTable();
                this.BuildChainSheafsTable();
            }
            // The rebuild runs before the base handling; the container refresh follows every
            // finished request, whatever its action.
            base.RequestFinished(request);
            this.RefreshDocumentInContainer();
        }

        private static bool NeedToUpdateSheafs(string requestAction)
        {
            switch (requestAction)
            {
                case "CREATE":
                case "DELETE":
                case "READ":
                case "UPDATE":
                case "LINK":
                case "UNLINK":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Rebuilds the SHEAFS list table from copies of PARENTDOCUMENTS and CHILDDOCUMENTS, giving
        /// both the same Source/Target columns so one list can show links in both directions.
        /// Copying leaves the original link tables' schemas untouched. The whole rebuild sits
        /// between BeginChange and EndChange.
        /// </summary>
        private void BuildSheafsTable()
        {
            IModifiableRuntimeObjectList runtimeObjectList = this.Sheafs as IModifiableRuntimeObjectList;
            this.BeginChange();
            DataTable sheafsTable = runtimeObjectList._GetContent();
            if (sheafsTable == null)
            {
                this.FillTable(runtimeObjectList.Name);
                sheafsTable = runtimeObjectList._GetContent();
            }
            // Clearing first keeps repeated rebuilds from piling up duplicate rows.
            sheafsTable.Clear();
            DataTable parentsTable = this.Data.Tables["PARENTDOCUMENTS"];
            if (parentsTable != null)
            {
                parentsTable = parentsTable.Copy();
                Document.EnsureStringColumn(parentsTable, "TargetRole");
                Document.EnsureStringColumn(parentsTable, "TargetName");
                Document.EnsureStringColumn(parentsTable, "SourceRole");
                Document.EnsureStringColumn(parentsTable, "SourceName");
                foreach (DataRow parentRow in parentsTable.Rows)
                {
                    // In parent rows the Target columns come from the parent side and the Source
                    // columns from the child side.
                    parentRow["TargetRole"] = parentRow["ParentRoleName"];
                    parentRow["TargetName"] = parentRow["ParentName"];
                    parentRow["SourceRole"] = parentRow["ChildRoleName"];
                    parentRow["SourceName"] = parentRow["ChildName"];
                }
                // Renaming the copy to the list's table name makes DataMergeHelper.Merge put its
                // rows into the SHEAFS table inside this.Data.
                parentsTable.TableName = runtimeObjectList.Name;
                DataMergeHelper.AdjustExternalColumnTypes(parentsTable, this.Data);
                DataMergeHelper.Merge(parentsTable, this.Data);
            }
            DataTable childrenTable = this.Data.Tables["CHILDDOCUMENTS"];
            if (childrenTable != null)
            {
                childrenTable = childrenTable.Copy();
                Document.EnsureStringColumn(childrenTable, "TargetRole");
                Document.EnsureStringColumn(childrenTable, "TargetName");
                Document.EnsureStringColumn(childrenTable, "SourceRole");
                Document.EnsureStringColumn(childrenTable, "SourceName");
                foreach (DataRow childRow in childrenTable.Rows)
                {
                    // In child rows the mapping is reversed: Target comes from the child side and
                    // Source from the parent side.
                    childRow["SourceRole"] = childRow["ParentRoleName"];
                    childRow["SourceName"] = childRow["ParentName"];
                    childRow["TargetRole"] = childRow["ChildRoleName"];
                    childRow["TargetName"] = childRow["ChildName"];
                }
                childrenTable.TableName = runtimeObjectList.Name;
                DataMergeHelper.AdjustExternalColumnTypes(childrenTable, this.Data);
                DataMergeHelper.Merge(childrenTable, this.Data);
            }
            DataTable mergedSheafsTable = runtimeObjectList._GetContent();
            // Merged rows are accepted so they do not count as local edits, then any list objects
            // registered for them are unregistered before listeners are notified.
            mergedSheafsTable.AcceptChanges();
            this.UnregisterListObjects(runtimeObjectList.Name, mergedSheafsTable, runtimeObjectList.ItemObjectType);
            if (mergedSheafsTable.DefaultView != null)
            {
                mergedSheafsTable.DefaultView.Sort = "TargetName ASC";
            }
            runtimeObjectList.ListObjectChanged();
            this.EndChange();
        }

        /// <summary>
        /// Adds the column as string only when absent; an existing column keeps its type.
        /// </summary>
        private static void EnsureStringColumn(DataTable temp, string name)
        {
            if (temp.Columns.Contains(name))
                return;
            temp.Columns.Add(name, typeof(string));
        }

        /// <summary>
        /// Adds a Role column to the already loaded CHAINSHEAFS table and returns without doing
        /// anything if that table has not been loaded.
        /// </summary>
        private void BuildChainSheafsTable()
        {
            IModifiableRuntimeObjectList runtimeObjectList = this["CHAINSHEAFS"] as IModifiableRuntimeObjectList;
            DataTable dataTable = runtimeObjectList._GetContent();
            if (dataTable == null)
                return;
            Document.EnsureStringColumn(dataTable, "Role");
            foreach (DataRow dataRow in dataTable.Rows)
                dataRow["Role"] = dataRow["ParentRoleName"] + "-" + dataRow["ChildRoleName"];
            dataTable.AcceptChanges();
            if (dataTable.DefaultView != null)
            {
                dataTable.DefaultView.Sort = "TargetName ASC";
            }
            runtimeObjectList.ListObjectChanged();
        }

        public IDocument Refresh()
        {
            // Only documents that exist on the server are reloaded, with LOCALREFERENCES; New and
            // NotExist documents are returned unchanged.
            if (this.State != ObjectState.New && this.State != ObjectState.NotExist)
            {
                LoadSchema loadSchema = new LoadSchema(GroupAttributes.LOCALREFERENCES, null, null);
                this.Load(loadSchema, null, true, null, null);
            }
            return (IDocument)this;
        }

        public void RefreshSheafs()
        {
            // A new document has nothing on the server to load, so only a log entry is written.
            // SHEAFS is not requested directly, because ReceiveData rebuilds it from the parent
            // and child tables.
            if (this.State == ObjectState.New)
                Document.log.InfoFormat("RefreshSheafs: загрузка связок нового документа {0}", new BusinessObjectKey((IBusinessObject)this));
            else
                this.Load(GroupAttributes.LISTS, new string[3] { "CHAINSHEAFS", "CHILDDOCUMENTS", "PARENTDOCUMENTS" });
        }

        public void RefreshInstructions()
        {
            // Local instruction rows are cleared first so that instructions removed on the server
            // do not survive the reload.
            if (this.Data.Tables.Contains("INSTRUCTIONS"))
                this.Data.Tables["INSTRUCTIONS"].Clear();
            this.LoadWithInstructions();
            // Each reloaded row updates an INSTRUCTION object that is already live; rows with no
            // such object are skipped.
            foreach (DataRow data in this.Data.Tables["INSTRUCTIONS"].Rows)
            {
                IRuntimeBusinessObject runtimeBusinessObject = ((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(data, "INSTRUCTION") as IRuntimeBusinessObject;
                if (runtimeBusinessObject != null)
                    BusinessObject.UpdateObjectIfChanged(runtimeBusinessObject, data);
            }
        }

        public void LoadWithInstructions()
        {
            // Loads the DOCUMENT entity with references plus the INSTRUCTIONS list.
            LoadSchema loadSchema = new LoadSchema("DOCUMENT", GroupAttributes.REFERENCES, new string[1] { "INSTRUCTIONS" }, null, null, null);
            this.Load(loadSchema, null, true, null, null);
        }

        public void RefreshDocumentInContainer()
        {
            // Pushes this document's data to its container entry, keyed by the document UID.
            this.UpdateContainerData((CompoundKey)this.UID, false);
        }

        public bool HasChangedSheafs()
        {
            // Returns true at the first sheaf that changed on the server or reports changed
            // documents.
            foreach (DocumentSheaf documentSheaf in (IEnumerable<IBusinessObject>)this["SHEAFS"])
            {
                if (((RegularBusinessObject)documentSheaf).IsChangedOnServer() || documentSheaf.HasChangedDocuments())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the unsaved SHEAFS objects on both the parent and the child document of the sheaf
        /// and logs a warning when there are more than one in total. Any exception, including a
        /// failed cast of either document, is logged and swallowed, so the diagnostic does not
        /// reach the caller.
        /// </summary>
        public static void DiagnoseSheafDoubling(IDocumentSheaf sheaf)
        {
            try
            {
                Document.log.Info("DiagnoseSheafDoubling");
                Document document = (Document)sheaf.ParentDocument;
                List<IStorable> newObjects = document.GetNewObjects("SHEAFS");
                document = (Document)sheaf.ChildDocument;
                List<IStorable> list = document.GetNewObjects("SHEAFS");
                // One new sheaf on each side gives 2, which triggers the warning; 0 or 1 returns
                // quietly.
                if (newObjects.Count + list.Count <= 1)
                    return;
                Document.log.WarnFormat("в связанных документах несколько связок - {0}", newObjects.Count + list.Count);
            }
            catch (Exception ex)
            {
                Document.log.Warn("DiagnoseSheafDoubling", ex);
            }
        }

        /// <summary>
        /// Compares each instruction's cached LastEditDateTime with the time returned by
        /// GetLastEditDateTime. A cached 10:00 against a returned 10:05 gives true, as does a
        /// returned DateTime.MinValue. Null entries are skipped.
        /// </summary>
        public bool HasChangedInstructions()
        {
            foreach (Instruction instruction in (IEnumerable<IBusinessObject>)this["INSTRUCTIONS"])
            {
                if (instruction != null)
                {
                    DateTime lastEditDateTime = ((BusinessObject)instruction).LastEditDateTime;
                    DateTime editDateTime = ((RegularBusinessObject)instruction).GetLastEditDateTime(DateTime.MinValue);
                    bool editedLaterOnServer = editDateTime > lastEditDateTime;
                    bool hasNoEditTime = editDateTime == DateTime.MinValue;
                    if (editedLaterOnServer || hasNoEditTime)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A sheaf can appear in any of the four link lists, so it is removed from all of them.
        /// </summary>
        internal void RemoveDeletedSheaf(DocumentSheaf sheaf)
        {
            this.RemoveObject("PARENTDOCUMENTS", (IBusinessObject)sheaf);
            this.RemoveObject("CHILDDOCUMENTS", (IBusinessObject)sheaf);
            this.RemoveObject("SHEAFS", (IBusinessObject)sheaf);
            this.RemoveObject("CHAINSHEAFS", (IBusinessObject)sheaf);
        }

        protected override bool UpdateObjectData(DataRow objectData)
        {
            bool updated = base.UpdateObjectData(objectData);
            if (updated)
            {
                // The strategy is re-chosen only after a successful base update, using the
                // EntityName of the first row of this document's first table.
                string entityName = this.Data.Tables[0].Rows[0]["EntityName"].ToString();
                this.UpdateStrategy(entityName, objectData);
            }
            return updated;
        }

        protected override void ReceiveData(DataSet objectData, Exception exception, IRuntimeParseDataSchema options)
        {
            // The type change is applied before the base parse so that the new strategy is already
            // in place when the data is merged.
            if (objectData != null && this.AdjustDataSetIfReceivedTypeChanged(objectData))
                this.UpdateStrategy(objectData.Tables[0].TableName, objectData.Tables[0].Rows[0]);
            // Full file names are set on the received rows before they are merged, so merged file
            // rows carry them.
            this.UpdateDocumentFilesFullName(objectData);
            // Only AccessDeniedException clears HasAccess; other exceptions still reach the base
            // handling.
            this.HasAccess = exception == null || !(exception is AccessDeniedException);
            if (this.HasAccess)
            {
                base.ReceiveData(objectData, exception, options);
                // Sheafs are rebuilt here only when link tables actually arrived.
                if (objectData != null && (objectData.Tables.Contains("CHILDDOCUMENTS") || objectData.Tables.Contains("PARENTDOCUMENTS")))
                {
                    this.BuildSheafsTable();
                    this.BuildChainSheafsTable();
                }
            }
            // A Complete document whose received data is null or has no DOCUMENT rows is marked
            // NotExist; for example, null data while Complete ends as NotExist.
            if (this.State != ObjectState.Complete)
                return;
            DataTable dataTable = objectData == null ? null : objectData.Tables["DOCUMENT"];
            if (dataTable != null && dataTable.Rows.Count != 0)
                return;
            this.State = ObjectState.NotExist;
        }

        /// <summary>
        /// Request-ID variant: the order matters because files are remapped to server IDs before
        /// the base merge and versions are pushed to file objects only after it.
        /// </summary>
        protected override void ReceiveData(DataSet objectData, Guid requestID, IRuntimeParseDataSchema options)
        {
            if (objectData != null && this.AdjustDataSetIfReceivedTypeChanged(objectData))
                this.UpdateStrategy(objectData.Tables[0].TableName, objectData.Tables[0].Rows[0]);
            // The sheaf rebuild is deferred to RequestFinished, which matches this stored request
            // ID.
            if (objectData != null && (objectData.Tables.Contains("CHILDDOCUMENTS") || objectData.Tables.Contains("PARENTDOCUMENTS")))
                this.newSheafsRequestID = requestID;
            this.UpdateDocumentFilesFullName(objectData);
            // Local file rows are given their server IDs before the merge so that the merge pairs
            // them with the received rows.
            this.UpdateFilesInfo(objectData);
            // Stale version rows are cleared before the merge so that versions removed on the
            // server do not survive it.
            if (objectData != null && objectData.Tables.Contains("VERSIONS"))
            {
                DataTable dataTable = this.Data.Tables["VERSIONS"];
                if (dataTable != null)
                    dataTable.Clear();
            }
            base.ReceiveData(objectData, requestID, options);
            // The Content columns of FILES and VERSIONS are made writable after every merge.
            this.PermitContentChanges("FILES");
            this.PermitContentChanges("VERSIONS");
            // Runs after the merge, so the file objects receive the version rows just received.
            this.UpdateVersionsInfo(objectData);
        }

        /// <summary>
        /// Returns true when the received entity name or State differs from the local one. For
        /// example, local REGISTEREDDOCUMENT against received REGISTEREDARCHIVEDOCUMENT gives true.
        /// It returns false without renaming anything when there are no tables, no rows, or any of
        /// EntityName, CardID or State is missing.
        /// </summary>
        private bool AdjustDataSetIfReceivedTypeChanged(DataSet objectData)
        {
            if (objectData.Tables.Count == 0)
                return false;
            DataTable dataTable = objectData.Tables[0];
            if (dataTable.Rows.Count == 0)
            {
                Document.log.WarnFormat("Документ {0} не загрузился", this.ID);
                return false;
            }
            if (!dataTable.Columns.Contains("EntityName") || !dataTable.Columns.Contains("CardID") || !dataTable.Columns.Contains("State"))
                return false;
            DataRow dataRow = dataTable.Rows[0];
            string receivedEntityName = (string)dataRow["EntityName"];
            bool entityNameChanged = this.EntityName != receivedEntityName;
            if (entityNameChanged)
                this.Attributes.Add("CardID", dataRow["CardID"]);
            // Both the received and the local first tables take the received entity name, so the
            // following merge pairs them.
            dataTable.TableName = receivedEntityName;
            this.Data.Tables[0].TableName = receivedEntityName;
            bool stateChanged = DataSetTools.AsInt(dataRow, "State") != this.Attributes.GetInt("State");
            if (entityNameChanged)
                return true;
            return stateChanged;
        }

        protected override void UpdateListElements(string listName, DataTable data, string itemEntityName)
        {
            // Lists named in UnregisteredLists have their objects unregistered instead of updated
            // element by element.
            if (Document.UnregisteredLists.Contains(listName))
                this.UnregisterListObjects(listName, data, itemEntityName);
            else
                base.UpdateListElements(listName, data, itemEntityName);
        }

        private void PermitContentChanges(string tableName)
        {
            DataTable dataTable = this.Data.Tables[tableName];
            if (dataTable == null)
                return;
            DataColumn dataColumn = dataTable.Columns["Content"];
            if (dataColumn == null)
                return;
            // In ADO.NET a column with an Expression is computed and read-only, so both are
            // cleared to allow content values to be assigned.
            dataColumn.Expression = null;
            dataColumn.ReadOnly = false;
        }

        /// <summary>
        /// Computes FullFileName for each received file row. Name "report" with extension "pdf" or
        /// ".pdf" gives "report.pdf", and an empty or null extension leaves just the name. The rows
        /// are then accepted so the computed values are not seen as client edits. When any of the
        /// three columns is missing, only a warning is logged.
        /// </summary>
        private void UpdateDocumentFilesFullName(DataSet objectData)
        {
            if (objectData == null)
                return;
            DataTable filesTable = objectData.Tables["FILES"];
            if (filesTable == null)
                return;
            if (!filesTable.Columns.Contains("Name") || !filesTable.Columns.Contains("Extension") || !filesTable.Columns.Contains("FullFileName"))
            {
                Document.log.Warn("Метод UpdateDocumentFilesFullName, отсутствует необходимые колонки в таблице файлов документа");
            }
            else
            {
                foreach (DataRow dataRow in filesTable.Rows)
                {
                    string name = DataSetTools.AsString(dataRow, "Name");
                    string extension = DataSetTools.AsString(dataRow, "Extension");
                    string fullFileName = name;
                    if (!string.IsNullOrEmpty(extension))
                        fullFileName = extension[0] != '.' ? string.Format("{0}.{1}", name, extension) : string.Format("{0}{1}", name, extension);
                    dataRow.BeginEdit();
                    dataRow["FullFileName"] = fullFileName;
                    dataRow.EndEdit();
                }
                filesTable.AcceptChanges();
            }
        }

        /// <summary>
        /// Reconciles local FILES rows with the received ones. A row whose ID is found among the
        /// received rows stays as it is. Otherwise it is matched by FileNumber: the first match
        /// gives it the server ID and updates the file object, and no match deletes the row.
        /// </summary>
        private void UpdateFilesInfo(DataSet objectData)
        {
            if (objectData == null)
                return;
            DataTable receivedFiles = objectData.Tables["FILES"];
            if (receivedFiles == null)
                return;
            DataTable localFiles = this.Data.Tables["FILES"];
            if (localFiles == null)
                return;
            if (!localFiles.Columns.Contains("FileNumber"))
            {
                Document.log.Warn("Метод UpdateFilesInfo, отсутствует колонка с номерами файлов");
            }
            else
            {
                if (localFiles.Rows.Count == 0)
                    this.Data.Tables.Remove("FILES");
                // Iterates over an array snapshot because Delete can change the row collection
                // during the loop.
                foreach (DataRow localRow in localFiles.Rows.Cast<DataRow>().ToArray())
                {
                    long localId = DataSetTools.AsLong(localRow, "ID");
                    if (!(DataSetTools.FindEx(receivedFiles.Rows, (object)localId) != null))
                    {
                        DataRow[] matchingRows = null;
                        // A DBNull FileNumber cannot be matched and leads to deletion.
                        object fileNumber = localRow["FileNumber"];
                        if (!(fileNumber is DBNull))
                            matchingRows = DataSetUtils.SelectEqual(receivedFiles, "FileNumber", fileNumber);
                        if (matchingRows == null || matchingRows.Length == 0)
                        {
                            if (localRow.RowState != DataRowState.Deleted)
                                localRow.Delete();
                        }
                        else
                        {
                            DataRow fileData = matchingRows[0];
                            localRow.BeginEdit();
                            localRow["ID"] = fileData["ID"];
                            localRow.EndEdit();
                            // For example, a local row with ID 7 and FileNumber 3 matched to a
                            // received row with ID 42 is renumbered to 42, and the object still
                            // registered under 7 receives the new row's data.
                            Document.UpdateFile(localId, fileData);
                        }
                    }
                }
                localFiles.AcceptChanges();
            }
        }

        /// <summary>
        /// Returns null for null input or when no reloaded file has the same ID. The Files list is
        /// reloaded first so the lookup sees current data, and the match is fully loaded if it is
        /// still Uncomplete.
        /// </summary>
        public IDocumentFile GetActualDocumentFile(IDocumentFile documentFile)
        {
            if (documentFile == null)
                return null;
            this.Files.LoadGeneric(GroupAttributes.REFERENCES, new string[0]);
            IDocumentFile actualFile = this.Files.FirstOrDefault(file => ((IIdentifiableObject)file).ID == ((IIdentifiableObject)documentFile).ID) as IDocumentFile;
            if (actualFile != null && ((ILoadable)actualFile).State == ObjectState.Uncomplete)
                ((ILoadable)actualFile).LoadGeneric(GroupAttributes.REFERENCES, new string[0]);
            return actualFile;
        }

        /// <summary>
        /// Merges one received file row into the DOCUMENTFILE object registered under its old ID;
        /// without such an object, or without a row and table, nothing happens.
        /// </summary>
        private static void UpdateFile(long oldID, DataRow fileData)
        {
            IRuntimeBusinessObject runtimeBusinessObject = CommonUtils.Cast<IRuntimeBusinessObject>(BusinessObject.Factory.FindBusinessObject((CompoundKey)oldID, "DOCUMENTFILE"), true);
            if (runtimeBusinessObject == null)
                return;
            if (fileData == null || fileData.Table == null)
                return;
            DataTable dataTable = fileData.Table.Clone();
            dataTable.TableName = "DOCUMENTFILE";
            dataTable.BeginLoadData();
            dataTable.ImportRow(fileData);
            dataTable.EndLoadData();
            runtimeBusinessObject.ParseData(fileData, ParseDataOptions.Merge);
        }

        /// <summary>
        /// Needs both FILES and VERSIONS in the received set. For each local file row that has a
        /// live file object, it gathers the received versions whose FileID equals that object's ID
        /// and merges them into it.
        /// </summary>
        private void UpdateVersionsInfo(DataSet objectData)
        {
            DataTable receivedFiles = objectData == null ? null : objectData.Tables["FILES"];
            if (receivedFiles == null)
                return;
            DataTable receivedVersions = objectData.Tables["VERSIONS"];
            if (receivedVersions == null || this.Data == null)
                return;
            DataTable localFiles = this.Data.Tables["FILES"];
            if (localFiles == null)
                return;
            foreach (DataRow fileRow in localFiles.Rows)
            {
                IIdentifiableRuntimeBusinessObject runtimeBusinessObject = (IIdentifiableRuntimeBusinessObject)BusinessObject.Factory.FindBusinessObject(fileRow, "DOCUMENTFILE");
                if (runtimeBusinessObject != null)
                {
                    DataRow[] fileVersionRows = DataSetUtils.SelectEqual(receivedVersions, "FileID", (object)((IIdentifiableObject)runtimeBusinessObject).ID);
                    if (fileVersionRows != null && fileVersionRows.Length != 0)
                    {
                        // Clone copies only the schema, so the table holds just this file's
                        // imported versions.
                        DataTable fileVersions = receivedVersions.Clone();
                        foreach (DataRow versionRow in fileVersionRows)
                            fileVersions.ImportRow(versionRow);
                        ((IRuntimeBusinessObject)runtimeBusinessObject).ParseData(fileVersions, ParseDataOptions.Merge);
                    }
                }
            }
        }

        protected override void InitLoadListAsync(string listName, GroupAttributes loadMode, ILoadOptions options, DataSetCallback dsc)
        {
            Document.log.InfoFormat("InitLoadListAsync. listName={0}", listName);
            // The SHEAFS name is compared case-insensitively; any other list goes straight to the
            // base loader.
            if (string.Compare(listName, "SHEAFS", StringComparison.OrdinalIgnoreCase) != 0)
            {
                base.InitLoadListAsync(listName, loadMode, options, dsc);
            }
            else
            {
                Document.log.InfoFormat("InitLoadListAsync. Init parent+child sheafs load");
                DataSet parentResult = null;
                Exception parentException = null;
                ParseDataOptions parentOptions = default(ParseDataOptions);
                bool parentCompleted = false;
                DataSet childResult = null;
                Exception childException = null;
                ParseDataOptions childOptions = default(ParseDataOptions);
                bool childCompleted = false;
                // Both callbacks write to shared captured locals and set their own flag. Whichever
                // finishes second sees the other's flag and starts the merge, so merging waits for
                // both loads.
                DataSetCallback parentCallback = new DataSetCallback(delegate (DataSet result, Exception exception, ParseDataOptions dataOptions)
                {
                    parentResult = result;
                    parentException = exception;
                    parentOptions = dataOptions;
                    parentCompleted = true;
                    if (!childCompleted)
                        return;
                    this.MergeReceivedSheafs(parentResult, parentException, parentOptions, childResult, childException, childOptions, dsc);
                });
                DataSetCallback childCallback = new DataSetCallback(delegate (DataSet result, Exception exception, ParseDataOptions dataOptions)
                {
                    childResult = result;
                    childException = exception;
                    childOptions = dataOptions;
                    childCompleted = true;
                    if (!parentCompleted)
                        return;
                    this.MergeReceivedSheafs(parentResult, parentException, parentOptions, childResult, childException, childOptions, dsc);
                });
                // SHEAFS has no load of its own; it is built from these two lists.
                base.InitLoadListAsync("PARENTDOCUMENTS", loadMode, options, parentCallback);
                base.InitLoadListAsync("CHILDDOCUMENTS", loadMode, options, childCallback);
            }
        }

        /// <summary>
        /// A parent error takes precedence over a child error. With a callback, the error goes to
        /// it with null data; without one, the translated common error is thrown, or else the error
        /// is wrapped in BusinessLayerException.
        /// </summary>
        private void MergeReceivedSheafs(DataSet parentResult, Exception parentException, ParseDataOptions parentOptions, DataSet childResult, Exception childException, ParseDataOptions childOptions, DataSetCallback dsc)
        {
            if (parentException != null)
            {
                Document.log.Info("MergeReceivedSheafs. Parent sheafs load error", parentException);
                if (dsc != null)
                {
                    dsc.Invoke(null, parentException, parentOptions);
                }
                else
                {
                    Exception ex = parentException.TranslateCommonErrors();
                    if (ex != null)
                        throw ex;
                    throw new BusinessLayerException("Parent sheafs load error", parentException, Document.log);
                }
            }
            else
            {
                if (childException != null)
                {
                    Document.log.Info("MergeReceivedSheafs. Child sheafs load error", childException);
                    if (dsc != null)
                    {
                        dsc.Invoke(null, childException, childOptions);
                    }
                    else
                    {
                        Exception ex = childException.TranslateCommonErrors();
                        if (ex != null)
                            throw ex;
                        throw new BusinessLayerException("Child sheafs load error", childException, Document.log);
                    }
                }
                else
                {
                    Document.log.Info("MergeReceivedSheafs. Start sheaf data parsing");
                    // Both results are parsed before the rebuild because BuildSheafsTable reads
                    // the merged PARENTDOCUMENTS and CHILDDOCUMENTS tables.
                    this.ParseData(parentResult, parentOptions);
                    this.ParseData(childResult, childOptions);
                    this.BuildSheafsTable();
                    if (dsc == null)
                        return;
                    DataSet dataSet = new DataSet();
                    // The callback gets a data set holding a table built for the Sheafs list name
                    // and this entity, flagged as list data.
                    dataSet.Tables.Add(BusinessObject.BuildTable(((IObjectListBase)this.Sheafs).Name, this.Entity));
                    dsc.Invoke(dataSet, null, ParseDataOptions.Lists);
                }
            }
        }
    }
}
