/*
 * Builds a cache of per-journal records and uses them to work out which document entities and
 * filter constraints a user can reach through journals. Register installs LoadJournal as the cache
 * loader for journal IDs, and LoadJournal reads one journal row and turns it into a JournalRecord
 * through AddJournalRecord. The two GetDocumentSon overloads, GetAvailableRegJournals and
 * GetConsolidatedJournalsList read records only through dataManager.Cache.GetItem, so they depend
 * on that registration. Each of them then calls MakeRoleRightRequest with right code 513 to read
 * the user's and roles' rights rows and their FILTERID values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using FilterConstraint = TalbeVia.Server.Repository.Constraints.FilterConstraint;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Обработка данных журнала промежуточного хранения. Кэширование и запрос на получение данных.
    /// </summary>
    public class JournalList
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Cached description of one journal: its database key, optional card model and filter
        /// reference, and the document entity names derived from the card model.
        /// </summary>
        public class JournalRecord
        {
            public long DatabaseID;
            public long? FilterDatabaseID;
            /// <summary>
            /// When null, the entity names fall back to the unsuffixed REGISTEREDDOCUMENT and
            /// REGISTEREDARCHIVEDOCUMENT.
            /// </summary>
            public decimal? CardModelID;
            public string DocumentTypeName;
            public string ArchiveDocumentTypeName;
            /// <summary>
            /// признак того, что для журнала существует фильтр, обеспечивающий доступ пользователя
            /// </summary>
            public bool IsFilterVerified;
        }

        //регистрация в сервисе
        public static void Register(IDataManagerEx dataManager)
        {
            // Registers LoadJournal as the loader for JournalRecord items keyed by long journal ID
            // under the ABSTRACTJOURNAL entity.
            dataManager.Cache.RegisterCacheService<JournalRecord, long>(
                x => LoadJournal(dataManager, x), true, SystemEntities.ABSTRACTJOURNAL);
        }

        /// <param name="id">ID записи журнала</param>
        /// <returns>Параметры записи журнала</returns>
        private static KeyValuePair<JournalRecord, bool> LoadJournal(IDataManagerEx dataManager, long id)
        {
            //новая сущность журнала
            log.DebugFormat("Метод LoadJournal id={0}, вход", id);
                string entityName = SystemEntities.ABSTRACTJOURNAL;
                var journalEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

                // Selects the journal whose model key equals id and reads its model key, database
                // key, card ID and filter reference.
                var constraint = new AttributeConstraint(ConstraintOperations.Equal, (IAttribute)journalEntity.SingleModelKey, id, false, false);
                var query = new ReadQuery(journalEntity, constraint);
                query.AddAttribute(journalEntity.SingleModelKey);
                query.AddAttribute(journalEntity.SingleDatabaseKey);
                query.AddAttribute(AttributeNames.CARDID);
                query.AddAttribute("FilterRefID");
                DataTable selection = SimpleDataLoader.GetData(dataManager, query).DataTable;
                // When no row matches, a null record is returned, and the pair's second value is
                // true in this case as well as on success.
                if (selection.Rows.Count == 0)
                {
                    return new KeyValuePair<JournalRecord, bool>(null, true);
                }

                // If several rows match, only the first is turned into a record.
                var record = AddJournalRecord(dataManager, journalEntity, selection.Rows[0]);
                return new KeyValuePair<JournalRecord, bool>(record, true);
        }

        /// <summary>
        /// Создание записи журнала по строке выборки
        /// </summary>
        private static JournalRecord AddJournalRecord(IDataManagerEx dataManager, IEntity journalEntity, DataRow row)
        {
            var record = new JournalRecord();
            // Calling .Value throws InvalidOperationException when the database key cell is null,
            // so each journal row needs a database key; the card ID and filter ID stay nullable.
            record.DatabaseID = CommonUtils.GetCell<long>(row, journalEntity.SingleDatabaseKey.Name).Value;
            record.CardModelID = CommonUtils.GetCell<decimal>(row, AttributeNames.CARDID);
            record.FilterDatabaseID = CommonUtils.GetCell<long>(row, "FilterRefID");
            // For CardModelID 12 the names become REGISTEREDDOCUMENT_12 and
            // REGISTEREDARCHIVEDOCUMENT_12; with no card ID, the unsuffixed names are used.
            if (!record.CardModelID.HasValue)
            {
                record.DocumentTypeName = "REGISTEREDDOCUMENT";
                record.ArchiveDocumentTypeName = "REGISTEREDARCHIVEDOCUMENT";
            }
            else
            {
                record.DocumentTypeName = "REGISTEREDDOCUMENT_" + record.CardModelID;
                record.ArchiveDocumentTypeName = "REGISTEREDARCHIVEDOCUMENT_" + record.CardModelID;
            }

            //проверка фильтра журнала
            if (record.FilterDatabaseID.HasValue)
            {
                // IsFilterVerified is set only inside this branch, so it stays false when the
                // journal has no filter or when its document entity is missing from the
                // repository.
                var documentEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(record.DocumentTypeName);
                if (documentEntity == null)
                {
                    log.WarnFormat("AddJournalRecord: id {0}, cardID {1}, filterID {2}, entity not found",
                        record.DatabaseID, record.CardModelID, record.FilterDatabaseID);
                }
                else
                {
                    // VerifyFilter is called against the non-archive document entity, with null as
                    // its second argument.
                    record.IsFilterVerified = dataManager.VerifyFilter(record.FilterDatabaseID.Value, null, documentEntity);
                }
            }

            log.DebugFormat("Создана запись о журнале id={0}, cardID={1}, filterID={2}",
                record.DatabaseID, record.CardModelID, record.FilterDatabaseID);
            return record;
        }

        /// <summary>
        /// Получить имена сущностей, соотвествующих выбранному журналу или архиву, а также фильтр на эти сущности
        /// </summary>
        /// <param name="databaseID">код записи в журнале документов</param>
        public static void GetDocumentSon(IDataManagerEx dataManager, long databaseID, ref IServerEntity entity, out IFilterConstraint filter,
            long[] roles, out GroupConstraint filterQueryConstraint, long userID, bool isArchive)
        {
            
            log.Debug("Метод GetDocumentSon(), вход");
            filter = null;
            filterQueryConstraint = null;
            // databaseID is already a long, so dbId holds the same value.
            long dbId = CommonUtils.ConvertToLong(databaseID); //перевод в long
            JournalRecord ourRecord;

            //Поиск записи журнала (в кэше или по ID)
            dataManager.Cache.GetItem(dbId, out ourRecord);
            // On a cache miss the method returns with entity unchanged and both out values null.
            if (ourRecord == null)
            {
                //Пустой ответ с подробным логом
                log.Warn("Не найден журнал с ID '" + databaseID + "'");
                return;
            }

            //Обнаружена запись: 
            string entityName = isArchive ? ourRecord.ArchiveDocumentTypeName : ourRecord.DocumentTypeName;
            // isArchive selects the archive name, for example REGISTEREDARCHIVEDOCUMENT_12 instead
            // of REGISTEREDDOCUMENT_12; a name that is missing from the repository throws instead
            // of returning quietly.
            entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            if (entity == null)
            {
                throw new ProcessingException(log, "Сущность '{0}' не найдена в репозитории!", entityName);
            }

            //Если в записи журнала документов есть фильтр...
            //Возвращаем фильтр для сущности и все ее потомков.
            if (ourRecord.FilterDatabaseID.HasValue)
            {
                // The journal's own filter is keyed on the entity's database key, while the rights
                // filters below are keyed on its model key.
                filter = new FilterConstraint(entity.SingleDatabaseKey, ourRecord.FilterDatabaseID.Value);
            }

            //Заполняем фильтр для СИП
            //Формирование конструкторов запросов для выборки прав
            var querySearchRoleRight = MakeRoleRightRequest(roles, ourRecord.DatabaseID, 513m, userID, dataManager);

            //2. Выполнение запросов на выборку фильтров и их чтение
            try
            {
                // The rights query asks for right 513 on this journal's database ID for any of the
                // roles or for the user ID itself.
                DataTable selectionFilterOperRroles = SimpleDataLoader.GetData(dataManager, querySearchRoleRight).DataTable;
                // Every non-null FILTERID becomes a FilterConstraint bound to entity, and the
                // constraints are ORed, so a document that passes any one of them qualifies.
                filterQueryConstraint = new GroupConstraint(ConstraintGroups.Or);

                //заполнение фильтра условиями
                foreach (DataRow row in selectionFilterOperRroles.Rows)
                {
                    decimal? fid = CommonUtils.GetCell<decimal>(row, AttributeNames.FILTERID);
                    if ( fid != null )
                    {
                        var ourFilterCondition = new FilterConstraint(entity.SingleModelKey, fid.Value); // DocumentFilter
                        ourFilterCondition.SetEntity(entity);
                        filterQueryConstraint.AddSubConstraint(ourFilterCondition);
                    }
                    else //если есть запись без фильтра, то нет смысла выполнять и анализировать остальные закладки СИП
                    {
                        // A rights row with a null FILTERID removes all filters gathered so far
                        // and ends the loop, which leads to a null constraint below.
                        filterQueryConstraint.SubConstraints.Clear();
                        break; 
                    }
                }

                //если фильтр пустой, то обнуляем, следует считать, что нет доступа
                if (filterQueryConstraint.SubConstraints.Count == 0)
                {
                    // A null value results both when there are no rights rows and when an
                    // unfiltered row cleared the group.
                    filterQueryConstraint = null;
                }
            }
            catch (Exception exc)
            {
                // A failed rights read is only logged and the method returns normally; entity and
                // filter are already set, and filterQueryConstraint stays null if the query threw
                // before the group was created.
                log.Error("Не удалось прочитать данные о фильтрах, ошибка:", exc);
            }
            log.Debug("Метод GetDocumentSon(), выход");
        }

        // в рамках работ по "Функция работы с фильтрами для подчиненных
        // документов (при наличии доступа к главному документу)": 
        public static void GetDocumentSon(
            IDataManagerEx dataManager,
            ref IServerEntity entity, out IFilterConstraint filter,
            long[] roles, out GroupConstraint filterQueryConstraint, long userID)
        {
            
            log.Debug("Метод GetDocumentSon(), вход");
            filter = null;
            filterQueryConstraint = null;
            // Reads the model key of every journal whose FilterRefID is null, using an IsNull
            // condition.
            string entityName = SystemEntities.ABSTRACTJOURNAL;
            var tempJournalDefinition = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            var tempJournalDoc = tempJournalDefinition.GetAttribute(AttributeNames.FILTERREFID);

            // получаем нашу запись в таблице "журналы ЭД"
            AttributeConstraint queryJournalCondition = new AttributeConstraint((ConstraintOperations.IsNull), tempJournalDoc, null, false, true);

            ReadQuery queryJournal = new ReadQuery(tempJournalDefinition, queryJournalCondition);
            queryJournal.AddAttribute(tempJournalDefinition.SingleModelKey);
            DataTable selectionJournal = SimpleDataLoader.GetData(dataManager, queryJournal).DataTable;

            // Each journal that reaches the rights step overwrites filter and
            // filterQueryConstraint, so after the loop they describe the last such journal; if
            // none reaches it, both out values stay null.
            foreach (DataRow row in selectionJournal.Rows.Cast<DataRow>())
            {
                // если есть фильтр, то передаем его //
                long databaseID = DataSetTools.AsInt(row, "ID");

                //Поиск записи журнала (в кэше или по ID)
                JournalRecord ourRecord;
                // The ID column is read through DataSetTools.AsInt and widened to long for the
                // cache lookup.
                dataManager.Cache.GetItem(databaseID, out ourRecord);
                // Journals that are missing from the cache or that carry a filter reference are
                // skipped.
                if (ourRecord != null && !ourRecord.FilterDatabaseID.HasValue)
                {
                    entityName = ourRecord.DocumentTypeName;
                    entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
                    //если по какой-либо причине записи нет в справочнике документов, пишем ошибку в лог и пропускаем журнал:
                    if (entity == null)
                    {
                        // A missing entity is logged and the journal is skipped, whereas the first
                        // overload throws in this case.
                        log.ErrorFormat("Сущность '{0}' не найдена в репозитории!", ourRecord.DocumentTypeName);
                        continue;
                    }
                    //Возвращаем фильтр для сущности
                    if (ourRecord.FilterDatabaseID.HasValue)
                    {
                        filter = new FilterConstraint(entity.SingleDatabaseKey, ourRecord.FilterDatabaseID.Value);
                    }

                    //Заполняем фильтр для СИП
                    //Формирование конструкторов запросов для выборки прав
                    IReadQuery querySearchRoleRight = MakeRoleRightRequest(roles, ourRecord.DatabaseID, 513m, userID, dataManager);

                    //2. Выполнение запросов на выборку фильтров и их чтение
                    try
                    {
                        DataTable selectionFilterOperRroles = SimpleDataLoader.GetData(dataManager, querySearchRoleRight).DataTable;
                        filterQueryConstraint = new GroupConstraint(ConstraintGroups.Or);

                        //заполнение фильтра условиями
                        foreach (DataRow rowFltr in selectionFilterOperRroles.Rows)
                        {
                            // Unlike in the first overload, a row with a null FILTERID is simply
                            // skipped, so the group keeps the filters from the other rows and may
                            // end up empty rather than null.
                            var tempDoc = CommonUtils.GetCell<decimal>(rowFltr, AttributeNames.FILTERID);
                            if (tempDoc != null)
                            {
                                // создаем фильтр 
                                FilterConstraint ourFilterCondition = new FilterConstraint(entity.SingleModelKey, tempDoc.Value); // DocumentFilter
                                ourFilterCondition.SetEntity(entity);
                                filterQueryConstraint.AddSubConstraint(ourFilterCondition);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure is logged and the loop continues with the next journal.
                        log.Error("Не удалось прочитать данные о фильтрах, ошибка:", exc);
                    }
                }
            }
            log.Debug("Метод GetDocumentSon(), выход");
        }

        /// <summary>
        /// Получить все журналы, в которых пользователь (и его роли) имеют право просмотреть документ
        /// </summary>
        public static List<long> GetAvailableRegJournals(
            IDataManagerEx dataManager,
            long[] roles, out GroupConstraint filterGroupConstraint, long userID)
        {
                log.Debug("Метод GetAvailableRegJournals(), вход");

                // Reads every row of the JOURNAL entity with no constraint, taking only the model
                // key.
                string entityName = SystemEntities.JOURNAL;
                var journalEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

                var query = new ReadQuery(journalEntity, null);
                query.AddAttribute(journalEntity.SingleModelKey);
                DataTable selection = SimpleDataLoader.GetData(dataManager, query).DataTable;

                // The outer group ANDs one OR group per accessible journal, so a document must
                // satisfy some filter from each journal that is listed.
                filterGroupConstraint = new GroupConstraint(ConstraintGroups.And);

                var result = new List<long>();

                foreach (DataRow row in selection.Rows.Cast<DataRow>()) //для каждой записи из регистра журналов
                {
                    //Поиск записи журнала (в кэше или по ID)
                    long dbId = DataSetTools.AsInt(row, "ID");
                    JournalRecord ourRecord;
                    dataManager.Cache.GetItem(dbId, out ourRecord);
                    // Journals with a filter reference are skipped here;
                    // GetConsolidatedJournalsList accepts only journals that have one.
                    if (ourRecord == null || ourRecord.FilterDatabaseID.HasValue) 
                        continue;

                    //Обнаружена запись: 
                    string entityDocumentName = ourRecord.DocumentTypeName;
                    //если по какой-либо причине записи нет в справочнике документов, пишем ошибку в лог и пропускаем журнал:
                    var documentEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityDocumentName);
                    if (documentEntity == null)
                    {
                        log.ErrorFormat("Сущность '{0}' не найдена в репозитории!", entityDocumentName);
                        continue;
                    }

                    //Заполняем фильтр для СИП
                    //Формирование конструкторов запросов для выборки прав
                    IReadQuery querySearchRoleRight = MakeRoleRightRequest(roles, ourRecord.DatabaseID, 513m, userID, dataManager);

                    //2. Выполнение запросов на выборку фильтров и их чтение
                    try
                    {
                        DataTable selectionRights = SimpleDataLoader.GetData(dataManager, querySearchRoleRight).DataTable;
                        // A journal with no rights rows for the user or the roles is neither
                        // listed nor added to the constraint.
                        if (selectionRights.Rows.Count == 0) //нет прав на журнал, пропускаем этот журнал
                            continue;

                        // The journal ID is added as soon as any rights row exists, even if every
                        // row lacks a FILTERID, and in that case an empty OR group is still added
                        // below.
                        result.Add(dbId);

                        var filterConstraint = new GroupConstraint(ConstraintGroups.Or);

                        //заполнение фильтра условиями
                        foreach (DataRow rowFltr in selectionRights.Rows) //цикл по всем правам с учетом ролей
                        {
                            decimal? fid = CommonUtils.GetCell<decimal>(rowFltr, AttributeNames.FILTERID);
                            // Rows without a FILTERID add no condition, but unlike in the first
                            // GetDocumentSon overload they do not clear the group.
                            if (fid == null) continue;

                            // создаем фильтр 
                            var ourFilterCondition = new FilterConstraint(documentEntity.SingleModelKey, fid.Value); // DocumentFilter
                            ourFilterCondition.SetEntity(documentEntity);
                            filterConstraint.AddSubConstraint(ourFilterCondition);
                        }

                        filterGroupConstraint.AddSubConstraint(filterConstraint);
                    }
                    catch (Exception exc)
                    {
                        // Here a failed read aborts the whole call, whereas the GetDocumentSon
                        // overloads only log it.
                        throw new ProcessingException("Не удалось прочитать данные о фильтрах!", exc, log);
                    }
                }
                log.Debug("Метод GetAvailableRegJournals(), выход");
                return result;
        }

        /// <summary>
        /// Получение списка консолидированных журналов с фильтрами
        /// </summary>
        public static List<JournalRecord> GetConsolidatedJournalsList(IDataManagerEx dataManager, long[] roles, long userID)
        {
            
            log.Debug("Метод GetConsolidatedJournalsList(), вход");

            string entityName = SystemEntities.ABSTRACTJOURNAL;
            var journalEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            var journalDocument = journalEntity.GetAttribute("FilterRefID");

            // получаем записи в таблице фильтров, где журнал замещен на ЭД
            var queryJournalCondition = new AttributeConstraint((ConstraintOperations.IsNotNull), journalDocument, null, false, true);

            // The IsNotNull condition on FilterRefID reads only journals that reference a filter.
            var queryJournal = new ReadQuery(journalEntity, queryJournalCondition);
            queryJournal.AddAttribute(journalEntity.SingleModelKey);
            DataTable selectionJournal = SimpleDataLoader.GetData(dataManager, queryJournal).DataTable;

            var consolidatedJournals = new List<JournalRecord>();

            foreach (DataRow row in selectionJournal.Rows.Cast<DataRow>())
            {
                // если есть фильтр, то передаем его //
                long journalID = DataSetTools.AsInt(row, "ID");

                //Поиск записи журнала (в кэше или по ID)
                JournalRecord journal;
                dataManager.Cache.GetItem(journalID, out journal);
                // A journal is kept only if it is cached, has a filter ID, passed VerifyFilter
                // when it was loaded, and has at least one rights row for the user or the roles; a
                // journal whose filter failed verification is skipped before any rights query.
                if (journal == null || !journal.FilterDatabaseID.HasValue || !journal.IsFilterVerified)
                    continue;

                string entityName2 = journal.DocumentTypeName;
                //если по какой-либо причине записи нет в справочнике документов бросаем исключение:
                var entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName2);
                if (entity == null)
                {
                    // A missing document entity stops the whole listing with an exception.
                    throw new ProcessingException(log, "Сущность '{0}' не найдена в репозитории!", entityName2);
                }

                //Заполняем фильтр для СИП
                //Формирование конструкторов запросов для выборки прав
                var querySearchRoleRight = MakeRoleRightRequest(roles, journal.DatabaseID, 513m, userID, dataManager);

                //2. Выполнение запросов на выборку фильтров и их чтение
                try
                {
                    var selectionFilterOperRroles = SimpleDataLoader.GetData(dataManager, querySearchRoleRight).DataTable;
                    // Only whether rights rows exist matters here; their FILTERID values are not
                    // read.
                    if (selectionFilterOperRroles.Rows.Count == 0)
                        continue;

                    consolidatedJournals.Add(journal);
                }
                catch (Exception exc)
                {
                    throw new ProcessingException("Не удалось прочитать данные о фильтрах!", exc, log);
                }
            }
            log.Debug("Метод GetConsolidatedJournalsList(), выход");
            return consolidatedJournals;
        }

        /// <summary>
        /// Формирование набора прав для роли по аналогии с Client.MakeRoleRightRequest(..)
        /// </summary>
        protected static IReadQuery MakeRoleRightRequest(long[] roles, object databaseID, object rightID, long userId, IDataManagerEx dataManager)
        {
            //1. Формирование конструкторов запросов для выборки прав
            log.Debug("Метод MakeRoleRightRequest(string), выход");
            string rightsEntityName = SystemEntities.RIGHT;
            IServerEntity rightsEntityDefinition = dataManager.RepositoryManager.CurrentRepository.GetEntity(rightsEntityName);
            // The query reads RIGHT rows where (MEMBERID is any role or the user) AND ID equals
            // databaseID AND RIGHTID equals rightID; for roles {5, 7}, user 42, journal 100 and
            // right 513 this gives (MEMBERID=5 OR MEMBERID=7 OR MEMBERID=42) AND ID=100 AND
            // RIGHTID=513.
            var queryRoleRightQueryConstraint = new GroupConstraint(ConstraintGroups.And);
            var queryRoleRightAbstractTableActsIndividualsQueryConstraint = new GroupConstraint(ConstraintGroups.Or);

            // roles must not be null, because foreach over a null array throws; an empty array
            // leaves only the user condition in the OR group.
            foreach (long t in roles)
            {
                // Role IDs are compared as decimal, while userId is passed as a long.
                var roleID = (decimal)t;
                var queryRoleRightMemberIDCondition = new AttributeConstraint(ConstraintOperations.Equal, rightsEntityDefinition.GetAttribute(AttributeNames.MEMBERID), roleID);
                queryRoleRightAbstractTableActsIndividualsQueryConstraint.AddSubConstraint(queryRoleRightMemberIDCondition);
            }
            var queryRoleRightMemberIDCondition2 = new AttributeConstraint(ConstraintOperations.Equal, rightsEntityDefinition.GetAttribute(AttributeNames.MEMBERID), userId);
            queryRoleRightAbstractTableActsIndividualsQueryConstraint.AddSubConstraint(queryRoleRightMemberIDCondition2);
            queryRoleRightQueryConstraint.AddSubConstraint(queryRoleRightAbstractTableActsIndividualsQueryConstraint);

            var queryRoleRightObjectIDCondition = new AttributeConstraint(ConstraintOperations.Equal, rightsEntityDefinition.GetAttribute(AttributeNames.ID), databaseID);
            queryRoleRightQueryConstraint.AddSubConstraint(queryRoleRightObjectIDCondition);

            var queryRoleRightOperIDCondition = new AttributeConstraint(ConstraintOperations.Equal, rightsEntityDefinition.GetAttribute(AttributeNames.RIGHTID), rightID);
            queryRoleRightQueryConstraint.AddSubConstraint(queryRoleRightOperIDCondition);

            var queryRoleRight = new ReadQuery(rightsEntityDefinition, queryRoleRightQueryConstraint);
            // The selected columns include FILTERID, which the callers read from each returned
            // row.
            queryRoleRight.AddAttribute(AttributeNames.RIGHTID);
            queryRoleRight.AddAttribute(AttributeNames.ID);
            queryRoleRight.AddAttribute(AttributeNames.FILTERID);
            queryRoleRight.AddAttribute(AttributeNames.MEMBERID);

            log.Debug("Метод MakeRoleRightRequest(string), выход");
            return queryRoleRight;
        }
    }
}
