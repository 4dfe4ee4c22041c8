using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using log4net;

namespace TalbeVia.BusinessObjects.Base
{
    /// <summary>
    /// Класс предназначен для получения и записи информации
    /// о маппинге объектных клиентских имен и фактических
    /// имен файлах клиентских сборок
    /// </summary>
    public static class BusinessObjectMapping
    {
        /// <summary>
        /// Record ILog
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Маппинг между типами сущностей и их именами
        /// </summary>
        private static readonly IDictionary<Type, string> entityMapping = new SyncDictionary<Type, string>();

        /// <summary>
        /// Маппинг между именами сущностей и их типами
        /// </summary>        
        private static readonly ImmutableDictionary<string, TypeInfo> typeMappingSource = new ImmutableDictionary<string, TypeInfo>();

        /// <summary>
        /// Маппинг между именами типизированных сущностей и их фабриками
        /// </summary>
        private static readonly IDictionary<string, IGenericListFactory> listFactoryMapping = new SyncDictionary<string, IGenericListFactory>();
        /// <summary>
        /// Keep processed Assemblies
        /// </summary>
        private static readonly IDictionary<Assembly, object> processedAssemblies = new SyncDictionary<Assembly, object>();

        /// <summary>
        /// Keep processed Entities
        /// </summary>
        private static readonly IDictionary<string, object> processedEntity = new SyncDictionary<string, object>();

        /// <summary>
        /// Загуженные видов сущностей
        /// </summary>
        private static readonly IDictionary<string, HashSet<string>> loadModes = new SyncDictionary<string, HashSet<string>>();


        /// <summary>
        /// Live view of the shared name-to-type map; entries are only ever added through
        /// typeMappingSource.AddRange at the end of ImportEntityTypes, never per attribute.
        /// </summary>
        internal static IDictionary<string, TypeInfo> TypeMapping => typeMappingSource.Dictionary;

        /// <summary>
        /// Загруженные виды сущностей
        /// </summary>
        public static IDictionary<string, HashSet<string>> LoadModes => loadModes;

        /// <summary>
        /// Получает из сборки все атрибуты, которые несут в себе отношения между
        /// клиентскими именами объектов и именами типов объектных классов
        /// и заполняет этой информацией внутренний кеш.
        /// </summary>
        public static void ImportEntityTypes(Assembly objectAssembly)
        {
            // A null assembly is ignored rather than rejected, so callers can pass the result of a
            // lookup that found nothing.
            if (objectAssembly == null)
            {
                return;
            }

            // Each assembly is scanned once; it is marked processed only after its entries are
            // published, so a scan that throws part way can be retried.
            if (processedAssemblies.ContainsKey(objectAssembly))
                return;

            // Only public types are scanned; attributes on internal types are never seen.
            Type[] types = objectAssembly.GetExportedTypes();

            // предварительно создать маппинг сущность-тип, чтобы иметь возможность проверить наличие сущности в данной сборке
            var entityTypeMapping = new Dictionary<string, TypeInfo>();

            // Entries are gathered in a local map first, so a name can pick up its type and its
            // factory from different classes in the same assembly before anything is published.
            foreach (Type t in types)
            {
                // Сделать связь entity тип
                var entityNameAttrs = Attribute.GetCustomAttributes(t, typeof(EntityNameAttribute));
                foreach (EntityNameAttribute attr in entityNameAttrs)
                {
                    // A name already mapped by an earlier assembly keeps its first mapping; later
                    // assemblies cannot override it.
                    if (!TypeMapping.ContainsKey(attr.Name))
                    {

                        TypeInfo typeInfo;
                        if (!entityTypeMapping.TryGetValue(attr.Name, out typeInfo))
                        {
                            typeInfo = new TypeInfo
                            {
                                EntityType = t
                            };
                            entityTypeMapping.Add(attr.Name, typeInfo);
                        }
                        else
                        {
                            // If two types in one assembly carry the same entity name, the later
                            // one in GetExportedTypes order wins.
                            typeInfo.EntityType = t;
                        }
                    }
                }

                // Сделать связь entity фабрика
                var entityObjectFactoryAttrs = Attribute.GetCustomAttributes(t, typeof(EntityObjectFactoryAttribute));
                foreach (EntityObjectFactoryAttribute attr in entityObjectFactoryAttrs)
                {
                    // Same first-assembly-wins rule as for types, applied to factories.
                    if (!TypeMapping.ContainsKey(attr.EntityName))
                    {
                        TypeInfo typeInfo;
                        if (!entityTypeMapping.TryGetValue(attr.EntityName, out typeInfo))
                        {
                            typeInfo = new TypeInfo
                            {
                                Factory = (IBusinessObjectBuilder)Activator.CreateInstance(attr.FactoryType)
                            };
                            entityTypeMapping.Add(attr.EntityName, typeInfo);
                        }
                        else
                        {
                            // The factory type needs a public parameterless constructor and must
                            // implement IBusinessObjectBuilder, or this throws and the assembly
                            // stays unprocessed.
                            typeInfo.Factory = (IBusinessObjectBuilder)Activator.CreateInstance(attr.FactoryType);
                        }
                    }
                }
            }

            // Names with a type but no declared factory fall back to reflection-based
            // construction.
            foreach (KeyValuePair<string, TypeInfo> item in entityTypeMapping)
            {
                if (item.Value.EntityType != null)
                {
                    if (item.Value.Factory == null)
                    {
                        item.Value.Factory = new ReflectionObjectFactory(item.Value.EntityType);
                    }
                }
            }

            // Factory-only entries (no EntityType) are dropped here, so a factory declared in one
            // assembly for a type declared in another is never registered.
            typeMappingSource.AddRange(entityTypeMapping.Where(l => l.Value.EntityType != null));
            // Value is unused; the dictionary serves as a set.
            processedAssemblies[objectAssembly] = null;
        }

        /// <summary>
        /// Получает из реализуемого типа тип интерфейса (если такой имеется)
        /// </summary>
        /// <param name="implementedType">Реализуемый тип</param>
        private static Type GetTypedEntityType(Type implementedType)
        {
            if (implementedType == null)
                return null;

            PublicInterfaceAttribute publicInterface = (PublicInterfaceAttribute)Attribute.GetCustomAttribute(
                implementedType, typeof(PublicInterfaceAttribute));
            if (publicInterface != null)
            {
                return (publicInterface.TypeInterface);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Получить класс-реализацию по имени сущности
        /// </summary>
        /// <param name="entityName">Имя сущности</param>
        private static Type GetTypeForEntity(string entityName, IRuntimeObjectManager objectManager)
        {
            // Map hit first; the import below runs only for names not yet registered as processed,
            // so a name that stays unresolved triggers ImportEntityTypes at most until someone
            // calls RegisterProcessedName for it.
            if (TypeMapping.TryGetValue(entityName, out TypeInfo info))
            {
                return info.EntityType;
            }

            if (!IsProcessed(entityName))
            {
                // Подгружаемые сборки, возможно, содержат новый тип. Загрузить его
                objectManager.ImportEntityTypes();

                if (TypeMapping.TryGetValue(entityName, out info))
                {
                    return info.EntityType;
                }
            }

            // Не нашли класс для данного entity name, вернем null
            return null;
        }

        /// <summary>
        /// Получить класс-фабрику по имени сущности
        /// </summary>
        /// <param name="entityName">Имя сущности</param>
        /// <param name="objectManager"></param>
        public static IBusinessObjectBuilder GetFactoryForEntity(string entityName, IRuntimeObjectManager objectManager)
        {
            // Same lookup-then-import pattern as GetTypeForEntity, but returns the factory, which
            // is never null for a published entry.
            if (TypeMapping.TryGetValue(entityName, out TypeInfo info))
            {
                return info.Factory;
            }
            else
            {
                if (!IsProcessed(entityName))
                {
                    // Подгружаемые сборки, возможно, содержат новый тип. Загрузить его
                    objectManager.ImportEntityTypes();

                    if (TypeMapping.TryGetValue(entityName, out info))
                    {
                        return info.Factory;
                    }
                }
            }
            // Не нашли класс для данного entity name, вернем null
            return null;
        }

        /// <summary>
        /// Получить классы в виде коллекции generic-листов
        /// по имени сущности
        /// </summary>
        /// <param name="entityName">Имя сущности</param>
        public static IGenericListFactory GetGenericListFactoryForEntityName(string entityName)
        {
            IGenericListFactory retval = null;

            // A cached factory is reused without touching the session context.
            if (listFactoryMapping.Keys.Contains(entityName))
            {
                retval = listFactoryMapping[entityName];
            }

            if (retval == null)
            {
                // Сначала проверяем, можем ли мы создать типизированный объект из имени
                IRuntimeObjectManager objectManager = SessionContext.CurrentContext.ObjectManager;

                Type classType = GetTypeForEntity(entityName, objectManager);

                if (classType == null)
                {
                    return null;
                }
                // Entities whose class lacks PublicInterfaceAttribute get no list factory and
                // return null, and are not cached, so each call repeats the lookup.
                Type baseInterface = GetTypedEntityType(classType);
                if (baseInterface != null)
                {
                    // Re-checked because another thread may have filled the entry since the first
                    // check; a race can still create two factories, and the last write is kept.
                    if (!listFactoryMapping.Keys.Contains(entityName))
                    {
                        Type factoryType = typeof(GenericListFactory<>);
                        // Example: a class whose PublicInterfaceAttribute names IDocument yields
                        // GenericListFactory<IDocument>.
                        Type typedFactoryType = factoryType.MakeGenericType(baseInterface);
                        IGenericListFactory factory = (IGenericListFactory)Activator.CreateInstance(typedFactoryType);
                        listFactoryMapping[entityName] = factory;
                        return factory;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Получить или построить имя сущности по атрибуту EntityName класса.
        /// </summary>
        /// <param name="classType">Тип класса</param>
        public static string GetEnityName(Type classType)
        {
            if (entityMapping.TryGetValue(classType, out string entityName))
            {
                return entityName;
            }

            // The result, including the "OBJECT" fallback, is cached per type, so the error is
            // logged only once per class.
            entityName = BuildEntityName(classType);
            entityMapping[classType] = entityName;
            return entityName;
        }

        /// <summary>
        /// Построить имя сущности по атрибуту EntityName класса.
        /// </summary>
        /// <param name="classType">Тип класса</param>
        private static string BuildEntityName(Type classType)
        {
            Type attributeType = typeof(EntityNameAttribute);
            // Only the first EntityNameAttribute is read here, while ImportEntityTypes registers
            // every one a type carries.
            if (!(Attribute.GetCustomAttribute(classType, attributeType) is EntityNameAttribute attr))
            {
                log.ErrorFormat("Свойство EntityName, атрибут EntityName не найден или пуст для {0}", classType.FullName);
                return "OBJECT";
            }
            else
            {
                return attr.Name;
            }
        }

        /// <summary>
        /// Регистрация по имени сущности как загруженной
        /// </summary>
        /// <param name="name">Имя сущности</param>
        public static void RegisterProcessedName(string name)
        {
            processedEntity[name] = null;
        }

        /// <summary>
        /// True once the name has been registered; lookups then stop triggering a fresh assembly
        /// import.
        /// </summary>
        public static bool IsProcessed(string name)
        {
            return processedEntity.ContainsKey(name);
        }

        /// <summary>
        /// Описание типа и фабрики объекта
        /// </summary>
        internal sealed class TypeInfo
        {
            private Type _entityType;

            private IBusinessObjectBuilder _factory;

            public Type EntityType { get => _entityType; set => _entityType = value; }

            public IBusinessObjectBuilder Factory { get => _factory; set => _factory = value; }
        }
    }
}
