/*
 * Holds a checked description of one action: the main action name, the target server entity and
 * the object key. For a nested action it also holds the parent action, the child and the
 * sub-action name. The constructor runs every check before assigning anything. The object key can
 * be replaced later from its string form.
 */
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.Processing
{
  public class ActionInfo
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Creates a top-level action; the parent, child and sub-action name are passed as null, so
    /// they are not checked.
    /// </summary>
    public ActionInfo(string mainActionName, IServerEntity entity, CompoundKey objectID)
      : this(mainActionName, entity, objectID, null, null, null)
    {
    }

    public ActionInfo(string mainActionName, IServerEntity entity, CompoundKey objectID, ActionInfo parentAction, IChild child, string subActionName)
    {
      log.Debug("Конструктор ActionInfo, вход");

      if (string.IsNullOrEmpty(mainActionName))
      {
        log.Error("Невозможно создать ActionInfo с пустыми данными");
        throw new ProcessingException("MainAction == null. Невозможно создать ActionInfo с пустыми данными", log);
      }
      if (entity == null)
      {
        log.Error("Невозможно создать ActionInfo с пустыми данными");
        throw new ProcessingException("Entity == null. Невозможно создать ActionInfo с пустыми данными", log);
      }
      // The child and sub-action name are required only when a parent is given; without a parent
      // they are stored as passed.
      if (parentAction != null)
      {
        if (child == null)
        {
          log.Error("Невозможно создать ActionInfo с пустыми данными");
          throw new ProcessingException("Child == null. Невозможно создать ActionInfo с пустыми данными", log);
        }
        if (string.IsNullOrEmpty(subActionName))
        {
          log.Error("Невозможно создать ActionInfo с пустыми данными");
          throw new ProcessingException("subActionName == null. Невозможно создать ActionInfo с пустыми данными", log);
        }
      }

      MainActionName = mainActionName;
      Entity = entity;
      // The object key is not checked and is stored as given.
      ObjectID = objectID;
      ParentAction = parentAction;
      SubActionName = subActionName;
      Child = child;

      log.Debug("Конструктор ActionInfo, выход");
    }

    public IChild Child { get; private set; }

    public IServerEntity Entity { get; private set; }

    public string MainActionName { get; private set; }

    public CompoundKey ObjectID { get; private set; }

    public ActionInfo ParentAction { get; private set; }

    public string SubActionName { get; private set; }

    /// <summary>
    /// Replaces the key after construction by parsing its string form; this is the only setter
    /// callable from outside the class.
    /// </summary>
    public void SetObjectID(string value)
    {
      ObjectID = CompoundKey.Parse(value);
    }
  }
}
