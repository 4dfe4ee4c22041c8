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
        /// Loads the external signatures and checks each one against its version. Any check that is
        /// missing, fails or throws makes the result false, but the remaining rows are still
        /// checked.
        /// </summary>
        private bool CheckExternalVersionsSignatures()
        {
            bool result = true;
            IObjectList objectList = (IObjectList)this["VersionsExternalSignatures"];
            objectList.Load(null, null, true, null, null);
            // A negative count is taken as a failed load. An empty list passes the check with a
            // result of true.
            if (objectList.Count < 0)
                throw new BusinessLayerException("Внешнии подписи не загрузились", Document.log);
            // Checking may write to rows, so notifications are suspended during the loop and the
            // changes are accepted at the end so that they are not sent back as edits.
            objectList._GetContent().BeginLoadData();
            foreach (DataRow row in (InternalDataCollectionBase)objectList._GetContent().Rows)
            {
                Guid guid = GuidHelper.GetGuid(row["VersionID"]);
                IFileSource fileSource = CommonUtils.Cast<IFileSource>(this[(CompoundKey)guid], true);
                if (fileSource == null)
                {
                    Document.log.WarnFormat("Версия отсутствует {0}", (object)guid);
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
                        Document.log.Error((object)"Ошибка при проверке внешней подписи CheckExternalVersionsSignatures", ex);
                        result = false;
                    }
                }
            }
            objectList._GetContent().EndLoadData();
            objectList._GetContent().AcceptChanges();
            return result;
        }

        public bool Sign(string operTypeName, ICollection<IFileSource> versions)
        {
            return this.Sign(operTypeName, versions, string.Empty, 0L);
        }

        public bool Sign(string operTypeName, ICollection<IFileSource> versions, string notes, long instructionID)
        {
            return this.StateStrategy.Sign(operTypeName, versions, notes, instructionID);
        }

        public IObjectList Signatures
        {
            get
            {
                return (IObjectList)this["DOCUMENTESIGNS"];
            }
        }

        protected override StorableObject CreateObjectInstance(string listName, DataRow data)
        {
            Document.log.Debug((object)"Метод CreateObjectInstance");
            // Only FILES items are given a back-reference to this document; a failure to create
            // one is an error instead of a silent null.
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
            return (Document)BusinessObject.GetInstance(documentID, "REGISTEREDDOCUMENT", loadMode);
        }

        public static string BuildDocumentEntityName(DocumentType type, Guid cardID)
        {
            string str = "";
            switch (type)
            {
                case DocumentType.Registered:
                    str = "REGISTEREDARCHIVEDOCUMENT";
                    break;
                case DocumentType.Unregistered:
                    str = "REGISTEREDDOCUMENT";
                    break;
                case DocumentType.Project:
                    str = "DOCUMENTPROJECT";
                    break;
            }
            // The name has the form entity prefix, underscore, then cardID converted to int. An
            // unlisted type gives an empty prefix, so the name starts with "_".
            return str + "_" + CommonUtils.ConvertTo<int>(cardID);
        }

        protected override void RequestFinished(IAsyncResultEx request)
        {
            string requestAction = base.Requests.GetRequestAction(request.UID);
            // Sheafs are rebuilt only for the request that carried CHILDDOCUMENTS or
            // PARENTDOCUMENTS data, as recorded in ReceiveData, so other finished requests with
            // the same action do not rebuild them.
            if (Document.NeedToUpdateSheafs(requestAction) && request.UID == this.newSheafsRequestID)
            {
                this.BuildSheafsTable();
                this.BuildChainSheafsTable();
            }
            // The container is refreshed after the base handling, so it sees the state that the
            // base class leaves once the request has finished.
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
        /// Builds the SHEAFS list from copies of PARENTDOCUMENTS and CHILDDOCUMENTS, so that every
        /// row names the other document as Target and this document as Source. In a parent row the
        /// parent is the target; in a child row the child is the target.
        /// </summary>
        private void BuildSheafsTable()
        {
            IModifiableRuntimeObjectList runtimeObjectList = this.Sheafs as IModifiableRuntimeObjectList;
            this.BeginChange();
            DataTable dataTable1 = runtimeObjectList._GetContent();
            if (dataTable1 == null)
            {
                this.FillTable(runtimeObjectList.Name);
                dataTable1 = runtimeObjectList._GetContent();
            }
            // The list is cleared and then refilled by merging, so links that have been removed on
            // the server do not linger from an earlier build.
            dataTable1.Clear();
            DataTable dataTable2 = this.Data.Tables["PARENTDOCUMENTS"];
            if (dataTable2 != null)
            {
                // Copies are taken so that the renamed table and the added columns never change
                // the source tables held in Data.
                dataTable2 = dataTable2.Copy();
                Document.EnsureStringColumn(dataTable2, "TargetRole");
                Document.EnsureStringColumn(dataTable2, "TargetName");
                Document.EnsureStringColumn(dataTable2, "SourceRole");
                Document.EnsureStringColumn(dataTable2, "SourceName");
                foreach (DataRow dataRow1 in (InternalDataCollectionBase)dataTable2.Rows)
                {
                    dataRow1["TargetRole"] = dataRow1["ParentRoleName"];
                    dataRow1["TargetName"] = dataRow1["ParentName"];
                    dataRow1["SourceRole"] = dataRow1["ChildRoleName"];
                    dataRow1["SourceName"] = dataRow1["ChildName"];
                }
                // The copy is renamed to the list's table name so that Merge places its rows in
                // the sheafs table and not back in the source table.
                dataTable2.TableName = runtimeObjectList.Name;
                DataMergeHelper.AdjustExternalColumnTypes(dataTable2, this.Data);
                DataMergeHelper.Merge(dataTable2, this.Data);
            }
            DataTable dataTable3 = this.Data.Tables["CHILDDOCUMENTS"];
            if (dataTable3 != null)
            {
                dataTable3 = dataTable3.Copy();
                Document.EnsureStringColumn(dataTable3, "TargetRole");
                Document.EnsureStringColumn(dataTable3, "TargetName");
                Document.EnsureStringColumn(dataTable3, "SourceRole");
                Document.EnsureStringColumn(dataTable3, "SourceName");
                foreach (DataRow dataRow1 in (InternalDataCollectionBase)dataTable3.Rows)
                {
                    dataRow1["SourceRole"] = dataRow1["ParentRoleName"];
                    dataRow1["SourceName"] = dataRow1["ParentName"];
                    dataRow1["TargetRole"] = dataRow1["ChildRoleName"];
                    dataRow1["TargetName"] = dataRow1["ChildName"];
                }
                dataTable3.TableName = runtimeObjectList.Name;
                DataMergeHelper.AdjustExternalColumnTypes(dataTable3, this.Data);
                DataMergeHelper.Merge(dataTable3, this.Data);
            }
            DataTable dataTable4 = runtimeObjectList._GetContent();
            // AcceptChanges marks the merged rows as unchanged so that they are never sent back to
            // the server as new sheafs.
            dataTable4.AcceptChanges();
            this.UnregisterListObjects(runtimeObjectList.Name, dataTable4, runtimeObjectList.ItemObjectType);
            if (dataTable4.DefaultView != null)
            {
                // DefaultView is sorted by TargetName, so the list shows related documents in
                // alphabetical order.
                dataTable4.DefaultView.Sort = "TargetName ASC";
            }
            runtimeObjectList.ListObjectChanged();
            this.EndChange();
        }

        private static void EnsureStringColumn(DataTable temp, string name)
        {
            if (temp.Columns.Contains(name))
                return;
            temp.Columns.Add(name, typeof(string));
        }

        /// <summary>
        /// Adds a Role column to each chain row, joining the two roles with a hyphen; for example,
        /// roles "Main" and "Annex" give "Main-Annex". If the chain table has not been loaded,
        /// nothing is done.
        /// </summary>
        private void BuildChainSheafsTable()
        {
            IModifiableRuntimeObjectList runtimeObjectList = this["CHAINSHEAFS"] as IModifiableRuntimeObjectList;
            DataTable dataTable = runtimeObjectList._GetContent();
            if (dataTable == null)
                return;
            Document.EnsureStringColumn(dataTable, "Role");
            foreach (DataRow dataRow in (InternalDataCollectionBase)dataTable.Rows)
                dataRow["Role"] = (object)(dataRow["ParentRoleName"] + "-" + dataRow["ChildRoleName"]);
            dataTable.AcceptChanges();
            if (dataTable.DefaultView != null)
            {
                dataTable.DefaultView.Sort = "TargetName ASC";
            }
            runtimeObjectList.ListObjectChanged();
        }

        public IDocument Refresh()
        {
            // New documents and documents that were not found have nothing on the server to
            // reload, so they are returned as they are.
            if (this.State != ObjectState.New && this.State != ObjectState.NotExist)
            {
                LoadSchema LS = new LoadSchema(GroupAttributes.LOCALREFERENCES, (List<IDataMember>)null, (Dictionary<IChild, IChildSchema>)null);
                this.Load((ILoadSchema)LS, null, true, null, null);
            }
            return (IDocument)this;
        }

        public void RefreshSheafs()
        {
            if (this.State == ObjectState.New)
                Document.log.InfoFormat("RefreshSheafs: загрузка связок нового документа {0}", (object)new BusinessObjectKey((IBusinessObject)this));
            else
                this.Load(GroupAttributes.LISTS, new string[3] { "CHAINSHEAFS", "CHILDDOCUMENTS", "PARENTDOCUMENTS" });
        }

        public void RefreshInstructions()
        {
            // Instructions are cleared before reloading so that any deleted on the server
            // disappear. The later loop assumes that the INSTRUCTIONS table exists once the load
            // has run.
            if (this.Data.Tables.Contains("INSTRUCTIONS"))
                this.Data.Tables["INSTRUCTIONS"].Clear();
            this.LoadWithInstructions();
            // Instruction objects already held in memory are updated from the fresh rows; rows for
            // which no object has been created are skipped.
            foreach (DataRow data in (InternalDataCollectionBase)this.Data.Tables["INSTRUCTIONS"].Rows)
            {
                IRuntimeBusinessObject runtimeBusinessObject = ((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(data, "INSTRUCTION") as IRuntimeBusinessObject;
                if (runtimeBusinessObject != null)
                    BusinessObject.UpdateObjectIfChanged(runtimeBusinessObject, data);
            }
        }

        public void LoadWithInstructions()
        {
            LoadSchema LS = new LoadSchema("DOCUMENT", GroupAttributes.REFERENCES, new string[1] { "INSTRUCTIONS" }, null, null, null);
            this.Load((ILoadSchema)LS, null, true, null, null);
        }

        public void RefreshDocumentInContainer()
        {
            this.UpdateContainerData((CompoundKey)this.UID, false);
        }

        public bool HasChangedSheafs()
        {
            foreach (DocumentSheaf documentSheaf in (IEnumerable<IBusinessObject>)this["SHEAFS"])
            {
                if (((RegularBusinessObject)documentSheaf).IsChangedOnServer() || documentSheaf.HasChangedDocuments())
                    return true;
            }
            return false;
        }

        public static void DiagnoseSheafDoubling(IDocumentSheaf sheaf)
        {
            try
            {
                Document.log.Info((object)"DiagnoseSheafDoubling");
                Document document = (Document)sheaf.ParentDocument;
                List<IStorable> newObjects = document.GetNewObjects("SHEAFS");
                document = (Document)sheaf.ChildDocument;
                List<IStorable> list = document.GetNewObjects("SHEAFS");
                // Two or more new sheafs across both linked documents are only logged; any error
                // during diagnosis is also logged and never thrown.
                if (newObjects.Count + list.Count <= 1)
                    return;
                Document.log.WarnFormat("в связанных документах несколько связок - {0}", (object)(newObjects.Count + list.Count));
            }
            catch (Exception ex)
            {
                Document.log.Warn((object)"DiagnoseSheafDoubling", ex);
            }
        }

        public bool HasChangedInstructions()
        {
            foreach (Instruction instruction in (IEnumerable<IBusinessObject>)this["INSTRUCTIONS"])
            {
                if (instruction != null)
                {
                    DateTime lastEditDateTime = ((BusinessObject)instruction).LastEditDateTime;
                    DateTime editDateTime = ((RegularBusinessObject)instruction).GetLastEditDateTime(DateTime.MinValue);
                    // An instruction counts as changed if the edit time reported for it is later
                    // than the local one, or if no time is available (MinValue).
                    bool flag1 = editDateTime > lastEditDateTime;
                    bool flag2 = editDateTime == DateTime.MinValue;
                    if (flag1 || flag2)
                        return true;
                }
            }
            return false;
        }

        internal void RemoveDeletedSheaf(DocumentSheaf sheaf)
        {
            // A deleted sheaf may appear in any of the four lists, so it is removed from each of
            // them.
            this.RemoveObject("PARENTDOCUMENTS", (IBusinessObject)sheaf);
            this.RemoveObject("CHILDDOCUMENTS", (IBusinessObject)sheaf);
            this.RemoveObject("SHEAFS", (IBusinessObject)sheaf);
            this.RemoveObject("CHAINSHEAFS", (IBusinessObject)sheaf);
        }

        protected override bool UpdateObjectData(DataRow objectData)
        {
            bool flag = base.UpdateObjectData(objectData);
            if (flag)
            {
                // The strategy is chosen from the EntityName held in the document's first table,
                // read after the base update has applied the new data.
                string entityName = this.Data.Tables[0].Rows[0]["EntityName"].ToString();
                this.UpdateStrategy(entityName, objectData);
            }
            return flag;
        }

        protected override void ReceiveData(DataSet objectData, Exception exception, IRuntimeParseDataSchema options)
        {
            // If the server returns a different entity type or a different state, the strategy is
            // switched before the data is parsed, so parsing follows the new type's rules.
            if (objectData != null && this.AdjustDataSetIfReceivedTypeChanged(objectData))
                this.UpdateStrategy(objectData.Tables[0].TableName, objectData.Tables[0].Rows[0]);
            this.UpdateDocumentFilesFullName(objectData);
            // Only an AccessDeniedException clears HasAccess. Any other error, or no error, still
            // lets the data be parsed.
            this.HasAccess = exception == null || !(exception is AccessDeniedException);
            if (this.HasAccess)
            {
                base.ReceiveData(objectData, exception, options);
                if (objectData != null && (objectData.Tables.Contains("CHILDDOCUMENTS") || objectData.Tables.Contains("PARENTDOCUMENTS")))
                {
                    this.BuildSheafsTable();
                    this.BuildChainSheafsTable();
                }
            }
            // A completed load with no DOCUMENT rows means that the document no longer exists, so
            // the state becomes NotFound.
            if (this.State != ObjectState.Complete)
                return;
            DataTable dataTable = objectData == null ? (DataTable)null : objectData.Tables["DOCUMENT"];
            if (dataTable != null && dataTable.Rows.Count != 0)
                return;
            this.State = ObjectState.NotExist;
        }

        protected override void ReceiveData(DataSet objectData, Guid requestID, IRuntimeParseDataSchema options)
        {
            if (objectData != null && this.AdjustDataSetIfReceivedTypeChanged(objectData))
                this.UpdateStrategy(objectData.Tables[0].TableName, objectData.Tables[0].Rows[0]);
            if (objectData != null && (objectData.Tables.Contains("CHILDDOCUMENTS") || objectData.Tables.Contains("PARENTDOCUMENTS")))
                this.newSheafsRequestID = requestID;
            this.UpdateDocumentFilesFullName(objectData);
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
            // The Content columns are made writable again after parsing, by dropping any
            // expression and the read-only flag, so that later code can set file content.
            this.PermitContentChanges("FILES");
            this.PermitContentChanges("VERSIONS");
            this.UpdateVersionsInfo(objectData);
        }

        /// <summary>
        /// Returns true when the received entity name or State is different from the current one.
        /// When the entity name has changed, the new CardID is stored. The table names are always
        /// set to the received entity name, so that later merges match.
        /// </summary>
        private bool AdjustDataSetIfReceivedTypeChanged(DataSet objectData)
        {
            if (objectData.Tables.Count == 0)
                return false;
            DataTable dataTable = objectData.Tables[0];
            // With a single empty table, the document did not load. A warning is logged and no
            // strategy change is made.
            if (dataTable.Rows.Count == 0)
            {
                Document.log.WarnFormat("Документ {0} не загрузился", (object)this.ID);
                return false;
            }
            if (!dataTable.Columns.Contains("EntityName") || !dataTable.Columns.Contains("CardID") || !dataTable.Columns.Contains("State"))
                return false;
            DataRow dataRow = dataTable.Rows[0];
            string str = (string)dataRow["EntityName"];
            bool flag1 = this.EntityName != str;
            if (flag1)
                this.Attributes.Add("CardID", dataRow["CardID"]);
            dataTable.TableName = str;
            this.Data.Tables[0].TableName = str;
            bool flag2 = DataSetTools.AsInt(dataRow, "State") != this.Attributes.GetInt("State");
            if (flag1)
                return true;
            return flag2;
        }

        protected override void UpdateListElements(string listName, DataTable data, string itemEntityName)
        {
            // Lists that are named in UnregisteredLists drop their item objects rather than going
            // through the usual per-item update.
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
            dataColumn.Expression = (string)null;
            dataColumn.ReadOnly = false;
        }

        private void UpdateDocumentFilesFullName(DataSet objectData)
        {
            if (objectData == null)
                return;
            DataTable dataTable1 = objectData.Tables["FILES"];
            if (dataTable1 == null)
                return;
            if (!dataTable1.Columns.Contains("Name") || !dataTable1.Columns.Contains("Extension") || !dataTable1.Columns.Contains("FullFileName"))
            {
                Document.log.Warn((object)"Метод UpdateDocumentFilesFullName, отсутствует необходимые колонки в таблице файлов документа");
            }
            else
            {
                foreach (DataRow dataRow in (InternalDataCollectionBase)dataTable1.Rows)
                {
                    string s1 = DataSetTools.AsString(dataRow, "Name");
                    string s2 = DataSetTools.AsString(dataRow, "Extension");
                    string s3 = s1;
                    // Name and Extension are joined with a dot only if the extension does not
                    // already begin with one. For example, "act" + "pdf" gives "act.pdf", and
                    // "act" + ".pdf" gives "act.pdf". With no extension the result is just the
                    // name.
                    if (!string.IsNullOrEmpty(s2))
                        s3 = s2[0] != '.' ? string.Format("{0}.{1}", (object)s1, (object)s2) : string.Format("{0}{1}", (object)s1, (object)s2);
                    dataRow.BeginEdit();
                    dataRow["FullFileName"] = (object)s3;
                    dataRow.EndEdit();
                }
                // FullFileName is derived on the client, so the rows are accepted to keep it from
                // appearing as a user change.
                dataTable1.AcceptChanges();
            }
        }

        /// <summary>
        /// Matches local file rows whose ID is absent from the server data by FileNumber. A match
        /// takes the server ID, and its file object is updated. A row with no match is deleted,
        /// because the file no longer exists.
        /// </summary>
        private void UpdateFilesInfo(DataSet objectData)
        {
            if (objectData == null)
                return;
            DataTable dataTable1 = objectData.Tables["FILES"];
            if (dataTable1 == null)
                return;
            DataTable dataTable2 = this.Data.Tables["FILES"];
            if (dataTable2 == null)
                return;
            if (!dataTable2.Columns.Contains("FileNumber"))
            {
                Document.log.Warn((object)"Метод UpdateFilesInfo, отсутствует колонка с номерами файлов");
            }
            else
            {
                // An empty local FILES table is removed from the DataSet. The loop then still runs
                // over the detached table, which has no rows.
                if (dataTable2.Rows.Count == 0)
                    this.Data.Tables.Remove("FILES");
                foreach (DataRow dataRow1 in dataTable2.Rows.Cast<DataRow>().ToArray())
                {
                    long num1 = DataSetTools.AsLong(dataRow1, "ID");
                    // A local row whose ID is present in the server data is already consistent and
                    // is left to the normal merge.
                    if (!(DataSetTools.FindEx(dataTable1.Rows, (object)num1) != null))
                    {
                        DataRow[] dataRowArray = (DataRow[])null;
                        object num2 = dataRow1["FileNumber"];
                        if (!(num2 is DBNull))
                            dataRowArray = DataSetUtils.SelectEqual(dataTable1, "FileNumber", num2);
                        if (dataRowArray == null || dataRowArray.Length == 0)
                        {
                            if (dataRow1.RowState != DataRowState.Deleted)
                                dataRow1.Delete();
                        }
                        else
                        {
                            DataRow fileData = dataRowArray[0];
                            dataRow1.BeginEdit();
                            dataRow1["ID"] = fileData["ID"];
                            dataRow1.EndEdit();
                            // The file object is looked up by its old ID, because the object in
                            // memory still carries that key.
                            Document.UpdateFile(num1, fileData);
                        }
                    }
                }
                dataTable2.AcceptChanges();
            }
        }

        public IDocumentFile GetActualDocumentFile(IDocumentFile documentFile)
        {
            if (documentFile == null)
                return (IDocumentFile)null;
            // The file list is reloaded before the search so that the returned object reflects the
            // server and not a stale copy. Null is returned when the file has been removed.
            this.Files.LoadGeneric(GroupAttributes.REFERENCES, new string[0]);
            IDocumentFile documentFile1 = this.Files.FirstOrDefault(file => ((IIdentifiableObject)file).ID == ((IIdentifiableObject)documentFile).ID) as IDocumentFile;
            if (documentFile1 != null && ((ILoadable)documentFile1).State == ObjectState.Uncomplete)
                ((ILoadable)documentFile1).LoadGeneric(GroupAttributes.REFERENCES, new string[0]);
            return documentFile1;
        }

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

        private void UpdateVersionsInfo(DataSet objectData)
        {
            DataTable dataTable1 = objectData == null ? (DataTable)null : objectData.Tables["FILES"];
            if (dataTable1 == null)
                return;
            DataTable dataTable2 = objectData.Tables["VERSIONS"];
            if (dataTable2 == null || this.Data == null)
                return;
            DataTable dataTable3 = this.Data.Tables["FILES"];
            if (dataTable3 == null)
                return;
            // Each file object gets only those version rows whose FileID equals its ID, merged
            // into a separate table, so that files do not receive one another's versions.
            foreach (DataRow dataRow1 in (InternalDataCollectionBase)dataTable3.Rows)
            {
                IIdentifiableRuntimeBusinessObject runtimeBusinessObject = (IIdentifiableRuntimeBusinessObject)BusinessObject.Factory.FindBusinessObject(dataRow1, "DOCUMENTFILE");
                if (runtimeBusinessObject != null)
                {
                    DataRow[] dataRowArray = DataSetUtils.SelectEqual(dataTable2, "FileID", (object)((IIdentifiableObject)runtimeBusinessObject).ID);
                    if (dataRowArray != null && dataRowArray.Length != 0)
                    {
                        DataTable dataTable4 = dataTable2.Clone();
                        foreach (DataRow dataRow2 in dataRowArray)
                            dataTable4.ImportRow(dataRow2);
                        ((IRuntimeBusinessObject)runtimeBusinessObject).ParseData(dataTable4, ParseDataOptions.Merge);
                    }
                }
            }
        }

        protected override void InitLoadListAsync(string listName, GroupAttributes loadMode, ILoadOptions options, DataSetCallback dsc)
        {
            Document.log.InfoFormat("InitLoadListAsync. listName={0}", (object)listName);
            if (string.Compare(listName, "SHEAFS", StringComparison.OrdinalIgnoreCase) != 0)
            {
                base.InitLoadListAsync(listName, loadMode, options, dsc);
            }
            else
            {
                Document.log.InfoFormat("InitLoadListAsync. Init parent+child sheafs load");
                DataSet result1 = (DataSet)null;
                Exception exception1 = (Exception)null;
                ParseDataOptions dataOptions1 = default(ParseDataOptions);
                bool completed1 = false;
                DataSet result2 = (DataSet)null;
                Exception exception2 = (Exception)null;
                ParseDataOptions dataOptions2 = default(ParseDataOptions);
                bool completed2 = false;
                // Parent and child sheafs load as two independent requests; each callback records
                // its own result and only the one that finishes second calls MergeReceivedSheafs,
                // so the merge runs exactly once with both results, whichever order they arrive
                // in.
                DataSetCallback DsCallback = new DataSetCallback(delegate (DataSet result, Exception exception, ParseDataOptions dataOptions)
                {
                    result1 = result;
                    exception1 = exception;
                    dataOptions1 = dataOptions;
                    completed1 = true;
                    if (!completed2)
                        return;
                    this.MergeReceivedSheafs(result1, exception1, dataOptions1, result2, exception2, dataOptions2, dsc);
                });
                DataSetCallback DsCallback2 = new DataSetCallback(delegate (DataSet result, Exception exception, ParseDataOptions dataOptions)
                {
                    result2 = result;
                    exception2 = exception;
                    dataOptions2 = dataOptions;
                    completed2 = true;
                    if (!completed1)
                        return;
                    this.MergeReceivedSheafs(result1, exception1, dataOptions1, result2, exception2, dataOptions2, dsc);
                });
                // Both requests are started only after both callbacks exist, so a request that
                // completes immediately still finds its partner's completed flag initialised to
                // false.
                base.InitLoadListAsync("PARENTDOCUMENTS", loadMode, options, (DataSetCallback)DsCallback);
                base.InitLoadListAsync("CHILDDOCUMENTS", loadMode, options, (DataSetCallback)DsCallback2);
            }
        }

        private void MergeReceivedSheafs(DataSet result1, Exception exception1, ParseDataOptions dataOptions1, DataSet result2, Exception exception2, ParseDataOptions dataOptions2, DataSetCallback dsc)
        {
            // A parent load error is reported first and the child error, if any, is then not
            // reported; with no callback the error is thrown, translated into a common error when
            // TranslateCommonErrors gives one.
            if (exception1 != null)
            {
                Document.log.Info((object)"MergeReceivedSheafs. Parent sheafs load error", exception1);
                if (dsc != null)
                {
                    dsc.Invoke(null, exception1, dataOptions1);
                }
                else
                {
                    Exception ex = exception1.TranslateCommonErrors();
                    if (ex != null)
                        throw ex;
                    throw new BusinessLayerException("Parent sheafs load error", exception1, Document.log);
                }
            }
            else
            {
                if (exception2 != null)
                {
                    Document.log.Info((object)"MergeReceivedSheafs. Child sheafs load error", exception2);
                    if (dsc != null)
                    {
                        dsc.Invoke(null, exception2, dataOptions2);
                    }
                    else
                    {
                        Exception ex = exception2.TranslateCommonErrors();
                        if (ex != null)
                            throw ex;
                        throw new BusinessLayerException("Child sheafs load error", exception2, Document.log);
                    }
                }
                else
                {
                    Document.log.Info((object)"MergeReceivedSheafs. Start sheaf data parsing");
                    // Both results are parsed into the document data before BuildSheafsTable,
                    // which reads the PARENTDOCUMENTS and CHILDDOCUMENTS tables to build the
                    // combined list.
                    this.ParseData(result1, dataOptions1);
                    this.ParseData(result2, dataOptions2);
                    this.BuildSheafsTable();
                    if (dsc == null)
                        return;
                    // The caller receives only an empty table shaped like the sheafs list, with
                    // Lists options; the rows themselves are already merged into this document's
                    // data.
                    DataSet dataSet = new DataSet();
                    dataSet.Tables.Add(BusinessObject.BuildTable(((IObjectListBase)this.Sheafs).Name, this.Entity));
                    dsc.Invoke(dataSet, null, ParseDataOptions.Lists);
                }
            }
        }
    }
}
