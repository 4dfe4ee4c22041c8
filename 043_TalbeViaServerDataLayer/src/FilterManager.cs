using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.CommonTypes;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using FilterConstraint = TalbeVia.Server.Repository.Constraints.FilterConstraint;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using TalbeVia.Repository;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Resolves saved filters by model ID or by database ID through the cache. The
    /// "filterReplacement" section can redirect filters to other IDs, or to stub filters that hide
    /// all rows or show all rows.
    /// </summary>
    public class FilterManager : IFilterManager, IDisposable
    {
        private const string COLUMN = "TABLECOLUMN";
        private const string LINK = "TABLEJOIN";
        private const string FILTER = "FILTER";
        private const string FILTERPARAMETER = "FILTERPARAMETER";

        internal const string BlockedFilterName = "blockedPredefinedFilter";
        internal const string IgnoredFilterName = "ignoredPredefinedFilter";

        private readonly ICacheManager cache;
        private readonly IDataManagerEx dataManager;
        private static readonly ILog log = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);
        private const string keyNumericID = "NumericID";
        private const string keyFromTableNumericID = "FromTableNumericID";
        private const string keyFromTableFilterID = "ID";
        private const string keyFilterRefID = "RefID";
        private const string keyFilterObjectID = "ObjID";
        private const string Equal = " = ";
        /// <summary>
        /// This is Default when the section is missing or empty. It is AllBlocked when the only
        /// entry is -1 mapped to 0, AllIgnored when the only entry is -1 mapped to -1, and Replace
        /// whenever there is any other entry.
        /// </summary>
        private ApplyMode applyMode = ApplyMode.Default;
        private enum ApplyMode {
            Default,
            Replace,
            AllIgnored,
            AllBlocked
        }
        private readonly Dictionary<long, long> filterReplacements;

        // эти фильтры используются лишь при их подмене как ссылка на пустой/полный фильтр
        private Filter blockedSQLFilter;
        private Filter ignoredSQLFilter;

        /// <summary>
        /// Загружает фильтры непосредственно по БД. Заглавная строка в таблице фильтров должна иметь в поле D_DATE значение NULL.
        /// </summary>
        public FilterManager(ICacheManager cache, IDataManagerEx dataManager) : this (cache, dataManager, ConfigurationManager.GetSection ("filterReplacement") as NameValueCollection)
        { }

        public FilterManager(ICacheManager cache, IDataManagerEx dataManager, NameValueCollection filterReplacementsCollection)
        {
            this.cache = cache;
            this.dataManager = dataManager;
            filterReplacements = ConvertToDictionary (filterReplacementsCollection);
            ProcessFilterReplacementSettings();
        }

        internal static Dictionary<long, long> ConvertToDictionary(NameValueCollection nameValueCollection)
        {
            // A missing section gives null, which ProcessFilterReplacementSettings treats like an
            // empty one.
            if (nameValueCollection == null)
                return null;

            var dictionary = new Dictionary<long, long>();
            foreach (var filterBindingKey in nameValueCollection.AllKeys)
            {
                long key, value;
                // An empty value becomes -1, so "42" = "" redirects filter 42 to the show-all
                // stub. A repeated config key arrives comma-joined, fails to parse and is skipped
                // with a warning. Two keys that parse to the same number, such as 5 and 05, make
                // Add throw.
                if (long.TryParse(filterBindingKey, out key) && long.TryParse(nameValueCollection[filterBindingKey] == String.Empty ? "-1" : nameValueCollection[filterBindingKey], out value))
                {
                    dictionary.Add(key, value);
                }
                else
                {
                    log.WarnFormat("Не удалось сконвертировать элемент секции подмены фильтров, ключ: {0}, значение: {1}", filterBindingKey, nameValueCollection[filterBindingKey]);
                }
            }
            return dictionary;
        }


        void ProcessFilterReplacementSettings()
        {
            if (filterReplacements == null || filterReplacements.Count <= 0)
                return;

            // The stub filters are built only when at least one entry exists. FindFilter returns
            // them only in non-default modes, so they are never null there. Their SQL text makes
            // every row fail or pass.
            FilterData data = new FilterData
            {
                IsSQL = true, IsPersonal = false, TableID = 0, 
                FilterName = BlockedFilterName, Description = "Фильтр скрывает все записи", 
                SQLText = "1 = 0"
            };
            
            blockedSQLFilter = new Filter(data, dataManager);

            data = new FilterData
            {
                IsSQL = true, IsPersonal = false, TableID = 0,
                FilterName = IgnoredFilterName, Description = "Фильтр показывает все записи",
                SQLText = "1 = 1"
            };
            
            ignoredSQLFilter = new Filter(data, dataManager);

            // A lone -1 entry with a value other than 0 or -1 leaves the mode Default. When -1
            // sits beside other keys, it is an ordinary replacement key.
            if (filterReplacements.Count == 1 && filterReplacements.Keys.First() == -1)
            {
                // только подмена на полный/пустой фильтр
                if (filterReplacements[-1] == 0)
                    applyMode = ApplyMode.AllBlocked;
                if (filterReplacements[-1] == -1)
                    applyMode = ApplyMode.AllIgnored;
            }
            else if (filterReplacements.Count > 0)
            {
                // есть другие подмены
                applyMode = ApplyMode.Replace;
            }
        }

        public bool Initialize()
        {
            bool res = true;

            dataManager.RepositoryManager.EnsureServerVersion();

            // Both services hang on the FILTER entity. Filter is keyed by model ID, and DbFilter
            // maps a database ID to that model ID.
            cache.RegisterCacheService<Filter, long>(CreateFilter, false, FILTER);
            cache.RegisterCacheService<DbFilter, long>(CreateDbFilter, false, FILTER);
            return res;
        }

        public void Dispose ()
        { }

        /// <summary>
        /// Очищает в кэше закэшированный фильтр. Удалять для медиативного кэша - не надо, ибо фильтров там нет.
        /// </summary>
        /// <param name="filterID"></param>
        public void RemoveFilterFromCache(long filterID)
        {
            Filter filter = null;
            if (!cache.FindCachedItem(filterID, out filter))  // если фильтр не кэширован - ничего удалять не надо.
                return;
            cache.RemoveItem<Filter, long> (filterID);         // удаляем из кэша по идентификатору
            if (filter == null) 
                return;
            cache.RemoveItem<DbFilter, long>(filter.DatabaseID); // и по идентификатору из таблицы фильтров БД (также если существует)
        }

        /// <summary>
        /// Транслирует тест фильтра из текста представления IFilterConstraint в текст на языке SQL
        /// </summary>
        /// <param name="constraint"></param>
        /// <param name="entity">сущность для которой требуется транслировать фильтр в SQL</param>
        /// <returns>сгенерированный текст представления условия IConstraint</returns>
        public IConstraint TranslateFilterConstraint(IFilterConstraint constraint, IServerEntity entity)
        {
            if (constraint == null)
                return null;
            var repository = constraint.Attribute.Owner.Repository;
            long id = constraint.ID;
            var filter = FindFilter(id, constraint.IsDatabaseID);
            // если мы не смогли найти такого фильтра на сервере просто что то сделать
            if (filter == null)
                return null;

            // особый случай, мы встретили запрос на фильтр-заглушку
            if (filter.Name == FilterManager.BlockedFilterName)
                return SystemConstraint.Blocking;
            if (filter.Name == FilterManager.IgnoredFilterName)
                return SystemConstraint.Ignoring;

            // если тот фильтр, что ужи найден в кэше отличается от того, что в constraint нужно заменить constraint другим
            if ((constraint.IsDatabaseID && filter.DatabaseID != id) || (!constraint.IsDatabaseID && filter.ID != id))
            {
                var oldConstraint = constraint;
                constraint = new FilterConstraint(constraint.Attribute,  filter.ID, false);
                constraint.Parameters.Add(oldConstraint.Parameters);
            }
            
            // в случае SQL фильтра транслировать нечего - возвращаем те же что и были - с возможной поправкой дополнительного параметра - EntityName
            if (filter.IsSQL)
                return constraint;
            // в противном случае переводим констрэйнт в формат работающий на уровне слоя репозитория и возвращаем его наружу, далее исполнение идет в случае SimpleConstraint
            return filter.TranslateFilterToConstraint(constraint.Parameters, entity ?? CommonUtils.Cast<IServerEntity>(constraint.Attribute.Owner, true));
        }

        /// <summary>
        /// Производит построение SQL текста, необходимого для последующей вставки в условие WHERE. Если фильтр представлен в нативном формате, он
        /// транслируется в SQL-контраинт.
        /// </summary>
        /// <param name="constraint">ссылка на условие фильтра</param>
        /// <param name="query">запрос</param>
        /// <param name="userID"></param>
        /// <param name="allocator"></param>
        /// <param name="wrapper"></param>
        /// <param name="attributeMacros"></param>
        /// <param name="unicodeHelper"></param>
        /// <param name="fullTextSearch"></param>
        /// <param name="additionalConstraint">Дополнительньное условие - если оно появится</param>
        /// <returns>Текст SQL-выражения для вставки в WHERE</returns>
        public string MakeFilterSql (IFilterConstraint constraint, IReadQuery query, long userID, IParameterAllocator allocator, IValueWrapper wrapper, IMacroProviderEx attributeMacros, IUnicodeHelper unicodeHelper, IFullTextSearchProvider fullTextSearch, out IConstraint additionalConstraint)
        {
            log.DebugFormat("FilterManager.MakeFilterSql: id = {0}", constraint == null ? -1 : constraint.ID);
            additionalConstraint = null;

            if (constraint == null)
                return string.Empty;
         
            var repository = constraint.Attribute.Owner.Repository;
            long id = constraint.ID;
            Filter filter = FindFilter(id, constraint.IsDatabaseID) as Filter;
          
            // если мы не смогли найти такого фильтра на сервере просто что то сделать
            if (filter == null)
                return string.Empty;

            if (!filter.IsSQL)
            {
                log.Error("Попытка сформировать SQL-предложение для фильтра не в формате SQL!");
                return string.Empty;
            }

            // The result is stored on the cached Filter, so each SQL filter is checked once per
            // cache lifetime. A filter that failed throws on every call until it is evicted.
            if (!query.Hints.SkipSqlFilterVerification)
            {
                if (filter.VerificationStage == FilterVerificationStage.NotTested)
                {
                    // ссылка на объект требуется для того чтобы обеспечить работу локализованных имен
                    IServerEntity referenceEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(FILTER);
                    // VerifyFilter runs on query.Entity here, because no entity is passed.
                    filter.VerificationStage = VerifyFilter(filter, query, null)
                                                   ? FilterVerificationStage.Passed
                                                   : FilterVerificationStage.Failed;
                }
                if (filter.VerificationStage == FilterVerificationStage.Failed)
                {
                    throw new TalbeVia.Common.Interfaces.Exceptions.ValidationException(log, "IncorrectSqlFilter", (Dictionary<long, string>)null,
                        "SQL фильтр не корректный: FitlerID={0}", filter.ID);
                }
            }

            return filter.MakeFilterSql (query.Entity, userID, constraint.Parameters, allocator, wrapper, attributeMacros, unicodeHelper, fullTextSearch, query.Hints.SkipFullTextSearch, out additionalConstraint);
        }

        /// <summary>
        /// Находит Filter по его идентификатору в кэше; если его там нет, кэш создает его по БД.
        /// </summary>
        /// <param name="filterID"></param>
        /// <param name="isDatabaseID">Если подано значение true, то ссылка на фильтр - это primary key таблице FILTER (т.е. это ModelID),
        /// если подано значение false, то ссылка - это число в бинарном представлении настроек, ссылающихся на фильтр - он же ModelID</param>
        /// <returns></returns>
        public IFilter FindFilter (long filterID, bool isDatabaseID)
        {
            log.DebugFormat("FindFilter. id={0}, isDb={1}", filterID, isDatabaseID);
            // In the all-blocked and all-ignored modes, no cache or database access happens at
            // all.
            if (applyMode == ApplyMode.AllBlocked)
                return blockedSQLFilter;
            if (applyMode == ApplyMode.AllIgnored)
                return ignoredSQLFilter;
            // A database ID is first turned into a model ID and then resolved again. Replacement
            // keys are therefore always model IDs.
            if (isDatabaseID)
            {
                DbFilter dbFilter;
                cache.GetItem(filterID, out dbFilter);
                if (dbFilter == null)
                {
                    log.DebugFormat("Фильтр с БД идентификатором {0} не найден", filterID);
                    return null;
                }
                return FindFilter(dbFilter.FilterModelID, false);
            }
            // Replacement is applied once, so a target ID is not redirected again. A target of 0
            // gives the hide-all stub and -1 gives the show-all stub.
            if (applyMode == ApplyMode.Replace)
            {
                filterID = ReplaceFilterID(filterID);
                if (filterID == 0)
                    return blockedSQLFilter;
                if (filterID == -1)
                    return ignoredSQLFilter;
            }
            Filter filter;
            cache.GetItem(filterID, out filter);
            if (filter == null)
            {
                log.DebugFormat("Фильтр с модельным идентификатором {0} не найден", filterID);
            }
            return filter;
        }

        /// <summary>
        /// Проверяет, является ли допустимым текст фильтра в формате SQL
        /// </summary>
        /// <param name="filter">фильтр</param>
        /// <param name="readQuery">запрос, в рамках которого происходит проверка</param>
        /// <param name="readEntity">базовая сущность для запроса</param>
        /// <returns></returns>
        public bool VerifyFilter(IFilter filter, IReadQuery readQuery, IEntity readEntity = null)
        {
            log.DebugFormat("VerifyFilter. Вход, filterID = {0}", filter.ID);
            long databaseID = filter.DatabaseID;

            if (readQuery == null && readEntity == null)
            {
                log.Warn("VerifyFilter. Переданы пустые аргументы");
                return false;
            }
            // When both are given they must be the same instance, so the filter cannot be checked
            // against one table while the query reads another.
            if (readEntity != null && readQuery != null && !ReferenceEquals(readEntity, readQuery.Entity))
            {
                log.WarnFormat("VerifyFilter. Переданы несовместимые сущности, фейлим валидацию: entity1={0}, entity2={1}", readEntity, readQuery.Entity);
                return false;
            }
            // приоритет отдается переданной сущности, не даем делать грязных явлений, когда сущность айди фильтра относиться к одной таблицея, а query содержит другую
            IEntity entity = readEntity ?? readQuery.Entity;

            // A fresh query is used, so none of the caller's constraints or hints leak into the
            // check.
            ReadQuery query = new ReadQuery(entity, null);
            IAttribute filterID = entity.GetAttribute(keyFromTableFilterID);
            if (filterID == null)
            {
                log.ErrorFormat("VerifyFilter. В сущности {0} не найден атрибут ID", entity.Name);
                return false;
            }
            // если в запросе присутствуют атрибуты то нужно добавить только их
            if (readQuery != null && readQuery.Attributes.Any())
            {
                // добавим все атрибуты что не предстоит обрабатывать
                foreach (var attributeEntry in readQuery.Attributes)
                {
                    query.AddAttribute(attributeEntry.Attribute);
                } 
            } // если нет, то добавим все атрибуты, кроме ключевых
            else
            {
                // добавим все атрибуты, кроме бинарной инкапсуляции, так как поле BLOB оказывает сильное влияние на производительность, кроме того не все базы данных поддерживают представление BLOB в методах не дающих чтения следующей записи.
                foreach (var attribute in entity.GetAllGroupMembers((ServerTypes.GroupAttributes.Base | ServerTypes.GroupAttributes.Primary | ServerTypes.GroupAttributes.Indexes).ToString()))
                {
                    query.AddAttribute (attribute as IServerAttribute);
                }
            }

            // то условие что в основе своей фильтра
            FilterConstraint constraint = new FilterConstraint(entity.SingleModelKey.Name, databaseID, true);
            constraint.SetEntity(entity);

            // добавим параметры фильтра к запросу
            if (filter.IsParametrized)
            {
                foreach (FilterParameterInfo parameterInfo in filter.Parameters)
                {
                    // Each parameter gets an empty value only so the SQL text can be built. Only
                    // whether the statement runs matters.
                    constraint.Parameters.Add (parameterInfo.PhysicalName, String.Empty);
                }
            }

            query.AddConstraint(constraint);

            // то условие что всегда равно истине
            AttributeConstraint constraintFromID = new AttributeConstraint(ConstraintOperations.IsNotNull, filterID, null, true);
            query.AddConstraint(constraintFromID);

            // выполнить запрос и убедиться что не возникает ошибок - специальный hint позволяет не добавлять еще веток к условия, иначе у нас рекурсий
            // получится
            query.Hints.SkipSqlFilterVerification = true;
            try
            {
                // The loaded data is discarded; success means only that the load did not throw.
                var res = SimpleDataLoader.GetData(dataManager, query).Data;
                log.DebugFormat("VerifyFilter. Выход, filterID={0}, true", databaseID);
                return true;
            }
            catch (Exception ex)
            {
                log.WarnFormat("VerifyFilter: id {0}, entity {1}", databaseID, entity);
                log.Debug("exception:", ex);
                log.DebugFormat("VerifyFilter. Выход, filterID={0}, false", databaseID);
                return false;
            }

        }

        private long ReplaceFilterID(long filterID)
        {
            if(filterReplacements.TryGetValue(filterID, out var dictFilterID))
            {
                return dictFilterID;
            }
            return filterID;
        }

        /// <summary>
        /// Cache factory for database IDs. It also stores the built Filter under its model ID, so
        /// the follow-up FindFilter by model ID hits the cache.
        /// </summary>
        private KeyValuePair<DbFilter, bool> CreateDbFilter(long databaseID)
        {
            var filter = BuildFilter(databaseID, true);
            if (filter == null)
            {
                log.DebugFormat("CreateDbFilter. databaseId={0}. set null", databaseID);
                return new KeyValuePair<DbFilter, bool>(null, true);
            }

            log.DebugFormat("CreateDbFilter. databaseId={0}. created. ID={1}", databaseID, filter.ID);
            // надо еще и запись в кэш написать. чтобы при следующем резолве ссылаться уже на фильтры.
            cache.SetItem(filter.ID, true, filter);

            return new KeyValuePair<DbFilter, bool>(new DbFilter { FilterModelID = filter.ID }, true);
        }

        /// <summary>
        /// Cache factory for model IDs. It also seeds the database-ID mapping, so later lookups by
        /// database ID avoid a second build.
        /// </summary>
        private KeyValuePair<Filter, bool> CreateFilter(long filterID)
        {
            var filter = BuildFilter(filterID, false);
            if (filter == null)
                return new KeyValuePair<Filter, bool>(null, true);

            // надо еще и запись в кэш написать. чтобы при следующем резолве ссылаться уже на фильтры.
            cache.SetItem(filter.DatabaseID, true, new DbFilter { FilterModelID = filter.ID });

            return new KeyValuePair<Filter, bool>(filter, true);
        }

        /// <summary>
        /// Reads the FILTER row by RefID for a database ID or by ObjID for a model ID. If several
        /// rows match, only the first is used. Returns null when no row matches or parsing fails.
        /// </summary>
        private Filter BuildFilter(long filterID, bool isDatabaseID)
        {
            IServerRepository repo = dataManager.RepositoryManager.CurrentRepository;

            var filterEntity = repo.GetEntity(FILTER);
            
            // построить первую таблицу - если ее нет, то просто выходим
            IServerAttribute attr = filterEntity.GetAttribute(isDatabaseID ? keyFilterRefID : keyFilterObjectID);
            AttributeConstraint constraint = AttributeConstraint.Equal(attr, filterID);

            DataTable table = BuildTable(filterEntity, constraint);

            DataRowCollection firstTableRows = table.Rows;
            if (table.Rows.Count == 0)
            {
                log.DebugFormat("BuildFilter. id={0}, isDb={1}, no rows.", filterID, isDatabaseID);
                return null;
            }

            // the next step is to build all filter parameters
            var filterParameterEntity = repo.GetEntity(FILTERPARAMETER);
            attr = filterParameterEntity.GetAttribute(keyFromTableFilterID);
            // Parameters are linked through FILTERPARAMETER.ID equal to the RefID of the filter
            // row.
            constraint = AttributeConstraint.Equal(attr, firstTableRows[0].AsLong(keyFilterRefID));
            DataTable parameterTable = BuildTable(filterParameterEntity, constraint);

            FilterData filterData = FilterUtils.ParseFilterData (firstTableRows[0], parameterTable.Rows.Cast <DataRow>().ToArray());
            if (filterData == null)
            {
                log.DebugFormat("BuildFilter. id={0}, isDb={1}, parsing failed.", filterID, isDatabaseID);
                return null;
            }
            log.DebugFormat("BuildFilter. id={0}, isDb={1}, created.", filterID, isDatabaseID);
            var filter = new Filter (filterData, dataManager);
            // Only SQL text needs checking, so non-SQL filters are marked verified as soon as they
            // are built.
            if (!filter.IsSQL)
            {
                filter.VerificationStage = FilterVerificationStage.Passed;
            }
            return filter;
        }

        /// <summary>
        /// Reads every server attribute of the entity. Any load failure is rethrown as
        /// RepositoryException.
        /// </summary>
        private DataTable BuildTable (IServerEntity entity, IConstraint constraint)
        {
            log.Debug("Метод BuildTable");

            ReadQuery query = new ReadQuery(entity, constraint);
            var allAttributes = entity.AllServerAttributes;
            foreach (var attribute in allAttributes)
            {
                query.AddAttribute(attribute, SortModes.None, true);
            }

            log.DebugFormat("Запрос для entity: {0}", entity.Name);
            DataTable table = null;
            try
            {
                table = SimpleDataLoader.GetData(dataManager, query).DataTable;
                log.DebugFormat("Получено записей: {0}", table.Rows.Count);
            }
            catch (Exception e)
            {
                throw new RepositoryException("Не построена таблица для поддержки фильтров", e, log);
            }
            return table;
        }

        /// <summary>
        /// Holds only the model ID, so lookups by database ID share the single Filter cached under
        /// its model ID.
        /// </summary>
        private sealed class DbFilter
        {
            public long FilterModelID { get; set; }
        }
    }
}
