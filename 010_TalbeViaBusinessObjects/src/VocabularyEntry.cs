/*
 * Wraps a row of a vocabulary list as a long-living business object. Each constructor first
 * resolves the owning modifiable list, from the row itself or by list name, then caches the entity
 * name, caption and version permission from that list before calling Initialize.
 * EnsureContainerList registers the vocabulary's parent lists as extra containers once per
 * instance, and saving flags the related group link lists for reload. Rights checks, the
 * display-name lookup and partner write-off go through the shared VocabulariesLists instance and
 * the BusinessObject data source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using log4net;
using Talbevia.Client.CommonTypes.Plugins;


namespace TalbeVia.BusinessObjects
{
  [EntityName("OPENVOCABULARY")]
  [EntityName("TYPERESOLUTION")]
  public class VocabularyEntry : ObjectListSupplierEx, IVocabularyEntry
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly string _entityName;
    private readonly string _caption;
    private readonly bool _allowVersion;
    private readonly IModifiableRuntimeObjectList _containerList;
    private bool _extraContainersSet;

    // Данный объект может быть затребован один раз, а после длительного перерыва - опять используется. Должен быть сохранен через объектный менеджер.
    static readonly TimeSpan _minimalLiveTime = AppSettingsHelper.GetAppSettingsTimeSpan("VocabularyMinLifeTime", TimeSpan.FromHours(4));
    DateTime _utcExpired = DateTime.UtcNow + _minimalLiveTime;

    /// <summary>
    /// The order matters: _containerList must be set before CheckAllowVersion, which reads its
    /// ItemEntity, and Initialize runs only after all cached fields are filled.
    /// </summary>
    public VocabularyEntry(DataRow objectData) : base(objectData, false)
    {
      _containerList = GetContainerList(objectData);
      if (_containerList == null)
      {
        throw new VocabularyException("Объект содержится в неизвестном контейнере.", log);
      }
      _entityName = _containerList.ItemEntity.Name;
      _caption = _containerList.ItemEntity.Caption;
      _allowVersion = CheckAllowVersion();

      Initialize();
    }

    public VocabularyEntry(long id, string list) : base(id, false)
    {
      // If the list under this name is not an IModifiableRuntimeObjectList, the as-cast gives null
      // and the constructor throws.
      _containerList = VocabulariesLists.Instance[list] as IModifiableRuntimeObjectList;
      if (_containerList == null)
        throw new VocabularyException("Объект содержится в неизвестном контейнере.", log);
      _entityName = _containerList.ItemEntity.Name;
      _caption = _containerList.ItemEntity.Caption;
      _allowVersion = CheckAllowVersion();
      Initialize();
    }

    /// <summary>
    /// Runs after the base save so the link lists are flagged only once the object has been
    /// written.
    /// </summary>
    protected override void OnObjectSaved()
    {
      base.OnObjectSaved();

      // BUG#62407.
      MarkLinksListsToReload();
    }

    public override string EntityName
    {
      get { return _entityName; }
    }

    public override IModifiableRuntimeObjectList ContainerList
    {
      get { return _containerList; }
    }

    /// <summary>
    /// Returns true once parents have been added. When no vocabulary container is found, it returns
    /// canAddObject and leaves the flag unset, so a later call tries again.
    /// </summary>
    protected override bool EnsureContainerList(int containersCount, bool canAddObject)
    {
      if (_extraContainersSet)
      {
        log.DebugFormat("EnsureContainerList. already filled: count={0}, this={1}", containersCount, this);
        return true;
      }

      var vocList = CommonTools.Cast<IVocabularyListEx>(BusinessObject.VocabulariesList);

      IChild container;
      if (ContainerList == null)
        container = vocList.GetVocabularyByEntity(Entity);
      else
        container = vocList.Entity.GetChild(ContainerList.Name);

      if (container == null)
      {
        log.WarnFormat("EnsureContainerList. Vocabulary is not detected for {0}", this);
        return canAddObject;
      }

      // Set before the parent lists are read, so an entry whose vocabulary has no parent lists
      // also counts as done.
      _extraContainersSet = true;

      var parentLists = vocList.GetVocabularyParentLists(container);
      if (parentLists == null)
      {
        log.DebugFormat("EnsureContainerList. No extra childs for this={0}", this);
        return true;
      }

      foreach (var parentList in parentLists)
      {
        AddContainer(BusinessObject.VocabulariesList, parentList);
        log.DebugFormat("EnsureContainerList. Add container {0} for this={1}", parentList, this);
      }
      return true;
    }

    /// <summary>
    /// Tries, in order: the container lookup by row, the table name as a list name, the table name
    /// as an entity name (taking the first list), the row's EntityName column through the
    /// repository, and finally, for versioned types with a non-actual row, the container of the
    /// object loaded by ObjID. It may return null, which the constructor turns into an exception.
    /// </summary>
    private IModifiableRuntimeObjectList GetContainerList(DataRow objectData)
    {
      // Кэшированнгый (статический) список объектов в данном случае презумирует производительность. При этом, сложность нижеприведенной логики немного затрудняет его использование.
      IVocabularyListEx vocList = VocabulariesLists.Instance;

      var tableList = vocList.GetContainerList(objectData) as IModifiableRuntimeObjectList;
      if (tableList != null)
        return tableList;

      if (!String.IsNullOrWhiteSpace(objectData.Table.TableName)) //установлена ранее анализом таблицы
      {
        tableList = vocList[objectData.Table.TableName] as IModifiableRuntimeObjectList;
        if (tableList != null)
          return tableList;
        var lists = vocList.GetVocabulriesNamesByEntityNames(new[] { objectData.Table.TableName.ToUpper() });//NOTE: Для организаций доступно 2 имени. 
        if (lists.Count > 0)
          tableList = vocList[lists[0]] as IModifiableRuntimeObjectList; //Будем исходить из 1-го - наиболее типичного.
      }

      if (tableList != null)
        return tableList;

      // Without a non-empty EntityName column there is no further way to identify the list.
      if (objectData.Table.Columns.Contains("EntityName") == false ||
        objectData["EntityName"].ToString().Length == 0)
      {
        throw new VocabularyException("Объект содержится в неизвестном контейнере.", log);
      }

      IEntity entity = BusinessObject.Context.RepositoryManager.GetEntity(objectData["EntityName"].ToString());
      if (entity == null)
      {
        throw new VocabularyException("Невозможно определить Entity.", log);
      }

      IChild container = vocList.GetVocabularyByEntity(entity);
      if (container != null)
      {
        // Unlike the as-casts above, this direct cast throws if the list is not modifiable.
        tableList = (IModifiableRuntimeObjectList)vocList[container.Name];
        if (tableList != null)
          return tableList;
      }

      var objectTypes = BusinessObject.VocabulariesList["OBJECTTYPES"];
      // First() throws when OBJECTTYPES has no row whose Name equals the entity type.
      bool versionAllow = objectTypes.Where().Eq("Name", entity.Type).Members("VersionAllow").First().GetString("VersionAllow").ConvertToBool();
      if (versionAllow)
      {
        var actual = objectData["Actual"].ConvertTo<bool>();
        // Only non-actual rows are resolved through the object manager: it finds the entity child
        // named like the table and takes the container of the object with this ObjID.
        if (!actual)
        {
          var objID = objectData["ObjID"].GetGuid();
          var newChild = entity.AllChilds.FirstOrDefault(c => c.Name == objectData.Table.TableName);
          if (newChild != null)
          {
            var so = BusinessObject.ObjectManagerInstance.GetBusinessObject(objID, newChild.Entity.Name) as IStorable;
            if (so != null)
            {
              tableList = so.ContainerList as IModifiableRuntimeObjectList;
            }
          }
        }
      }
      return tableList;
    }

    public bool AllowVersion
    {
      get
      {
        return _allowVersion;
      }
    }
    /// <summary>
    /// Looks up the container's type in OBJECTTYPES, where VersionAllow "+" means versions are
    /// allowed. When no type row matches, it falls back to the first row of the container's own
    /// content if that content has a VersionAllow column. An empty container gives false.
    /// </summary>
    private bool CheckAllowVersion()
    {
      bool AllowVersion = false;
      IObjectList contList = VocabulariesLists.Instance["OBJECTTYPES"];
      DataRow[] Rows = contList._GetContent().Select("Name= '" + _containerList.ItemEntity.Type.ToString() + "'");
      if (Rows.Length != 0)
      {
        AllowVersion = Rows[0]["VersionAllow"].ToString() == "+";
      }
      else
      {
        // Но иногда имя типа не совпадает - проверяем что в списке есть такая колонка (1 скобка)
        if (_containerList._GetContent().Columns.Contains("VersionAllow"))
          if (_containerList._GetContent().Rows.Count != 0)
            AllowVersion = _containerList._GetContent().Rows[0]["VersionAllow"].ToString() == "+";
      }
      return AllowVersion;
    }

    public string Caption
    {
      get
      {
        return _caption;
      }
    }

    /// <summary>
    /// Marked long-living so the object is kept rather than dropped between uses.
    /// </summary>
    public override bool IsLongLiving
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Close, Edit and New map to fixed right names; any other action returns false without asking
    /// the data source.
    /// </summary>
    public bool CanExecuteOperation(VocabularyActions operationName)
    {
      switch (operationName)
      {
        case VocabularyActions.Close:
          return CanExecuteOperation("CLOSEPARTNER");

        case VocabularyActions.Edit:
          return CanExecuteOperation("FIXPARTNERVOC");

        case VocabularyActions.New:
          return CanExecuteOperation("NEWPARTNERVOC");
      }
      return false;
    }

    private bool CanExecuteOperation(string operation)
    {
      // The right is checked against this object's ModelKey and entity name.
      return BusinessObject.DataSource.CheckActionRights(operation, ModelKey, EntityName);
    }

    // Проверяет наличие права на действие в клиенте по иркинсстанному объекту в VocabularyForm - В каждой форме для типов свои действия.
    public bool HasActionRightClient(string actionName)
    {
      return VocabulariesLists.HasRightOnList(EntityName, actionName);
    }

    // 61970 На форме набора высвечивается для справочников ошибочное техническое имя вместо сопровождающего текста.
    public string GetDisplayName()
    {
      // Returns an empty string when no VOCABULARYTREE entry matches.
      string displayName = string.Empty;
      string containerName = string.Empty;
      // Правильное отображение имени группы, которое является в справочнике ключевым полем - название группы.
      // Ключом является в остальных случаях - заголовок-примечание.
      if (EntityName == "DEPARTMENT")
        containerName = "SENDINGDEPSGROUPSDEP";
      else
        containerName = _containerList.Name;

      IObjectList _links = VocabulariesLists.Instance["VOCABULARYTREE"];
      // Every entry is scanned without breaking, so if several share the name, the last one's
      // Caption wins.
      foreach (var entry in _links)
      {
        if (entry.Attributes.GetString("Name") == containerName)
        {
          displayName = entry.Attributes.GetString("Caption");
        }
      }
      return displayName;
    }

    public override string ToString()
    {
      // Gives text such as "DEPARTMENT/42", which is what the log messages in this class print for
      // "this".
      return string.Format("{0}/{1}", EntityName, ID);
    }

    public virtual void ChangeObjectTypeTo(string newObjectTypeName)
    {
    }

    /// <summary>
    /// Collects each duplicate's ModelKey as a long, so keys 5 and 7 give {5, 7}, and passes them
    /// with this entry's ID to the data source. It then reloads the container so the written-off
    /// rows leave the cached list. A null or empty collection only logs and returns.
    /// </summary>
    public void WriteOffPartner(ICollection<IBusinessObject> doubles)
    {
      if (doubles == null || doubles.Count == 0)
      {
        log.Debug("WriteOffPartner Передан пустой массив.");
        return;
      }
      long[] idsDublicates = new long[doubles.Count];
      int i = 0;
      foreach (var iUserPartner in doubles)
      {
        idsDublicates[i++] = (long) iUserPartner.ModelKey;
      }
      BusinessObject.Context.DataSource.WriteOffPartner(idsDublicates, ID);
      // Перезагружаем список справочника.
      ContainerList.LoadGeneric(GroupAttributes.Current);
    }

    // После записи BUG#62407 получаем дальнейшие сбои списков партнеров в группах. Принудительно сбросим списки для того, чтобы после записи содержимое списков стало актуальным - перезагружалось из БД.
    private void MarkLinksListsToReload()
    {
      // Each of the four group entity names flags exactly one link list as NeedsReload and
      // returns; any other entity leaves every list untouched.
      IObjectList linkList;
      if (EntityName == "SENDINGUSERSGROUP")
      {
        linkList = BusinessObject.VocabulariesList["SENDINGUSERSGROUPUSER"];
        linkList.NeedsReload = true;
        return;
      }
      if (EntityName == "SENDINGPARTNERGROUP")
      {
        linkList = BusinessObject.VocabulariesList["SENDINGPARTNERGROUPPARTNERS"];
        linkList.NeedsReload = true;
        return;
      }
      if (EntityName == "SENDINGORGANIZATIONSGROUP")
      {
        linkList = BusinessObject.VocabulariesList["SENDINGORGGROUPORGPRIVATE"];
        linkList.NeedsReload = true;
        return;
      }
      if (EntityName == "SENDINGDEPARTMENTSGROUP")
      {
        linkList = BusinessObject.VocabulariesList["SENDINGDEPSGROUPSDEP"];
        linkList.NeedsReload = true;
        return;
      }
    }
  }
}
