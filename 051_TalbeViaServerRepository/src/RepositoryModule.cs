using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.Repository
{
    /// <summary>Модуль репозитория. Позволяет разделить репозиторий на части и хранить разные части в разных XML документах. Кроме того, компонуя модули можно как уменьшать так и расширять функциональность.</summary>
    public class RepositoryModule : IServerRepositoryModule
    {
        private RepositoryClass _repository;
        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string _name;
        private ReadOnlyCollectionCast<IEntity, IServerEntity> _entitiesRO;
        /// <summary>
        /// Keys are ordered and compared with EntityNameComparer, so lookups and duplicate checks
        /// follow that comparer rather than plain string equality.
        /// </summary>
        private readonly ReadOnlyDictionaryCast<string, IServerEntity, Entity> entities = new ReadOnlyDictionaryCast<string, IServerEntity, Entity>(new SortedList<string, Entity>(RepositoryClass.EntityNameComparer));
        internal readonly List<IEntity> DeletedEntities = new List<IEntity>();
        #region IRepositoryModule Members

        IRepository IRepositoryModule.Repository
        {
            get { return _repository; }
        }

        public IServerRepository Repository
        {
            get { return _repository; }
            internal set { _repository = value.Cast<RepositoryClass>(); }
        }

        /// <summary>Создаёт модуль репозитория с указанным именем.</summary>
        public RepositoryModule(string name)
        {
            _name = name;
            _entitiesRO = new ReadOnlyCollectionCast<IEntity, IServerEntity>(entities.Values);
        }

        /// <summary> Сущности, определённые в текущем модуле. </summary>
        public ICollection<IEntity> Entities
        {
            get
            {
                return _entitiesRO;
            }
        }

        /// <summary>Находит сущность в модуле по имени и возвращает null, если его не существует. Обычно необходимо обращаться к сущностям через внешний репозиторий (TRepository), а не через модуль, так как TRepository ведёт поиск по всем модулям и позволяет реализовать перегрузку (или отмену) модулей).</summary>
        /// <param name="name">Имя сущности с учётом регистра (DocsEntity.Name)</param>
        public IEntity GetEntity(string name)
        {
            IServerEntity res;
            // TryGetValue leaves res null when the name is missing, so a miss returns null.
            entities.TryGetValue(name, out res);
            return res;
        }

        #endregion
        /// <summary> Имя модуля. Задаётся в конструкторе. </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>Добавляет к модулю новую сущность. Не надо вызовать её конструктор напрямую - сущность будет автоматически добавлена к модулю.</summary>
        /// <param name="name">Имя сущности. Обязательно должно быть уникальным в репозитории. Оно должно начинаться с буквы и может содержать только цифры, буквы и знак '_'.</param>
        /// <param name="isAbstract">Абстрактные сущности не используются в БД. Они наследуются от других сущностей и добавляют поля. Их можно ссылаться.</param>
        /// <param name="type">Название типа, к которому относим. Обычно default.</param>
        public Entity AddEntity(string name, bool isAbstract, string table, string tableAlias, string view, string parent, string optionalParents, string caption, string category, string type, bool isLocable, bool isTableOwner, MemberUsage usage, bool limitLists)
        {
            log.Debug("Метод AddEntity(), вход");

            Entity de = new Entity(name, isAbstract, table, tableAlias, view, parent, optionalParents, caption, category, type, isLocable, isTableOwner, usage, limitLists);
            // Module is set before the entity enters the list.
            de.Module = this;
            // SortedList.Add throws ArgumentException for a name already in this module.
            // Uniqueness is checked here only within the module, not across the repository.
            entities.Source.Add(name, de);
            log.Debug("Метод AddEntity(), выход");
            return de;
        }
        /// <summary>Добавляет к модулю новую сущность. Не надо вызовать её конструктор напрямую - сущность будет автоматически добавлена к модулю.</summary>
        /// <param name="name">Имя сущности. Обязательно должно быть уникальным в репозитории. Оно должно начинаться с буквы и может содержать только цифры, буквы и знак '_'.</param>
        /// <param name="isAbstract">Абстрактные сущности не используются в БД. Они наследуются от других сущностей и добавляют поля. Их можно ссылаться.</param>
        /// <param name="type">Название типа, к которому относим. Обычно default.</param>
        public Entity AddEntity(string name, bool isAbstract, string table, string tableAlias, string view, string parent, string optionalParents, string caption, string type, bool isLocable)
        {
            // Short form: category "None", not a table owner, default usage and no list limit.
            return AddEntity(name, isAbstract, table, tableAlias, view, parent, optionalParents, caption, "None", type, isLocable, false, default(MemberUsage), false);
        }

        /// <summary>Удаляет сущность из модуля и меняет поле Module этой сущности на null.</summary>
        /// <param name="name">Имя сущности (должно быть корректным и существующем в модуле)</param>
        public void RemoveEntity(string name)
        {
            // Unknown names are ignored silently rather than rejected. A second removal of the
            // same name therefore does not add it to DeletedEntities twice.
            if (!entities.ContainsKey(name))
                return;
            var entity = entities[name] as Entity;
            if (entity == null)
                return;
            entity.Module = null;
            entities.Source.Remove(name);
            // The removed entity stays reachable through DeletedEntities, while its name is free
            // to be added again.
            DeletedEntities.Add(entity);
        }

        #region IRepositoryModule Members


        public Guid VersionID { get; set; }

        public override string ToString()
        {
            // Guards against a null name passed to the constructor.
            return Name ?? "<noname module>";
        }

        /// <summary>Находит сущность в модуле по имени и возвращает null, если его не существует. Обычно необходимо обращаться к сущностям через внешний репозиторий (TRepository), а не через модуль, так как TRepository ведёт поиск по всем модулям и позволяет реализовать перегрузку (или отмену) модулей).</summary>
        /// <param name="name">Имя сущности с учётом регистра (DocsEntity.Name)</param>
        public IEntity FindEntity(string name)
        {
            // Same result as GetEntity, at the cost of two lookups.
            if (!entities.ContainsKey(name))
                return null;
            return entities[name];
        }

        #endregion
        public ICollection<IServerEntity> ServerEntities
        {
            get
            {
                return entities.Values;
            }
        }
    }
}
