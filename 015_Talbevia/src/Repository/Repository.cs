/*
 * Holds a process-wide slot for the current repository, a parameter description, shared string
 * constants and helpers, and the repository class itself. RepositoryClass keeps three
 * case-insensitive maps: modules by name, entities by name, and one entity per non-empty type
 * string. AddModule fills these maps, and RemoveModule and RemoveEntity trim them and then
 * re-index types. After modules are loaded, UpdateData refreshes parent relations, updates each
 * entity after its parents, then references, aggregation and lockability. Validation errors go
 * through RegisterValidationError, which either throws or logs and marks the object invalid,
 * depending on a static flag that RemoveInvalidEntities switches while it prunes entities that
 * cannot be repaired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Diagnostics;
using System.Data;
using TalbeVia.CommonTypes.Utils;

using log4net;
using log4net.Core;

using TalbeVia.CommonTypes;
using TalbeVia.CommonConstants.System;
using TalbeVia.Common.Interfaces.OperationHandler;
using TalbeVia.Common.Interfaces.CommonConstants.System;
using TalbeVia.Common.Interfaces.CommonConstants.Users;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Repository;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Common.Interfaces.Users.Adapter;
using TalbeVia.Common.Interfaces.Users.Rights;
using TalbeVia.Common.Interfaces.Repository.Commands;
using TalbeVia.Common.Interfaces.SearchServer;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Attributes;
using TalbeVia.CommonConstants.DbSchema;
using TalbeVia.Presentation.Interfaces;
using TalbeVia.Repository.Attributes;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Управляет жизненным циклом репозитория.
    /// Используется для синхронного чтения репозитория из разных источников и для 
    /// замены репозитория в работающей программе.
    /// </summary>
    public static class RepositoryRegistrator
    {
        /// <summary>
        /// Read by both InternalCurrent and the Current getter; only the Current setter assigns it,
        /// so it stays null until a non-empty repository is assigned.
        /// </summary>
        private static IRepository _current;
        private static bool _traceAccess = false;
        private static bool _traceInternalAccess = false;

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are dropped from builds
        /// without DEBUG, so both tracing flags stay false there.
        /// </summary>
        [Conditional("DEBUG")]
        public static void TraceAccess(bool internalAccess)
        {
            _traceAccess = true;
            _traceInternalAccess = internalAccess;
        }

        /// <summary>
        /// Calls to this check, like CheckInternalAccess, are compiled only in DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private static void CheckAccess()
        {
            if (!_traceAccess)
                return;
        }

        [Conditional("DEBUG")]
        private static void CheckInternalAccess()
        {
            if (!_traceInternalAccess)
                return;
        }


        internal static IRepository InternalCurrent
        {
            get { return _current; }
        }

        /// <summary>
        /// The getter is internal and the setter public, so code outside the assembly can replace
        /// the repository but must read it through other means.
        /// </summary>
        public static IRepository Current
        {
            internal get
            {
                return _current;
            }
            // A null value or a repository with zero entities is ignored without error, and the
            // previous repository stays current; e.g. assigning an empty repository leaves
            // _current unchanged.
            set
            {
                // Проверяем, что репозиторий не пустой
                if (value != null && value.Entities.Count > 0)
                    _current = value; 
            }
        }
    }



    /// <summary>
    /// Holds an immutable name, direction, data type and required flag. Being Serializable, it
    /// takes its fields with it, so the runtime object behind _dataType must be serializable too.
    /// </summary>
    [Serializable]
    internal class MethodParameter : IParameter
    {
        private string _name;
        private System.Data.ParameterDirection _direction;
        private IExtendedDataType _dataType;
        private bool _required;
        
        public MethodParameter(string name, System.Data.ParameterDirection direction, IExtendedDataType dataType,
                               bool required)
        {
            _name = name;
            _required = required;
            _dataType = dataType;
            _direction = direction;
        }

        #region IParameter Members
        
        public string Name
        {
            get { return _name; }
        }

        public System.Data.ParameterDirection Direction
        {
            get { return _direction; }
        }

        public IExtendedDataType DataType
        {
            get { return _dataType; }
        }

        public bool Required
        {
            get { return _required; }
        }

        /// <summary>
        /// Returns only the name, so parameters show by name wherever they are rendered as text.
        /// </summary>
        public override string ToString()
        {
            return _name;
        }

        #endregion
    }



    /// <summary>
    /// Константы для использования в классах репозитория и пользователя
    /// и для решения других вспомогательных задач
    /// </summary>
    public class MiscRepositoryConstants
    {
        public const string splitForParents = "%";
        public const string RefAttrPostfix = "$DBID";
        public const string MainModuleName = "MAIN";
        public const string Module = "Module";
        public const string Groups = "Groups";
        public const string XmlExtension = ".xml";
        /// <summary>
        /// RepositoryClass reads this app-settings key once to initialise ignoreValidationError.
        /// </summary>
        public const string RepositoryDebugModeKey = "RepositoryDebugMode";

        public const string NoneGroup = "None";
    }



    /// <summary>
    /// Вспомогательные методы для работы со строками
    /// </summary>
    internal class InternalStringUtils
    {
        /// <summary>
        /// Метод возвращает значение переданной строки или строку по-умолчанию, если переданная строка пуста. 
        /// </summary>
        /// <param name="value">Строка со значением</param>
        /// <param name="defaultValue">Строка по-умолчанию</param>
        /// <returns></returns>
        public static string GetValue(string value, string defaultValue)
        {
            // IsNullOrEmpty does not treat whitespace as empty, so "  " is returned as is rather
            // than replaced by defaultValue.
            if( !string.IsNullOrEmpty(value) ) {
                return value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Проверяет совпадение строк без учета регистра.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool Equal( string x, string y )
        {
            // Null is treated as empty, so Equal(null, "") is true; the comparison is ordinal and
            // culture-independent, unlike EntityNameComparer.
            return ( string.Compare( x ?? string.Empty, y ?? string.Empty, StringComparison.OrdinalIgnoreCase ) == 0 );
        }
    }



    /// <summary>
    /// Представляет хранилище информации о сущностях и операциях в системе.
    /// Предоставляет возможность получить доступ к данным каждой из них и
    /// редактировать содержимое этого хранилища.
    /// </summary>
    public class RepositoryClass : IRepository
    {
        #region Various Constants

        private static readonly log4net.ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Current-culture, case-insensitive comparison shared by the module, entity and type maps,
        /// so "Order" and "ORDER" are the same key and a second Add of either throws
        /// ArgumentException.
        /// </summary>
        internal static readonly StringComparer EntityNameComparer = StringComparer.CurrentCultureIgnoreCase;

        #endregion

        private string _modulesPath;
        /// <summary>
        /// The public side exposes IRepositoryModule values, while code in this class changes the
        /// map through Source, which holds RepositoryModule instances.
        /// </summary>
        private readonly ReadOnlyDictionaryCast<string, IRepositoryModule, RepositoryModule> modules =
            new ReadOnlyDictionaryCast<string, IRepositoryModule, RepositoryModule>(new Dictionary<string, RepositoryModule>(EntityNameComparer));
        private readonly ReadOnlyDictionaryCast<string, IEntity, Entity> entities =
            new ReadOnlyDictionaryCast<string, IEntity, Entity>(new Dictionary<string, Entity>(EntityNameComparer));
        /// <summary>
        /// Maps an entity's Type string to a single entity; when several entities share a type,
        /// only the first one indexed is kept.
        /// </summary>
        private readonly ReadOnlyDictionaryCast<string, IEntity, Entity> entitiesType =
            new ReadOnlyDictionaryCast<string, IEntity, Entity>(new Dictionary<string, Entity>(EntityNameComparer));
        

        /// <summary>
        /// The same instance is returned by both Groups and GlobalGroup.
        /// </summary>
        private readonly Groups _groups = new Groups();
        
        /// <summary>
        /// Built with the default Dictionary comparer, so right names are matched case-sensitively,
        /// unlike module and entity names.
        /// </summary>
        private readonly TalbeVia.CommonTypes.Utils.ReadOnlyDictionary<string, IOperationRight> rights =
            new TalbeVia.CommonTypes.Utils.ReadOnlyDictionary<string, IOperationRight>(new Dictionary<string, IOperationRight>());

        /// <summary>
        /// Fixed by the first AddModule call; every later module must carry the same value.
        /// </summary>
        private GenerationRepositoryEnum _genRep = GenerationRepositoryEnum.Unknown;

        /// <summary>
        /// Для предотвращения создания репозитария python..
        /// </summary>
        internal RepositoryClass()
        {
        }

        /// <summary>
        /// Static, so the flag is shared by all repository instances; UpdateRepositoryData
        /// overwrites it temporarily and restores it afterwards.
        /// </summary>
        internal static bool ignoreValidationError = AppSettingsHelper.GetAppSettingsBool(MiscRepositoryConstants.RepositoryDebugModeKey, false);

        #region Internal Methods

        #region IN: Регистрация ошибок при обновлении репозитария

        /// <summary>
        /// When errors are ignored, the message is logged through the caller's logger and the
        /// object is marked invalid, so the update continues; otherwise a RepositoryException stops
        /// the update.
        /// </summary>
        internal static void RegisterValidationError(object invalidObject, ILog log, string format, params object[] args)
        {
            if (ignoreValidationError)
            {
                log.ErrorFormat(format, args);
                InvalidateObject(invalidObject);
            }
            else
            {
                throw new RepositoryException(string.Format(format, args), log);
            }
        }

        internal static void InvalidateObject(object entity)
        {
            // Objects for which AttributeBuilder returns no builder are left unchanged;
            // RemoveInvalidEntities later reads the IsValid flag set here.
            IBuildable builder = AttributeBuilder.GetBuilder(entity);
            if (builder != null)
            {
                builder.IsValid = false;
            }
        }

        #endregion

        #endregion

        #region Implementation of IRepository
        //------------------- Implementation of IRepository

        public IGroupCollection Groups
        {
            get { return _groups; }
        }

        internal Groups GlobalGroup
        {
            get { return _groups; }
        }

        public ICollection<IRepositoryModule> Modules
        {
            get { return modules.Values; }
        }

        public ICollection<IEntity> Entities
        {
            get { return entities.Values; }
        }

        public IDictionary<string, IOperationRight> Rights
        {
            get { return rights; }
        }

        public Guid GroupsVersionID { get; set; }

        public GenerationRepositoryEnum GenerationRepository
        {
            get { return _genRep; }
        }

        #region public ICollection GetAgr(string name)
        /// <summary>
        /// Возвращает агрегированных детей сущности по её имени
        /// </summary>
        /// <param name="name">Имя сущности</param>
        /// <returns>Коллекция агрегированных детей или null, если сущность не найдена</returns>
        public ICollection GetAgr(string name)
        {
            log.Debug("Метод GetAgr(), вход");

            // Returns early, so an empty name gives null here instead of the LoggedException that
            // GetEntity would throw.
            if (string.IsNullOrEmpty(name))
            {
                log.Warn("Пустое имя на входе функции");
                log.Debug("Метод GetAgr(), выход");
                return null;
            }

            Entity entity = GetEntity(name) as Entity;

            log.Debug("Метод GetAgr(), выход");

            if (entity != null)
            {
                // AllAggregation is filled by UpdateAggregation, so the result reflects the last
                // UpdateData run.
                return entity.AllAggregation;
            }

            log.Warn("Нет сущности с именем :" + name);
            return null;
        }
        #endregion

        #region IN Метод проверки целостности репозитария
        /// <summary>
        /// Проверяет репозиторий и исправляет его в случае обнаружения ошибок
        /// </summary>
        public void RemoveInvalidEntities()
        {
            // Removing an entity can break entities that point to it, so validation is repeated;
            // capping the passes at the starting entity count keeps the loop finite even if every
            // pass still finds invalid entities.
            int maxIterations = Entities.Count;

            for (int i = 0; i < maxIterations; i++)
            {
                // Проводим валидацию, игнорируя ошибки, т.к. удалением сущностей мы можем только
                // в самом плохом случае частично отремонтировать репозиторий.
                UpdateRepositoryData(true, true);

                List<IEntity> invalidEntities = new List<IEntity>();
                bool invalidFound = false;
                foreach (IEntity entity in Entities)
                {
                    IBuildable builder = AttributeBuilder.GetBuilder(entity);
                    if (builder != null && !builder.IsValid)
                    {
                        invalidFound = true;
                        // An entity whose Repair succeeds stays; only entities that cannot be
                        // repaired are collected. Removal is deferred so the entity map is not
                        // changed while Entities is being enumerated.
                        if (!builder.Repair())
                        {
                            log.InfoFormat("Сущность [{0}] будет удалена из репозитория", entity.Name);
                            invalidEntities.Add(entity);
                        }
                    }
                }

                // A pass with no invalid entity means nothing is left to fix, so the remaining
                // passes are skipped.
                if (!invalidFound)
                    break;

                foreach (IEntity entity in invalidEntities)
                {
                    RemoveEntity(entity);
                }
            }

            // Валидируем репозиторий, предотвращая ошибки
            UpdateRepositoryData(false, true);
        }

        /// <summary>
        /// Swaps the static error flag for the duration of UpdateData and restores it in finally,
        /// so a thrown RepositoryException still leaves the configured value in place.
        /// </summary>
        private void UpdateRepositoryData(bool suppressErrors, bool forServer)
        {
            log.InfoFormat("Обновление данных репозитория. Подвление ошибок: {0}", suppressErrors);

            bool savedIgnoreValidationError = ignoreValidationError;
            ignoreValidationError = suppressErrors;
            try
            {
                UpdateData(forServer);
            }
            finally
            {
                ignoreValidationError = savedIgnoreValidationError;
            }
        }

        /// <summary>
        /// Removes the entity from every module, then from the name map and the type index.
        /// Re-indexing afterwards lets another entity of the same type take the freed slot; e.g.
        /// with A and B both of type "T" and A indexed, removing A puts B under "T".
        /// </summary>
        private void RemoveEntity(IEntity entity)
        {
            log.Debug("Метод RemoveEntity(), вход");

            foreach (RepositoryModule module in modules.Source.Values)
            {
                module.RemoveEntity(entity.Name);
            }
            entities.Source.Remove(entity.Name);
            RemoveEntityType(entity);
            IndexEntityTypes();

            log.Debug("Метод RemoveEntity(), выход");
        }
        #endregion

        #region public void UpdateData(bool forServer)
        /// <summary>
        /// Обновляет данные в репозитарии.
        /// параметр - true - подразумевается, что менеджер уже сходил на сервер и получил дополнительные измения
        /// для репозитария, такие как типовые атрибуты. В этом случае в детях нужно будет сбросить и пересобрать
        /// все кэшированные массивы, выставить какието флаги типа HasRefs. Если же параметр false - то предполагается,
        /// что мы еще не знаем текущее состояние репозитория, и нужно сходить с запросом на сервер.
        /// </summary>
        /// <param name="forServer">для сервера или для клиента - бывают различия</param>
        public void UpdateData(bool forServer)
        {
            log.Debug("Метод UpdateData(), вход");

            // Parent relations of all entities are refreshed before any entity's own data is
            // updated.
            UpdateParents();
            UpdateEntities(forServer);

            log.Debug("Метод UpdateData(), выход");
        }

        private void UpdateParents()
        {
            // The cast holds because AddModule only ever puts Entity instances into the entity
            // map.
            foreach (Entity entity in this.Entities)
            {
                entity.UpdateParentRelations(this, true);
            }
        }

        private void UpdateEntities(bool forServer)
        {
            log.Debug("Метод UpdateEntities(), вход");
            
            // Used as a visited set keyed by entity name, so each entity is updated once per
            // UpdateEntities call.
            SortedList updatedEntities = new SortedList();
            
            foreach (Entity entity in entities.Source.Values)
            {
                UpdateEntity1(entity, updatedEntities, forServer);
            }

            // References are updated only after every entity's own data has been updated by the
            // first pass.
            foreach (Entity entity in entities.Source.Values)
            {
                entity.UpdateReferencies(this, forServer);
            }

            // Aggregation is built after references are updated, and lockability is propagated
            // last.
            UpdateAggregation();
            UpdateLocable();
            
            log.Debug("Метод UpdateEntities(), выход");
        }

        /// <summary>
        /// Marks every entity returned by GetChilds for a lockable entity as lockable; the flag is
        /// only ever set to true here, never cleared.
        /// </summary>
        private void UpdateLocable()
        {
            IList<IEntity> childList;
            foreach (IEntity entity in this.Entities)
            {
                if (entity.IsLockable)
                {
                    childList = GetChilds(entity);
                    foreach (Entity child in childList)
                    {
                        child.IsLockable = true;
                    }
                }
            }

        }
        /// <summary>
        /// Runs in two phases. First, each aggregating One2ManyChild is registered through AddAgr
        /// on the entity it points to. Then each entity's AllAggregation is pushed down to its
        /// child entities.
        /// </summary>
        private void UpdateAggregation()
        {
            log.Debug("Метод UpdateAggregation(), вход");
            
            // на текущий момент все ссылки проапдейчены, значит можно добавить в родителей агрегированных детей
            foreach (IEntity entity in this.Entities)
            {
                foreach (IChild child in entity.Childs)
                {
                    // Children of other kinds, and one-to-many children without Aggregation set,
                    // are skipped, as is any child whose Entity is not an Entity.
                    if (child is One2ManyChild && child.Aggregation)
                    {
                        Entity childEntity = child.Entity as Entity;
                        if (childEntity != null)
                        {
                            childEntity.AddAgr(child);
                        }
                    }
                }
            }

            foreach (Entity entity in Entities)
            {
                UpdateAggregationChild(entity);
            }
            
            log.Debug("Метод UpdateAggregation(), выход");
        }

        /// <summary>
        /// Copies every entry of the entity's AllAggregation into each child via AddAgr and
        /// recurses. With A over B over C, B receives A's entries, then C receives B's, which now
        /// include A's. The recursion requires the child hierarchy to have no cycles.
        /// </summary>
        private void UpdateAggregationChild(Entity entity)
        {
            IList<IEntity> childList = new UniqueEntityList();

            childList = GetChilds(entity);
            foreach (Entity child in childList)
            {
                foreach (IChild  chch in entity.AllAggregation)
                {
                    child.AddAgr(chch);
                }
                UpdateAggregationChild(child);
            }
        }


        /// <summary>
        /// Depth-first: all parents get UpdateOwnData before the entity itself. For C whose parent
        /// is B whose parent is A, a call on C updates A, then B, then C.
        /// </summary>
        private void UpdateEntity1(Entity entity, SortedList updatedEntities, bool forServer)
        {
            log.Debug("Метод UpdateEntity(), вход");

            if (entity == null || updatedEntities.Contains(entity.Name))
            {
                log.Debug("Метод UpdateEntity(), выход - нечего делать");
                return;
            }

            // The entity is recorded before its parents are visited, so a parent cycle ends at the
            // already-recorded name instead of recursing forever.
            updatedEntities.Add(entity.Name, entity);

            if (entity.ParentNames != null)
            {
                foreach (string parentEntityName in entity.ParentNames)
                {
                    if (!entities.ContainsKey(parentEntityName))
                    {
                        // When errors are ignored, this marks the entity invalid and carries on
                        // with the remaining parent names.
                        RegisterValidationError(entity, log, "Не найдена родительская сущность с именем [{0}]. Ссылка на нее из [{1}]",
                                                parentEntityName, entity.Name);
                    }
                    else
                    {
                        UpdateEntity1(entities.Source[parentEntityName], updatedEntities, forServer);
                    }
                }
            }

            // Runs even after a missing parent was reported, as long as errors are being ignored.
            entity.UpdateOwnData(this, forServer);
            log.Debug("Метод UpdateEntity(), выход");
        }
        #endregion

        #region public IOperationRight GetRight(string name)
        /// <summary>
        /// Возвращает права по имени
        /// </summary>
        /// <param name="name">Имя права</param>
        /// <returns>Объект представляющий право</returns>
        public IOperationRight GetRight(string name)
        {
            // An empty name throws LoggedException; an unknown name returns null.
            return GetValueFromDictionary(name, "право", rights);
        }
        #endregion

        #region public bool ContainsEntity(IEntity entity)
        /// <summary>
        /// Matches by name only, using the case-insensitive comparer, so a different object with
        /// the same name also counts as contained.
        /// </summary>
        public bool ContainsEntity(IEntity entity)
        {
            if(entity == null)
            {
                return false;
            }

            return entities.ContainsKey(entity.Name);
        }

        #endregion

        #region Работа с контрактами

        #region public IList<IEntity> GetChilds(IEntity entity)
        /// <summary>
        /// Метод предоставляет потомков для указанной сущности
        /// </summary>
        /// <param name="entity">Сущность для которой требуется получить потомков</param>
        /// <returns>Коллекция потомков переданной сущности</returns>
        public IList<IEntity> GetChilds(IEntity entity)
        {
            // The result drives both lock propagation and aggregation propagation during
            // UpdateData.
            Entity clientEntiy = entity.Cast<Entity>();
            return clientEntiy.GetAllChildEntities();
        }
        #endregion

        #endregion

        #region public void AddModule(RepositoryModule module, ...)
        /// <summary>
        /// A generation mismatch throws before anything is changed. A duplicate module or entity
        /// name makes Dictionary.Add throw ArgumentException; by then the module and any earlier
        /// entities of it are already registered.
        /// </summary>
        public void AddModule(RepositoryModule module, GenerationRepositoryEnum genRep)
        {
            log.Debug("Метод AddModule(), вход");
            
            if (_genRep == GenerationRepositoryEnum.Unknown)
            {
                _genRep = genRep;
            }
            else if (_genRep != genRep)
            {
                throw new Exception("Файлы репозитория не согласованы по признаку, который определяет алгоритм их формирования. См. XML-атрибут GenerationRepository.");
            }

            // The module's back reference is set before its entities are registered.
            module.Repository = this;

            modules.Source.Add(module.Name, module);
            foreach (Entity entity in module.Entities)
            {
                entities.Source.Add(entity.Name, entity);
                if (entity.Type != null && !entitiesType.ContainsKey(entity.Type) && !string.IsNullOrEmpty(entity.Type))
                {
                    entitiesType.Source.Add(entity.Type, entity);
                }
            }
            
            log.Debug("Метод AddModule(), выход");
        }
        #endregion

        #region public void RemoveModule(string name)
        /// <summary>
        /// An empty or unknown name is a no-op. Both live and deleted entities of the module leave
        /// the name map, DeletedEntities is cleared, and the type index is then refilled from the
        /// entities that remain.
        /// </summary>
        public void RemoveModule(string name)
        {
            log.Debug("Метод RemoveModule(), вход");

            if (!string.IsNullOrEmpty(name) && modules.ContainsKey(name))
            {
                // The cast cannot fail, because AddModule only stores RepositoryModule instances.
                RepositoryModule module = modules[name] as RepositoryModule;
                module.Repository = null;
                
                modules.Source.Remove(name);
                foreach (Entity entity in module.Entities)
                {
                    entities.Source.Remove(entity.Name);
                    RemoveEntityType(entity);
                }
                foreach (Entity entity in module.DeletedEntities)
                {
                    entities.Source.Remove(entity.Name);
                    RemoveEntityType(entity);
                }
                module.DeletedEntities.Clear();
                IndexEntityTypes();
            }

            log.Debug("Метод RemoveModule(), выход");
        }

        /// <summary>
        /// The slot is removed only when it holds this exact object, so removing an entity that
        /// merely shares a type with the indexed one leaves the index untouched.
        /// </summary>
        private void RemoveEntityType(IEntity entity)
        {
            if (!string.IsNullOrEmpty(entity.Type) && entitiesType.ContainsKey(entity.Type)
                && ReferenceEquals(entitiesType.Source[entity.Type], entity))
            {
                entitiesType.Source.Remove(entity.Type);
            }
        }

        /// <summary>
        /// Fills only empty type slots and keeps existing entries; the enumeration order of the
        /// entity map decides which entity takes a freed slot.
        /// </summary>
        private void IndexEntityTypes()
        {
            foreach (Entity entity in entities.Source.Values)
            {
                if (!string.IsNullOrEmpty(entity.Type) && !entitiesType.ContainsKey(entity.Type))
                {
                    entitiesType.Source.Add(entity.Type, entity);
                }
            }
        }

        #endregion

        #region public void ReplaceModule(RepositoryModule module)
        /// <summary>
        /// Acts as a plain add when no module has that name. Passing the repository's own
        /// generation value means the consistency check in AddModule always passes here.
        /// </summary>
        public void ReplaceModule(RepositoryModule module)
        {
            log.Debug("Метод ReplaceModule(), вход");

            RemoveModule(module.Name);
            AddModule(module, _genRep);

            log.Debug("Метод ReplaceModule(), выход");
        }
        #endregion

        #region public IRepositoryModule GetModule(string name)
        /// <summary>
        /// Выдает модуль по имени
        /// </summary>
        /// <param name="name">Имя интересующего модуля</param>
        /// <returns>Искомый модуль или null в случае отсутствия такового. Исключения не возникает</returns>
        public IRepositoryModule GetModule(string name)
        {
            // An empty name throws LoggedException from GetValueFromDictionary; an unknown name
            // returns null.
            return GetValueFromDictionary(name, "модуль", modules);
        }
        #endregion

        #region public IEntity GetEntity(string name)
        /// <summary>
        /// Выдает сущность по имени
        /// </summary>
        /// <param name="name">Имя интересующего сущности</param>
        /// <returns>Искомую сущность или null в случае отсутствия таковой. Исключения не возникает</returns>
        public IEntity GetEntity(string name)
        {
            IEntity entity = GetValueFromDictionary(name, "сущность", entities);

            if (entity == null)
            {
                log.DebugFormat("GetEntity: entity==null, name `{0}`", name);
            }

            return entity;
        }
        #endregion

        /// <summary>
        /// Trimming lets " T " find type "T". A whitespace-only name becomes empty and throws
        /// LoggedException, and a null name fails at Trim.
        /// </summary>
        public IEntity FindEntityByType(string typeName)
        {
            typeName = typeName.Trim();

            IEntity entity = GetValueFromDictionary(typeName, "тип сущности", entitiesType);

            if (entity == null) 
            {
                log.DebugFormat("GetEntity: entity==null, type `{0}`", typeName);
            }

            return entity;
        }
        #endregion

        #region Helpers

        #region private T GetValueFromDictionary<T>(...)
        /// <summary>
        /// Lookup uses the comparer of the given dictionary; s is only inserted into the exception
        /// message.
        /// </summary>
        private T GetValueFromDictionary<T>(string name, string s, IDictionary<string, T> dict)
            where T : class
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new LoggedException("Попытка получить " + s + " с пустым именем", log);
            }

            if (dict.ContainsKey(name))
                return dict[name];

            return default(T);
        }
        #endregion

        #region private static int GetStringHash( string text, int start, int limit )
        /// <summary>
        /// Packs the low 8 bits of each character's hash code into an int, 8 bits per position,
        /// over a window of limit characters starting at start. Shifts overflow beyond 32 bits, so
        /// with limit 5 or more only the last four positions affect the result.
        /// </summary>
        private static int GetStringHash( string text, int start, int limit )
        {
            const int shiftLength = 8;
            const int hashMask = ( 1 << shiftLength ) - 1; // 0x000000FF
            string substring = null;  // Подстрока нужной длины. 
            int length = 0;           // Её итоговая длина.

            if( string.IsNullOrEmpty( text ) || start < 0 || limit < 0 ) {
                return 0;
            }

            // Either the whole window fits, or the window is cut at the end of the text; when
            // start is at or past the end, substring stays null and the result is 0.
            if( text.Length >= start + limit ) {
                length = limit;
                substring = text.Substring( start, length );
            } else if( text.Length > start ) {
                length = text.Length - start;
                substring = text.Substring( start, length );
            }

            if( substring != null ) {
                int i, hashCode = 0;

                for( i = 0; i < length; i++ ) {
                    hashCode = ( substring[i].GetHashCode() & hashMask ) + ( hashCode << shiftLength );
                }

                // Pads missing positions with zero bytes so characters keep their place: "AB" with
                // limit 3 yields the limit-2 value shifted left by 8 more bits.
                for( ; i < limit; i++ ) {
                    hashCode <<= shiftLength;
                }

                return hashCode;
            }

            return 0;
        }
        #endregion

        #endregion
    }
}
