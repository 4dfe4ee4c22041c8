/*
 * Loads an instruction's rows and related objects from the data source, keeps its attached file
 * list in step with a document's files, and signs its data. InitData queries the instruction and,
 * for project instructions, its child rows, then merges its own row into Data and fills
 * ReceiverList and the personal instructions. LoadRelationObject finds the linked task or report
 * through GetRelationObjectContstraint and caches it. FullDataLoad copies attributes into the
 * typed dsInstruction dataset. The signing paths sign a buffer through SecurityContext.Current,
 * verify it at once, and store the result in Signature.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.CommonFormulas;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Queries;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Utils.Queries;
using TalbeVia.BusinessObjects.Interfaces.Validators;
using TalbeVia.DataLayer;
using TalbeVia.DataLayer.Repository;
using TalbeVia.Repository;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils.Integration;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Helpers;
using TalbeVia.CommonConstants;
using TalbeVia.GuiBase.Workspace;
using log4net;
using log4net.Core;
using TalbeVia.Security.Client;
using SecurityContext = TalbeVia.Security.Client.SecurityContext;
using TalbeVia.BusinessObjects.Workflow;
using DataSetExtensions = TalbeVia.CommonTypes.Extenders.DataSetExtension;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes.ServiceTypes;
using TalbeVia.Common.Interfaces.CommonTypes.InstructionTemplate;
using Talbevia.Client.CommonTypes;
using TalbeVia.Security.Client.Interfaces;
using TalbeVia.CommonTypes.Utils.Attachments;

namespace TalbeVia.BusinessObjects
{
    #region Instruction

	public sealed partial class Instruction : ObjectList, IProject<IInstruction>, IProject<INotification>, INewArchitecture
	{
        /// <summary>
        /// Returns the execution time of the REPORTMESSAGE operation for this instruction; a report
        /// looks it up for its RelationObject instead of for itself. It first resolves the
        /// operation type ID by name in the OPERTYPES vocabulary, then requests OPERATION rows
        /// matching both that type and the instruction ID, reading only ExecDateTime. It throws if
        /// the type is missing or the query reports an error, and returns DateTime.MinValue if no
        /// operation exists.
        /// </summary>
        public DateTime GetReportAcceptDateTime ()
        {
            var instruction = IsReport ? RelationObject : this;
            var operationEntity = SessionContext.CurrentContext.RepositoryManager.GetEntity("OPERATION");
            var operationTypeAttr = operationEntity.GetAttribute("OperationTypeID");
            var operTypes = VocabulariesLists.Instance["OPERTYPES"];
            operTypes.EnsureMode(CommonTypes.ServerTypes.GroupAttributes.EntireObject);
            var reportMessageOper = operTypes.Select("Name=@1", new object[] { "REPORTMESSAGE" });
            if (reportMessageOper.Count == 0) throw new BusinessLayerException(log, string.Format("Не найден тип операции {0}", "REPORTMESSAGE"), new object[0]);

            // The vocabulary keeps the ID as a Guid, but OperationTypeID is compared as an int, so
            // the value is converted before it goes into the constraint.
            var operType = GuidHelper.ConvertToInt(reportMessageOper[0].Attributes.GetGuid("ID"));

            var constraintOperTypeID = new AttributeConstraint(ConstraintOperations.Equal, operationTypeAttr, operType);
            var instructionAttr = operationEntity.GetAttribute("Object");
            var constraintInstructionId = new AttributeConstraint(ConstraintOperations.Equal, instructionAttr, instruction.ID);
            var group = new GroupConstraint(ConstraintGroups.And, constraintInstructionId, constraintOperTypeID);
            DataSet dsResult = null;
            Exception exception = null;
            // The callback copies the result and the error into the locals, which are checked once
            // the call returns.
            DataSource.GetObjectsList("OPERATION", -1, 1, CommonTypes.ServerTypes.GroupAttributes.Standart, new[] { "ExecDateTime" }, ConstraintSaver.ConstraintSave(group), null, (result, error, token) =>
                {
                    exception = error;
                    dsResult = result;
                }, true);
            if (exception != null) throw new BusinessLayerException("Ошибка при загрузке операции принятия отчета", exception, log);
            // A null dataset, no tables or no rows all mean the report has not been accepted;
            // callers get DateTime.MinValue as the marker for that, not an exception.
            if (dsResult == null || dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
            {
                log.WarnFormat("Операция принятия отчета не найдена: ID={0}", ID);
                return DateTime.MinValue;
            }

            // Only the first returned row is read.
            return dsResult.Tables[0].Rows[0]["ExecDateTime"].ConvertTo<DateTime>();
        }

        /// <summary>
        /// Получить вложенный файл по историческому идентификатору
        /// </summary>
        /// <param name="fileID">Исторический идентификатор вложения</param>
        /// <returns></returns>
        public DocumentFile GetDocumentFile(Guid fileID)
        {
            // Loads the attachment document on first use if the ListName content is not cached,
            // then scans its rows one by one and returns the DocumentFile whose UID equals fileID.
            // It returns null when the content stays empty after loading or when no row matches.
            DocumentFile file = null;
            if (Attachment[ListName]._GetContent() == null)
            {
                ((Document)Attachment).Load();
            }
            if (Attachment[ListName]._GetContent() != null)
            {
                DataTable dt = Attachment[ListName]._GetContent();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    file = Attachment[ListName][dt.Rows[i]] as DocumentFile;
                    // On a match the loop stops with file set; otherwise file is reset so that a
                    // failed search returns null rather than the last row.
                    if (file.UID == fileID) break;
                    else file = null;
                }
            }
            return file;
        }

	    /// <summary>
        /// Добавляет к поручению файлы документа source.
        /// Существующие в поручении файлы, которые также есть в документе, остаются как есть.
	    /// </summary>
		public void AddFiles(IDocument source)
		{
            //  проверяем заполнен ли кэш у документа. Если нет сами заполним.
		    var data = source["FILES"]._GetContent();
		    // If the source's FILES cache is empty, that list is loaded with EntireObject; if it
		    // is still empty, the method returns without touching this instruction's FILES list or
		    // its ID list.
		    if (data == null)
		    {
		        source.LoadGeneric(CommonTypes.ServerTypes.GroupAttributes.EntireObject, new[] {"FILES"});
		        data = source["FILES"]._GetContent();
		        if (data == null) return;
		    }

            var filesContainer = this["FILES"];
		    if (filesContainer._GetContent() == null)
		    {
                // The own FILES table is filled before anything is added, so AddToList appends to
                // the existing content and does not start an empty table.
                FillTable("FILES");
		    }
		    // This ID list does two jobs: it skips files already attached and it becomes the value
		    // written back at the end; a null child list starts as empty.
		    var existingFileIDs = Attributes.GetManyChild("FILES") ?? new List<long>();
		    var filesToLoad = new List<Guid>();
		    //  проверяем есть ли каждый файл в поручении или надо добавить из документа
            foreach (DataRow row in data.Rows)
			{
                // Each source file is handled in one of three ways. For example, if the source
                // holds A, B and C, and A is already attached, B is in the FileVersion cache and C
                // is not, then A is skipped, B is added at once and C is queued for the batch
                // query below.
                var parentFileID = GuidHelper.GetGuid(row["ID"]);
			    if (!existingFileIDs.Contains(GuidHelper.ConvertToLong(parentFileID)))
			    {
                    var parentFile = FileVersion.FindInstance(parentFileID, CommonTypes.ServerTypes.GroupAttributes.Location);
			        if (parentFile == null)
			        {
			            filesToLoad.Add(parentFileID);
			            continue;
			        }
                    AddToList("FILES", parentFile);
			        // Each added ID goes into the list at once, so a source row that repeats an ID
			        // is not added twice.
			        existingFileIDs.Add(GuidHelper.ConvertToLong(parentFileID));
			    }
			}
			if (filesToLoad.Count > 0)
			{
			    // The batch query asks for the queued files in a single request: rows with
			    // DocumentID equal to the source UID and a key in filesToLoad, loaded with the
			    // Location attribute group.
			    var linkAttr = new AttributeConstraint(ConstraintOperations.Equal, filesContainer.ItemEntity.GetAttribute("DocumentID"), source.UID);
			    var fileIdsAttr = new AttributeConstraint(ConstraintOperations.In, Entity.SingleModelKey, filesToLoad);
			    var constraint = new GroupConstraint(ConstraintGroups.And, linkAttr, fileIdsAttr);
                var dataSet = DataSource.GetObjectsList(filesContainer.ItemObjectType, -1, -1, CommonTypes.ServerTypes.GroupAttributes.Location, null, ConstraintSaver.ConstraintSave(constraint), null);
                foreach (DataRow row in dataSet.Tables[filesContainer.ItemObjectType].Rows)
                {
                    var file = FileVersion.GetInstance(row);
                    AddToList("FILES", file);
                    // Files from the batch query are recorded by their ID, so these new entries
                    // are stored in the ID list too.
                    existingFileIDs.Add(file.ID);
                }
			}
            // The ID list is written back only after every AddToList, so the stored FILES IDs
            // match the rows added to the container.
            Attributes.SetManyChild("FILES", existingFileIDs);
		}

        /// <summary>
        /// Удаляет все вложенные в поручение файлы.
        /// </summary>
        public void RemoveFiles()
        {
            // Clears the cached file rows, if any, and sets the FILES ID list to empty. The table
            // and the attribute are both reset so they stay consistent.
            var filesContainer = this["FILES"];
            if (filesContainer._GetContent() != null)
                filesContainer._GetContent().Clear();
            var newIds = new List<long>();
            Attributes.SetManyChild("FILES", newIds);
        }

        /// <summary>
        /// Builds the query for the linked object, or returns null when there is nothing to load.
        /// For a saved task it matches rows whose INSTRUCTIONTYPE is 132 and whose ParentID is this
        /// ID. For a report it matches the row whose ID is the report's ParentID. A new task, a
        /// report whose ParentID is still the new-object value, and any other instruction all
        /// return null.
        /// </summary>
        private IConstraint GetRelationObjectContstraint()
        {
            log.DebugFormat("SetRelationObject. ID={0}", ID);
            if (IsTask)
            {
                if (GuidHelper.IsNewObjectID(ID))
                  return null;
                var instructionTypeConstraint = AttributeConstraint.Equal("INSTRUCTIONTYPE", 132);
                var parentIdConstraint = AttributeConstraint.Equal("ParentID", ID);
                return GroupConstraint.Combine(instructionTypeConstraint, parentIdConstraint);
            }

            if (IsReport)
            {
                var parentId = Attributes.GetLong("ParentID");
              // для неотправленных отчетов parentId будет спецзначением, т.к. в отчет не входит информация о его предке.
                return GuidHelper.IsNewObjectID(parentId) ? null : AttributeConstraint.Equal("ID", parentId);  
            }
            return null;
        }
        
        /// <summary>
        /// Resolves _relationObject from the query above and uses only the first returned row. A
        /// null query just refreshes the relation cache and leaves the current value in place.
        /// Otherwise the field is cleared and the cache refreshed before the rows are read, so an
        /// empty result leaves the relation cleared.
        /// </summary>
        private void LoadRelationObject()
        {
            var constraint = GetRelationObjectContstraint();
            if (constraint == null)
            {
                UpdateRelationCache();
                return;
            }
            // With caching on, the whole object is loaded, because it becomes the shared business
            // object; otherwise the Standart group is enough for the light copy made by
            // GetWithoutRelationObject.
            var LoadMode = _cacheRelationObject ? CommonTypes.ServerTypes.GroupAttributes.EntireObject : CommonTypes.ServerTypes.GroupAttributes.Standart;
            var dataSet = DataSource.GetObjectsList(InstructionEntityName, -1, -1,LoadMode, null, ConstraintSaver.ConstraintSave(constraint), null);
            _relationObject = null;
            UpdateRelationCache();
            if (dataSet.Tables[InstructionEntityName] != null && dataSet.Tables[InstructionEntityName].Rows.Count > 0)
            {
                var rowParent = dataSet.Tables[InstructionEntityName].Rows[0];
                if (_cacheRelationObject)
                {
                    var newId = DataSetTools.AsLong(rowParent, "ID");
                    var record = ObjectManager.Instance.GetBusinessObject(DataSetTools.AsLong(rowParent, "ID"), InstructionEntityName);
                    // The instance from ObjectManager is reused unless it is Changed or Obsolete;
                    // in that case LoadInstruction fetches it again, so stale or locally edited
                    // data is not linked.
                    if (record != null && (record.State == ObjectState.Changed || record.State == ObjectState.Obsolete))
                    {
                        record = LoadInstruction(newId);
                    }
                    _relationObject = CommonTools.Cast<Instruction>(record, true);
                }
                else
                {
                    _relationObject = GetWithoutRelationObject(rowParent);
                }
                 
                log.DebugFormat("LoadRelationObject. this ID={0}. Set RelationObject={1}", ID, _relationObject.ID);
                // The cache is refreshed a second time so it reflects the object just assigned.
                UpdateRelationCache();
            }
            else
            {
                log.DebugFormat("LoadRelationObject. this ID={0}. No relation data received", ID);
            }
        }

        /// <summary>
        /// Clears the link first, so the following Load resolves the relation again instead of
        /// reusing the one cached before the report was cleared.
        /// </summary>
        public void RefreshTaskAfterReportClear()
        {
            RelationObject = null; 
            Load();
        }

        /// <summary>
        /// Rebuilds ReceiverList and the related rows after a load. It works on a copy of the
        /// instruction table, so changes to the first row here do not reach Data. An unchanged
        /// report takes its single receiver from its own attributes. Any other saved instruction
        /// queries its own row and, for a project, its child rows; the query result is checked for
        /// the Creating state first. New objects skip the queries and go straight to the project
        /// receivers and AcceptChanges.
        /// </summary>
        private void InitData()
        {
            log.Debug("InitData. Вход");
            var tmpData = new DataTable(InstructionEntityName);
            tmpData.Merge(Data.Tables[InstructionEntityName]);

            if (IsProjectInstruction)
            {
                // In the copy, the parent row of a project instruction gets ID and ReceiverID set
                // to 0; this row is later skipped as the parent instance when personal
                // instructions are built.
                var row = tmpData.Rows[0];
                row.Set("ID", 0L);
                row.Set("ReceiverID", 0L);
            }

            if (!GuidHelper.IsNewObjectID(UID))
            {
                if (IsReport && State == ObjectState.Unchanged)
                {
                    try
                    {
                        var receiverID = Attributes.GetGuid("ReceiverID");
                        if (receiverID != Guid.Empty)
                        {
                            // A missing ReceiverName becomes an empty string rather than failing;
                            // any error in this block is wrapped in InstructionException.
                            var name = Attributes["ReceiverName"] == null ? String.Empty : Attributes["ReceiverName"].ToString();
                            var type = GetObjectTypeName(GuidHelper.ConvertToInt(receiverID));
                            ReceiverList.Add(new SubjectInfo(receiverID, name, String.Empty, type));
                        }
                    }
                    catch (Exception err)
                    {
                        var errorMsg = "Ошибка при выполнении операции загрузки отчета";
                        throw new InstructionException(errorMsg, err, log);
                    }
                }
                else
                {

                    var realID = ID;
                    var tmpTable = new DataSet();
                    IConstraint constraint = null;
                    var ds = new DataSet();

                    if (IsProjectInstruction)
                    {
                        // For a project the query also returns child rows, but only those in the
                        // Sending or UndefinedSend state; a plain instruction matches its own ID
                        // only.
                        constraint = CreareComplexConstraint(realID);
                    }
                    else
                    {
                        constraint = AttributeConstraint.Equal(new AttrName("ID"), realID);
                    }
                    ds = DataSource.GetObjectsList(InstructionEntityName, -1, -1, CommonTypes.ServerTypes.GroupAttributes.Standart, null, ConstraintSaver.ConstraintSave(constraint), null);
                    ds = CheckDataState(ds, realID);

                    try
                    {
                        var nextInstructions = ds.Tables[InstructionEntityName];
                        tmpTable.Merge(nextInstructions.Select(string.Empty, "Order"));
                        // DataTable.Merge fails on mismatched column types, so the loaded columns
                        // are adjusted to match tmpData before the merge.
                        DataMergeHelper.AdjustExternalColumnTypes(nextInstructions, tmpData);
                        tmpData.Merge(nextInstructions);
                        // If the own row is missing from the result, the object is marked
                        // Obsolete. For a project this happens when its own State is neither
                        // Sending nor UndefinedSend, because the query filters the parent row by
                        // state as well.
                        var row = nextInstructions.FindFirst("ID", ID);
                        if (row == null)
                        {
                            log.WarnFormat("InitData. Missing own data in result. ID={0}. Set state to Obsolete", ID);
                            State = ObjectState.Obsolete;
                        }
                        else
                        {
                            DataMergeHelper.Merge(row, Data);
                        }

                        // Receivers are collected in the order given by the Order column. Rows
                        // with an empty ReceiverID are ignored, and a receiver is added only if
                        // ReceiverList does not already contain it.
                        foreach (var logRow in nextInstructions.Select(String.Empty, "Order"))
                        {
                            var tmpRow = logRow;
                            var stateVal = (MailState)tmpRow.AsInt("State");
                            if (IsProjectInstruction && !IsValidProjectState(stateVal))// - дочернее проектное подпоручение не содержащее действующего задания
                                continue;
                            var receiverID = tmpRow["ReceiverID"].ConvertTo<Guid>();
                            if (receiverID != Guid.Empty)
                            {
                                var name = tmpRow["ReceiverName"].ToString();
                                var type = GetObjectTypeName(GuidHelper.ConvertToInt(receiverID));
                                var subj = new SubjectInfo(receiverID, name, String.Empty, type);
                                if (!ReceiverList.Contains(subj))
                                    ReceiverList.Add(subj);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        var errorMsg = "Ошибка при выполнении операции загрузки поручения";
                        throw new InstructionException(errorMsg, err, log);
                    }
                }
            }
            //
            //  Список доп. получателей
            //
            if (IsProjectInstruction)
            {
                var isFirstRow = true;
                foreach (DataRow row in tmpData.Rows)
                {
                    if (isFirstRow) //Пропускаем родительский экземпляр поручения
                    {
                        isFirstRow = false;
                        continue;
                    }
                    // Only rows whose send type is not a common task become separate Instruction
                    // objects, registered as personal instructions under their ReceiverID.
                    var sendTypeBuilder = new SendTypeBuilder(row.AsInt("SendTypeID"));
                    if (!sendTypeBuilder.IsCommonTask)
                    {
                        var instr = new Instruction(row);
                        PersonalInstructions.AddRecieverAttributes(row.AsGuid("ReceiverID"), instr);
                        // AcceptChanges marks the built instruction as unchanged, so it is not
                        // treated as an edit.
                        instr.AcceptChanges();
                    }

                }
            }
            // Both the copy and the object accept their changes, so the loaded state becomes the
            // baseline and does not count as pending edits.
            tmpData.AcceptChanges();
		    AcceptChanges();
            log.Debug(("InitData. Выход"));
        }

        /// <summary>
        /// If the first loaded row has the Creating state, the rows are requested again with the
        /// parent-or-child query filtered to Sending and UndefinedSend. A null dataset, or one
        /// without the instruction table, is returned unchanged.
        /// </summary>
        private DataSet CheckDataState(DataSet tmpTable, long id)
        {
            if (tmpTable != null && tmpTable.Tables.Contains(InstructionEntityName))
            {
                var tblInstruction = tmpTable.Tables[InstructionEntityName]; //Обработчик для контроля получения экземпляра поручения со статусом создания
                if (tblInstruction.Rows.Count > 0 && tblInstruction.Rows[0].AsInt("State") == (int)ObjectState.Creating)
                {
                    // Перезагружаем данные
                    var constraint = CreareComplexConstraint(id);
                    tmpTable = DataSource.GetObjectsList(InstructionEntityName, -1, -1, CommonTypes.ServerTypes.GroupAttributes.Standart, null, ConstraintSaver.ConstraintSave(constraint), null);
                }
            }

            return tmpTable;
        }

        /// <summary>
        /// Builds (ID = id OR ParentID = id) AND State IN (Sending, UndefinedSend). For id 10 this
        /// returns row 10 and its children with ParentID 10, but only those in one of the two
        /// states.
        /// </summary>
        private IConstraint CreareComplexConstraint(long id)
        {
            var constraintIdEquals = AttributeConstraint.Equal(new AttrName("ID"), id);
            var constraintParentEquals = AttributeConstraint.Equal(new AttrName("ParentID"), id);
            var parentGroup = GroupConstraint.Combine(ConstraintGroups.Or, constraintIdEquals, constraintParentEquals);

            var constraintState = AttributeConstraint.In(new AttrName("State"), new List<int> { (int)MailState.Sending, (int)MailState.UndefinedSend});
            return GroupConstraint.Combine(parentGroup, constraintState);
        }

        private bool IsValidProjectState(MailState state)
        {
            // Accepts the same two states that CreareComplexConstraint filters on.
            return state == MailState.Sending || state == MailState.UndefinedSend;
        }

        /// <summary>
        /// Calls Load, then fills the typed dsInstruction dataset from the attributes, but only
        /// when its Instructions table is still empty; a table that already has rows is left as it
        /// is. IsFullData is set in both cases. Any failure is logged with the ID and wrapped in
        /// BusinessLayerException.
        /// </summary>
        public void FullDataLoad()
        {
            try
            {
                Load();
                var tableInstructions = dsInstruction.Instructions;
                var tableFiles = dsInstruction.FILES;

                if (tableInstructions.Rows.Count == 0)
                {
                    var row = dsInstruction.Instructions.NewInstructionsRow();
                    SetValueField(row, "F_ID", "ID");
                    SetValueField(row, "F_OperationID", "OperationID");
                    SetValueField(row, "F_INSTRUCTIONTYPE", "InstructionTypeID");
                    SetValueField(row, "F_INITIATOR", "InitiatorID");
                    SetValueField(row, "F_INSTRUCTIONSTATE", "State");
                    SetValueField(row, "F_RECEIVER", "ReceiverID");
                    // F_ChildCount becomes 1 only when there is more than one receiver; otherwise
                    // it keeps the column default.
                    if (ReceiverList.Count > 1)
                    {
                        row.F_ChildCount = 1;
                    }
                    SetValueField(row, "F_Subject", "Subject");
                    SetValueField(row, "F_Text", "Text");
                    SetValueField(row, "F_Copies", "Copies");
                    SetValueField(row, "F_StartDate", "StartDate");
                    SetValueField(row, "F_ExecutionDate", "ExecutionDate");
                    SetValueField(row, "F_ExecInterval", "ExecInterval");
                    SetValueField(row, "F_EXECAUDITOR", "ExecAuditorID");
                    SetValueField(row, "F_REPORTRECEIVER", "ReportReceiverID");
                    SetValueField(row, "F_SendTypeID", "SendTypeID");
                    SetValueField(row, "F_INSTRUCTIONPRIORITY", "INSTRUCTIONPRIORITY");
                    SetValueField(row, "F_Order", "Order");
                    SetValueField(row, "F_ATTACHEDDOCUMENT", "DocumentID");
                    SetValueField(row, "F_TASK", "TASK");
                    SetValueField(row, "F_ERCID", "ERSID");
                    SetValueField(row, "F_ObjectID", "ObjectID");

                    if (Data.Tables.Contains(ListName))
                    {
                        // Each row of the ListName table counts as one version and adds a FILES
                        // row holding that row's ID.
                        row.F_VersionCount = Data.Tables[ListName].Rows.Count;

                        foreach (DataRow nextRow in Data.Tables[ListName].Rows)
                        {
                            var newTableRow = tableFiles.NewFILESRow();
                            newTableRow.F_FileID = nextRow.AsLong("ID");
                            tableFiles.AddFILESRow(newTableRow);
                        }
                    }

                    dsInstruction.Instructions.AddInstructionsRow(row);
                    // AcceptChanges makes the rows built here count as unchanged.
                    dsInstruction.AcceptChanges();
                }
                IsFullData = true;
            }
            catch (Exception err)
            {
                log.ErrorFormat("FullDataLoad. ID={0}", ID);
                throw new BusinessLayerException("Instruction.FullDataLoad", err, log);
            }
        }

        private void SetValueField(CommonTypes.InstructionDataSet.InstructionsRow row, string NameField, string KeyAttr)
        {
            // Attributes that are null are skipped, so their columns keep the default of a new
            // row.
            var attr = Attributes[KeyAttr];
            if (attr != null)
            {
                ((DataRow)row).Set(NameField, Attributes[KeyAttr]);
            }
        }

        /// <summary>
        /// Подписывает поручение
        /// </summary>
        public bool Sign(int instructionIndex, string operTypeName)
        {
            // Returns false without signing when security is disabled. Otherwise it signs
            // DataToSign in the format set for operTypeName, adds the signature as a new
            // INSTRUCTIONESIGNS row, verifies it and throws if verification fails. On success it
            // stores the result in Signature and returns true.
            if (!SecurityContext.Current.Enabled)
            {
                log.Warn("Метод Instruction.Sign , система безопасности недоступна");
                return false;
            }
            SignFormat format = VocabulariesLists.Instance.GetOperTypeSignFormat(operTypeName);

            byte[] dataToSign = DataToSign;

            var signature = SecurityContext.Current.SignBuffer(dataToSign, format);            

            CommonTypes.InstructionDataSet.INSTRUCTIONESIGNSRow signRow = dsInstruction.INSTRUCTIONESIGNS.NewINSTRUCTIONESIGNSRow();
            signRow.Signature = signature;
            dsInstruction.INSTRUCTIONESIGNS.AddINSTRUCTIONESIGNSRow(signRow);

            var verres = SecurityContext.Current.VerifyBufferSign(dataToSign, signature);
            if (verres != SignCheckResult.Success)
            {
                log.Error("Sign: сформированная подпись некорректна");
                throw new BusinessLayerException("Сформированная подпись некорректна", log);
            }

            log.DebugFormat("Sign: id {0} data {1} signature {2} version {3}",
                    GuidHelper.ConvertToDecimal(UID), Convert.ToBase64String(dataToSign), Convert.ToBase64String(signature), CurrentSignatureVersion[0].VersionESign);

            Signature = signature;

            return true;
        }
                       
        /// <summary>
		/// Подписывает поручение
		/// </summary>
		private byte[] Sign(SignFormat format)
		{
		    // Signs the instruction's own DataToSign through SignBuffer, so it verifies the
		    // signature and stores it and its version in the same way.
		    log.Debug("Sign() вход.");
			var dataToSign = DataToSign;
			var result = SignBuffer(dataToSign, format);
            log.Debug("Sign() выход.");
			return result;
		}

        /// <summary>
        /// Подписывает данные
        /// </summary>
        private byte[] SignBuffer(byte[] dataToSign, SignFormat format)
        {
            // Signs the buffer, verifies the new signature straight away and throws
            // BusinessLayerException if verification does not succeed. Only after that are
            // Signature and _signatureVersion set, so a failed signature leaves both unchanged.
            log.Debug("SignBuffer() вход.");

            var signature = SecurityContext.Current.SignBuffer(dataToSign, format);

            var verres = SecurityContext.Current.VerifyBufferSign(dataToSign, signature);
            if (verres != SignCheckResult.Success)
            {
                log.Error("SignBuffer: сформированная подпись некорректна");
                throw new BusinessLayerException("Сформированная подпись некорректна", log);
            }
            log.DebugFormat("SignBuffer: id {0} data {1} signature {2} version {3}",
                    GuidHelper.ConvertToDecimal(UID), Convert.ToBase64String(dataToSign), Convert.ToBase64String(signature), CurrentSignatureVersion[0].VersionESign);

            Signature = signature;
            // The stored version is the first entry of CurrentSignatureVersion, the same value
            // written to the log above.
            _signatureVersion = CurrentSignatureVersion[0].VersionESign;

            log.Debug("SignBuffer() выход.");
            return signature;
        }

        private void ThrowSecurityError(SecurityClientException se, string defaultMessage)
        {
            // The helper turns the security exception into a resource key and its arguments; a
            // null argument list becomes empty so the string lookup still gets an array.
            var res = SecurityHelper.GetErrorResult(se, defaultMessage);
            var msg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", res.Message,
                                                                res.AdditionalText ?? new object[0]);
            // This method always throws and never returns normally.
            throw new InstructionException(msg, se, log);
        }

        /// <summary>
        /// Подписывает данные за получателя отчета
        /// </summary>
        private byte[] SignWithReportReceiver(int index, CommonTypes.InstructionDataSet ds, SignFormat format)
        {
            // Unlike Sign(SignFormat), the bytes come from GetDataToSign, built from the current
            // signature versions, the given index and the passed dataset. The signature then goes
            // through SignBuffer, so it also replaces Signature and _signatureVersion.
            log.Debug("SignWithReportReceiver: вход");

            var signFormats = CurrentSignatureVersion;
            var dataToSign = GetDataToSign(signFormats, index, ds);

            var result = SignBuffer(dataToSign, format);

            log.Debug("SignWithReportReceiver: выход");
            return result;
        }
	}

    #endregion
}
