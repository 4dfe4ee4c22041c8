/*
 * Builds a "FlexCards" repository module from the relational metadata of a document database, then
 * saves it through RGenRepositoryManager. ConvertCards is the single entry point and fixes the
 * order. It opens one connection, fills the static lookup tables (tables, columns, entity-to-table
 * map, vocabularies, views, cards, object types, common and link tables), and then converts either
 * by views or by metadata, depending on the GenerationRepository setting. Each conversion stage
 * pushes the module into the live repository with ReplaceModule and UpdateData, so later stages
 * can look up entities made by earlier ones. All loaded data lives in static collections shared by
 * every method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using Devart.Data.Oracle;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonConstants.System;
using TalbeVia.Repository;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using RepositoryModule = TalbeVia.Server.Repository.RepositoryModule;
using LinkedAttribute = TalbeVia.Server.Repository.LinkedAttribute;
using AttributeBuilder = TalbeVia.Server.Repository.AttributeBuilder;
using Entity = TalbeVia.Server.Repository.Entity;
using ViewAttribute = TalbeVia.Server.Repository.ViewAttribute;
using Many2ManyChild = TalbeVia.Server.Repository.Many2ManyChild;
using ReferenceAttribute = TalbeVia.Server.Repository.ReferenceAttribute;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    /// <summary>
    /// Loads card metadata over one open IDbConnection and turns it into repository entities. Most
    /// state is static, so every instance and run shares the same lookup collections, and the
    /// dictionaries use Add, which throws on a key that is already present.
    /// </summary>
    public class Processor
    {
        /// <summary>
        /// Selects which SQL dialect each Load method issues and which connection type
        /// CreateConnection builds; Unknown is only the "not yet read" marker for the lazy
        /// DataProvider property.
        /// </summary>
        public enum DataProviderEnum
        {
            /// <summary> Oracle </summary>
            Oracle,

            /// <summary> MSSQL </summary>
            MSSQL,

            /// <summary> Не конкретизирован </summary>
            Unknown
        }

        #region Константы

        /// <summary> Признак блокируемости </summary>
        private const bool IsLocable = false;

        /// <summary> Номер ключа </summary>
        private const int KeyNumber = 0;

        /// <summary> Имя родительского поля </summary>
        private const string ParentFieldName = "";

        private const string None = "NONE";
        /// <summary>
        /// Passed as the string in two argument positions of every AddAttribute, AddReference and
        /// AddLinkedAttribute call below, so all generated attributes get the same value there.
        /// </summary>
        private const string AutoSearchIndex = "-1";

        #endregion

        /// <summary> Соединение с БД </summary>
        private IDbConnection connection;

        /// <summary> Процессор преобразования карточек </summary>
        public Processor()
        {
            // Does no setup; the connection and all lookup data are created later by ConvertCards.
            log.Debug("Конструктор");
        }

        #region Свойства

        /// <summary> Тип провайдера данных </summary>
        public static DataProviderEnum DataProvider
        {
            // Resolves the provider lazily from the DataProvider app setting on first read and
            // caches it in the static field, so later changes to the config are not seen.
            get
            {
                // Unknown means neither the setter nor an earlier read has set the value yet; once
                // set, this branch is skipped for the rest of the process.
                if (_dataProvider == DataProviderEnum.Unknown)
                {
                    string dataProvider = ConfigurationManager.AppSettings["DataProvider"];
                    // The comparison ignores case, so "oracle", "ORACLE" and "Oracle" all give
                    // DataProviderEnum.Oracle; any other value, including a missing key, ends in
                    // the exception below.
                    if (string.Equals(dataProvider, "Oracle", StringComparison.OrdinalIgnoreCase))
                    {
                        _dataProvider = DataProviderEnum.Oracle;
                    }
                    else if (string.Equals(dataProvider, "MSSQL", StringComparison.OrdinalIgnoreCase))
                    {
                        _dataProvider = DataProviderEnum.MSSQL;
                    }
                    else
                    {
                        throw new LoggedException("Неверно задано значение параметра DataProvider в конфигурационном файле. Возможные значения: Oracle, MSSQL", log);
                    }
                }
                return _dataProvider;
            }
            set
            {
                // Unknown is refused because the getter would treat it as "not set" and reread the
                // config, silently undoing the assignment.
                if (value == DataProviderEnum.Unknown)
                {
                    throw new ArgumentException("Устанавливаемое значение не может быть неопределенным");
                }
                _dataProvider = value;
            }
        }

        #endregion

        #region Открытые методы

        /// <summary> Провести конвертацию карточек документов и проектов </summary>
        public void ConvertCards()
        {
            // ToUpper makes the choice case-insensitive: "View", "view" and "VIEW" all select
            // view-based conversion.
            string generationRepository = ConfigurationManager.AppSettings["GenerationRepository"].ToUpper();
            var generationRepositoryView = generationRepository == "VIEW";
            var generationRepositoryMetadata = generationRepository == "METADATA";
            if (!generationRepositoryView && !generationRepositoryMetadata)
            {
                throw new Exception("Неверно задано значение параметра GenerationRepository в конфигурационном файле. Возможные значения: View, Metadata");
            }
            // Plain string concatenation with no separator added between "Groups" and the setting,
            // so any path separator or extension has to come from the NewRepository value itself.
            string fullBaseReporitateFileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Groups" + ConfigurationManager.AppSettings["NewRepository"];

            // Removes the previous output before generation; File.Delete does not throw when the
            // file is absent, so a first run works too.
            File.Delete(fullBaseReporitateFileName);
            RGenRepositoryManager.Instance.LoadServerVersion();

            // Must come before every Load call, because GetRows uses the connection field that
            // this opens.
            CreateConnection();

            // Tables load first because LoadColumns, SetEntitiesByTable and the common and
            // many-to-many loaders all look tables up by ID or by upper-case name.
            LoadTables();
            // Fills column metadata and ReferenceTo links, which need tablesByUName; UpdateLength
            // right after uses these column lengths on the server repository's existing entities.
            LoadColumns();
            UpdateLength();

            // Builds entitiesByTable from the entities already in the loaded repository;
            // CreateChilds and AddToRepositoryCommonTables later resolve reference columns through
            // this map.
            SetEntitiesByTable();
            LoadVocabularies();
            LoadViews();
            LoadCards();
            // Object types load after cards; only UpdateCaptionEntity reads objectsByName, and
            // that runs after conversion.
            LoadObjects();

            // Both loaders index tablesByID, so they must follow LoadTables, and a table ID that
            // is deleted or not loaded raises KeyNotFoundException.
            LoadCommonTables();
            LoadMany2ManyTables();

            if (generationRepositoryMetadata)
            {
                ConvertAndSaveByMetadata();
            }
            else
            {
                ConvertAndSaveByView();
            }

            // Runs a second time so that attributes created during conversion also get their
            // lengths from the database columns.
            UpdateLength();
            UpdateCaptionEntity();

            if (generationRepositoryMetadata)
            {
                log.Info("При конвертации по метаданным процедура для фиксации ошибок в клиентской БД не вызывается");
            }
            else
            {
                PatchRepository();
            }
            // Cleanup and save come last so that patches, caption updates and length updates are
            // all in the saved repository; the view flag is passed on to Save.
            RGenRepositoryManager.InternalInstance.Repository.RemoveInvalidEntities();
            RGenRepositoryManager.Instance.Save(generationRepositoryView);
        }

        /// <summary> Применить патч к репозиторию </summary>
        private static void PatchRepository()
        {
            // Builds the patcher from the type named in the RepositoryPatcherType setting; when
            // the helper returns null, no patch is applied and the repository stays as converted.
            IRepositoryPatcher repositoryPatcher = AppSettingsHelper.CreateInstanceFromSettings<IRepositoryPatcher>("RepositoryPatcherType");
            if (repositoryPatcher != null)
            {
                repositoryPatcher.Patch(RGenRepositoryManager.InternalInstance.Repository);
                // Refreshes the repository after the patch has changed it, the same way each
                // conversion stage does.
                RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);
            }
        }

        /// <summary> Получить размер по колонке и таблице </summary>
        /// <param name="tableName">Имя таблицы</param>
        /// <param name="columnName">Имя колонки</param>
        /// <returns>Размер</returns>
        private static int GetLength(string tableName, string columnName)
        {
            // A missing table and a missing column both give 0, which UpdateLength reads as "no
            // length known" and leaves unchanged; tableName must already be upper case to match
            // the keys.
            if (!tablesByUName.ContainsKey(tableName))
            {
                return 0;
            }
            Column column = tablesByUName[tableName].GetColumn(columnName);
            return column != null ? column.Length : 0;
        }

        /// <summary> Обновить размеры атрибутов, указанных в LDAttrType, с учетом типов данных в БД </summary>
        private static void UpdateLength()
        {
            // Walks every entity in the repository, not only the FlexCards module, so existing
            // server entities get lengths as well.
            foreach (TalbeVia.Server.Repository.Interfaces.IServerEntity entity in RGenRepositoryManager.InternalInstance.Repository.Entities.Cast<IServerEntity>())
            {
                foreach (IServerAttribute attribute in entity.ServerAttributes)
                {
                    // Only string and object attributes carry a length; linked attributes are
                    // excluded and their lengths are not changed here.
                    if (attribute.Type == DataTypes.String || attribute.Type == DataTypes.Object)
                    {
                        if (!(attribute is LinkedAttribute))
                        {
                            try
                            {
                                // Join.Table is upper-cased to match the tablesByUName keys; the
                                // column name is passed as is and matched by Table.GetColumn.
                                int length = GetLength(attribute.Join.Table.ToUpper(), attribute.Column);
                                // Fills a length only when the database knows one and the
                                // attribute has none: DB length 255 with attribute length 0
                                // becomes 255, while an attribute already at 100 stays 100.
                                if (length != 0 && attribute.Length == 0)
                                {
                                    AttributeBuilder.SetLength(attribute, length);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            // Applies the changed lengths to the repository's derived data in one pass after the
            // loop.
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);
        }

        /// <summary> Обновить имена сущностей, указанных в LDTable, с учетом наименований типов объектов </summary>
        private static void UpdateCaptionEntity()
        {
            // Replaces a caption only where it still equals the entity name, so captions set to
            // something else are kept.
            foreach (TalbeVia.Server.Repository.Interfaces.IServerEntity entity in RGenRepositoryManager.InternalInstance.Repository.ServerEntities)
            {
                if (entity.Name == entity.Caption)
                {
                    // An entity with a Type takes its caption from that object type's
                    // DisplayLabel; if the type is not in objectsByName, the root-table fallback
                    // below is not tried.
                    if (!string.IsNullOrEmpty(entity.Type))
                    {
                        if (objectsByName.ContainsKey(entity.Type))
                        {
                            Object opject = objectsByName[entity.Type];
                            string displayLabel = opject.DisplayLabel;
                            if (!string.IsNullOrEmpty(displayLabel))
                            {
                                ((Entity)entity).Caption = displayLabel;
                            }
                        }
                    }
                    else if (entity.RootJoin != null && !string.IsNullOrEmpty(entity.RootJoin.Table) && tablesByUName.ContainsKey(entity.RootJoin.Table.ToUpper()))
                    {
                        Table table = tablesByUName[entity.RootJoin.Table.ToUpper()];
                        string displayLabel = table.DisplayLabel;
                        if (!string.IsNullOrEmpty(displayLabel))
                        {
                            ((Entity)entity).Caption = displayLabel;
                        }
                    }
                }
            }
            // Refreshes repository data once after all caption changes.
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);
        }

        /// <summary> Создать сущности для проектов </summary>
        /// <param name="module">Модуль в который добавляются сущности</param>
        private static void CreateEntityForProject(RepositoryModule module)
        {
            // Creates one project entity per card, except the base DOCUMENT card. For a card
            // entity named, for example, DOCUMENT_15, this gives DOCUMENTPROJECT_15 with flex name
            // DOCUMENT_15%DOCUMENTPROJECT.
            foreach (var card in cardsByID.Values)
            {
                if (card.EntityName != "DOCUMENT")
                {
                    // Replace changes every occurrence of "DOCUMENT" in the name, not only a
                    // leading one.
                    var entityName = card.EntityName.Replace("DOCUMENT", "DOCUMENTPROJECT");
                    var flexCardsEntity = card.EntityName + "%DOCUMENTPROJECT";
                    var synonymEntity = entityName;
                    var displayName = card.Name;

                    // The two arguments after flexCardsEntity are the card's own entity name and
                    // the new name, in an order that differs from the document variants, which
                    // pass the comma-joined pair first and then the new name.
                    module.AddEntity(entityName, false, null, null, null, flexCardsEntity, card.EntityName, synonymEntity, displayName);
                }
            }
        }

        /// <summary> Создать сущности для документов построенных по представлению </summary>
        /// <param name="module">Модуль в который добавляются сущности</param>
        private static void CreateEntityForDocumentByView(RepositoryModule module)
        {
            // View-based document entities use "REGISTEREDDOCUMENT" in place of "DOCUMENT" in each
            // card's entity name.
            CreateEntityForDocumentByView(module, "REGISTEREDDOCUMENT");
        }

        /// <summary> Создать сущности для документов построенных по метаданным </summary>
        /// <param name="module">Модуль в который добавляются сущности</param>
        private static void CreateEntityForDocumentByMetadata(RepositoryModule module)
        {
            CreateEntityForDocumentByMetadata(module, "REGISTEREDDOCUMENT");
        }

        /// <summary> Создать сущности для архивных документов построенных по предсавлению </summary>
        /// <param name="module">Модуль в который добавляются сущности</param>
        private static void CreateEntityForArchiveDocumentByView(RepositoryModule module)
        {
            // Archive entities reuse the same builder with "REGISTEREDARCHIVEDOCUMENT", so each
            // non-base card yields one archive entity next to the registered one.
            CreateEntityForDocumentByView(module, "REGISTEREDARCHIVEDOCUMENT");
        }

        /// <summary> Создать сущности для архивных документов построенных по метаданным </summary>
        /// <param name="module">Модуль в который добавляются сущности</param>
        private static void CreateEntityForArchiveDocumentByMetadata(RepositoryModule module)
        {
            CreateEntityForDocumentByMetadata(module, "REGISTEREDARCHIVEDOCUMENT");
        }

        /// <summary> Создать сущности для документов построенных по представлениям </summary>
        /// <param name="module">Модуль в который добавляются сущности</param>
        /// <param name="EntityName">Имя базовой сущности</param>
        private static void CreateEntityForDocumentByView(RepositoryModule module, string EntityName)
        {
            // For a card entity such as DOCUMENT_15 with base REGISTEREDDOCUMENT, this gives
            // REGISTEREDDOCUMENT_15, flex name DOCUMENT_15%REGISTEREDDOCUMENT and synonym list
            // "REGISTEREDDOCUMENT_15,DOCUMENT_15".
            foreach (var card in cardsByID.Values)
            {
                if (card.EntityName != "DOCUMENT")
                {
                    var entityName = card.EntityName.Replace("DOCUMENT", EntityName);
                    var flexCardsEntity = card.EntityName + "%" + EntityName;
                    // The synonym list holds the new name followed by the source card name, joined
                    // by a comma without spaces.
                    var synonymEntity = string.Join(",", new [] { entityName, card.EntityName });
                    var appServerEntities = entityName;
                    var displayName = card.Name;

                    module.AddEntity(entityName, false, null, null, null, flexCardsEntity, synonymEntity, appServerEntities, displayName);
                }
            }
        }

        /// <summary> Создать сущности для документов построенных по метаданным </summary>
        /// <param name="module">Модуль в который добавляются сущности</param>
        /// <param name="EntityName">Имя базовой сущности</param>
        private static void CreateEntityForDocumentByMetadata(RepositoryModule module, string EntityName)
        {
            // Same naming as the view-based builder, but each entity also gets one view attribute
            // per column of the card's view table.
            foreach (var card in cardsByID.Values)
            {
                if (card.EntityName != "DOCUMENT")
                {
                    // A card without a view cannot supply columns, so it is logged and skipped and
                    // no entity is added for it.
                    if (card.CardView == null)
                    {
                        log.ErrorFormat("Отсутсвует представление для сущности {0}", card.EntityName);
                        continue;
                    }
                    var entityName = card.EntityName.Replace("DOCUMENT", EntityName);
                    var flexCardsEntity = card.EntityName + "%" + EntityName;
                    var synonymEntity = string.Join(",", new [] { entityName, card.EntityName });
                    var appServerEntities = entityName;
                    var displayName = card.Name;

                    var entity = module.AddEntity(entityName, false, null, null, null, flexCardsEntity, synonymEntity, appServerEntities, displayName);

                    // The view's ID is used as a table ID; the lookup throws KeyNotFoundException
                    // if that view was not among the tables LoadTables loaded.
                    var table = tablesByID[card.CardView.ID];
                    var position = 0;

                    foreach (var cl in table.Columns)
                    {
                        // Positions are 1-based and follow the column order: a view table with
                        // columns A, B, C gives A at 1, B at 2 and C at 3.
                        var attr = new ViewAttribute(entity, cl.Name, cl.RepoDataType, "ListItem", cl.Name, card.CardView.Name, ++position, 0, cl.Caption);
                        entity.AddViewAttribute(attr);
                    }
                }
            }
        }
        #endregion

        #region Внутренние методы

        /// <summary> Создание соединения </summary>
        private void CreateConnection()
        {
            // The Database value is required for both providers and is passed on as is; only the
            // MSSQL branch parses it further.
            string database = AppSettingsHelper.GetAppSettingsString("Database", null);
            if (string.IsNullOrEmpty(database))
            {
                throw new LoggedException("В конфигурационном файле не указана база данных", log);
            }
            string login = null, password = null;
            // Windows authentication defaults to off, so login and password are required unless
            // ServerWindowsAuthentication is set to true.
            bool windowsAuthentication = AppSettingsHelper.GetAppSettingsBool("ServerWindowsAuthentication", false);
            if (!windowsAuthentication)
            {
                login = AppSettingsHelper.GetAppSettingsString("ServerLogin", null);
                password = AppSettingsHelper.GetAppSettingsString("ServerPassword", null);

                if (string.IsNullOrEmpty(login))
                {
                    throw new LoggedException("В конфигурационном файле не указан логин соединения с БД", log);
                }
                if (string.IsNullOrEmpty(password))
                {
                    throw new LoggedException("В конфигурационном файле не указан пароль соединения с БД", log);
                }
            }
            // Reading DataProvider here may trigger its lazy config read, which throws for an
            // invalid setting before any connection is created.
            switch (DataProvider)
            {
                case DataProviderEnum.Oracle:
                    connection = CreateOracleConnection(database, login, password, windowsAuthentication);
                    break;
                case DataProviderEnum.MSSQL:
                    connection = CreateSqlConnection(database, login, password, windowsAuthentication);
                    break;
                default:
                    throw new LoggedException("Неизвестный DataProvider", log);
            }
            // The connection is opened once and kept in the field for every later query; each Load
            // method closes its reader before the next one runs, so no two readers are open at
            // once.
            connection.Open();
        }

        /// <summary> создает соединение с SQL </summary>
        private static IDbConnection CreateSqlConnection(string database, string login, string password, bool windowsAuthentication)
        {
            // MSSQL expects "catalog:server". For "Docs:srv01" InitialCatalog is Docs and
            // DataSource is srv01; a value with no colon or more than one colon gives a length
            // other than 2 and throws.
            string[] dbInfo = database.Split(new[] { ':' });
            if (dbInfo.Length != 2)
            {
                throw new Exception("В конфигурационном файле неправильно указана база данных");
            }
            // ConnectTimeout on SqlConnectionStringBuilder is in seconds, so 6000 allows up to 100
            // minutes to connect.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder {ConnectTimeout = 6000, DataSource = dbInfo[1], InitialCatalog = dbInfo[0], IntegratedSecurity = windowsAuthentication};
            // Credentials are set only for SQL authentication; with IntegratedSecurity the login
            // and password stay out of the connection string.
            if (!windowsAuthentication)
            {
                builder.UserID = login;
                builder.Password = password;
            }
            return new SqlConnection(builder.ConnectionString);
        }

        /// <summary> создает соединение с Oracle </summary>
        private static IDbConnection CreateOracleConnection(string database, string login, string password, bool windowsAuthentication)
        {
            // Unicode is enabled and the Database setting is used as the whole server value; the
            // login and password are set whatever the authentication flag is.
            OracleConnectionStringBuilder builer = new OracleConnectionStringBuilder {Unicode = true, Server = database};
            builer.UserId = login;
            builer.Password = password;
            return new OracleConnection(builer.ConnectionString);
        }

        /// <summary> Выполнить запрос и получить данные </summary>
        private IDataReader GetRows(string query)
        {
            // Commands use the shared connection with no parameters, so the SQL text is the whole
            // request.
            IDbCommand command = connection.CreateCommand();
            command.CommandText = query;
            try
            {
                // The reader is returned open; each caller owns it and disposes it with a using
                // block.
                return command.ExecuteReader();
            }
            catch (Exception ex)
            {
                // The failing SQL is put into the message so the log shows which metadata query
                // broke, and the provider exception is kept as the inner exception.
                throw new LoggedException("Не удалось выполнить запрос\n" + query, ex, log);
            }
        }

        /// <summary> Загрузить карточки </summary>
        private void LoadCards()
        {
            string query = string.Empty;
            // Cards are object types of category 3. On Oracle, Name goes through TO_CHAR and the
            // UID goes through RAWTOHEX to give a hex string; on MSSQL both columns are returned
            // as stored.
            if (DataProvider == DataProviderEnum.Oracle)
            {
                query = @"SELECT ""ID"", TO_CHAR (t.""Name"") AS Name, ""DisplayLabel"", ""ParentID"", ""TableID"", RAWTOHEX(""UID"") AS ""Guid"", ""ViewTableID"" FROM LDObjectType t WHERE ""ObjTpCategoryID"" = 3";
            }
            else if (DataProvider == DataProviderEnum.MSSQL)
            {
                query = @"SELECT ""ID"", t.""Name"" AS Name, ""DisplayLabel"", ""ParentID"", ""TableID"", ""UID"" AS ""Guid"", ""ViewTableID"" FROM LDObjectType t WHERE ""ObjTpCategoryID"" = 3";
            }

            using (IDataReader reader = GetRows(query))
            {
                while (reader.Read())
                {
                    Card card = new Card(reader);
                    // Keyed by card ID in a sorted dictionary, so the later conversion loops see
                    // cards in ascending ID order; a repeated ID throws.
                    cardsByID.Add(card.ID, card);
                }
                reader.Close();
            }
        }

        /// <summary> Загрузить объекты </summary>
        private void LoadObjects()
        {
            string query = "";
            if (DataProvider == DataProviderEnum.Oracle)
            {
                // Selects every non-card object type; the IS NULL clause is needed because "<> 3"
                // is not true for a NULL category, and those rows would otherwise be dropped.
                query = @"SELECT ""ID"", TO_CHAR (t.""Name"") AS Name, t.""DisplayLabel"" FROM LDObjectType t WHERE ""ObjTpCategoryID"" <> 3 or ""ObjTpCategoryID"" is NULL";
            }
            else if (DataProvider == DataProviderEnum.MSSQL)
            {
                query = @"SELECT ID, t.Name, DisplayLabel FROM LDObjectType t WHERE ObjTpCategoryID <> 3 or ObjTpCategoryID is NULL";
            }

            using (IDataReader reader = GetRows(query))
            {
                while (reader.Read())
                {
                    Object obj = new Object(reader);
                    // Keyed by object type name, which UpdateCaptionEntity matches against
                    // entity.Type; two object types with the same name make Add throw.
                    objectsByName.Add(obj.Name, obj);
                }
                reader.Close();
            }
        }

        private void LoadCommonTables()
        {
            // Type 'S' rows list the common tables attached to each object type; the same table
            // can appear under several object types.
            string query = @"select ""ObjectTypeID"", ""TableID"" from LDADDOBJECTREFTABLES where ""Type"" = 'S'";

            using (IDataReader reader = GetRows(query))
            {
                while (reader.Read())
                {
                    decimal objectTypeId = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ObjectTypeID")));
                    decimal tableId = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("TableID")));
                    // Builds a list per object type on first sight, so repeated rows for one type
                    // collect into a single list.
                    if (!commonTablesByObjectTypeID.ContainsKey(objectTypeId))
                    {
                        commonTablesByObjectTypeID.Add(objectTypeId, new List<Table>());
                    }
                    // Throws KeyNotFoundException if the table ID was not loaded, for example when
                    // LoadTables skipped that table as deleted.
                    commonTablesByObjectTypeID[objectTypeId].Add(tablesByID[tableId]);
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Describes one many-to-many link for a card type: Name comes from XMLName, LinkTable is
        /// the junction table, and ColimnID is the junction column that CreateChilds treats as
        /// pointing back to the owning card.
        /// </summary>
        private struct ChildMany
        {
            public string Name;
            public Table LinkTable;
            public decimal ColimnID;
        }

        /// <summary>Загрузить N:M связи</summary>
        private void LoadMany2ManyTables()
        {
            // Limited to card object types by the join on LDOBJECTTYPE with category 3, so common
            // object types never get many-to-many children.
            string query = @"select a.""ObjectTypeID"", a.""TableID"", a.""ColumnID"", a.""XMLName"", a.""DisplayLabel"" from LDADDOBJECTREFTABLES a, LDOBJECTTYPE o where a.""Type"" = 'M' and o.""ID"" = a.""ObjectTypeID"" and o.""ObjTpCategoryID"" = 3";

            using (IDataReader reader = GetRows(query))
            {
                while (reader.Read())
                {
                    decimal objectTypeId = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ObjectTypeID")));
                    decimal tableId = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("TableID")));
                    // XMLName is read with GetString, so a NULL XMLName throws; a link table that
                    // is not loaded throws on the tablesByID lookup.
                    var child = new ChildMany
                        {
                            Name = reader.GetString(reader.GetOrdinal("XMLName")),
                            LinkTable = tablesByID[tableId],
                            ColimnID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ColumnID")))
                        };
                    // Link tables are grouped per object type in the order the rows arrive;
                    // CreateChilds then processes each group against one entity.
                    if (!many2manyTablesByObjectTypeID.ContainsKey(objectTypeId))
                    {
                        many2manyTablesByObjectTypeID.Add(objectTypeId, new List<ChildMany>());
                    }
                    many2manyTablesByObjectTypeID[objectTypeId].Add(child);
                }
                reader.Close();
            }
        }

        /// <summary> Загрузить информацию о таблицах </summary>
        private void LoadTables()
        {
            string query = "";
            if (DataProvider == DataProviderEnum.Oracle)
            {
                // The outer join to the user's physical tables keeps metadata rows whose table
                // does not exist; the "(+)" marks the optional side in Oracle's join syntax.
                // Deleted rows ('-' means not deleted) are filtered out.
                query = @"SELECT ldt.""ID"", ut.TABLE_NAME as TableName, ldt.""Name"", ""DefaultFields"", ldt.""DisplayLabel"" FROM LDTable ldt, USER_TABLES ut, LDDefaultFields df WHERE UPPER(ldt.""Name"") = ut.""TABLE_NAME""(+) AND ldt.""ID"" = df.""TableID""(+) AND ldt.""Deleted"" = '-'";
            }
            else if (DataProvider == DataProviderEnum.MSSQL)
            {
                // The same query in ANSI outer-join form against INFORMATION_SCHEMA.TABLES; the
                // join compares the upper-cased metadata name with TABLE_NAME as stored.
                query = @"SELECT ldt.ID, ut.TABLE_NAME as TableName, ldt.Name, DefaultFields, ldt.DisplayLabel FROM LDTable ldt LEFT OUTER JOIN INFORMATION_SCHEMA.TABLES ut ON (UPPER(ldt.Name) = ut.TABLE_NAME) LEFT OUTER JOIN LDDefaultFields df ON (ldt.ID = df.TableID) WHERE ldt.Deleted = '-' ";
            }

            using (IDataReader reader = GetRows(query))
            {
                while (reader.Read())
                {
                    decimal id = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ID")));
                    // The physical table name wins when found, else the metadata name is used;
                    // both are upper-cased, so every tablesByUName key is upper case and lookups
                    // must upper-case their input.
                    string name = !reader.IsDBNull(reader.GetOrdinal("TableName")) ? reader.GetString(reader.GetOrdinal("TableName")).ToUpper() : reader.GetString(reader.GetOrdinal("Name")).ToUpper();
                    string displayLabel = !reader.IsDBNull(reader.GetOrdinal("DisplayLabel")) ? reader.GetString(reader.GetOrdinal("DisplayLabel")) : null;
                    string defaultFields = !reader.IsDBNull(reader.GetOrdinal("DefaultFields")) ? reader.GetString(reader.GetOrdinal("DefaultFields")) : null;
                    Table table = new Table(id, name, displayLabel, defaultFields);
                    // The table is indexed both by ID and by upper-case name; two metadata rows
                    // that map to the same upper-case name make the second Add throw.
                    tablesByID.Add(table.ID, table);
                    tablesByUName.Add(table.Name, table);
                }
                reader.Close();
            }
        }

        /// <summary> Загрузить информацию о представлениях </summary>
        private void LoadViews()
        {
            string query = "";
            if (DataProvider == DataProviderEnum.Oracle)
            {
                // Loads only views that some card uses as its ViewTableID; the Oracle view body
                // comes from USER_VIEWS.TEXT as one row per view.
                query = @"SELECT ldv.""ID"", ldv.""Name"", uv.""TEXT"" AS ""Body"" FROM LDTable ldv, USER_VIEWS uv WHERE UPPER(ldv.""Name"") = uv.""VIEW_NAME"" AND ldv.""Type"" = 'V' AND ldv.""Deleted"" = '-' AND EXISTS(SELECT * FROM  LDObjectType t WHERE t.""ViewTableID"" = ldv.""ID"" AND ""ObjTpCategoryID"" = 3)";
            }
            else if (DataProvider == DataProviderEnum.MSSQL)
            {
                // On MSSQL the body comes from syscomments, which splits long definitions across
                // several rows, so one view ID can appear more than once.
                query = @"SELECT ldv.ID, ldv.Name, comm.Text AS Body FROM LDTable ldv, sysobjects uv, syscomments comm WHERE UPPER(ldv.Name) = UPPER(uv.Name) AND uv.id=comm.id AND ldv.Type = 'V' AND ldv.Deleted = '-' AND EXISTS(SELECT * FROM  LDObjectType t WHERE t.ViewTableID = ldv.ID AND ObjTpCategoryID = 3)";
            }

            using (IDataReader reader = GetRows(query))
            {
                while (reader.Read())
                {
                    decimal id = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ID")));
                    string name = reader.GetString(reader.GetOrdinal("Name")).ToUpper();
                    string body = reader.GetString(reader.GetOrdinal("Body"));
                    View view = new View(id, name, body);

                    // The provider decides how repeated IDs are handled: Oracle expects one row
                    // per view, and Add throws on a repeat.
                    switch (DataProvider)
                    {
                        case DataProviderEnum.Oracle:
                            viewsByID.Add(view.ID, view);
                            break;
                        case DataProviderEnum.MSSQL:
                            // For MSSQL, each further row for a view is appended to the body of
                            // the View already stored, so the pieces form one body.
                            if (viewsByID.ContainsKey(view.ID))
                            {
                                View oldView = viewsByID[view.ID];
                                oldView.AppendBody(view);
                            }
                            else
                            {
                                viewsByID.Add(view.ID, view);
                            }
                            break;
                    }
                }
                reader.Close();
            }
        }

        /// <summary> Загрузить колонки </summary>
        private void LoadColumns()
        {
            // Columns are collected by ID, and rows whose Column has no Owner are left out; the
            // loaded tables must already exist so columns can find their table.
            SortedDictionary<decimal, Column> columns = new SortedDictionary<decimal, Column>();
            string query = "";
            if (DataProvider == DataProviderEnum.Oracle)
            {
                // Ordered by TableID; the outer join to LDObjectType gives RefTableID for
                // reference columns and NULL for the rest.
                query = @"SELECT c.""ID"", c.""Name"", c.""DisplayLabel"", c.""TableID"", c.""Length"", c.""PKey"", t.""Name"" as ""DataType"", ot.""TableID"" as ""RefTableID"" FROM LDColumn c, LDDataType t, LDObjectType ot WHERE c.""DataTypeID"" = t.""ID"" AND c.""RefObjectTypeID"" = ot.""ID""(+) ORDER BY c.""TableID""";
            }
            else if (DataProvider == DataProviderEnum.MSSQL)
            {
                query = @"SELECT c.ID, c.Name, c.DisplayLabel, c.TableID, c.""Length"", c.""PKey"", t.Name as DataType, ot.TableID as RefTableID FROM LDColumn c INNER JOIN LDDataType t ON (c.DataTypeID = t.ID) LEFT OUTER JOIN LDObjectType ot ON (c.RefObjectTypeID = ot.ID) ORDER BY c.TableID";
            }
            using (IDataReader reader = GetRows(query))
            {
                while (reader.Read())
                {
                    Column column = new Column(reader);
                    if (column.Owner != null)
                    {
                        columns.Add(column.ID, column);
                    }
                }
                reader.Close();
            }

            query = "";
            if (DataProvider == DataProviderEnum.Oracle)
            {
                // The second pass reads foreign keys from the database catalog: for each
                // referencing column it gets the table that holds the referenced constraint.
                query = @"SELECT cs.TABLE_NAME, cc.COLUMN_NAME, rc.TABLE_NAME as REF_TABLE_NAME FROM USER_CONS_COLUMNS cc, USER_CONSTRAINTS cs, USER_CONSTRAINTS rc WHERE cs.CONSTRAINT_NAME = cc.CONSTRAINT_NAME AND cs.CONSTRAINT_TYPE = 'R' AND cs.R_CONSTRAINT_NAME = rc.CONSTRAINT_NAME";
            }
            else if (DataProvider == DataProviderEnum.MSSQL)
            {
                query = @"select b.TABLE_NAME, b.COLUMN_NAME, c.TABLE_NAME as REF_TABLE_NAME from INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS a INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE b on(a.CONSTRAINT_NAME=b.CONSTRAINT_NAME) INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE c ON (a.UNIQUE_CONSTRAINT_NAME=c.CONSTRAINT_NAME) ORDER BY b.TABLE_NAME";
            }
            using (IDataReader reader = GetRows(query))
            {
                while (reader.Read())
                {
                    string tableName = reader.GetString(reader.GetOrdinal("TABLE_NAME")).ToUpper();
                    // Only pairs where both the owning table and the referenced table are known
                    // metadata tables are used; the rest of the catalog is ignored.
                    if (tablesByUName.ContainsKey(tableName))
                    {
                        string refTableName = reader.GetString(reader.GetOrdinal("REF_TABLE_NAME")).ToUpper();
                        if (tablesByUName.ContainsKey(refTableName))
                        {
                            string columnName = reader.GetString(reader.GetOrdinal("COLUMN_NAME")).ToUpper();
                            Column column = tablesByUName[tableName].GetColumn(columnName);
                            if (column != null)
                            {
                                Table refTable = tablesByUName[refTableName];
                                // The metadata reference takes priority: the catalog only fills
                                // ReferenceTo when it is empty. If metadata says column ORGID
                                // points to ORG and the catalog says ORG2, ORG is kept and a
                                // warning is logged.
                                if (column.ReferenceTo == null)
                                {
                                    column.ReferenceTo = refTable;
                                }
                                else if (!ReferenceEquals(column.ReferenceTo, refTable))
                                {
                                    log.Warn("Колонка '" + column.UName + "' таблицы '" + column.Owner.Name + "' по метаданным LD2 ссылается на таблицу '" + column.ReferenceTo.Name + "', а по метаданным СУБД - на таблицу '" + refTable.Name + "'");
                                }
                            }
                        }
                    }
                }
                reader.Close();
            }
        }

        /// <summary> Загрузить информацию о классификаторах </summary>
        private void LoadVocabularies()
        {
            // Vocabularies are object types with ParentID 4 that have a table (TableID greater
            // than 0); the same query text is used for both providers.
            string query = @"SELECT v.""ID"", v.""System"", v.""Name"", v.""DisplayLabel"", v.""TableID"", v.""ObjTpCategoryID"" FROM LDObjectType v WHERE v.""ParentID"" = 4 AND v.""TableID"" > 0";
            using (IDataReader reader = GetRows(query))
            {
                while (reader.Read())
                {
                    Vocabulary voc = new Vocabulary(reader);
                    vocabularies.Add(voc);
                    log.Debug("Vocabulary " + voc.Name.ToUpper() + " loaded");
                }
                reader.Close();
            }
        }

        /// <summary> Конвертация в Репозиторий с использованием представлений </summary>
        private static void ConvertAndSaveByView()
        {
            // Registers the module in ForView mode and fills it in stages; ReplaceModule plus
            // UpdateData after each stage make the entities added so far visible to the next
            // stage.
            var module = new RepositoryModule("FlexCards");

            RGenRepositoryManager.InternalInstance.Repository.AddModule(module, GenerationRepositoryEnum.ForView);
            foreach (Vocabulary vocabulary in vocabularies)
            {
                // Vocabularies go in first so that card entities added next can find them in the
                // refreshed repository.
                vocabulary.AddToRepository(module);
            }
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            foreach (Card crd in cardsByID.Values)
            {
                // Cards have to be in the repository before CreateChilds, which finds each card
                // entity by name through Repository.GetEntity.
                crd.AddToRepositoryByView(module);
            }
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            CreateChilds(module);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            // Project, document and archive entities are added after children, each followed by
            // its own refresh.
            CreateEntityForProject(module);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            CreateEntityForDocumentByView(module);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            CreateEntityForArchiveDocumentByView(module);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);
        }

        /// <summary> Конвертация в Репозиторий с использованием метаданных </summary>
        private static void ConvertAndSaveByMetadata()
        {
            var module = new RepositoryModule("FlexCards");

            // The metadata path registers the module with GenerationRepositoryEnum.ForLujkov and,
            // unlike the view path, adds common tables before the cards.
            RGenRepositoryManager.InternalInstance.Repository.AddModule(module, GenerationRepositoryEnum.ForLujkov);
            foreach (Vocabulary vocabulary in vocabularies)
            {
                vocabulary.AddToRepository(module);
            }
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            // Common-table entities are created and refreshed before cards are added, so they
            // exist in the repository before the card conversion runs.
            AddToRepositoryCommonTables(module);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            foreach (Card crd in cardsByID.Values)
            {
                // Card conversion here goes through the metadata builder instead of the view
                // builder; the later stages match the view path.
                crd.AddToRepositoryByMetadata(module);
            }
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            CreateChilds(module);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            CreateEntityForProject(module);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            CreateEntityForDocumentByMetadata(module);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

            CreateEntityForArchiveDocumentByMetadata(module);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(module);
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);
        }

        /// <summary> Создать дочерние коллекции </summary>
        private static void CreateChilds(RepositoryModule module)
        {
            // Each key is an object type ID; the base document type maps to the entity "DOCUMENT"
            // and every other type to "DOCUMENT_" plus its ID, e.g. 15 gives DOCUMENT_15.
            foreach (KeyValuePair<decimal, List<ChildMany>> child2M in many2manyTablesByObjectTypeID)
            {
                decimal typeId = child2M.Key;
                IEntity entity = RGenRepositoryManager.InternalInstance.Repository.GetEntity(typeId == Constants.DocumentEntityID ? "DOCUMENT" : "DOCUMENT_" + typeId);

                foreach (ChildMany childMany in child2M.Value)
                {
                    bool exist = false;
                    // A link counts as already present when the entity has a many-to-many child
                    // whose link entity is rooted on the same table, compared after upper-casing;
                    // such links are skipped so reruns of this step add no duplicates.
                    foreach (IChild child in entity.Childs)
                    {
                        if (child is Many2ManyChild)
                        {
                            Many2ManyChild m2mChild = (Many2ManyChild) child;
                            if (m2mChild.LinkEntity != null && m2mChild.LinkEntity.RootJoin.Table.ToUpper() == childMany.LinkTable.Name.ToUpper())
                            {
                                exist = true;
                                break;
                            }
                        }
                    }
                    if (!exist)
                    {
                        // The junction table becomes its own entity named after the table, with
                        // the table's DisplayLabel.
                        Entity linkEntity = module.AddEntity(childMany.LinkTable.Name, false, childMany.LinkTable.Name, null, null, string.Empty, string.Empty,
                            childMany.LinkTable.DisplayLabel, null);
                        IEntity relatedEntity = null;
                        string leftJoin = null, rightJoin = null;
                        foreach (Column cl in childMany.LinkTable.Columns)
                        {
                            // The column named by ColimnID is the back-reference to the owning
                            // card entity and becomes the left join column.
                            if (cl.ID == childMany.ColimnID)
                            {
                                leftJoin = cl.Name;
                                linkEntity.AddReference(cl.Name, "ListItem", cl.Name, childMany.LinkTable.Name,
                                    false, false, true, false, null, null, null, "Optional", "Optional", entity.Name,
                                    AutoSearchIndex, Convert.ToString(cl.Length), 0, "", default(DataTypes), AutoSearchIndex);

                            }
                            else if (cl.ReferenceTo != null)
                            {
                                // Any other reference column points to the related side; the
                                // lookup throws if the referenced table has no single entity, for
                                // example when it is in undefinedTables. With several such columns
                                // the last one sets relatedEntity and rightJoin.
                                IEntity refEntity = entitiesByTable[cl.ReferenceTo];
                                relatedEntity = refEntity;
                                rightJoin = cl.Name;
                                linkEntity.AddReference(cl.Name, "ListItem", cl.Name, childMany.LinkTable.Name,
                                    false, false, true, false, null, null, null, "Optional", "Optional", refEntity.Name,
                                    AutoSearchIndex, Convert.ToString(cl.Length), 0, "", default(DataTypes), AutoSearchIndex);

                            }
                            else
                            {
                                // A non-reference column that is not the back-reference is a
                                // parsing error, which throws unless SuppressValidationError is
                                // set.
                                RegisterParsingError("У колонки [{0}] свойство ReferenceTo равно null", cl.Name);
                            }
                        }

                        // Without a related entity no child can be built, so this link is reported
                        // and skipped; the link entity added above stays in the module.
                        if (relatedEntity == null)
                        {
                            RegisterParsingError("Для таблицы связи [{0}] не найдена связанная сущность", childMany.LinkTable.Name);
                            continue;
                        }
                        (entity as Entity).AddMany2ManyChild(childMany.Name, "AllAttributes", relatedEntity.Name, string.Empty, linkEntity.Name, leftJoin, rightJoin);
                        (entity as Entity).AddOne2ManyChild(childMany.Name + "_IN_LIST", "AllAttributes", linkEntity.Name, string.Empty, leftJoin, false);
                    }
                }
            }
        }

        /// <summary> Добавление общих таблиц  </summary>
        private static void AddToRepositoryCommonTables(RepositoryModule module)
        {
            // Tracks tables already converted, because the same common table can be listed under
            // several object types and must yield only one entity.
            ArrayList useTables=new ArrayList();
            foreach (KeyValuePair<decimal, List<Table>> dcHsh in commonTablesByObjectTypeID)
            foreach (Table commonTable in dcHsh.Value)
            {
                if (!useTables.Contains(commonTable))
                {
                    Entity entity = module.AddEntity(commonTable.Name, false, commonTable.Name, null, null, string.Empty, string.Empty,
                        commonTable.DisplayLabel, null);

                    bool pKeyAdded = false;
                    foreach (Column column in commonTable.Columns)
                    {
                        // The first primary-key column becomes the "ID" attribute, and later key
                        // columns only produce a warning.
                        if (column.PKey)
                        {
                            if (!pKeyAdded)
                            {
                                entity.AddAttribute("ID", column.RepoDataType, "Minimal",
                                    column.Name, commonTable.Name, true, true, false, null,
                                    "%ParentID%", "%ParentID%", "ServerOnly", "ServerOnly",
                                    SortModes.None, column.Caption, null, 0, null, AutoSearchIndex, column.Length.ToString(),
                                    0, "", default(DataTypes), AutoSearchIndex);
                                pKeyAdded = true;
                            }
                            else
                            {
                                log.Warn("В таблице LDColumn для таблицы '" + commonTable.Name + "' описано несколько первичных ключей. Будет использован первый попавшийся.");
                            }
                        }
                        else if (column.ReferenceTo != null && entitiesByTable.ContainsKey(column.ReferenceTo))
                        {
                            string clName = column.UName;
                            // Если оканчивается на ID, то убираем его
                            if (clName.Length > 2 && clName.LastIndexOf("ID", StringComparison.Ordinal) == clName.Length - 2)
                            {
                                clName = clName.Substring(0, clName.Length - 2);
                            }
                            else
                            {
                                // если не оканчивается  на ID  добавим _REF
                                clName = clName + "_REF";
                            }
                            ReferenceAttribute attr = entity.AddReference(clName, "LinkedFields", column.Name, commonTable.Name,
                                false, false, true, false, null, null, null, "Optional", "Optional", entitiesByTable[column.ReferenceTo].Name,
                                AutoSearchIndex, Convert.ToString(column.Length), 0, "", default(DataTypes), AutoSearchIndex);
                            IEntity refEntity = entitiesByTable[column.ReferenceTo];
                            // Adds a linked attribute that pulls the referenced entity's single
                            // key onto this reference under the column's own name.
                            attr.AddLinkedAttribute(column.Name, "LinkedFields", refEntity.SingleModelKey.Name, SortModes.None, null, null, 0,
                                null, null, null, null, null, AutoSearchIndex, AutoSearchIndex);
                        }
                        else
                        {
                            // Names ending in "ID" that did not become references are logged as
                            // suspicious: one warning when the target table has no entity, another
                            // when there is no reference at all.
                            if (column.UName.Substring(column.UName.Length - 2, 2) == "ID")
                            {
                                if (column.ReferenceTo != null)
                                {
                                    log.Warn("Поле '" + column.UName + "' сущности '" + entity.Name + "' является ссылкой, для которой нет сущности. Таблица: '" + column.ReferenceTo.Name + "'");
                                }
                                else
                                {
                                    log.Warn("Поле '" + column.UName + "' сущности '" + entity.Name + "' таблицы '" + column.Owner.Name + "' похоже на ссылку, но не ссылка");
                                }
                            }

                            // Every remaining column becomes a plain attribute named after the
                            // column, with its caption and length.
                            entity.AddAttribute(column.Name, column.RepoDataType, "ListItem", column.Name, commonTable.Name, false, false, false,
                                null, null, null, "Optional", "Optional", SortModes.None, column.Caption, null, 0, null, AutoSearchIndex,
                                column.Length.ToString(), 0, "", default(DataTypes), AutoSearchIndex);
                        }
                    }

                    // The table is marked as used only after all its columns are processed, so it
                    // is converted once even when listed under several object types.
                    useTables.Add(commonTable);
                }
            }
        }

        /// <summary> устанавливает соотвествие между таблицами и сущностями </summary>
        private static void SetEntitiesByTable()
        {
            // Maps each table to the one entity rooted on it; tables that end up claimed by more
            // than one entity are taken out of the map and put into undefinedTables for the rest
            // of the run.
            foreach (IServerEntity entity in RGenRepositoryManager.InternalInstance.Repository.Entities.Cast<IServerEntity>())
            {
                // CURRENTUSER is left out of the mapping so that it never claims a table.
                if (entity.Name == "CURRENTUSER")
                {
                    continue;
                }
                IJoin join = entity.RootJoin;
                if (join != null)
                {
                    string joinName = join.Table.ToUpper();
                    // Root entities claim their root table directly; a table name not among the
                    // loaded tables is logged and skipped.
                    if (entity.Parents == null || entity.Parents.Count == 0)
                    {
                        if (!tablesByUName.ContainsKey(joinName))
                        {
                            log.Warn("Таблица '" + join.Table + "' является корневой для сущности '" + entity.Name + "', но отсутствует среди таблиц.");
                            continue;
                        }
                        Table table = tablesByUName[joinName];
                        if (undefinedTables.Contains(table))
                        {
                            continue;
                        }
                        // A second claimant removes the table from the map for good. If entities A
                        // and B are both rooted on ORG, ORG moves to undefinedTables, and a third
                        // entity on ORG is ignored at the check above.
                        if (entitiesByTable.ContainsKey(table))
                        {
                            log.Warn("Таблице '" + table.Name + "' соответствуют несколько сущностей:'" + entity.Name + "', '" + entitiesByTable[table].Name + "'");
                            entitiesByTable.Remove(table);
                            undefinedTables.Add(table);
                        }
                        else
                        {
                            entitiesByTable.Add(table, entity);
                        }
                    }
                    else
                    {
                        // A child entity claims its root table only when that table differs from a
                        // parent's root table, so inheriting entities that share a parent's table
                        // do not take it over.
                        foreach (IServerEntity parent in entity.Parents.Cast<IServerEntity>())
                        {
                            if (joinName == parent.RootJoin.Table.ToUpper())
                            {
                                continue;
                            }
                            if (!tablesByUName.ContainsKey(joinName))
                            {
                                log.Warn("Таблица '" + join.Table + "' является корневой для сущности '" + entity.Name + "', но отсутствует среди таблиц.");
                                continue;
                            }
                            Table table = tablesByUName[joinName];
                            // The same entity can reach this point once per parent; a mapping that
                            // already points to this entity is not counted as a conflict.
                            if (entitiesByTable.ContainsKey(table) && ReferenceEquals(entitiesByTable[table], entity))
                            {
                                continue;
                            }
                            if (undefinedTables.Contains(table))
                            {
                                continue;
                            }
                            if (entitiesByTable.ContainsKey(table))
                            {
                                log.Warn("Таблице '" + table.Name + "' соответствуют несколько сущностей:'" + entity.Name + "', '" + entitiesByTable[table].Name + "'");
                                entitiesByTable.Remove(table);
                                undefinedTables.Add(table);
                            }
                            else
                            {
                                entitiesByTable.Add(table, entity);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Статические переменные для поиска и хранения данных

        /// <summary> Журнал </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary> Типы объектов по именам </summary>
        internal static IDictionary<string, Object> objectsByName = new SortedDictionary<string, Object>();

        /// <summary> Список карточек </summary>
        internal static IDictionary<decimal, Card> cardsByID = new SortedDictionary<decimal, Card>();

        /// <summary> Таблицы по id таблиц</summary>
        public static IDictionary<decimal, Table> tablesByID = new Dictionary<decimal, Table>();

        /// <summary> Таблица по именам таблиц</summary>
        public static IDictionary<string, Table> tablesByUName = new Dictionary<string, Table>();

        /// <summary> Cписок справочников </summary>
        internal static ICollection<Vocabulary> vocabularies = new List<Vocabulary>();

        /// <summary> Cписок представлений </summary>
        internal static IDictionary<decimal, View> viewsByID = new Dictionary<decimal, View>();

        /// <summary> Соответствие таблиц и сущностей </summary>
        internal static IDictionary<Table, IServerEntity> entitiesByTable = new Dictionary<Table, IServerEntity>();

        /// <summary> Таблицы, которым соответствуют несколько сущностей </summary>
        internal static ICollection<Table> undefinedTables = new List<Table>();

        /// <summary>
        /// Maps each object type ID to its common tables; one table object can appear in several
        /// lists, which is why AddToRepositoryCommonTables removes duplicates.
        /// </summary>
        internal static Dictionary<decimal, List<Table>> commonTablesByObjectTypeID = new Dictionary<decimal, List<Table>>();

        /// <summary>
        /// Maps each card object type ID to its junction-table links, in row order; read only by
        /// CreateChilds.
        /// </summary>
        private static readonly Dictionary<decimal, List<ChildMany>> many2manyTablesByObjectTypeID = new Dictionary<decimal, List<ChildMany>>();

        /// <summary> Тип провайдера данных </summary>
        private static DataProviderEnum _dataProvider = DataProviderEnum.Unknown;
        #endregion

        /// <summary> Подавлять ошибку валидации </summary>
        private static readonly bool suppressValidationError = AppSettingsHelper.GetAppSettingsBool("SuppressValidationError", false);

        /// <summary> Включена ли ошибка валидации </summary>
        public static bool IsValidationErrorEnabled => !suppressValidationError;

        /// <summary> Метод регистрирует ошибку парсинга. Эта может быть ошибка записи в журнал, либо, при отсутствии параметра SuppressValidationError в конфигурационном файле (равно false по умолчанию), выбрасывается исключение InvalidOperationException </summary>
        public static bool RegisterParsingError(string format, params object[] args)
        {
            // When suppressed, the problem is only written as a warning and false is returned, so
            // the caller goes on; otherwise it is logged as an error and the same formatted text
            // is thrown as InvalidOperationException, so the method never returns true.
            if (suppressValidationError)
            {
                log.WarnFormat(format, args);
                return false;
            }
            log.ErrorFormat(format, args);
            throw new InvalidOperationException(string.Format(format, args));
        }
    }
}
