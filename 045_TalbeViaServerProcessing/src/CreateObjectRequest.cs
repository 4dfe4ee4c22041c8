/*
 * Three write requests that each look up a repository entity in the current repository and write
 * through a transaction they open and commit themselves. CreateObjectRequest builds a create query
 * from a member dictionary. When redirection is on, it first hands entities derived from DOCUMENT
 * to a RegisterDocumentRequest, and it adds extra steps for INSTRUCTIONLINK and DEPUTY entities.
 * CreateShortcutRequest adds a DOCUMENTSHORTCUT row linking a document to a folder, after checking
 * the folder right and rejecting a duplicate. DeleteDocumentRequest holds a document lock scope
 * and checks logical-deletion state, journal rights, related instructions and copies, and the edit
 * lock. It then removes file bodies and deletes the document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using Entity = TalbeVia.Server.Repository.Entity;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using Member = TalbeVia.Server.Repository.Member;
using InstructionState = TalbeVia.BusinessObjects.InstructionState;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Implementation of a request to logical object creation.
    /// </summary>
    public class CreateObjectRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The caller's dictionary, kept by reference. TranslateToRegistration removes "JournalID"
        /// from this same object, so the caller's dictionary loses that key too.
        /// </summary>
        protected readonly IDictionary<string, object> _members;
        private readonly string _objectType;
        /// <summary>
        /// Set to true once CreateData has returned. Together with HasResponse, it tells the future
        /// returned by GetFutureID that a result exists.
        /// </summary>
        private bool executed;
        /// <summary>
        /// Created lazily on the first GetFutureID call and cached, so every caller gets the same
        /// future.
        /// </summary>
        private IFutureValue futureID;
        /// <summary>
        /// Defaults to true. When false, Execute never translates document entities and always
        /// creates the object directly.
        /// </summary>
        private bool _redirectEnabled = true;

        public CreateObjectRequest(string objectType, IObjectContainer container, IUserData user, IDictionary<string, object> members)
            : base(container, user)
        {
            _objectType = objectType;
            _members = members;
        }

        public CreateObjectRequest(string objectType, IObjectContainer container, IUserData user, IDictionary<string, object> members, string operTypeName)
            : base(container, user)
        {
            _objectType = objectType;
            _members = members;
            // Execute overwrites this value whenever the entity defines a create right, so this
            // argument only survives for entities without one.
            OperTypeName = operTypeName;
        }

        public bool RedirectEnabled
        {
            get { return _redirectEnabled; }
            set { _redirectEnabled = value; }
        }
        /// <summary>
        /// Executing the request
        /// </summary>
        public override void Execute()
        {
            // Order matters: resolve the entity, try redirection, settle the operation type, check
            // action rights, then write inside a transaction. A missing entity stops everything
            // with a ProcessingException.
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            var entity = repository.GetEntity(_objectType);
            if (entity == null)
            {
                throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта типа {0}", _objectType);
            }

            IRequest req;
            // req is assigned only when RedirectEnabled is true, because && short-circuits. When a
            // translated request comes back, control is transferred to it and this request writes
            // nothing itself.
            if (RedirectEnabled && (req = TryTranslateRequest(entity)) != null)
            {
                Container.BusinessRequestManager.TransferToRequest(req);
                return;
            }
            else if(!RedirectEnabled)
                log.Debug("Execute. Redirect is disabled");
            // The create right's operation ID decides OperTypeName, which replaces any value given
            // to the constructor.
            var right = entity.GetCreateRight();
            if (right != null)
                OperTypeName = Container.DataManager.OperationTypes.GetOperTypeName(right.OperationID);

            // Проверка возможности создания объекта
            if (Container.DataManager.ActionRightsProvider.IsNeedToCheck(entity) &&
                !Container.DataManager.ActionRightsProvider.HasActionRights(entity.Name, "CREATE", User))
            {
                // Action rights are checked only when the provider reports that this entity needs
                // checking. Otherwise creation goes ahead with no CREATE check.
                log.DebugFormat("Недостаточно прав на создание объекта {0}", entity.Name);
                throw new AccessDeniedException("Недостаточно прав на создание объекта", log);
            }

            if (entity.Name == "INSTRUCTIONLINK")
            {
                // Runs before the transaction opens, so it sees _members before the create query
                // is built from it.
                InstructionUtils.HandleCreateInstructionLink(_members, Container.DataManager);
            }

            // Открываем транзакцию
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                // The query starts with no constraint, and BuildCreateQuery fills it from
                // _members. The request's hints are then copied onto it.
                var query = new WriteQuery(entity, null);
                BuildCreateQuery(query, entity, null, _members);
                query.SetHints(Hints);
                Response = SimpleDataLoader.CreateData(Container.DataManager, query, transaction, User);
                // Set before the commit, so a future polled from another thread can report
                // readiness while the transaction is still open.
                executed = true;
                if (entity.Name == "DEPUTY")
                {
                    // A DEPUTY without "ID" is still created and committed. Only the notification
                    // is skipped, and a warning is logged.
                    if (!_members.ContainsKey("ID"))
                    {
                        log.WarnFormat("В коллекции параметров отсутствует ID сотрудника назначаемого заместителем.");
                        Container.DataManager.CommitTransaction(transaction);
                        ObjectID = Response.ConvertTo<int>();
                        return;
                    }
                    else
                    {
                        log.DebugFormat("Посылаем уведомление назначенному заместителю.");
                        // Missing BeginDate or EndDate values are sent as DateTime.MinValue. The
                        // notification is sent inside the open transaction, before the commit.
                        DeputyNotificationHelper.Notify(_members["ID"].ConvertToLong(), User, _members.ContainsKey("BeginDate") ? _members["BeginDate"].ConvertTo<DateTime>() : DateTime.MinValue, _members.ContainsKey("EndDate") ? _members["EndDate"].ConvertTo<DateTime>() : DateTime.MinValue, DeputyNotificationHelper.NotificationAction.Create, Container);
                    }
                }
                // Закрываем транзакцию
                Container.DataManager.CommitTransaction(transaction);
                // The create result in Response is read back as an int object ID.
                ObjectID = Response.ConvertTo<int>();
            }
        }

        private IRequest TryTranslateRequest(IServerEntity entity)
        {
            // Only entities that inherit from DOCUMENT are redirected. For every other entity this
            // returns null, and Execute creates the object itself.
            if (entity.IsSuccessorOf("DOCUMENT"))
            {
                return TranslateToRegistration(entity);
            }
            return null;
        }

        private IRequest TranslateToRegistration(IEntity entity)
        {
            // Documents must be created within a journal, so a missing "JournalID" is refused
            // before any lookup is made.
            if (!_members.ContainsKey("JournalID"))
            {
                throw new OperationDeniedException(log, "Member {0} is required to create document {1}", "JournalID", entity.Name);
            }
            var journalID = _members["JournalID"].ConvertToLong();

            var cardId = GetDocumentTypeID(journalID);
            // An entity whose name contains an underscore must have the card ID text in its name.
            // For example, "DOC_15" is accepted with card ID 15 and rejected with card ID 7. Names
            // without an underscore skip this check.
            if (entity.Name.Contains("_")
                && !entity.Name.Contains(cardId.ToString(CultureInfo.InvariantCulture)))
            {
                throw new OperationDeniedException(log, "Entity {0} are not allowed in journal with ID={1} (CardID={2})",
                    entity.Name, journalID, cardId);
            }
            // The journal is passed to RegisterDocumentRequest as its own argument, so the key is
            // removed from the member set it receives.
            _members.Remove("JournalID");

            return new RegisterDocumentRequest(Container, User, cardId, journalID, _members);
        }

        /// <summary>
        /// Получить ID создаваемого объекта. Полезно при асинхронном запуске.
        /// Можно обращаться к значению даже до запуска задачи. Если задача была запущена и ID еще неизвестен, то метод Value заблокируется до запуска.
        /// </summary>
        /// <returns></returns>
        public IFutureValue GetFutureID()
        {
            // The readiness delegate checks executed or HasResponse. The value delegate reads
            // Response when it is called, not when the future is built.
            if (futureID == null)
                futureID = new FutureDelegateValue(() => executed || HasResponse, () => Response);

            return futureID;
        }
    }

    namespace BusinessRequest
    {
        /// <summary>
        /// Adds a shortcut to a document in a folder, under the MOVEDOCTODOCFOLDER operation type.
        /// </summary>
        public class CreateShortcutRequest: WriteRequest
        {
            private readonly long _folderID;
            private readonly long _documentID;
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            public CreateShortcutRequest(IObjectContainer container, IUserData user, long folderID, long documentID)
                : base(container, user, "MOVEDOCTODOCFOLDER")
            {
                _folderID = folderID;
                _documentID = documentID;
                // ObjectID reports the document ID, not the ID of the shortcut row that Execute
                // creates.
                ObjectID = _documentID;
            }

            public override void Execute()
            {
                var rep = Container.DataManager.RepositoryManager.CurrentRepository;
                string entityName = "DOCUMENTSHORTCUT";
                var ent = rep.GetEntity(entityName);
                if (ent == null)
                {
                    throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта типа {0}", "DOCUMENTSHORTCUT");
                }

                using (var trans = Container.DataManager.CreateTransaction())
                {
                    // The right is checked against the folder that will receive the shortcut, not
                    // against the document.
                    var rights = Container.DataManager.CheckRightEx(OperTypeName, User.SessionID, _folderID, trans);
                    if (!rights)
                        throw new AccessDeniedException(string.Format("Пользователь с ID = {0} не имеет право добавлять ярлыки в папку с ID = {1}", User.ID, _folderID), log);

                    // The same two members drive both the duplicate lookup and the create, so both
                    // steps always describe the same folder and document pair.
                    var members = new Dictionary<string, object>(){{"ContainerID", _folderID},{"DocID", _documentID}};

                    // Builds ContainerID = folder AND DocID = document, one equality constraint
                    // for each member.
                    var constr = new GroupConstraint(ConstraintGroups.And,
                        members.Select(item => new AttributeConstraint(ConstraintOperations.Equal, ent.GetAttribute(item.Key), item.Value)).ToArray());
                    var query = new ReadQuery(ent, constr);
                    query.AddAttribute("DocID");

                    DataTable checkTable = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;
                    // Any matching row means the folder already holds a shortcut to this document.
                    // The error carries the DocumentExistInFolder reason code.
                    if(checkTable.Rows.Count>0)
                        throw new OperationDeniedException(OperationDeniedReason.DocumentExistInFolder.ToString(),"Невозможно создать ярлык в выбранной папке, так как эта папка уже содержит ярлык на этот документ.", log);

                    var wquery = new WriteQuery(ent);
                    wquery.CheckAttributesForCreateQuery(members);
                    wquery.CheckForDep();
                    wquery.SetHints(Hints);
                    // Set after SetHints has run, so this query skips the range check no matter
                    // what the request's hints say.
                    wquery.Hints.SkipRangeCheck = true;
                    SimpleDataLoader.CreateData(Container.DataManager, wquery, trans, User);
                    Container.DataManager.CommitTransaction(trans);
                }
            }
        }
        /// <summary>
        /// Deletes a document physically, refusing when deletion rules, rights, related objects or
        /// another user's lock get in the way.
        /// </summary>
        public class DeleteDocumentRequest : WriteRequest
        {
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            private readonly long _documentId;

            public DeleteDocumentRequest(IObjectContainer container, IUserData user, long documentID)
                : base(container, user, "DELDOCUMENT", documentID)
            {
                _documentId = documentID;
            }

            public override void Execute()
            {
                // A journal ID of zero or less is treated as "journal not found", and nothing
                // further happens.
                var journalId = GetJournalID(_documentId);
                if (journalId <= 0)
                {
                    throw new InternalServerException(
                        string.Format("не удалось найти журнал документа с ИД дока={0}", _documentId), log);
                }

                var lockService = Container.DataManager.LockService;
                // Disposing the lock service scope ends it, so it covers the whole deletion,
                // including the transaction.
                using (lockService.LockIfFirst(_documentId))
                {
                    // With the DocLogicalDeleting option on, only documents in the
                    // FromProjectArchive or FromProjects state may be deleted. With the option
                    // off, state is not checked.
                    var logicalDelete = GetOption<bool>("DocLogicalDeleting");
                    if (logicalDelete && (!DocumentCanBeDeleted()))
                    {
                        throw new OperationDeniedException(log,
                            "Документ ИД={0} в журнале ИД={1} не может быть удален: документ сначала должен быть удален логически.",
                            _documentId, journalId);
                    }

                    // Открываем транзакцию
                    using (var trans = Container.DataManager.CreateTransaction())
                    {
                        // The delete right is checked against the document's journal, passed as a
                        // decimal.
                        var rights = Container.DataManager.CheckOper(OperTypeName, User.SessionID, (decimal) journalId, trans);
                        if (!rights)
                            throw new AccessDeniedException(log,
                                "Пользователь с ИД={0} не имеет право удалять документ ИД={1} в журнале ИД={2}",
                                User.ID,
                                _documentId, journalId);

                        if (HasRelatedObjects())
                            throw new OperationDeniedException(
                                string.Format(
                                    "Документ ИД={0} в журнале ИД={1} не может быть удален: имеются связанные с ним активные поручения, отчёты, задачи или бумажные экземпляры-копии",
                                    _documentId, journalId), log);
                        // If the lock fails but is already held by the same physical user,
                        // deletion continues. Otherwise a LockException reports the current editor
                        // ID, which is 0 when none is found.
                        var locked = Container.DataManager.Lock(_documentId, User.PhysiсalUserID, trans);
                        if (!locked)
                        {
                            const string EntityName = "DOCUMENT";
                            var isMyLock =
                                Container.DataManager.IsMyLock(_documentId, User.PhysiсalUserID,
                                    Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(EntityName));

                            if (!isMyLock)
                            {
                                var editorId = GetEditorId();
                                throw new LockException(
                                    "Пользователь с ID = " + User.PhysiсalUserID + " не смог заблокировать документ с ID = " + _documentId,
                                    _documentId, User.ID, editorId, EntityName, log);
                            }
                        }

                        // Удаление тел файлов документа
                        var subVers = GetDocumentFileSubVersions();
                        // A failure on one sub-version's file body is logged as a warning. It
                        // stops neither the other sub-versions nor the document deletion.
                        foreach (var subnum in subVers)
                        {
                            try
                            {
                                DocumentServerWrapper.DeleteFileBody(Container.DataManager, _documentId, subnum, User.ID);
                            }
                            catch (Exception e)
                            {
                                var errMsg = string.Format(
                                    "Ошибка при удалении тела файла документа: DocID={0}, SubVerN={1}",
                                    _documentId, subnum);
                                log.Warn(errMsg, e);
                            }
                        }

                        var deleteStatus = Container.DataManager.DeleteDocument(_documentId, User.SessionID, trans);
                        // The status returned by DeleteDocument becomes the response before the
                        // commit.
                        Response = deleteStatus;
                        // Закрываем транзакцию
                        Container.DataManager.CommitTransaction(trans);
                    }
                }
            }

            /// <summary>
            /// Reads the SubVerN of every VERSION row whose DocumentID is this document. With no
            /// rows it returns an empty array, and the deletion loop does nothing.
            /// </summary>
            private long[] GetDocumentFileSubVersions()
            {
                const string subnumEntityName = "VERSION";
                var rep = Container.DataManager.RepositoryManager.CurrentRepository;
                var verEnt = rep.GetEntity(subnumEntityName);
                var docIDAttr = verEnt.GetAttribute("DocumentID");
                var docIDConstr = new AttributeConstraint(ConstraintOperations.Equal, docIDAttr, _documentId);
                var readQuery = new ReadQuery(verEnt, docIDConstr);
                readQuery.AddAttribute("SubVerN");
                var table = SimpleDataLoader.GetData(Container.DataManager, readQuery).DataTable;
                var result = new long[table.Rows.Count];
                for (var i = 0; i < table.Rows.Count;i++)
                {
                    result[i] = table.Rows[i].AsLong("SubVerN");
                }

                return result;
            }

            /// <summary>
            /// Returns CurEditorID from the OBJECT row with this document's ID, or 0 when the data
            /// set is null or has no rows.
            /// </summary>
            private long GetEditorId()
            {
                const string entityName = "OBJECT";
                var rep = Container.DataManager.RepositoryManager.CurrentRepository;
                var entity = rep.GetEntity(entityName);
                var query = new ReadQuery(entity);
                var constraint = new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("ID"), _documentId);
                query.AddConstraint(constraint);
                query.AddAttribute(entity.GetAttribute("CurEditorID"));

                DataSet dataSet = SimpleDataLoader.GetData(Container.DataManager, query).Data;
                long result = 0;
                if (dataSet != null && dataSet.Tables[0].Rows.Count > 0)
                    result = dataSet.Tables[0].Rows[0].AsLong("CurEditorID");
                
                return result;
            }

            private bool DocumentCanBeDeleted()
            {
                var docState = GetDocumentState(_documentId);
                // Returns true only for the two state values that follow logical deletion; every
                // other state blocks deletion.
                return docState == (long) DocState.FromProjectArchive || docState == (long) DocState.FromProjects;
            }

            /// <summary>
            /// Makes two checks, both read on behalf of the current user. First, instructions where
            /// (ERCID = document AND INSTRUCTIONSTATE = Active) OR (INSTRUCTIONTYPE =
            /// AdditionalInstruction AND ATTACHEDDOCUMENT = document). Second, top-level copies of
            /// the document.
            /// </summary>
            private bool HasRelatedObjects()
            {
                
                const string instructionEntityName = "INSTRUCTION";
                var rep = Container.DataManager.RepositoryManager.CurrentRepository;
                var instructionEntity = rep.GetEntity(instructionEntityName);
                var documentAttribute = instructionEntity.GetAttribute("ERCID");
                var documentConstraint = new AttributeConstraint(ConstraintOperations.Equal, documentAttribute, _documentId);

                var stateAttribute = instructionEntity.GetAttribute("INSTRUCTIONSTATE");
                var stateConstraint = new AttributeConstraint(ConstraintOperations.Equal, stateAttribute, (int)InstructionState.Active);

                var stateGroupConstraint = new GroupConstraint(ConstraintGroups.And, documentConstraint, stateConstraint);

                var typeAttribute = instructionEntity.GetAttribute("INSTRUCTIONTYPE");
                var typeConstraint = new AttributeConstraint(ConstraintOperations.Equal, typeAttribute, (int)InstructionType.AdditionalInstruction);

                var attachedDocAttribute = instructionEntity.GetAttribute("ATTACHEDDOCUMENT");
                var attachedDocConstraint = new AttributeConstraint(ConstraintOperations.Equal, attachedDocAttribute, _documentId);

                var typeAttachGroupConstraint = new GroupConstraint(ConstraintGroups.And, typeConstraint, attachedDocConstraint);

                var cumulativeConstraint = new GroupConstraint(ConstraintGroups.Or, stateGroupConstraint, typeAttachGroupConstraint);

                var instructQuery = new ReadQuery(instructionEntity, cumulativeConstraint);
                instructQuery.AddAttribute(instructionEntity.GetAttribute("ID"));
                var instructDataSet = SimpleDataLoader.GetData(Container.DataManager, instructQuery, User).Data;
                
                // Any matching instruction is enough, so the copies query is skipped.
                if (instructDataSet.Tables[0].Rows.Count > 0)
                    return true;

                const string reportEntityName = "DOCUMENTCOPY";
                var reportEntity = rep.GetEntity(reportEntityName);
                var docAttribute = reportEntity.GetAttribute("DocumentID");
                var docConstraint = new AttributeConstraint(ConstraintOperations.Equal, docAttribute, _documentId);
                var parentAttribute = reportEntity.GetAttribute("ParentID");
                // ParentID IS NULL limits the check to copies that have no parent copy. IsNull
                // takes no value, so null is passed.
                var parentConstraint = new AttributeConstraint(ConstraintOperations.IsNull, parentAttribute, null);
                var grpConstraint = new GroupConstraint(ConstraintGroups.And, docConstraint, parentConstraint);

                var reportQuery = new ReadQuery(reportEntity, grpConstraint);
                reportQuery.AddAttribute(reportEntity.GetAttribute("ID"));
                var reportDataSet = SimpleDataLoader.GetData(Container.DataManager, reportQuery, User).Data;

                // Any such copy blocks deletion. With no instructions and no top-level copies, the
                // result is false.
                return reportDataSet.Tables[0].Rows.Count > 0;
            }
        }
    }
}
