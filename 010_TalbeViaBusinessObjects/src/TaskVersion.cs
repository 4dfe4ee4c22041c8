/*
 * Represents a TASKVERSION row that belongs to a task through its TASK reference. The Task
 * property reads and writes that reference, and both container overrides use it to return the
 * owning task's Versions list. They return null when no task is set.
 */
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;

using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;

namespace TalbeVia.BusinessObjects
{
  /// <summary>
  /// Версия задачи
  /// </summary>
  [PublicInterface(typeof (IRuntimeTaskVersion))]
  [EntityName(TaskEntityName)]
  public class TaskVersion : ViewableObject, INewArchitecture, IRuntimeTaskVersion
  {
    private const string TaskEntityName = "TASKVERSION";

    #region Конструкторы
    /// <summary>
    /// Конструктор, принимающий строку данных
    /// </summary>
    /// <param name="objectData">данные о создаваемом объекте</param>
    public TaskVersion(DataRow objectData)
      : base(objectData)
    {
    }
    #endregion

    #region Реализация интерфейса
    /// <summary>
    /// Ссылка на задачу
    /// </summary>
    public IRuntimeTask Task
    {
      get
      {
        IIdentifiableBusinessObject reference = GetReference("TASK");
        return reference.Cast<IRuntimeTask>(true);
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
      get { return Task == null ? null : Task.Versions; }
    }

    protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
    {
      log.Debug("Метод GetContainerList");
      // Only this object's own entity type gets the container; any other entity name, compared as
      // an ordinal case-sensitive string, gets null.
      if (entityName != ObjectType)
        return null;
      return Task == null ? null : Task.Versions;
    }
    #endregion

    private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
  }

}
