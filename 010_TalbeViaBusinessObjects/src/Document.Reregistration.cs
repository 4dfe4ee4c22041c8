/*
 * Handles document re-registration, deletion and related housekeeping for a partial document
 * class. The main ReregisterDocument overload first checks the source document's state. It then
 * creates a new, unsaved document in a journal or project folder, copies attributes, links
 * (sheafs), files and users into it, and returns it without touching the source.
 * HandleSourceDocument is a separate step that deletes chosen source files and archives the
 * source, and ReregisteredDocumentSaved runs after the new document is saved to move the source's
 * operations over and notify the server. Other members choose the state strategy from the entity
 * hierarchy, keep the VERSIONS table in step with FILES, and copy workflow signatures between
 * mapped file versions.
 */
namespace TalbeVia.BusinessObjects
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using Base;
    using BusinessObjects.Utils;
    using Common.Client.ApiInterfaces;
    using Common.Client.Interfaces.BusinessObjectInterfaces;
    using Common.Interfaces.CommonTypes.Utils;
    using Common.Interfaces.Exceptions;
    using CommonTypes;
    using CommonTypes.ServerTypes;
    using Connection;
    using CommonTypes.Utils;
    using DataLayer;
    using DocumentStrategy;
    using Interfaces;
    using Interfaces.Data;
    using Interfaces.Exceptions;
    using TalbeVia.GuiBase;
    using TalbeVia.Security.Client;
    using Offline;
    using Repository;
    using IDocument = Interfaces.IDocument;
    using CallResult = CommonTypes.ServerTypes.CallResult;

    /// <summary>
    /// Документ.
    /// </summary>
    public partial class Document : CardDescribed, IRuntimeDocument
    {
        /// <inheritdoc />
        public bool HasAccess { get => kq;
            private set => kq = value;
        }

        #region Переопределенные методы

        /// <summary>
        /// Перерегистрация документа.
        /// Объект-документ не модифицируется, архивация исходного документа
        /// производится отдельно: путем вызова ArchiveSourceDocument
        /// </summary>
        /// <param name="treeList">Дерево, в которое помещается перерегистрированный документ</param>
        /// <param name="cardType">Тип РК перерегистрированного документа</param>
        /// <param name="fileMode">Способ обработки файлов документа: копировать, существующие или перерегистрировать</param>
        /// <param name="filesToCopy">Список идентификаторов файлов исходного, копируемых в перерегистрированный документ</param>
        /// <param name="copySheafs">Флаг, скопированы ли связки исходного документа в перерегистрированный</param>
        /// <param name="windowInfo">Окно-инициатор перерегистрации документа</param>
        public Document ReregisterDocument(IBusinessObject treeList, int cardType, SaveFileMode fileMode, List<IFile> filesToCopy, bool copySheafs, IWindowInfo windowInfo)
        {
            // A server state that differs from the cached "State" attribute means the cached
            // system attributes are stale, so they are reloaded before the archived and deleted
            // checks below read them.
            decimal actualState = GetActualDocumentState();
            if (Attributes.GetDecimal("State") != actualState)
            {

                // Документ был изменен другим пользователем 
                LoadGeneric(GroupAttributes.System); //Загрузить системные атрибуты
            }
            // An archived, logically deleted or deleted source shows an information message and
            // returns null, so the caller gets no new document.
            if (IsArchived)
            {
                BusinessLayerContext.ShowUserMessage(
                    windowInfo, new OperationResult(MessageType.Information, "errMoveDocumentArchived", OperationResult.MessageButtonsType.OK, DocumentName));
                return null;
            }
            if (IsLogicalDeleted || IsDeleted())
            {
                BusinessLayerContext.ShowUserMessage(
                    windowInfo, new OperationResult(MessageType.Information, "errMoveDocumentDeleted", OperationResult.MessageButtonsType.OK));
                return null;
            }

            log.InfoFormat("ReregisterDocument: {0}/{1}, cardType {2}, fileMode {3}, copySheafs {4}", ObjectType, ID, cardType, fileMode, copySheafs);
            Document baseDoc = this;

            Document res = null;

            // The container is switched to ComboList mode before its type is tested and its child
            // list is used to create the new object.
            treeList.EnsureMode(GroupAttributes.ComboList);

            if (treeList.IsA("JOURNAL"))
            {
                // The entity name is built from the card type, so cardType 5 gives
                // "REGISTEREDDOCUMENT_5"; the project-folder branch builds "DOCUMENTPROJECT_5" the
                // same way.
                var regEnt = SessionContext.CurrentContext.RepositoryManager.GetEntity("REGISTEREDDOCUMENT_" + cardType);
                var journal = (IModifiableList)treeList;
                res = journal.CreateNewObject(regEnt) as Document;
            }
            else if (treeList.IsA("DOCUMENTPROJECTFOLDER"))
            {
                var regEnt = SessionContext.CurrentContext.RepositoryManager.GetEntity("DOCUMENTPROJECT_" + cardType);
                var journal = ((IObjectListContainer)treeList)["DOCUMENTPROJECTS"] as IModifiableList;
                res = journal.CreateNewObject(regEnt) as Document;
            }

            // Containers that are neither a journal nor a document project folder leave res null,
            // as does a failed cast of the created object, and both cases end here.
            if (res == null)
            {
                BusinessLayerContext.ShowUserMessage(windowInfo, new OperationResult(MessageType.Information, "errCreateDocumentInternalFailure"));
                return null;
            }

            // The source's operations, child and parent documents are loaded, and its sheaf table
            // is built, because the link copying below enumerates baseDoc.Sheafs.
            baseDoc.Load(GroupAttributes.ChildList, "DOCOPERATIONS", "CHILDDOCUMENTS", "PARENTDOCUMENTS");
            baseDoc.BuildSheafsTable();

            var documentAccessRightsLevel = baseDoc.Attributes.GetInt("AccessID");
            if (documentAccessRightsLevel == 1000) // Конфиденциальный документ
            {
                // Проверяем, можем ли мы зашифровать документ для текущего пользователя
                try
                {
                    // A one-user list with the current user feeds CheckUsersForConfidential, which
                    // can throw SecurityClientException before any encryption is tried.
                    var users = new List<AccessUserObject>
                                    {
                                        new AccessUserObject((int)ObjectManager.Instance.CurrentUser.UserID, ObjectManager.Instance.CurrentUser.Name, true)
                                    };
                    CheckUsersForConfidential(users);

                    // Генерируем для начала произвольный МАРКАНД, чтобы понять, можем ли мы зашифровать документ
                    // Для этого создаем два временных файла, зашифровываем их, а после расшифровываем
                    string tempMarkand = TemporaryFilesManager.CreateTempFileName(Guid.NewGuid().ToString());

                    // Генерируем файл для шифрования
                    string testFileToCrypt = TemporaryFilesManager.CreateTempFileName(Guid.NewGuid().ToString());

                    // An empty file is enough for the test, because it only has to show that
                    // encode and decode both succeed for the current user's SID; any
                    // SecurityClientException aborts re-registration with an error shown.
                    File.WriteAllBytes(testFileToCrypt, new byte[0] { });

                    var cryptUserInfoObjects = new[] { new CryptUserInfo(ObjectManager.Instance.CurrentUser.SID) };

                    // Шифруем созданный файл для текущего пользователя
                    SecurityContext.Current.EncodeFile(testFileToCrypt, tempMarkand, cryptUserInfoObjects);

                    // Расшифровываем
                    SecurityContext.Current.DecodeFile(tempMarkand, testFileToCrypt, cryptUserInfoObjects[0].Markand);
                }
                catch (SecurityClientException e)
                {
                    TalbeVia.GuiBase.SecurityHelper.ShowError(e, windowInfo);
                    return null;
                }
            }
            #region check types
            // A card mismatch between source and new document is only logged; re-registration
            // continues with the new document's own entity.
            if (!baseDoc.Attributes["EntityName"].Equals(res.Attributes["EntityName"]))
            {
                log.WarnFormat("ReregisterDocument(). Не совпадают РК исходного и нового документа. РК исходного документа: {0}, РК нового документа: {1}", baseDoc.Attributes["EntityName"], res.Attributes["EntityName"]);
            }
            #endregion // check types

            // Attributes are copied before the links and files are added, so the link rows and
            // file import below work on an already filled new document.
            res.CopyAttributesFrom(baseDoc);

            // The first link ties the new document as child to the source as parent; its row is
            // written straight into the sheaf list's DataTable so the link is part of the new
            // document's data before any save.
            var sheafsList = (IModifiableList)res.Sheafs;
            var sheaf = res.Sheafs.CreateNewObject();
            sheaf.ChildDocument = res;
            sheaf.ParentDocument = baseDoc;
            sheaf.Attributes["SheafTypeID"] = GuidHelper.GetGuid(1549);

            //Вставка связки для перерегистрированного документа
            var table = (DataTable)sheafsList._GetContent();
            var row = table.NewRow();
            ImportNewObjectData(row, sheaf);
            table.Rows.Add(row);
            // With copySheafs set, each source link is copied and the source's place in it is
            // taken by the new document. If the source was the parent (ParentID equals
            // baseDoc.ID), the new document becomes the parent; otherwise it becomes the child.
            if (copySheafs == true)
            {
                //Вставка связок для перерегистрированного документа
                var itemEntity = sheafsList.ItemEntity;
                var parentReference = itemEntity.GetReference("ParentID");
                var childReference = itemEntity.GetReference("ChildID");
                foreach (IDocumentSheaf baseDocSheaf in baseDoc.Sheafs)
                {
                    var sheaf1 = (IDocumentSheaf)res.CopyObject(sheafsList.Name, baseDocSheaf);
                    var row1 = table.NewRow();
                    // For example, a source link with ParentID equal to baseDoc.ID and ChildID 42
                    // becomes a link from the new document to document 42.
                    if (baseDocSheaf.Attributes.GetLong(parentReference.Name) == baseDoc.ID)
                    {
                        sheaf1.ParentDocument = res;
                    }
                    else
                    {
                        sheaf1.ChildDocument = res;
                    }
                    ImportNewObjectData(row1, sheaf1);
                    table.Rows.Add(row1);
                }
            }

            ChildListExtenders.SetOneChild(res.Attributes, sheafsList.Name, null, null);

            // A new object that is a project, or one for which the user has no create right, ends
            // re-registration with a no-rights message and a null result.
            if (res.IsProject || !res.CheckCreateRight())
            {
                BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Information, "errCreateDocumentNoRights"));
                return null;
            }

            try
            {
                // Files are imported according to fileMode and filesToCopy, and the count logged
                // is the number of new objects in the new document's file list.
                res.ImportFiles(baseDoc, fileMode, filesToCopy);
                log.InfoFormat("ReregisterDocument: {0} файлов", res.GetNewObjects(res.Files.Name).Count);
            }
            catch (SecurityClientException e)
            {
                TalbeVia.GuiBase.SecurityHelper.ShowError(e, windowInfo);
                return null;
            }
            catch (DocumentFileException e)
            {
                // A NoViewRights failure that carries a FileNames list shows those names joined
                // with commas; any other reason code shows a generic re-registration error, and
                // both return null.
                if (e.ReasonCode == DocumentFileException.ErrorReason.NoViewRights)
                {
                    var fileNames = e.Data["FileNames"] as List<string>;
                    if (fileNames != null)
                    {
                        BusinessLayerContext.ShowUserMessage(windowInfo,
                            new OperationResult(MessageType.Information, string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errReregistrateDocumentFileNoViewRights"), string.Join(",", fileNames.ToArray()))));
                        return null;
                    }
                }
                else
                {
                    BusinessLayerContext.ShowUserMessage(windowInfo,
                        new OperationResult(MessageType.Information, TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errReregisterDocumentError")));
                    return null;
                }
            }

            // The flag marks the returned object as produced by re-registration, and the operation
            // is logged on the source document, since LogOperation runs on this.
            res.IsReregistered = true;

            //Перегистрируем с тем же маркандом и грифом конфиденциальности, что у исходного документа
            res.ImportUsers(this);

            LogOperation("REREGDOCUMENT", GuidHelper.GetGuid(2));
            return res;
        }

        /// <summary>
        /// Перенос операций базового документа в перерегистрированный документ
        /// после его сохранения.
        /// </summary>
        private void ReregisteredDocumentSaved()
        {
            // Nothing is done without a base document or without a DOCOPERATIONS list on it.
            if (BaseDocument == null)
                return;
            var docOperations = ((IObjectListContainer)BaseDocument)["DOCOPERATIONS"];
            if (docOperations == null)
            {
                return;
            }
            try
            {
                // Each source operation is recreated against this document's ID with the same type
                // name, visor, notes, state and order number, so the operation history keeps its
                // order.
                foreach (IBusinessObject opr in docOperations)
                {
                    DocOperationItem.NewDocumentOperation(ID,
                        opr.Attributes.GetString("OperTypeName"),
                        opr.Attributes.GetGuid("Visor"),
                        opr.Attributes.GetString("Notes"),
                        (DocOperationItem.DocOperationState)opr.Attributes.GetInt("State"),
                        opr.Attributes.GetInt("OrdNum"));
                }
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при переносе ДПО из базового документа", ex);
                BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Information, "errChangesNotSaved"));
                DataSource.DeleteDocument(UID);

            }
            // The server method DOCUMENT.OnReregister receives both the new ID and the base
            // document ID.
            var parameters = new Dictionary<string, object>
            {
                {"ID", ID},
                {"BaseDocID", BaseDocument.ID},
            };

            CallResult result = DataSource.CallMethod("DOCUMENT", "OnReregister", parameters);
        }

        /// <summary>
        /// Перерегистрация документа в папке проекта.
        /// Новый проект документа создается по версии это документа.
        /// </summary>
        /// <param name="folder">Папка, в которую перерегистрируется документ</param>
        /// <returns>Перерегистрированный проект документа</returns>
        public Document ReregisterDocument(DocumentProjectFolder folder)
        {
            // A lighter overload with no state, right, link or file handling: it creates the
            // project through the folder's DOCUMENTPROJECTS list using the DOCUMENTPROJECT entity
            // and copies only attributes.
            if (folder == null) 
                throw new ArgumentNullException("folder");
            var entity = GetEntity("DOCUMENTPROJECT");
            var res = folder.CreateNewObject("DOCUMENTPROJECTS", entity) as Document;
            if (res == null)
                return null;
            res.CopyAttributesFrom(this);
            return res;
        }

        /// <summary>
        /// Перерегистрация документа в журнале.
        /// </summary>
        /// <param name="journal">Журнал, в котором перерегистрируется документ</param>        
        public Document ReregisterDocument(Journal journal)
        {
            // Unlike the folder overload, the new object in the journal is created with this
            // document's own entity, so its card type is unchanged.
            if (journal == null) 
                throw new ArgumentNullException("journal");
            var res = journal.CreateNewObject(Entity) as Document;
            if (res == null) 
                return null;
            res.CopyAttributesFrom(this);
            return res;
        }

        /// <inheritdoc/>
        public override void DeleteObjectLogical()
        {
            DeleteLogical();
        }

        /// <summary>
        /// Удаление документа.
        /// Если локальная настройка "DocLogicalDeleting" установлена,
        /// выполняется логическое удаление документа.
        /// </summary>
        /// <returns>
        /// True, если документ удален, иначе false
        /// </returns>
        public bool DeleteDocument()
        {
            // The cached system attributes are refreshed first, as in ReregisterDocument, so the
            // deleted and archived checks use current values.
            decimal actualState = GetActualDocumentState();
            if (Attributes.GetDecimal("State") != actualState)
            {

                // Документ был изменен другим пользователем 
                LoadGeneric(GroupAttributes.System); //Загрузить системные атрибуты
            }
            string message;

            if (IsDeleted())
            {
                message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errDeleteDocumentDeleted");
                throw new BusinessLayerException(message, log);
            }


            // With logical deleting enabled, a document that is neither logically deleted nor
            // archived is not deleted here. Instead a Question-icon exception is thrown, so
            // physical deletion proceeds only when the document is already logically deleted, is
            // archived, or the option is off.
            if (!IsLogicalDeleted && Options.GetBool("DocLogicalDeleting") && !(IsArchived))
            {
                message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errDeleteDocumentPhysical");
                throw new BusinessLayerException(message, log)
                {
                    IconType = BusinessLayerException.IconTypes.Question
                };
            }

            
            bool res;
            string format;
            try
            {
                res = DataSource.DeleteDocument(UID);
            }
            catch (LockException le)
            {
                format = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errUnableLockToDeleteDocument");
                string name = Attributes.GetString("Name");
                var user = VocabulariesLists.Instance["USERS"][le.EditorID];
                string nameEditing = user != null ? user.Attributes.GetString("Name") : "<Пользователь не найден>";
                message = string.Format(format, name, nameEditing);
                throw new BusinessLayerException(message, le, log);
            }
            catch (AccessDeniedException)
            {
                format = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errNoRightDeleteDocument");
                message = string.Format(format, Title);
                throw new BusinessLayerException(message, log);
            }
            catch (OperationDeniedException e)
            {
                format = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errDeleteDocumentWithActiveInstruction");
                message = string.Format(format, DocumentName);
                throw new BusinessLayerException(message, e, log);
            }
            catch (Exception e)
            {
                message = "Ошибка удаления документа";
                throw new BusinessLayerException(message, e, log);
            }
            
            // Only a successful server delete removes the object from its container list and
            // unregisters it from the object manager; a false result leaves both untouched.
            if (res)
            {
                (ContainerList).RemoveObject(this);
                ObjectManager.Instance.UnregisterObject(this);
                return true;
            }
            return false;
        }

        #endregion

        internal bool LogOperation(string operationTypeName, Guid state)
        {
            return Operation.Create(this, operationTypeName, state);
        }

        public void HandleSourceDocument(bool archiveBaseDocument, long[] filesToDelete,
                                         Document sourceDocument)
        {
            // A file is deleted only when it exists in the source's Files and passes both the
            // delete-rights and DeleteFlag checks; files failing a check are skipped silently.
            if (filesToDelete != null)
            {
                foreach (long fileID in filesToDelete)
                {
                    try
                    {
                        var file = sourceDocument.Files[fileID] as DocumentFile;
                        if (file != null && file.CheckDeleteFileRights() && file.CheckFileStatusFlagRights("DeleteFlag"))
                        {
                            var delRes = sourceDocument.DeleteFile(GuidHelper.GetGuid(fileID));
                            if (delRes.InfoType == MessageType.Error)
                                throw new BusinessLayerException(delRes.Message, log);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new BusinessLayerException("HandleSourceDocument: ошибка при удалении файла исходного документа. FileID: " + fileID, ex, log);
                    }
                }
            }

            // Archiving happens when either the argument or the ArchiveBaseDocument property asks
            // for it.
            if ((archiveBaseDocument || ArchiveBaseDocument))
            {
                try
                {
                    sourceDocument.MoveToArchive(false);
                }
                catch (Exception e)
                {
                    log.Error("HandleSourceDocument: ошибка при перемещении исходного документа в архив. ", e);
                    throw new BusinessLayerException("Невозможно переместить родительский документ в архив", e, log);
                }
            }
        }


        /// <summary>
        /// Returns null when no VERSIONS table is loaded. Otherwise it returns a table with the
        /// same schema holding only the rows for this file, which is empty if the file has no
        /// versions.
        /// </summary>
        protected virtual DataTable ExtractFileVersions(Guid fileID)
        {
            if (!Data.Tables.Contains("VERSIONS")) return null;

            var versions = Data.Tables["VERSIONS"];

            var rows = versions.SelectEqual("FileID", fileID);

            var result = versions.Clone();

            foreach (var row in rows)
                result.ImportRow(row);

            return result;
        }

        protected override IObjectList GetReferenceList(string name)
        {
            // Only the "ContainerID" reference resolves to a list, the shared vocabularies; every
            // other name gives null.
            return (name == "ContainerID") ? VocabulariesLists.Instance : null;
        }


        /// <summary>
        /// After the base update, a new FILES row is mirrored into the loaded VERSIONS table at
        /// index 0, so the newest version comes first. A row whose ID is already present is not
        /// inserted twice.
        /// </summary>
        protected override void UpdateListData(string listName, DataRow newObject)
        {
            base.UpdateListData(listName, newObject);
            if (listName == "FILES")
            {
                var fileID = GuidHelper.GetGuid(newObject["ID"]);
                var file = this[fileID] as DocumentFile;
                if (file != null)
                {
                    DataTable versions = GetListTable("VERSIONS");
                    if (versions != null && !versions.Rows.ContainsEx(newObject["ID"]))
                    {
                        var row = CopyRow(newObject, versions);
                        // BeginLoadData and EndLoadData suspend notifications, index upkeep and
                        // constraints while the row is inserted.
                        versions.BeginLoadData();
                        versions.Rows.InsertAt(row, 0);
                        versions.EndLoadData();
                    }
                }
            }
        }

        /// <inheritdoc />
        public bool CheckAccessLevel()
        {
            // A new, unsaved document always passes. Otherwise a standalone instance reloads
            // system attributes and access-level groups from the data source, and its HasAccess is
            // returned, not the cached value.
            if (State == ObjectState.New)
                return true;
            var standaloneDoc = (Document)ObjectManager.Instance.GetStandaloneObject(this);
            standaloneDoc.LoadGeneric(GroupAttributes.System, "ACCESSLEVELGROUPS");
            return standaloneDoc.HasAccess;
        }

        /// <summary>
        /// Only columns present in both tables are copied, each value converted to the destination
        /// column type; destination columns missing from the source keep their defaults.
        /// </summary>
        private static DataRow CopyRow(DataRow src, DataTable destTable)
        {
            var destRow = destTable.NewRow();
            foreach (DataColumn col in destTable.Columns)
            {
                var name = col.ColumnName;
                var srcColumn = src.Table.Columns[name];
                if (srcColumn != null)
                    destRow[name] = src[name].ConvertToColumnType(col);
            }

            return destRow;
        }

        public override bool ReferenceEquals(IBusinessObject another)
        {
            // Two objects are equal here only when both are Document instances with the same UID.
            if (another is Document && UID == ((Document)another).UID)
            {
                return true;
            }
            return false;
        }


        #region Построение дополнительных данных

        /// <summary>
        /// A logically deleted state in the row wins over the entity and returns early, so
        /// RebuildLists is not called in that case. The checks use the LogicalDeleted enum value
        /// and apply only when a non-null State column exists.
        /// </summary>
        private void UpdateStrategy(string entityName, DataRow row)
        {
            int state;
            if (row.Table.Columns.Contains("State"))
            {
                if (!(row["State"] is DBNull))
                {
                    state = row.AsInt("State");
                    if (state == (int)DocumentState.LogicalDeleted)
                    {
                        StateStrategy = new LogicallyDeletedDocumentStrategy(this);
                        return;
                    }
                }
            }
            // Для всех остальных состояний стратегия определяется в зависимости
            // от РК документа
            var entity = GetEntityByName(entityName);
            var notExistEntity = GetEntityByName("REGISTEREDDOCUMENT");
            var archiveEntity = GetEntityByName("REGISTEREDARCHIVEDOCUMENT");
            var documentProject = GetEntityByName("DOCUMENTPROJECT");
            var document = GetEntityByName("DOCUMENT");

            // The branches are tested in order, so an entity descending from several of these
            // entities gets the first matching strategy. An existing strategy of the right type is
            // kept, except the base DocumentStrategyBase, which is always replaced.
            if (entity.IsSuccessorOf(notExistEntity))
            {
                //Для регистрационно-контрольных карт в базе
                if (!(StateStrategy is RegisteredDocumentStrategy))
                    StateStrategy = new RegisteredDocumentStrategy(this);
            }
            else if (entity.IsSuccessorOf(archiveEntity))
            {
                if (!(StateStrategy is RegisteredArchiveDocumentStrategy))
                {
                    // When a registered document switches to the archive strategy, it is removed
                    // from its current non-archive journal's document list.
                    if (StateStrategy is RegisteredDocumentStrategy && Journal != null && !(Journal is ArchiveJournal) && Journal.Documents != null)
                    {
                        var modifiableList = Journal.Documents as IModifiableRuntimeObjectList;
                        if (modifiableList != null)
                            modifiableList.RemoveObject(this);
                    }
                    StateStrategy = new RegisteredArchiveDocumentStrategy(this);
                }
            }
            else if (entity.IsSuccessorOf(documentProject))
            {
                if (!(StateStrategy is DocumentProjectStrategy))
                    StateStrategy = new DocumentProjectStrategy(this);
            }
            else if (entity.IsSuccessorOf(document))
                StateStrategy = new DocumentStrategyBase(this);
            else
                throw new NotImplementedException("Не реализованный тип сущности: " + entityName);

            RebuildLists();
        }

        /// <summary>
        /// Throws instead of returning null, so every entity lookup in UpdateStrategy either
        /// succeeds or stops it with a named error.
        /// </summary>
        private IEntity GetEntityByName(string entityName)
        {
            var entity = Entity.Repository.GetEntity(entityName);
            if (entity == null)
                throw new BusinessLayerException(log, "Сущность не найдена в репозитории: {0}", entityName);
            return entity;
        }

        public static bool IsDocumentOfType(object obj, DocumentType type)
        {
            return obj is Document && ((Document)obj).DocumentType == type;
        }

        private void CheckDeletedLogical()
        {
            // With logical deleting enabled this check never throws; with it disabled, a logically
            // deleted document is rejected.
            if (Options.GetBool("DocLogicalDeleting"))
                return;
            if (IsLogicalDeleted)
                throw new BusinessLayerException("документ логически удален", log);

        }

        #endregion

        private void CopySignatures(Dictionary<long, long> versionsMap,
                                    Dictionary<DocumentFile, DocumentFile> files)
        {
            // The OPERTYPES vocabulary is read once and used to look up each signature's operation
            // type.
            var opTypes = BusinessObject.VocabulariesList["OPERTYPES"];

            //Копируем все подписи
            foreach (var pair in files)
            {
                // When no signatures are loaded, EDS is loaded, and the property is read again in
                // the loop so the loaded signatures are seen.
                var signs = pair.Key.VersionsSignatures;
                if (signs.Count <= 0)
                    pair.Key.Load("EDS");
                foreach (var sign in pair.Key.VersionsSignatures)
                {
                    // Only signatures with SignState "+" whose operation type has IsWorkflow "+"
                    // are copied, and only when the signed version ID has an entry in versionsMap.
                    if (sign.Attributes.GetString("SignState") != ("+")) continue;

                    var opTypeRow = opTypes[sign.Attributes.GetLong("OperTypeID")];
                    if (opTypeRow.Attributes.GetString("IsWorkflow") != "+") continue;

                    var fileVersionID = sign.Attributes.GetLong("Object");
                    if (!versionsMap.ContainsKey(fileVersionID))
                        continue;

                    var newFileVersionID = versionsMap[fileVersionID];
                    // A mapped version missing from the target file is logged at debug level and
                    // skipped; the remaining signatures are still processed.
                    var version = pair.Value.Versions[newFileVersionID];
                    if (version == null)
                    {
                        log.DebugFormat("CopySignatures(). Версия {0} не найдена в файле {1}", newFileVersionID, pair.Value.ID);
                        continue;
                    }
                    CopySignatureHelper.CopyFileSignature(version, sign);
                }
            }
        }
    }
}
