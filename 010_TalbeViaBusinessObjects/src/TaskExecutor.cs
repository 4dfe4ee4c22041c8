/*
 * Represents one executor row of the TASKEXECUTOR entity, which links a task to an executor
 * business object found in the vocabularies. Create builds a new row inside the task's
 * ExecutorsModifyable list and fills ExecutorID, OrdNum and Deleted. It then resolves the
 * executor, loading the task's executor vocabularies once if the first lookup fails, and sets the
 * EXECUTOR and TASK references. The container overrides route the object back to the owning task's
 * executor list, so Task must be set and must be a TaskInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;
using log4net;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Repository;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;



namespace TalbeVia.BusinessObjects
{

  [EntityName(TaskExecutorEntityName)]
  /// <summary>
  /// Задача выполнения по плану
  /// </summary>
  public class TaskExecutor : StorableObject, IRuntimeTaskExecutor
  {
    private const string TaskExecutorEntityName = "TASKEXECUTOR";


    #region Конструкторы
    /// <summary>
    /// Конструктор, принимающий строку данных
    /// </summary>
    /// <param name="objectData">данные о создаваемом объекте</param>
    public TaskExecutor(DataRow objectData)
      : base(objectData)
    {
      log.Debug("Конструктор, принимающий строку данных");
    }

    /// <summary>
    /// Статический метод создания исполнителя задачи
    /// </summary>
    /// <param name="task">Исполняемая задача</param>
    /// <param name="executorID">ID исполнителя</param>
    /// <param name="ordinal">Порядковый номер</param>
    /// <returns></returns>
    public static TaskExecutor Create(TaskInfo task, long executorID, int ordinal)
    {
      // The entity is resolved by the same TASKEXECUTOR name the class is registered under. The
      // new object is created inside the task's executor list, so that task owns it from the
      // start.
      IEntity entity = SessionContext.CurrentContext.RepositoryManager.GetEntity(TaskExecutorEntityName);

      // создаем исполнителя задачи
      TaskExecutor result = (TaskExecutor)task.ExecutorsModifyable.CreateNewObject(entity);

      // выставляем его атрибуты
      result.Attributes["ExecutorID"] = executorID;
      result.Attributes["OrdNum"] = ordinal;
      result.Attributes["Deleted"] = '-';

      // вычисляем конкретный тип объекта, который будет исполнителем
      IVocabularyList atsList = ObjectManagerInstance.Vocabularies;
      // The executor is looked up by its ID across the loaded vocabularies; a null result is
      // treated as not yet loaded.
      IRegularBusinessObject executorSuper = CommonTools.CastDown<IRegularBusinessObject, IBusinessObject>(atsList[executorID], true);
      
      // если справочник не загружен попытаемся его загрузить
      if (executorSuper == null)
      {
        // Only the vocabularies named for the task's executor entities are loaded, each in
        // SA_NOT_GROUPED mode, and the lookup is then tried once more.
        List<string> executorVcbNames = atsList.GetVocabulriesNamesByEntityNames(task.ExecuterVocabulariesNames()).ToList();
        foreach (string atsvcbName in executorVcbNames)
          ((ILoadable)((IObjectListContainer)atsList)[atsvcbName]).EnsureMode(TalbeVia.CommonTypes.ServerTypes.GroupAttributes.SA_NOT_GROUPED);

        executorSuper = CommonTools.CastDown<IRegularBusinessObject, IBusinessObject>(atsList[executorID], true);
      }

      //устанавливаем ссылку
      if (executorSuper != null)
        result.SetReference("EXECUTOR", executorSuper);

      // If the executor is still not found, the object keeps its ExecutorID attribute but gets no
      // EXECUTOR reference; the TASK reference is set in every case.
      result.SetReference("TASK", task);

      // возвращаем результат
      return result;
    }



    #endregion
    
    #region Реализация интерфейса
    /// <summary>
    /// Полссылка на исполнителя
    /// </summary>
    public IBusinessObject Executor
    {
      get
      {
        return GetReference("EXECUTOR");
      }
    }

    /// <summary>
    /// Идентификатор исполнителя
    /// </summary>
    public long ExecutorID
    {
      get { return Attributes["ExecutorID"].ConvertTo<long>(); }
    }
    /// <summary>
    /// Имя исполнителя
    /// </summary>
    public string ExecutorName
    {
      get { return Attributes.GetString("ExecutorName"); }
    }
    /// <summary>
    /// Идентификатор исполнителя
    /// </summary>
    public long ID
    {
      // ID and UID are both derived from ExecutorID, so every row for the same executor reports
      // the same ID and UID.
      get { return ExecutorID; }
    }
    /// <summary>
    /// Порядковый номер исполнителя
    /// </summary>
    public int Ordinal
    {
      get { return Attributes.GetInt("OrdNum"); }
      set { Attributes["OrdNum"] = value; }
    }
    /// <summary>
    /// UID документа
    /// </summary>
    public Guid UID
    {
      get
      {
        return GuidHelper.GetGuid(ID);
      }
    }

    /// <summary>
    /// Ссылка на задачу
    /// </summary>
    public TalbeVia.BusinessObjects.Interfaces.ITask Task
    {
      get
      {
        IIdentifiableBusinessObject reference = GetReference("TASK");
        return reference.Cast<ITask>(true);
      }
      set
      {
        SetReference("TASK", value);
      }
    }


    #endregion

    #region Реализация виртуальных методов базового класса
    public override IModifiableRuntimeObjectList ContainerList
    {
      // The cast requires Task to be a TaskInfo; any other ITask implementation raises
      // InvalidCastException here and in GetContainerList.
      get { return Task == null ? null : ((TaskInfo)Task).ExecutorsModifyable; }
    }
    protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
    {
      log.Debug("Метод GetContainerList");
      if (entityName != ObjectType)
        return null;
      return Task == null ? null : ((TaskInfo)Task).ExecutorsModifyable;
    }

    protected override void ProcessCreatedSupplier(IRegularBusinessObject createdSupplier)
    {
      base.ProcessCreatedSupplier(createdSupplier);
      // After the base handling, the created supplier's ID is stored as a temporary TASK value on
      // this executor.
      SetTempAttribute("TASK", createdSupplier.ID);
    }
    #endregion

    private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
  }

}
