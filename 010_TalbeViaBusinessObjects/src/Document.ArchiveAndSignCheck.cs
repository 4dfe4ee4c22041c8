/*
 * Runs the archive and restore workflows for a document, builds the save batch for a document
 * marked as re-registered, and verifies the signatures of its files and versions.
 * MoveToArchiveBussiness and RestoreFromArchiveBussiness ask the user, check rights, state and
 * lock in a fixed order, and then call the state strategy; any failure becomes a user message and
 * a false result. Many public members simply forward to StateStrategy, so their behaviour depends
 * on the strategy currently attached to the document. When a created document has IsReregistered
 * set, JoinToBatch emits a RegisterDocumentOperation, and FillObjectData adds child batch contexts
 * for every new file and version. CheckSignature checks each row of a copy of the signature table
 * against the matching file or version, then merges the checked copy back into Data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.DocumentStrategy;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.SchemaHelpers;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.ApiInterfaces;
using log4net;
using TalbeVia.Repository;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;

namespace TalbeVia.BusinessObjects
{
    public partial class Document : CardDescribed, IRuntimeDocument
    {
        #region Private Helper Methods
        /// <summary>
        /// Builds a copy of srcFile with all its versions. The new file gets the same name, type
        /// and default version data, and is recorded in files as srcFile → copy. Every source
        /// version ID is mapped in versionsMap to the ID of its copy. Dictionary.Add throws if
        /// srcFile or any version ID is already present in these maps, so each source file may be
        /// copied only once per pair of maps.
        /// </summary>
        private void CopyFilesWithVersions(DocumentFile srcFile, Dictionary<long, long> versionsMap, Dictionary<DocumentFile, DocumentFile> files)
        {
            var destFile = CreateNewEmptyFile();
            destFile.InitFile(srcFile.FileName, srcFile.FileType, srcFile.DefaultVersion);
            destFile.SetTempAttributes();
            destFile.DefaultVersion.CopyData(srcFile.DefaultVersion);
            // The version list is created after the default version is filled, so the list starts
            // from the copied default version before further versions are appended.
            destFile.CreateDefaultVersionList();
            files.Add(srcFile, destFile);
            // Versions are loaded in full document card mode so that CopyData below has every
            // attribute to copy.
            srcFile.Versions.LoadGeneric(GroupAttributes.FullDocumentCard);
            foreach (FileVersion srcVersion in srcFile.Versions)
            {
                // A version whose ID equals the file's ID is treated as the file's default
                // version: it is already copied, so it is only mapped to the new default version's
                // ID. Example: a file with ID 7 whose versions have IDs 7 and 9 maps 7 to the new
                // default version and 9 to a newly created version.
                if (srcFile.ID == srcVersion.ID)
                {
                    versionsMap.Add(srcVersion.ID, destFile.DefaultVersion.ID);
                    continue;
                }
                // The new version is created with the same repository entity as the source
                // version, so a version of a derived entity keeps its type in the copy.
                FileVersion newVersion = destFile.CreateNewObject("VERSIONS", SessionContext.CurrentContext.RepositoryManager.GetEntity(srcVersion.EntityName)) as FileVersion;
                newVersion.UpdateAccess();
                newVersion.CopyData(srcVersion);
                destFile.AddToList("VERSIONS", newVersion);
                versionsMap.Add(srcVersion.ID, newVersion.ID);
            }

            // Only a document that is still in the Created state gets the file attached through
            // AddToNewDocument; for other states the copy is only kept in the list and the maps.
            if (State == ObjectState.Created)
                destFile.AddToNewDocument(this);
        }

        /// <summary>
        /// Copies the users of sourceDoc into this document's USERS list. Both lists are brought to
        /// full document card mode first. If the source list has no content table, nothing is
        /// added. Each row becomes a USER business object before AddToList receives it.
        /// </summary>
        private void ImportUsers(Document sourceDoc)
        {
            ((ILoadable)this["USERS"]).EnsureMode(GroupAttributes.FullDocumentCard);
            ((ILoadable)sourceDoc["USERS"]).EnsureMode(GroupAttributes.FullDocumentCard);
            var content = ((IObjectList)sourceDoc["USERS"])._GetContent();
            if (content != null)
            {
                foreach (DataRow row in content.Rows)
                {
                    // Копируем пользователей из исходного документа.
                    var item = SessionContext.CurrentContext.ObjectManager.GetBusinessObject(row, "USER");
                    AddToList("USERS", item);
                }
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Handles the saved event. If IsReregistered is still set after the save, the flag is
        /// cleared before ReregisteredDocumentSaved runs. Because of this order, a save started
        /// from inside ReregisteredDocumentSaved does not run the follow-up a second time.
        /// </summary>
        private void OnObjectSaved(object sender, ObjectSavedEventArgs e)
        {
            if (IsReregistered)
            {
                IsReregistered = false;
                ReregisteredDocumentSaved();
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Returns true as soon as one loaded instruction is a project instruction, is active, or
        /// is a task that is in work or done. A done instruction that is not a task does not count
        /// unless it is also active. An empty list gives false.
        /// </summary>
        public bool CheckActiveInstruction()
        {
            var hasInstructions = false;
            Instructions.LoadGeneric(GroupAttributes.FullDocumentCard);
            foreach (Instruction instrument in Instructions)
                if (instrument.IsProjectInstruction || instrument.IsActive || (instrument.IsTask && (instrument.IsInWork || instrument.IsDone)))
                {
                    hasInstructions = true;
                    break;
                }

            return hasInstructions;
        }

        /// <summary>
        /// Archives the document after a chain of checks. Each failed check shows its own message
        /// and returns false: user confirmation, archive right, already archived, deleted,
        /// editable. True is returned only when MoveToArchive completes, either directly or on the
        /// one retry after a denial.
        /// </summary>
        public bool MoveToArchiveBussiness(IWindowInfo windowInfo)
        {
            // The full card is loaded first, so that DocumentName, the state flags and the
            // instructions used below are filled.
            LoadGeneric(GroupAttributes.FullDocumentCard);
            var answer = BusinessLayerContext.AskUser(windowInfo, new OperationResult(MessageType.Question, "qstMoveToArchiveDocument",
                                                                     OperationResult.MessageButtonsType.YesNo, DocumentName));
            if (!answer)
                return false;

            bool canMove = CheckMoveToArchiveRight();
            if (!canMove)
            {
                // The journal name for the rights message is found by matching each JOURNALS
                // vocabulary item's ModelKey against JournalID. If no item matches, FirstOrDefault
                // yields null, and that null is passed into the message.
                string journalName =
                    VocabulariesLists.Instance["JOURNALS"].Where(item => ((IMultiKeyObject)item).ModelKey == (CompoundKey)JournalID).Select(item => item.Attributes.GetString("Name")).FirstOrDefault();
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errMoveDocToArchiveRights",
                                                  OperationResult.MessageButtonsType.OK, journalName));
                return false;
            }

            if (IsArchived)
            {
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errMoveToArchiveDocumentAlreadyArchived",
                                                  OperationResult.MessageButtonsType.OK));
                return false;
            }

            if (IsLogicalDeleted || IsDeleted())
            {
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errMoveToArchiveDocumentDeleted",
                                                  OperationResult.MessageButtonsType.OK));
                return false;
            }

            if (!CanEdit)
            {
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errUnableLockToMoveToArchive",
                                                  OperationResult.MessageButtonsType.OK, DocumentName, CurrentEditorName));
                return false;

            }

            // When active instructions are found here, the user is asked a second time.
            // MoveToArchive then receives false, so the strategy skips the instruction check the
            // user has just accepted. When none are found, true asks the strategy to check again.
            var hasInstructions = CheckActiveInstruction();
            if (hasInstructions)
            {
                answer = BusinessLayerContext.AskUser(windowInfo, new OperationResult(MessageType.Question, "qstMoveToArchiveDocumentWithInstruction",
                                                                         OperationResult.MessageButtonsType.YesNo, DocumentName));
                if (!answer)
                    return false;
            }

            // One handler is shared by all three failure paths: it logs the exception and shows
            // the "not saved" message with the document name.
            Action<Exception> HandleException = delegate(Exception err)
                {
                    log.Error(err);
                    BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errMoveToArchiveDocumentNotSaved",
                                                  OperationResult.MessageButtonsType.OK, DocumentName));

                };
            
            try
            {
                MoveToArchive(!hasInstructions);
            }
            catch (OperationDeniedException err)
            {
                // Only a HasActiveInstruction denial is offered to the user for confirmation,
                // after which the move is retried without the instruction check; any other denial
                // ends the move.
                if (err.Reason!=OperationDeniedReason.HAS_ACTIVE_INSTRUCTION.ToString())
                {
                    HandleException(err);
                    return false;
                }
                // The retry below passes false, so the strategy does not deny the move again for
                // the instructions the user has just accepted. A second failure is handled like
                // any other error and ends the move.
                answer = BusinessLayerContext.AskUser(windowInfo, new OperationResult(MessageType.Question, "qstMoveToArchiveDocumentWithInstruction",
                                                                         OperationResult.MessageButtonsType.YesNo, DocumentName));
                if (!answer)
                    return false;
                try
                {
                    MoveToArchive(false);
                }
                catch (Exception err2)
                {
                    HandleException(err2);
                    return false;
                }
            }
            catch (Exception err)
            {
                // Because OperationDeniedException is caught first, this clause receives only
                // other exceptions. Exceptions thrown inside the retry are handled by the nested
                // catch above.
                HandleException(err);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Restores an archived document. The checks run in a different order from archiving:
        /// right, then lock, then deleted, then not archived. The first failing check shows its
        /// message and returns false.
        /// </summary>
        public bool RestoreFromArchiveBussiness(IWindowInfo windowInfo)
        {
            LoadGeneric(GroupAttributes.FullDocumentCard);
            var answer = BusinessLayerContext.AskUser(windowInfo, new OperationResult(MessageType.Question, "qstRestoreDocumentFromArchive",
                                                                      OperationResult.MessageButtonsType.YesNo, DocumentName));
            if (!answer)
                return false;

            bool canRestore = CheckRestoreFromArchiveRight();
            if (!canRestore)
            {
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errRestoreDocumentFromArchiveRights",
                                                  OperationResult.MessageButtonsType.OK));
                return false;
            }

            if (!CanEdit)
            {
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errRestoreDocumentFromArchiveUnableLock",
                                                  OperationResult.MessageButtonsType.OK, DocumentName, CurrentEditorName));
                return false;
            }

            if (IsLogicalDeleted || IsDeleted())
            {
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errRestoreDocumentFromArchiveDeleted",
                                                  OperationResult.MessageButtonsType.OK));
                return false;
            }

            if (!IsArchived)
            {
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errRestoreDocumentFromArchiveAlreadyRestored",
                                                  OperationResult.MessageButtonsType.OK));
                return false;
            }

            try
            {
                // Any exception from the strategy is logged and reported with a general restore
                // error, and false is returned; the exception does not reach the caller.
                RestoreFromArchive();
            }
            catch (Exception err)
            {
                log.Error("Ошибка при восстановлении документа из архива: ", err);
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Error, "errRestoreDocumentFromArchive",
                                                  OperationResult.MessageButtonsType.OK));
                return false;
            }

            return true;
        }
        /// <summary>
        /// Filling through an object builder is left entirely to the current state strategy; the
        /// base implementation is not called.
        /// </summary>
        protected override void FillObjectData(IObjectBuilder objectBuilder, string action, params string[] excludeAttributes)
        {
            StateStrategy.FillObjectData(objectBuilder, action, excludeAttributes);
        }
        /// <summary>
        /// The base members are filled first. For a document still in the Created state, a
        /// non-empty RegistrationNumber is then overwritten with its server template form. If the
        /// document is re-registered, the batch also gets child contexts for its new files and
        /// versions. IsReregistered is cleared afterwards, so a second call does not add them
        /// again.
        /// </summary>
        protected override void FillObjectData(ObjectBatchContext context, IDictionary<string, object> members)
        {
            base.FillObjectData(context,members);
            if (State==ObjectState.Created)
            {
                if (string.IsNullOrEmpty(RegistrationNumber)==false) 
                    members["RegistrationNumber"] = RegisteredDocumentStrategy.GuiTemplateToServerTemplate(RegistrationNumber);
                if (IsReregistered)
                {
                    FillBatchOnReregister(context);
                    IsReregistered = false;
                }
            }
        }

        /// <summary>
        /// Adds every new file and version of a re-registered document to the save batch. Each new
        /// file contributes its new VERSIONS objects plus its DefaultVersion, all keyed by version
        /// in one dictionary. Example: two new files, each with one extra new version, give four
        /// entries. Dictionary.Add throws if the same version object appears twice.
        /// </summary>
        private void FillBatchOnReregister(ObjectBatchContext context)
        {
            // Формируем список всех новых версий

            var allNewVersions = new Dictionary<FileVersion, DocumentFile>();
            foreach (DocumentFile file in GetNewObjects(((IObjectListBase)Files).Name).Cast<DocumentFile>())
            {
                var finalFile = file;
                foreach (FileVersion version in finalFile.GetNewObjects(((IObjectListBase)finalFile.Versions).Name).Cast<FileVersion>())
                {
                    allNewVersions.Add(version, finalFile);
                }
                allNewVersions.Add(finalFile.DefaultVersion, finalFile);
                // Each new file records its new container objects as it is visited, in the same
                // way the document does in JoinToBatch before its lists are processed.
                finalFile.StoreContainerNewObject();
            }

            var parendId = context.GetReferenceID(); //ID сохранённого документа
            // Versions are processed in ascending SourceFileID. When TryCreateChildContext returns
            // true, the version joins that new file context together with its file. Otherwise the
            // returned context is used as the file's context, and a further child context is made
            // for the version under the file's reference ID.
            foreach (var newVersionWithFile in allNewVersions.OrderBy(p => p.Key.SourceFileID))
            {
                var version = newVersionWithFile.Key;
                var file = newVersionWithFile.Value;
                ObjectBatchContext newFileContext;
                if (context.TryCreateChildContext(file, out newFileContext, parendId))
                {
                    version.JoinToBatch(newFileContext, file);
                }
                else
                {
                    var fileId = newFileContext.GetReferenceID(); //ID сохранённого файла
                    ObjectBatchContext newVersionsContext;
                    var isExists = newFileContext.TryCreateChildContext(version, out newVersionsContext, fileId);

                    version.JoinToBatch(newVersionsContext);
                }
            }
        }

        /// <summary>
        /// For a created document with IsReregistered set, the normal save is replaced by a
        /// Register operation. That operation carries the card ID, the journal and the ID of the
        /// base document it was re-registered from. The operation is added to the context before
        /// its Members are filled. That filling also builds the file and version contexts and
        /// clears the flag, and list changes are processed last.
        /// </summary>
        protected internal override void JoinToBatch(ObjectBatchContext context)
        {
            if (State == ObjectState.Created && IsReregistered)
            {
                log.DebugFormat("JoinToBatch: {0}", this);
                //Если метод не вызвать, то все объекты из this.Files будут считаться удалёнными
                StoreContainerNewObject();

                context.OperationKind = SaveOperationType.Register;
                var registerOperation = new RegisterDocumentOperation()
                                            {
                                                CardID = (long) CardIntID,
                                                JournalID = JournalID,
                                                ReregisteredFrom = BaseDocument.ID
                                            };
                context.Operations.Add(registerOperation);
                FillObjectData(context, registerOperation.Members);
                ProcessListChanges(context);
            }
            else
                base.JoinToBatch(context);

        }
        /// <summary>
        /// переопределяет базовую реализацию, делегирует ее стратегии
        /// связана с определением типа в ссылочном атрибуте или параметре
        /// </summary>
        /// <param name="name">имя атрибута, параметра</param>
        /// <returns></returns>
        protected override string GetReferenceType(string name)
        {
            return StateStrategy.GetReferenceType(name);
        }

        public void ImportFiles(Document srcDocument, SaveFileMode fileImportMode, List<IFile> filesToCopy)
        {
            // Copying files from another document is handled by the state strategy, so the allowed
            // SaveFileMode values and rights depend on the document's current state.
            StateStrategy.ImportFiles(srcDocument, fileImportMode, filesToCopy);
        }

        protected override bool CheckActionRights(string mainAction, string subAction)
        {
            // Action rights are decided only by the state strategy; the base check is not
            // consulted.
            return StateStrategy.CheckActionRights(mainAction, subAction);
        }
        #region IRuntimeDocument Members
        public virtual bool DeleteLogical()
        {
            return StateStrategy.DeleteLogical();
        }
        public virtual bool Undelete()
        {
            return StateStrategy.Undelete();
        }

        public void MoveToFolder(DocumentProjectFolder folder)
        {
            StateStrategy.MoveToFolder(folder);
        }

        public void CopyAttributesFrom(IDocument sourceDocument)
        {
            StateStrategy.CopyAttributesFrom(sourceDocument);
        }

        public void ImportSheafs(IObjectList newSheafs)
        {
            StateStrategy.ImportSheafs(newSheafs);
        }

        public virtual void Move(IJournal journal, bool renumber)
        {
            StateStrategy.Move(journal, renumber);
        }

        public void MoveToArchive(bool checkActiveInstruction)
        {
            // The flag decides whether the strategy checks active instructions.
            // MoveToArchiveBussiness passes true only when its own check found none.
            StateStrategy.MoveToArchive(checkActiveInstruction);
        }
        /// <summary>
        /// Calls through the IDocument interface always pass false, so they never get the
        /// active-instruction check or the user prompts of MoveToArchiveBussiness.
        /// </summary>
        void IDocument.MoveToArchive()
        {
            MoveToArchive(false);
        }

        public void RestoreFromArchive()
        {
            StateStrategy.RestoreFromArchive();
        }
        #endregion

        /// <summary>
        /// After the base schemas are filled, the INSTRUCTIONS schema is rebuilt from the
        /// INSTRUCTION entity's list schema. A visible BaseDocumentNumber column is replaced with a
        /// copy whose sixth constructor argument is false, all other properties being kept. The key
        /// is overwritten if it exists and added otherwise, so the dictionary never receives a
        /// duplicate key.
        /// </summary>
        protected override void FillSchemas(IDictionary<string, ISchemaProvider> schemasColl)
        {
            base.FillSchemas(schemasColl);
            var instructionsSchema = SchemaBuilder.CreateSchema("INSTRUCTION", "ListItemClient", "InstructionsList",
                                                                SessionContext.CurrentContext.RepositoryManager);

            if (instructionsSchema.ContainsKey("BaseDocumentNumber") && instructionsSchema["BaseDocumentNumber"].Visible)
            {
                var att = instructionsSchema["BaseDocumentNumber"];
                var editable = new AttributeInfo(att.Caption, att.DataType, att.Format, att.Index, att.Name, false, att.Width);
                instructionsSchema["BaseDocumentNumber"] = editable;
            }

            if (schemasColl.ContainsKey("INSTRUCTIONS"))
                schemasColl["INSTRUCTIONS"] = new PlainSchemaProvider(instructionsSchema);
            else
                schemasColl.Add("INSTRUCTIONS", new PlainSchemaProvider(instructionsSchema));
        }

        #endregion

        #region MethodsForCheckSIgn

        /// <summary>
        /// Проверка подписи каждого файла головного документа и внешних версий текущей сессии (новые файлы)
        /// таблице с исходными данными
        /// </summary>
        /// <param name="lastOnly">проверять только последние версии</param>
        /// <returns>возвращает результат проверки</returns>
        public bool CheckDocumentSignature(bool lastOnly)
        {
            bool docSignIsOk;

            try
            {
                // The document passes only if the main check returns Success and the external versions
                // also pass; a SecurityClientException from either counts as failure.
                docSignIsOk = CheckSignature(lastOnly) == SignCheckResult.Success;

                // External versions are checked even when the main check has already failed, so
                // their check still runs and can still throw.
                if (!CheckExternalVersionsSignatures())
                    docSignIsOk = false;
            }
            catch (SecurityClientException)
            {
                docSignIsOk = false;
            }

            return docSignIsOk;
        }

        /// <summary>
        /// Проверка подписи каждого файла головного документа
        /// таблице с исходными данными
        /// </summary>
        /// <param name="lastOnly">проверять только последние версии</param>
        /// <returns>возвращает результат проверки</returns>
        public SignCheckResult CheckSignature(bool lastOnly)
        {
            // A failure to initialize the security context is only logged, and the check continues
            // with whatever state the context is left in.
            try
            {
                SecurityContext.Current.CheckInitialized();
            }
            catch (Exception e)
            {
                log.ErrorFormat("Во время инициализации ПБ возникла ошибка: {0}", e.Message);
            }

            var signCollect = Signatures;
            if (signCollect == null) //Неконвертированный документ
            {
                log.Error("CheckSignature, список подписей не найден");
                return SignCheckResult.NoSign;
            }
            // A negative Count makes the method load the EDS attribute group. If the load does not
            // succeed, or Count is still negative, the result is OtherError.
            if (signCollect.Count < 0)
            {
                var loadResults = Load("EDS");
                if ((loadResults != LoadResults.Succeed) || (signCollect.Count < 0))
                {
                    log.Error("CheckSignature, не удалось зачитать список подписей, файлов и версий");
                    return SignCheckResult.OtherError;
                }
            }
            // An empty signature list yields NoSign, not Success, so CheckDocumentSignature treats an
            // unsigned document as not verified.
            if (signCollect.Count == 0)
            {
                log.Info("CheckSignature, список подписей пуст");
                return SignCheckResult.NoSign;
            }
            var dataTable = signCollect._GetContent();

            // Expressions are removed from CheckSign and KeyID, and both columns are made
            // writable, so the per-row check can store values in them.
            dataTable.BeginInit();
            dataTable.Columns["CheckSign"].Expression = string.Empty;
            dataTable.Columns["CheckSign"].ReadOnly = false;
            dataTable.Columns["KeyID"].Expression = string.Empty;
            dataTable.Columns["KeyID"].ReadOnly = false;
            dataTable.EndInit();

            // Rows are checked on a copy. The original table is removed from Data and the checked
            // copy is merged back in, so Data ends up holding the checked rows.
            var table = dataTable.Copy();

            table.BeginLoadData();
            var isAllSignOk = true;
            // Starts at Success and changes only on a problem row. Example: one valid file row and
            // one invalid version row give SignInvalid; a further row of an unexpected type after
            // them turns the result into OtherError.
            var finalCheckSigResult = SignCheckResult.Success;

            foreach (DataRow row in table.Rows)
            {
                var objId = row["Object"];

                if (objId == null)
                {
                    log.Warn("Метод CheckDocumentSignature, идентификатор объекта не найден");
                    finalCheckSigResult = SignCheckResult.OtherError;
                    continue;
                }

                // The Object value is converted to a Guid, which is the key used to look the
                // object up in the FILES or VERSIONS list.
                var commonObjId = GuidHelper.GetGuid(objId.ToString());

                var objTypeId = row["ObjectTypeID"];

                if (objTypeId == null)
                {
                    log.Warn("Метод CheckDocumentSignature, тип объекта не найден");
                    finalCheckSigResult = SignCheckResult.OtherError;
                    continue;
                }

                string objListName;

                // Type "53" rows are checked against FILES and type "21" rows against VERSIONS;
                // any other type marks the result as OtherError and the row is skipped.
                switch (objTypeId.ToString())
                {
                    case "53": objListName = "FILES";
                        break;
                    case "21": objListName = "VERSIONS";

                        // With lastOnly set, version rows are skipped entirely, so only the rows
                        // for files are checked.
                        if (lastOnly) continue;

                        break;
                    default:
                        log.Warn("Метод CheckDocumentSignature, неожиданный тип объекта");
                        finalCheckSigResult = SignCheckResult.OtherError;
                        continue;
                }


                var objectToCheck = CommonUtils.Cast<IRuntimeBusinessObject>((this[objListName])[commonObjId], true);

                // If the object is not found in the chosen list, VERSIONS is loaded in full card
                // mode and searched by the same Guid. A type "53" row whose object is missing from
                // FILES is therefore looked up among the versions.
                if (objectToCheck == null)
                {
                    objListName = "VERSIONS";
                    this[objListName].LoadGeneric(GroupAttributes.FullDocumentCard);
                    objectToCheck = CommonUtils.Cast<IRuntimeBusinessObject>((this[objListName])[commonObjId], true);
                }

                if (objectToCheck == null)
                {
                    log.ErrorFormat("CheckSignature, не удалось получить объект: id {0}", objId);
                    finalCheckSigResult = SignCheckResult.OtherError;
                }
                else 
                {
                    // A failed signature sets SignInvalid, but a later row whose object is missing can
                    // overwrite it with OtherError, so the result reflects the last problem row, not
                    // the worst one.
                    if (!objectToCheck.CheckSignature(row,true))
                    {
                        finalCheckSigResult = SignCheckResult.SignInvalid;
                        isAllSignOk = false;
                    }
                }
            }

            // EndLoadData restores the notifications, indexes and constraints suspended by
            // BeginLoadData. AcceptChanges marks the checked rows as unchanged before they are
            // merged into Data.
            table.EndLoadData();
            table.AcceptChanges();

            Data.BeginInit();
            // The original table is removed before Merge, so the copy is added as the table
            // instead of being combined with the old rows.
            Data.Tables.Remove(dataTable);
            Data.EndInit();
            Data.Merge(table);

            return finalCheckSigResult;
        }
        #endregion
    }
}
