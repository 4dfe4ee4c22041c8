/*
 * Wraps one row of the TASK table as a business object on top of ObjectList, reading plain values
 * from the Attributes collection, references through GetReference/SetReference and child lists
 * (executors, document sheafs, instructions, versions) through the name indexer. Executors can be
 * synchronised from an ordered SubjectInfo sequence in three passes: delete, add, then renumber.
 * Workflow information is built on first access and cached for the object's lifetime. The
 * IRuntimeTask name setter checks task state, length and forbidden characters before writing.
 * RefreshWorkflowData reloads only the requested attributes from the data source and merges them
 * into the local row, but only when the object state and local edits allow it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.Workflow;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using BaseConstants = TalbeVia.BusinessObjects.Base.BusinessObject;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Единица работы, представляющая собой запись в таблице TASK
    /// (в соответствии либо с указанием к документу (INSTRUCTION)
    /// либо с проектной деятельностью (PROJECT)
    /// </summary>
    [PublicInterface(typeof (ITask))]
    [EntityName("TASK")]
    public class TaskInfo : ObjectList, INewArchitecture, IRuntimeTask, ITask, IExecutorsContainer
    {
        #region Constants

        /// <summary>
        /// Имя таблицы, в которой хранятся задачи
        /// </summary>
        private const string TaskEntityName = "TASK";

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор для работы с таблицей задач
        /// </summary>
        /// <param name="objectData">таблица задач</param>
        public TaskInfo(DataRow objectData) : base(objectData)
        {
        }

        #endregion

        /// <summary>
        /// Static logger, shared by every instance and also used by the static Create method and by
        /// the logged exceptions thrown below.
        /// </summary>
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Запись в SpecialLists
        /// </summary>
        /// <param name="childName"></param>
        /// <param name="entityName"></param>
        /// <returns></returns>
        protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
        {
            log.Debug("Метод GetContainerList");
            // Only a child list whose entity name equals this object's ObjectType gets a
            // container, the PROJECTTASKS list of the SpecialLists singleton; any other entity
            // name gets null.
            if (entityName != ObjectType)
                return null;

            return CommonUtils.Cast<IModifiableRuntimeObjectList>(((IObjectListContainer)SpecialLists.Instance)["PROJECTTASKS"], true);
        }

        /// <summary>
        /// Список исполнителей в виде коллекции SubjectInfo
        /// </summary>
        /// <returns>Коллекция исполнителей в порядке возрастания Ordinal</returns>
        public IEnumerable<SubjectInfo> GetExecutorsSubjectInfo()
        {
            // Executors are sorted by Ordinal, each numeric ExecutorID is turned into a Guid, and
            // its type name comes from the data source. ToList runs those lookups once, at call
            // time, rather than on each later enumeration.
            return (from ex in Executors
                orderby ex.Ordinal
                select
                    new SubjectInfo(GuidHelper.GetGuid(ex.ExecutorID), ex.ExecutorName, string.Empty,
                        GetObjectTypeName(ex.ExecutorID.ConvertTo<int>()))).ToList();
        }

        /// <summary>
        /// Обновление списка исполнителей на основании SubjectInfo
        /// </summary>
        /// <param name="exSubjectInfo"></param>
        public void UpdateExecutorsBySubjectInfo(IEnumerable<SubjectInfo> exSubjectInfo)
        {
            // The input order is the target order, and an executor's ordinal is its 1-based
            // position in this list. Example: input [A, B, C] against existing executors B
            // (ordinal 1) and D: D is deleted, A is added with ordinal 1, C with ordinal 3, and B
            // is renumbered from 1 to 2.
            var executorIds = exSubjectInfo.Select(ex => GuidHelper.ConvertToLong(ex.ID)).ToList();

            // Удаляем убранных из состава исполнителей
            var removedExecutors = Executors.Where(ex => !executorIds.Contains(ex.ExecutorID)).ToList();

            // The removed executors were materialised with ToList first, so deleting them does not
            // alter the sequence being iterated.
            foreach (var taskExecutor in removedExecutors)
            {
                taskExecutor.DeleteObject();
            }

            // Both queries are lazy, so Executors is re-read each time Contains is evaluated
            // during the add loop below.
            var oldExecutorsIds = Executors.Select(ex => ex.ExecutorID);
            // Добавляем новых
            var newExecutorsIds = executorIds.Where(id => !oldExecutorsIds.Contains(id));
            foreach (var id in newExecutorsIds)
            {
                // IndexOf returns the first occurrence, so an id listed twice takes the ordinal of
                // its first position.
                var ordinal = executorIds.IndexOf(id) + 1;
                AddExecutor(id, ordinal);
            }

            // Обновляем очередность
            foreach (var exec in Executors)
            {
                // The stored ordinal is written only when it differs from the target position, so
                // executors already in place are left unmodified.
                var id = executorIds.IndexOf(exec.ExecutorID) + 1;
                var ordinal = exec.Ordinal;
                if (ordinal != id)
                {
                    exec.Ordinal = id;
                }
            }
        }

        /// <summary>
        /// Вокабуляры исполнителей
        /// </summary>
        /// <returns></returns>
        public string[] ExecuterVocabulariesNames()
        {
            // Vocabulary names from which executors may be chosen; responsible executors use a
            // narrower set and initiators and auditors use USER only.
            return new[] {"USER", "CITIZEN", "ORGANIZATION", "DEPARTMENT", "SENDINGUSERSGROUP", "SENDINGUSERSGROUPCOMMON"};
        }

        /// <summary>
        /// Вокабуляры инициаторов
        /// </summary>
        /// <returns></returns>
        public string[] InitiatorVocabulariesNames()
        {
            return new[] {"USER"};
        }

        /// <summary>
        /// Вокабуляры контрольёров
        /// </summary>
        /// <returns></returns>
        public string[] ExecAuditorVocabulariesNames()
        {
            return new[] {"USER"};
        }

        /// <summary>
        /// Вокабуляры ответственных исполнителей
        /// </summary>
        /// <returns></returns>
        public string[] ResponsibleExecuterVocabulariesNames()
        {
            return new[] {"USER", "CITIZEN", "ORGANIZATION"};
        }

        /// <summary>
        /// Добавление нового исполнителя к задаче
        /// </summary>
        /// <param name="executorID">Ид исполнителя задачи</param>
        /// <param name="orderNumber">Очередность исполнителя</param>
        /// <returns></returns>
        public ITaskExecutor AddExecutor(long executorID, int orderNumber)
        {
            // Creation, including linking to this task, is delegated to TaskExecutor.Create with
            // this task as owner.
            return TaskExecutor.Create(this, executorID, orderNumber);
        }

        public IModifiableList<ITaskDocumentSheaf> DocumentSheafs
        {
            get
            {
                // The child list is fetched by name through the indexer and exposed as a typed
                // modifiable list.
                IRuntimeObjectList docSheafs = this["DOCUMENTSHEAFS"];
                return CommonUtils.Cast<IModifiableList<ITaskDocumentSheaf>>(docSheafs);
            }
        }

        /// <summary>
        /// Value marks whether Key has been computed, so a null workflow result is cached as well
        /// and is not recomputed on every access.
        /// </summary>
        private KeyValuePair<IWorkflowInfo, bool> _workflowInfo;

        public IWorkflowInfo Workflow
        {
            get
            {
                if (!_workflowInfo.Value)
                {
                    // Computed on the first read only; later reads return the stored Key even when
                    // it is null.
                    _workflowInfo = new KeyValuePair<IWorkflowInfo, bool>(GetWorkflowInfo(), true);
                }
                return _workflowInfo.Key;
            }
        }

        private IWorkflowInfo GetWorkflowInfo()
        {
            var entity = Entity;
            // No workflow object is built unless the entity yields both a WorkInstanceID attribute
            // and a WORKFLOW reference.
            if (entity.GetAttribute("WorkInstanceID") == null ||
                entity.GetReference("WORKFLOW") == null) return null;
            return new WorkflowInfo(this);
        }

        /// <summary>
        /// Factory method for creation new records in project list
        /// </summary>
        /// <param name="taskTypeID">ID of part of project, eg: "Usual project"</param>
        /// <param name="currentContext"></param>
        /// <returns></returns>
        public static TaskInfo Create(long taskTypeID, ISessionContext currentContext)
        {
            log.DebugFormat("Task.Create, вход: taskTypeID={0}", taskTypeID);
            // The new task is created through the session's TaskProjects special list, and its
            // type is looked up in the TASKTYPES vocabulary by ID. If no row matches,
            // FirstOrDefault gives null and the task is left with a null type.
            ITask newtask = currentContext.ObjectManager.SpecialLists.TaskProjects.CreateNewObject();
            var taskType = (IRegularBusinessObject) currentContext.ObjectManager.Vocabularies["TASKTYPES"]
                .Where("ID", taskTypeID)
                .Select().FirstOrDefault();

            newtask.TaskType = taskType;

            log.DebugFormat("Task.Create: выход, {0}", DebugHelper.Visualize(newtask));
            
            // Returned as the concrete TaskInfo, so the object created by the special list is
            // expected to be of this class.
            return CommonTools.Cast<TaskInfo>(newtask);
        }

        /// <summary>
        /// Название основного списка
        /// </summary>
        protected override string ListName => "INSTRUCTIONS";

        public string TaskName
        {
            get
            {
                // Null is returned both for an unknown attribute and for a null value; any other
                // value is converted with ToString.
                var value = GetAttrbuteValue("Name");
                if (value == null)
                    return null;

                return value.ToString();
            }

            set
            {
                SetAttributeValue("Name", value);
            }
        }

        /// <summary>
        /// Состояние задачи.
        /// </summary>
        public TaskState TaskState
        {
            // The boxed value is unboxed as long before the enum conversion, so a stored value of
            // any other boxed type, or null, throws here.
            get { return (TaskState) (long) Attributes["TASKSTATE"]; }
        }

        #region Вспомогательные ссылки

        /// <summary>
        /// Тип задачи
        /// </summary>
        public IRegularBusinessObject TaskType
        {
            get { return GetReference("TASKTYPE").Cast<IRegularBusinessObject>(true); }
            set { SetReference("TASKTYPE", value); }
        }

        #endregion

        #region Коллекции вспомогательных данных

        #region Исполнители

        #region Public members

        /// <summary>
        /// Список исполнителей задачи
        /// </summary>
        public IEnumerable<IRuntimeTaskExecutor> Executors
        {
            get
            {
                // Cast is lazy: an element of another type throws only when the sequence is
                // enumerated.
                return ExecutorsModifyable.Cast<IRuntimeTaskExecutor>();
            }
        }

        /// <summary>
        /// Returns the same sequence as Executors; IEnumerable covariance lets IRuntimeTaskExecutor
        /// items pass as ITaskExecutor.
        /// </summary>
        IEnumerable<ITaskExecutor> ITask.Executors
        {
            get
            {
                return Executors;
            }
        }

        #endregion

        #region Internal members

        internal IModifiableRuntimeObjectList ExecutorsModifyable
        {
            get
            {
                return (IModifiableRuntimeObjectList)this["EXECUTORS"];
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Список инструкций контента
        /// </summary>
        public IModifiableRuntimeObjectList Instructions
        {
            get { return CommonUtils.Cast<IModifiableRuntimeObjectList>(this["INSTRUCTIONS"]); }
        }

        /// <summary>
        /// Отчеты о выполнении контента
        /// </summary>
        public IModifiableRuntimeObjectList Versions
        {
            get { return (IModifiableRuntimeObjectList) this["VERSIONS"]; }
        }
        #endregion

        /// <summary>
        /// Установка значения атрибута задачи
        /// </summary>
        /// <param name="attrName"></param>
        /// <param name="value"></param>
        public void SetAttributeValue(string attrName, object value)
        {
            // Unknown attribute names are ignored silently, and null is stored as DBNull.Value.
            if (Attributes.Contains(attrName))
                Attributes[attrName] = value ?? DBNull.Value;
        }

        /// <summary>
        /// Получение значения атрибута задачи
        /// </summary>
        /// <param name="attrName"></param>
        /// <returns></returns>
        public object GetAttrbuteValue(string attrName)
        {
            // An attribute name this row does not have yields null instead of throwing.
            if (Attributes.Contains(attrName))
                return Attributes[attrName];

            return null;
        }

        /// <summary>
        /// Флаг, показывающий, является ли пользователь просмотрщиком задачи
        /// </summary>
        public override bool IsUserAViewer
        {
            get { return base.IsUserAViewer; }
            set
            {
                // Setting the current value again does nothing, so no server call and no container
                // refresh take place.
                if (value == IsUserAViewer) return;
                var oldState = State;
                // The server call and the base update run while the state is Replicated. The
                // finally block restores the previous state even if AddViewer or RemoveViewer
                // throws.
                State = ObjectState.Replicated;
                try
                {
                    if (value)
                        DataSource.AddViewer(UID);
                    else
                        DataSource.RemoveViewer(UID);

                    base.IsUserAViewer = value;
                }
                finally
                {
                    State = oldState;
                }
                // The container entry is refreshed only after the state has been restored, and it
                // is skipped if an exception escapes above.
                RefreshTaskInContainer();
            }
        }

        /// <summary>
        /// Подчистка и обновление задачи в контейнере
        /// </summary>
        public void RefreshTaskInContainer()
        {
            // Updates this task's entry in its container by UID, passing false as the second
            // argument.
            UpdateContainerData(UID, false);
        }

        /// <summary>
        /// Дата активации
        /// </summary>
        public DateTime? ActivateDate
        {
            get
            {
                var activeDate = Attributes["ActivateDate"];
                // A null attribute maps to a null date; any other value is converted to DateTime.
                return activeDate == null ? (DateTime?) null : activeDate.ConvertTo<DateTime>();
            }
        }

        /// <summary>
        /// Активатор
        /// </summary>
        public IRegularBusinessObject Activator
        {
            get { return GetReference("ACTIVATOR").Cast<IRegularBusinessObject>(true); }
        }

        /// <summary>
        /// Процент выполнения
        /// </summary>
        public int CompletionPercentage
        {
            get { return Attributes.GetInt("ExecPercent"); }
            // The percentage is stored as given; no range check is made here.
            set { Attributes["ExecPercent"] = value; }
        }

        /// <summary>
        /// Дата Создания
        /// </summary>
        public DateTime? CreateDate
        {
            get
            {
                var createDate = Attributes["CreateTaskDateTime"];
                return createDate == null ? (DateTime?) null : createDate.ConvertTo<DateTime>();
            }
        }

        /// <summary>
        /// Создатель
        /// </summary>
        public IRegularBusinessObject Creator
        {
            get { return GetReference("CreatorRef").Cast<IRegularBusinessObject>(true); }
        }


        /// <summary>
        /// Дата начала работ
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                var startDate = Attributes["StartDateTime"]; 
                return startDate == null ? (DateTime?) null : startDate.ConvertTo<DateTime>();
            }
        }

        #region Инициатор/контролер/письмо

        /// <summary>
        /// Контролер
        /// </summary>
        public IRegularBusinessObject ExecutionAuditor
        {
            get { return GetReference("EXECAUDITOR").Cast<IRegularBusinessObject>(true); }
            set { SetReference("EXECAUDITOR", value); }
        }

        /// <summary>
        /// Инициатор
        /// </summary>
        public IRegularBusinessObject Initiator
        {
            get { return GetReference("INITIATOR").Cast<IRegularBusinessObject>(true); }
        }

        /// <summary>
        /// Основной документ
        /// </summary>
        public IDocument MainDocument
        {
            get
            {
                var refObj = GetReference("ERCID");
                return refObj.Cast<IDocument>(true);
            }
            set
            {
                // The main document may be replaced only while the object is New or the task is in
                // Project state. Otherwise OperationDeniedException is thrown, reporting both
                // states.
                if (State == ObjectState.New || TaskState == TaskState.Project)
                    SetReference("ERCID", value);
                else
                {
                    throw new OperationDeniedException(log,
                        "Основной документ можно менять только для новых задач или проектов. object state={0}, task state={1}",
                        State, TaskState);
                }
            }
        }

        #endregion

        public override void SaveObject()
        {
            // Saving is delegated entirely to BatchSave.
            this.BatchSave();
        }

        protected override DataRow CreateObjectRow(string listName, CompoundKey key, IEntity entity)
        {
            // Only rows created for DOCUMENTSHEAFS get extra handling: their TASK column is set to
            // this task's ID. Rows for other lists are returned exactly as the base creates them.
            var res = base.CreateObjectRow(listName, key, entity);
            if (listName == "DOCUMENTSHEAFS")
            {
                // apparently dataset relation is not enough for proper modification 
                res.Set(TaskEntityName, ID);
            }
            return res;
        }

        internal static IIdentifiableBusinessObject GetTaskState(TaskState taskState)
        {
            // The TASKSTATES vocabulary is switched to the referenced-properties mode, and the
            // entry whose key equals the enum's integer value is returned as
            // IIdentifiableBusinessObject.
            var list = BaseConstants.ObjectManagerInstance.Vocabularies["TASKSTATES"];
            list.EnsureMode(GroupAttributes.ReferencedObjectProperties);
            return list[(CompoundKey) (int) taskState].CastDown<IIdentifiableBusinessObject, IBusinessObject>();
        }

        private string GetObjectTypeName(int objectId)
        {
            return DataSource.GetObjectTypeName(objectId);
        }

        /// <summary>
        /// Returns true only if the named attributes were reloaded and merged. Reloading is refused
        /// in New and ReplicatedAndModified states, in any unlisted state, and when any requested
        /// attribute has local edits.
        /// </summary>
        internal bool RefreshWorkflowData(params string[] attrNames)
        {
            const string info = "RefreshWorkflowData. ";
            switch (State)
            {
                case ObjectState.Original:
                case ObjectState.Changed:
                case ObjectState.Deleted:
                case ObjectState.Replicated:
                    break;
                case ObjectState.New:
                case ObjectState.ReplicatedAndModified:
                    log.InfoFormat(info + "Rejected due to state {0}", State);
                    return false;
                default:
                    log.InfoFormat(info + "Rejected due to unexpected state {0}", State);
                    return false;
            }
            // The comparison ignores case, so a request for "Name" is refused when "NAME" is among
            // the modified attributes.
            var @set = new HashSet<string>(Attributes.GetModifiedAttributes(), StringComparer.OrdinalIgnoreCase);

            // The first requested attribute that has local changes blocks the whole reload, so
            // local edits are never overwritten by server values.
            var firstModified = attrNames.FirstOrDefault(@set.Contains);

            if (firstModified != null)
            {
                log.InfoFormat(info + "Rejected as modified {0}", firstModified);
                return false;
            }

            // The query is limited to this task's single model key, so at most this row's data is
            // expected back.
            var singleIdConstraint = AttributeConstraint.Equal(Entity.SingleModelKey, ID);

            var reloaded = DataSource.GetObjectsList(EntityName, -1, -1, GroupAttributes.SingleAttributeListNoAccess, attrNames,
                                                     ConstraintSaver.ConstraintSave(singleIdConstraint), null);

            // No table, or an empty first table, is treated as a failed reload and leaves local
            // data untouched.
            if (reloaded.Tables.Count == 0 || reloaded.Tables[0].Rows.Count == 0)
            {
                log.InfoFormat(info + "No data received from server. Task id={0}", ID);
                return false;
            }

            var fromNet = reloaded.Tables[0].Rows[0];

            var localTable = Data.Tables[0];

            // Columns from the server table are merged into the local table first, so the row
            // update below has matching columns.
            DataMergeHelper.MergeColumns(fromNet.Table, localTable);

            // The local row keyed by this ID is updated from the server row; both callbacks are
            // empty, so nothing extra runs around the update.
            DataMergeHelper.SmartUpdateTable(localTable, fromNet, (CompoundKey) ID, false, () => { }, () => { });

            // For an Original object, accepting changes keeps the merged values from marking the
            // row as modified. In Changed state the pending changes are kept as they are.
            if (State == ObjectState.Original)
                localTable.AcceptChanges();

            log.InfoFormat(info + "Sucessfully. Task id={0}, ", ID);
                        
            return true;
        }

        public static char[] GetNameRestrictedChars()
        {
            // These are the characters Windows forbids in file names; the IRuntimeTask name setter
            // rejects any of them.
            return new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
        }


        public int GetCommentMaxLength()
        {
            // The limit comes from the repository's Comment attribute of TASK. If that attribute
            // is missing, the length is unlimited; a reported length is returned unchanged.
            var administrationConstraintAttribute = SessionContext.CurrentContext.RepositoryManager.GetAttribute(TaskEntityName, "Comment");
            if (administrationConstraintAttribute != null) return administrationConstraintAttribute.Length;
            return int.MaxValue;
        }

        public string Comment
        {
            get
            {
                return Attributes.GetString("Comment");
            }

            set
            {
                Attributes["Comment"] = value;
            }
        }

        public int GetNameMaxLength()
        {
            var rm = SessionContext.CurrentContext.RepositoryManager;
            // A Name length of zero or less is treated as unlimited, so int.MaxValue is returned.
            var entity = rm.CurrentRepository.GetEntity(TaskEntityName);
            var attr = entity.GetAttribute("Name");
            var length = attr.Length;
            if (length <= 0)
                length = int.MaxValue;
            return length;
        }

        char[] IRuntimeTask.GetNameRestrictedChars()
        {
            return GetNameRestrictedChars();
        }

        public bool IsNameEditable()
        {
            // Names can be changed only while the task is in Project state.
            return TaskState == TaskState.Project;
        }

        string IRuntimeTask.Name
        {
            get
            {
                return TaskName;
            }

            set
            {
                // Checks run in order: task state first, then, for non-null values only, length
                // and characters. Null therefore skips both content checks.
                if (!IsNameEditable())
                    throw new LoggedArgumentException(log, "Текущее состояние задачи запрещает редактирование её названия.");
                    

                if (value != null)
                {
                    var length = GetNameMaxLength();
                    // The check uses >=, so a name exactly at the limit is refused: with a limit
                    // of 100, 99 characters pass and 100 are rejected.
                    if (value.Length >= length)
                        throw new LoggedArgumentException(log,
                            "Длина названия задачи не может превышать {0} символов. Длина названия составляет {1} символов.",
                            length, value.Length);
                    var restrictedChars = GetNameRestrictedChars();
                    // Any single restricted character rejects the name, and the error message
                    // lists the whole set.
                    if (value.Any(c => restrictedChars.Contains(c)))
                    {
                        throw new LoggedArgumentException(log,
                             "Название задачи не может включать в себя следующие символы: {0}.", string.Concat(restrictedChars));
                    }
                }
                TaskName = value;
            }
        }

        public IRuntimeTaskType Type
        {
            // Reads the same TASKTYPE reference as TaskType, but typed as IRuntimeTaskType.
            get { return GetReference("TASKTYPE").Cast<IRuntimeTaskType>(true); }
        }

        public DateTime? GetDateActivatedAt()
        {
            return ActivateDate;
        }

        public string GetActivatedByAsString()
        {
            // The name attributes are read only after the referenced-properties mode is ensured;
            // the other ...Name readers below do the same.
            EnsureMode(GroupAttributes.ReferencedObjectProperties);
            return Attributes.GetString("ActivatorName");
        }

        public DateTime? GetDateEditedAt()
        {
            var activeDate = Attributes["TaskEditDateTime"];
            return activeDate == null ? (DateTime?)null : activeDate.ConvertTo<DateTime>();
        }

        public string GetEditedByAsString()
        {
            EnsureMode(GroupAttributes.ReferencedObjectProperties);
            return Attributes.GetString("TaskEditorName");
        }

        public DateTime? GetDateCreatedAt()
        {
            return CreateDate;
        }

        public string GetCreatedByAsString()
        {
            EnsureMode(GroupAttributes.ReferencedObjectProperties);
            return Attributes.GetString("CreatorName");
        }

        public int GetDocumentsCount()
        {
            // Attached sheafs plus one when a main document is set: two sheafs and a main document
            // give 3.
            int result = DocumentSheafs.Count + (MainDocument == null ? 0 : 1);
            return result;
        }

        public int GetInstructionsCount()
        {
            // Counts only the entries in the INSTRUCTIONS child list.
            return this.Instructions.Count;
        }

        public string GetStateAsString()
        {
            return Attributes.GetString("TaskStateName");
        }

        public DateTime? GetDateTakenOffAt()
        {
            var value = Attributes["TakeOffDateTime"];
            // A null attribute maps to a null date, as with the other date readers.
            return value == null ? (DateTime?)null : value.ConvertTo<DateTime>();
        }

        public string GetTakenOffByAsString()
        {
            EnsureMode(GroupAttributes.ReferencedObjectProperties);
            return Attributes.GetString("TakeOffUserName");
        }

        public int GetVersionsCount()
        {
            // Counts the entries in the VERSIONS child list.
            return Versions.Count;
        }
    }
}
