/*
 * Holds an in-memory model of a repository: modules, entities indexed by name and by type, groups
 * and rights. Modules are registered with AddModule, RemoveModule or ReplaceModule, which only
 * fill or clear the indexes without checks. UpdateData then rebuilds derived data: parent
 * relations first, then each entity's own data with parents before children, then references,
 * aggregation and lockability. Problems go through RegisterValidationError, which either throws or
 * logs and marks the object invalid, depending on a static flag shared by all instances.
 * RemoveInvalidEntities repeats the rebuild with errors suppressed, repairing or removing invalid
 * entities until a pass finds none.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.CommonConstants.System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.Repository.Interfaces;
using IBuildable = TalbeVia.Server.Repository.Interfaces.IBuildable;
using log4net;

namespace TalbeVia.Server.Repository
{
    public class RepositoryClass : IServerRepository, IRepository
    {
        /// <summary>
        /// Used by the module, entity and entity-type dictionaries, so names that differ only by
        /// case in the current culture refer to the same item; the rights dictionary does not use
        /// it and keeps default key comparison.
        /// </summary>
        internal static readonly StringComparer EntityNameComparer = StringComparer.CurrentCultureIgnoreCase;

        /// <summary>
        /// Игнорировать ошибки при полной и частичной загрузке репозитория
        /// </summary>
        internal static bool ignoreValidationError = AppSettingsHelper.GetAppSettingsBool("RepositoryDebugMode", false);

        #region Private fields
        /// <summary>
        /// Not read or written by any code in this class.
        /// </summary>
        private string _modulesPath;

        /// <summary>
        /// Read-only view over the modules dictionary's values, exposed through Modules.
        /// </summary>
        private readonly ReadOnlyCollectionCast<IRepositoryModule, IServerRepositoryModule> _modulesRO;
        private readonly ReadOnlyDictionaryCast<string, IServerRepositoryModule, RepositoryModule> modules =
            new ReadOnlyDictionaryCast<string, IServerRepositoryModule, RepositoryModule>(
                new Dictionary<string, RepositoryModule>(EntityNameComparer));

        private readonly ReadOnlyDictionaryCast<string, IEntity, Entity> entities =
            new ReadOnlyDictionaryCast<string, IEntity, Entity>(
                new Dictionary<string, Entity>(EntityNameComparer));

        /// <summary>
        /// Type name to entity index. AddModule keeps only the first entity registered for a type,
        /// so later entities with the same type are not reachable through FindEntityByType.
        /// </summary>
        private readonly ReadOnlyDictionaryCast<string, IEntity, Entity> entitiesType =
            new ReadOnlyDictionaryCast<string, IEntity, Entity>(
                new Dictionary<string, Entity>(EntityNameComparer));

        private readonly ReadOnlyCollectionCast<IServerEntity, Entity> _serverEnititiesRO;
        private readonly Groups _groups = new Groups();

        /// <summary>
        /// Starts empty and uses the default key comparison, unlike the other indexes here;
        /// GetRight looks names up in it.
        /// </summary>
        private readonly ReadOnlyDictionary<string, IOperationRight> rights =
            new ReadOnlyDictionary<string, IOperationRight>(new Dictionary<string, IOperationRight>());

        /// <summary>
        /// Stays Unknown until the first AddModule call sets it; every later module must declare
        /// the same value.
        /// </summary>
        private GenerationRepositoryEnum _genRep = GenerationRepositoryEnum.Unknown;
        #endregion

        #region Private members
        internal RepositoryClass()
        {
            // Both views wrap dictionary value collections built in the field initializers, which
            // is why they are created here and not in field initializers of their own.
            _modulesRO = new ReadOnlyCollectionCast<IRepositoryModule, IServerRepositoryModule>(modules.Values);
            _serverEnititiesRO = new ReadOnlyCollectionCast<IServerEntity, Entity>(entities.Source.Values);
        }

        #endregion

        #region Implementation of IRepository

        public IGroupCollection Groups
        {
            // Same object as GlobalGroup; one exposes it through the interface and the other as
            // the concrete Groups type.
            get { return _groups; }
        }

        /// <summary>
        /// Модули репозитория
        /// </summary>
        public ICollection<IRepositoryModule> Modules
        {
            get { return _modulesRO; }
        }

        /// <summary>
        /// Метод для получения модуля репозитория по имени
        /// </summary>
        /// <param name="name">Имя модуля</param>
        /// <returns>Модуль</returns>
        public IRepositoryModule GetModule(string name)
        {
            // Throws on a null or empty name and returns null when no module matches,
            // case-insensitively.
            return GetValueFromDictionary<IServerRepositoryModule>(name, "модуль", modules);
        }

        /// <summary>
        /// Метод для получения сущности по имени
        /// </summary>
        /// <param name="name">Имя сущности</param>
        /// <returns>Сущность</returns>
        public IServerEntity GetEntity(string name)
        {
            // Same lookup as the interface version below but on the concrete dictionary, so the
            // caller gets an Entity without a cast; an empty name throws and a missing one is
            // logged and returns null.
            Entity entity = GetValueFromDictionary(name, "сущность", entities.Source);
            if (entity == null)
            {
                log.DebugFormat("GetEntity: entity==null, name [{0}]", name);
            }
            return entity;
        }

        /// <summary>
        /// Метод для получения всех сущностей
        /// </summary>
        public ICollection<IEntity> Entities
        {
            get { return entities.Values; }
        }

        public ICollection<IServerEntity> ServerEntities
        {
            get { return _serverEnititiesRO; }
        }

        /// <summary>
        /// Explicit interface implementation, used only when the object is accessed through
        /// IRepository.
        /// </summary>
        IEntity IRepository.GetEntity(string name)
        {
            IEntity entity = GetValueFromDictionary<IEntity>(name, "сущность", entities);
            if (entity == null)
            {
                log.DebugFormat("GetEntity: entity==null, name `{0}`", name);
            }
            return entity;
        }

        public ICollection<IServerRepositoryModule> ServerModules
        {
            get { return modules.Values; }
        }

        /// <summary>
        /// Unlike GetModule, does not go through GetValueFromDictionary, so it has no empty-name
        /// check and no LoggedException.
        /// </summary>
        public IServerRepositoryModule GetServerModule(string name)
        {
            IServerRepositoryModule module;
            modules.TryGetValue(name, out module);
            return module;
        }

        /// <summary>
        /// Метод для получения сущности по имени типа
        /// </summary>
        /// <param name="typeName">Имя сущности</param>
        /// <returns>Сущность</returns>
        public IEntity FindEntityByType(string typeName)
        {
            // Surrounding whitespace is trimmed before the lookup, so "  Order " finds the entity
            // of type "Order". A name made only of spaces becomes empty and throws; a null
            // argument fails on Trim.
            typeName = typeName.Trim();
            IEntity entity = GetValueFromDictionary<IEntity>(typeName, "тип сущности", entitiesType);
            if (entity == null)
            {
                log.DebugFormat("GetEntity: entity==null, type `{0}`", typeName);
            }
            return entity;
        }

        /// <summary>
        /// Пользовательские права
        /// </summary>
        public IDictionary<string, IOperationRight> Rights
        {
            get { return rights; }
        }

        /// <summary>
        /// Версия данных, соотвествующих группам
        /// </summary>
        public Guid GroupsVersionID { get; set; }

        /// <summary>
        /// Способ формирования файла репозитория, необходимо для соответствия сгенерированного кода и репозитория в случае использования прогресс-версии
        /// </summary>
        public GenerationRepositoryEnum GenerationRepository
        {
            get { return _genRep; }
        }
        #endregion

        #region internal

        /// <summary>
        /// Возвращает все дочерние сущности
        /// </summary>
        public IList<IEntity> GetChilds(IEntity entity)
        {
            // Expects the concrete Entity type behind the interface and wraps its
            // GetAllChildEntities result as a list of IEntity.
            var e = CommonUtils.Cast<Entity>(entity);
            IList<IServerEntity> childs = e.GetAllChildEntities();
            return new ReadOnlyListCast<IEntity, IServerEntity>(childs);
        }

        internal Groups GlobalGroup
        {
            get { return _groups; }
        }
        #endregion

        #region Implementation of IEnumerable

        /// <summary>
        /// Unlike GetEntity, an empty name returns null instead of throwing. A null result also
        /// means that no entity has that name.
        /// </summary>
        public ICollection GetAgr(string name)
        {
            log.Debug("Метод GetAgr(), вход");
            if (string.IsNullOrEmpty(name))
            {
                log.Warn("Пустое имя на входе функции");
                log.Debug("Метод GetAgr(), выход");
                return null;
            }

            Entity entity = this.GetEntity(name) as Entity;
            log.Debug("Метод GetAgr(), выход");
            if (entity != null)
            {
                return entity.AllAggregation;
            }
            log.Warn("Нет сущности с именем :" + name);
            return null;
        }
        #endregion

        /// <summary>
        /// Удаляет все сущности, содержащие ошибки, а так же все сущности, которые 
        /// были с ними связаны, свойства, которые данные сущности включали и т.д.
        /// </summary>
        public void RemoveInvalidEntities()
        {
            // Runs at most as many passes as there were entities at the start. Each removal can
            // make other entities invalid, for example those that referenced it, so another pass
            // is needed. With 3 entities there are at most 3 passes.
            for (int i = Entities.Count; i > 0; i--)
            {
                // Rebuilds with errors suppressed, so problems mark builders invalid instead of
                // throwing and the loop can collect them.
                UpdateRepositoryData(true, true);
                List<IEntity> entitiesToRemove = new List<IEntity>();
                bool foundValidationErrors = false;
                foreach (IEntity entity in Entities)
                {
                    IBuildable entityDescriptor = AttributeBuilder.GetBuilder(entity);
                    // An entity that Repair fixes stays in the repository but still counts as a
                    // validation error, so the loop makes one more pass to check the result.
                    if (entityDescriptor != null && !entityDescriptor.IsValid)
                    {
                        foundValidationErrors = true;
                        if(!entityDescriptor.Repair())
                        {
                            log.InfoFormat("Сущность [{0}] будет удалена из репозитория", entity.Name);
                            entitiesToRemove.Add(entity);
                        }
                    }
                }
                if (!foundValidationErrors)
                {
                    break;
                }
                // Removal is deferred to this second loop because Entities is being enumerated
                // above.
                foreach (IEntity entity in entitiesToRemove)
                {
                    RemoveEntity(entity);
                }
            }
            // Final rebuild with errors not suppressed, so any problem left after the passes
            // throws a RepositoryException.
            UpdateRepositoryData(false, true);
        }

        #region Install

        #region Implementation of IServerRepository

        public void UpdateData(bool forServer)
        {
            log.Debug("Метод UpdateData(), вход");
            // Parent relations have to be in place before UpdateEntities walks ParentNames and
            // child lists.
            UpdateParents();
            UpdateEntities(forServer);
            log.Debug("Метод UpdateData(), выход");
        }
        #endregion

        #endregion

        #region Implementation of IRepository


        /// <summary>
        /// Проверяет, содержится ли в репозитории сущность с таким именем
        /// </summary>
        public bool ContainsEntity(IEntity entity)
        {
            if (entity == null)
            {
                return false;
            }
            // Checks only the name, case-insensitively, so a different entity object with the same
            // name also counts as contained.
            return entities.ContainsKey(entity.Name);
        }
        /// <summary>
        /// Возвращает описатель права по его имени
        /// </summary>
        public IOperationRight GetRight(string name)
        {
            return GetValueFromDictionary<IOperationRight>(name, "право", rights);
        }
        #endregion

        #region Repository changes

        #region Public methods
        /// <summary>
        /// Добавляет модуль на внутреннее представление репозитория без валидации
        /// </summary>
        public void AddModule(RepositoryModule module, GenerationRepositoryEnum genRep)
        {
            log.DebugFormat("Метод AddModule [{0}], вход", module);
            // The first module fixes the generation mode. A module with a different mode is
            // rejected before any of its data is added; when errors are ignored it is simply
            // skipped.
            if (_genRep == GenerationRepositoryEnum.Unknown)
            {
                _genRep = genRep;
            }
            else if (_genRep != genRep)
            {
                RegisterValidationError(module, log,
                    "Файлы репозитория не согласованы по признаку, который определяет алгоритм их формирования. См. XML-атрибут GenerationRepository. \r\nМодуль {0}, его тип {1}, текущий тип репозитория {2}", module, genRep, _genRep);
                return;
            }
            module.Repository = this;
            // Dictionary Add, so a second module with the same name, ignoring case, fails here
            // after Repository has already been set.
            modules.Source.Add(module.Name, module);
            foreach (Entity entity in module.Entities)
            {
                // A duplicate entity name across modules is reported and the later entity is left
                // out of both indexes, while it stays inside its own module.
                if (entities.ContainsKey(entity.Name))
                {
                    RegisterValidationError(entity, log, "Сущность [{0}] из модуля [{1}] уже объявлена в другом модуле", entity.Name, module);
                }
                else
                {
                    entities.Source.Add(entity.Name, entity);
                    if (entity.Type != null && !entitiesType.ContainsKey(entity.Type) &&
                        !string.IsNullOrEmpty(entity.Type))
                    {
                        entitiesType.Source.Add(entity.Type, entity);
                    }
                }
            }
            log.Debug("Метод AddModule(), выход");
        }

        /// <summary>
        /// Удаляет модуль из внутреннего представления репозитория без валидации
        /// </summary>
        public void RemoveModule(string name)
        {
            log.Debug("Метод RemoveModule(), вход");
            // A null, empty or unknown name does nothing.
            if (!string.IsNullOrEmpty(name) && modules.ContainsKey(name))
            {
                // The module's entities and its deleted entities are both dropped from the name
                // index and, where they are the indexed entity for their type, from entitiesType.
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
                // After this, the module's deleted entities can no longer be found through it.
                module.DeletedEntities.Clear();
            }
            log.Debug("Метод RemoveModule(), выход");
        }

        /// <summary>
        /// Замещает модуль в внутреннем представлении данных репозитория без валидации
        /// </summary>
        public void ReplaceModule(RepositoryModule module)
        {
            log.Debug("Метод ReplaceModule(), вход");
            RemoveModule(module.Name);
            // Passes the current mode, so the mode check in AddModule cannot reject the new
            // module.
            AddModule(module, _genRep);
            log.Debug("Метод ReplaceModule(), выход");
        }
        #endregion

        #region private methods

        #region Repository changes
        private void UpdateRepositoryData(bool suppressErrors, bool forServer)
        {
            log.InfoFormat("Обновление данных репозитория. Подвление ошибок: {0}", suppressErrors);
            // Saves the shared flag so it is restored in finally even when UpdateData throws,
            // otherwise a failed update would leave the suppression setting changed for all
            // callers.
            bool ignoreErrors = ignoreValidationError;
            ignoreValidationError = suppressErrors;
            try
            {
                UpdateData(forServer);
            }
            finally
            {
                ignoreValidationError = ignoreErrors;
            }
        }

        private void RemoveEntity(IEntity entity)
        {
            log.Debug("Метод RemoveEntity(), вход");
            foreach (RepositoryModule module in modules.Source.Values)
            {
                // Asks every module to drop the entity by name, because the owning module is not
                // tracked here.
                module.RemoveEntity(entity.Name);
            }
            entities.Source.Remove(entity.Name);
            RemoveEntityType(entity as Entity);
            log.Debug("Метод RemoveEntity(), выход");
        }

        private void RemoveEntityType(Entity entity)
        {
            Entity indexed;
            // Removes the type entry only when it points to this same entity, so an entity that
            // lost the first-wins race in AddModule does not remove the entry of the one that won.
            if (entity != null && !string.IsNullOrEmpty(entity.Type) &&
                entitiesType.Source.TryGetValue(entity.Type, out indexed) && indexed == entity)
            {
                entitiesType.Source.Remove(entity.Type);
            }
        }

        /// <summary>
        /// Depth-first walk that updates each entity's own data after its parents. The entity is
        /// recorded before recursing, so a cycle of parent links ends and each entity is updated
        /// once per UpdateEntities call. Example: C has parent B, and B has parent A; calling this
        /// for C records C and B, then updates A, B and C in that order.
        /// </summary>
        private void UpdateEntity1(Entity entity, SortedList sortedEntities, bool forServer)
        {
            log.Debug("Метод UpdateEntity(), вход");
            if (entity == null || sortedEntities.Contains(entity.Name))
            {
                log.Debug("Метод UpdateEntity(), выход - нечего делать");
                return;
            }
            sortedEntities.Add(entity.Name, entity);
            if (entity.ParentNames != null)
            {
                foreach (string name in entity.ParentNames)
                {
                    // A parent name that is not in the repository is reported, and the walk
                    // continues with the remaining parents.
                    if (!entities.ContainsKey(name))
                    {
                        RegisterValidationError(entity, log, "Не найдена родительская сущность с именем [{0}]. Ссылка на нее из [{1}]", name, entity.Name);
                    }
                    else
                    {
                        UpdateEntity1(entities.Source[name], sortedEntities, forServer);
                    }
                }
            }
            entity.UpdateOwnData(this, forServer);
            log.Debug("Метод UpdateEntity(), выход");
        }

        private void UpdateParents()
        {
            foreach (Entity entity in Entities)
            {
                // Called with true for every entity; it runs before UpdateEntities so that
                // ParentNames and child lists are current.
                entity.UpdateParentRelations(this, true);
            }
        }

        private void UpdateEntities(bool forServer)
        {
            log.Debug("Метод UpdateEntities(), вход");
            // Tracks visited entity names for UpdateEntity1 across the whole pass, so entities
            // already reached as a parent are skipped in the outer loop.
            var sortedEntities = new SortedList();
            
            foreach (Entity entity in entities.Source.Values)
            {
                UpdateEntity1(entity, sortedEntities, forServer);
            }

            // References are updated only after every entity's own data is done, so each reference
            // sees fully updated targets.
            foreach (Entity entity in entities.Source.Values)
            {
                entity.UpdateReferencies(this, forServer);
            }

            // Aggregation comes before lockability; both depend on the child lists built by the
            // earlier steps.
            UpdateAggregation();
            UpdateLocable();
            log.Debug("Метод UpdateEntities(), выход");
        }

        private void UpdateLocable()
        {
            foreach (IEntity entity in Entities)
            {
                // Lockability is only passed down from parent to child: children are set to true,
                // and nothing here ever sets an entity back to false.
                if (entity.IsLockable)
                {
                    IList<IEntity> childs = GetChilds(entity);
                    foreach (Entity child in childs)
                    {
                        child.IsLockable = true;
                    }
                }
            }
        }

        private void UpdateAggregation()
        {
            log.Debug("Метод UpdateAggregation(), вход");
            foreach (IEntity entity in Entities)
            {
                foreach (IChild child in entity.Childs)
                {
                    // Only one-to-many children flagged as aggregation count. The child is added
                    // to the aggregation list of the entity it refers to.
                    if (child is One2ManyChild && child.Aggregation)
                    {
                        Entity refEntity = child.Entity as Entity;
                        if (refEntity != null)
                        {
                            refEntity.AddAgr(child);
                        }
                    }
                }
            }
            // The second pass copies each entity's aggregations down to its child entities.
            foreach (Entity entity in Entities)
            {
                UpdateAggregationChild(entity);
            }
            log.Debug("Метод UpdateAggregation(), выход");
        }

        /// <summary>
        /// Recursive: each child gets every aggregation of this entity and then passes its own list
        /// on to its children.
        /// </summary>
        private void UpdateAggregationChild(Entity entity)
        {
            IList<IEntity> entityChilds = GetChilds(entity);
            foreach (Entity child in entityChilds)
            {
                foreach (IChild ch in entity.AllAggregation)
                {
                    child.AddAgr(ch);
                }
                UpdateAggregationChild(child);
            }
        }
        #endregion

        #region utils
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared lookup helper: a null or empty name throws a LoggedException whose message
        /// includes the word s, and a missing key returns null. Matching uses the dictionary's own
        /// comparer.
        /// </summary>
        private T GetValueFromDictionary<T>(string name, string s, IDictionary<string, T> dict) where T : class
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new LoggedException("Попытка получить " + s + " с пустым именем", log);
            }

            return dict.ContainsKey(name) ? dict[name] : default(T);
        }

        //Получить хэш строки
        //start = символ, с которого начинать
        //limit = количество символов
        private static int GetStringHash(string text, int start, int limit)
        {
            const int shift = 8;
            String current = null;
            int currentLimit = 0;  
            if (String.IsNullOrEmpty(text) || start < 0 || limit < 0)
            {
                return 0;
            }
            if (text.Length >= start + limit )
            {
                currentLimit = limit;
                current = text.Substring(start, currentLimit);
            }
            else if (text.Length > start)
            {
                // When the text ends early, only the remaining characters are hashed and the
                // padding loop below shifts once for each missing one. For text "AB", start 0 and
                // limit 3, with a and b the two low bytes, the result is (a << 16) + (b << 8).
                currentLimit = text.Length - start;
                current = text.Substring(start, currentLimit);
            }
            if (null != current)
            {
                int crc = 0;
                int i;
                for (i = 0; i < currentLimit; i++)
                {
                    // Only the last four bytes fit in the 32-bit int, so with limit greater than 4
                    // the earlier characters shift out when arithmetic is unchecked.
                    crc = (current[i].GetHashCode() & 0xFF) + (crc << shift);
                }
                for (; i < limit; i++)
                {
                    crc = crc << shift;
                }
                return crc;
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Used by this class and by other code that gets the repository's logger passed in. With
        /// the shared flag off it throws a RepositoryException with the formatted message; with it
        /// on it logs the message and marks the object invalid so later passes can find it.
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
            // Objects without a builder are left as they are, so nothing records the error for
            // them besides the log.
            IBuildable attributeBuilder = AttributeBuilder.GetBuilder(entity);
            if (attributeBuilder != null)
            {
                attributeBuilder.IsValid = false;
            }
        }
        #endregion
        #endregion
    }
}
