/*
 * Turns request attribute dictionaries into a tree of WriteQuery objects that create or update one
 * entity's data across every table it maps to. A build call fills the root query from the entity's
 * root join, then walks parent entities recursively, attaching one query per table and reusing a
 * query when two entities share a table, then adds queries for extra joins flagged as required for
 * create. String values are converted to typed database values along the way. On update, the
 * object's id is resolved first and kept in instance fields so that inserts can be queued for
 * optional-parent tables that have no row with that id yet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using IEntity = TalbeVia.Repository.IEntity;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using ReferenceAttribute = TalbeVia.Server.Repository.ReferenceAttribute;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Build state lives in _forCreate, _updateID and _optionalParentsQueries, which the Build
    /// methods set and the private helpers read, so those helpers rely on being called from inside
    /// a Build method.
    /// </summary>
    public abstract class WriteRequest : Request
    {
        #region Поля

        // это для использования при вставках в справочники.
        // если атрибут справочника является ссылкой, и ему не задали значения
        // то записать dbNull вместо GUIDа "0000...."
        public bool TreatNullAsDbNull
        {
            get { return _treatNullAsDbNull; }
            set { _treatNullAsDbNull = value; }
        }

        protected IConstraint constraint;

        /// <summary>
        /// Defaults to true: a null value becomes DBNull.Value in both GetAttributeValue and
        /// StoreAttributeValue; when false, a null value is left out of the query instead of being
        /// written.
        /// </summary>
        private bool _treatNullAsDbNull = true;
        /// <summary>
        /// Insert queries for optional-parent tables gathered during an update build, deduplicated
        /// by table in AddOptionalParentCreateQuery; the list is private and only appended to, so
        /// neither Build method empties it between calls.
        /// </summary>
        private readonly List<WriteQuery> _optionalParentsQueries = new List<WriteQuery>();

        /// <summary>
        /// Set by each Build method before any helper runs; it selects create-time or update-time
        /// attribute checks in AddAttributesForJoin and turns optional-parent handling on only for
        /// updates.
        /// </summary>
        private bool _forCreate;
        /// <summary>
        /// Id of the object being updated, as returned by DetermineOptionalParentsID, and written
        /// as the key of each queued optional-parent insert; BuildCreateQuery leaves the previous
        /// value in place, but only update paths read it.
        /// </summary>
        private object _updateID;

        #endregion

        #region Конструкторы

        protected WriteRequest(IObjectContainer container, IUserData user, string operTypeName, object objectID)
            : base(container, user, operTypeName, objectID)
        {
        }

        protected WriteRequest(IObjectContainer container, IUserData user, string operTypeName, long objectID)
            : base(container, user, operTypeName, objectID)
        {
        }

        protected WriteRequest(IObjectContainer container, IUserData user, string operTypeName)
            : base(container, user, operTypeName)
        {
        }

        protected WriteRequest(IObjectContainer container, IUserData user)
            : base(container, user)
        {
        }

        /// <summary>
        /// Reports the request's own ObjectID as the changed object, whether the write creates or
        /// updates.
        /// </summary>
        public override long? ChangedObjectID
        {
            get { return ObjectID; }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Добавляет атрибуты для заданного запроса
        /// </summary>
        protected void AddAtributes(WriteQuery query, IDictionary<string, object> attributes, ICollection<string> trustedAttributes)
        {
            // A null trusted list becomes empty so StoreAttributeValue can call Contains on it.
            if (trustedAttributes == null)
                trustedAttributes = new List<string>();

            if (attributes == null)
                return;

            //Проверяем каждый элемент на наличие в сущности записи запроса
            foreach (var keyValuePair in attributes)
            {
                string key = keyValuePair.Key;
                // Keys the query cannot resolve to an attribute are skipped silently rather than
                // rejected.
                IServerAttribute att = query.GetAttribute(key);

                if (att != null)
                {
                    StoreAttributeValue(query, keyValuePair, att, trustedAttributes);
                }
            }
        }

        public void BuildCreateQuery(WriteQuery query, IServerEntity entity, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes)
        {
            // With no trusted list, every value is added through AddAttribute rather than as
            // trusted.
            BuildCreateQuery(query, entity, strAttributes, reqAttributes, null);
        }

        public void BuildCreateQuery(WriteQuery query, IServerEntity entity, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes, ICollection<string> trustedAttributes)
        {
            // Rejects the whole request before anything is added if any supplied key names a
            // calculated view attribute; a null dictionary skips this check.
            if (strAttributes != null)
            {
                IViewAttribute att;
                //проверка на попытку задания вычисляемых реквизитов
                foreach (var attribute in strAttributes)
                {
                    att = entity.GetViewAttribute(attribute.Key);
                    if (att != null && att.Calculated)
                        throw new ProcessingException(log, "Реквизит {0} является вычисляемым для сущности {1}. Значения вычисляемых реквизитов изменять нельзя", attribute.Key, entity);
                }
            }
            // Must be set before the helpers below, which read the field to choose create checks
            // and to skip optional-parent handling.
            _forCreate = true;
            // Order matters: root-table attributes first, then parent entities recursively with
            // the root query used to spot entities already covered, then the entity's own required
            // added joins.
            AddAttributesForJoin(query, entity.RootJoin, strAttributes, reqAttributes, trustedAttributes, _forCreate);
            AddParentQueries(query, entity, strAttributes, reqAttributes, query, trustedAttributes, entity);
            AddQueriesForAddedJoins(query, entity, strAttributes, reqAttributes, trustedAttributes);

            // Final checks run only after every parent and join query has been attached to the
            // tree.
            query.CheckForID();
            query.CheckForDep();
        }

        /// <summary>
        /// Построение запроса обновления для основной таблицы
        /// Для добавленных соединений
        /// </summary>
        /// <param name="query">запрос</param>        
        /// <param name="strAttributes">Параметры, указанные в строке</param>
        /// <param name="reqAttributes">параметры, указанные в URI</param>
        /// <param name="trustedAttributes">Атрибуты, которым можно не проверять контролепригодность.</param>
        /// <summary>
        /// Построение запроса обновления по параметрам, указанным в URI
        /// </summary>
        public void BuildUpdateQuery(WriteQuery query, IDictionary<string, object> reqAttributes)
        {
            // Update driven only by URI parameters: no body attributes and no trusted list.
            BuildUpdateQuery(query, null, reqAttributes);
        }

        public void BuildUpdateQuery(WriteQuery query, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes, ICollection<string> trustedAttributes = null)
        {
            // Update mode must be set before DetermineOptionalParentsID and the helpers run.
            _forCreate = false;
            IServerEntity entity = query.Entity;
            // Resolved before any body attribute is stored, so the lookup in the query's own
            // attributes sees only values the caller put there beforehand; the result becomes the
            // key of each queued optional-parent insert.
            _updateID = DetermineOptionalParentsID(query, strAttributes, reqAttributes);
            log.DebugFormat("BuildUpdateQuery, updateId = {0}", _updateID);
            AddAttributesForJoin(query, entity.RootJoin, strAttributes, reqAttributes, trustedAttributes, _forCreate);
            AddParentQueries(query, entity, strAttributes, reqAttributes, query, trustedAttributes, entity);
            AddQueriesForAddedJoins(query, entity, strAttributes, reqAttributes, trustedAttributes);

            query.CheckForUpdateQueryForID();
            log.DebugFormat("BuildUpdateQuery, #queries = {0}", _optionalParentsQueries.Count);

            // Queued inserts are kept only for tables with no row under the update id and are
            // attached to the root query's parent list; with a null or future id the filter
            // returns nothing, so none are added.
            if (_optionalParentsQueries.Count > 0)
            {
                List<WriteQuery> validQueries = FilterExistingOptionalParents(_optionalParentsQueries, _updateID);
                query.ParentSeqQueries.AddAll(validQueries);
            }
        }


        /// <summary>
        /// Recursive walk over entity.Parents. query is the query for entity, rootQuery is the tree
        /// root used both for the already-covered test and for table lookup, and originalEntity is
        /// the requested entity, stamped on every parent query. Example: C has parent B, which has
        /// parent A, each on its own table; the root query for C gets a child query for B's table,
        /// which in turn gets a child query for A's table.
        /// </summary>
        private void AddParentQueries(WriteQuery query, IServerEntity entity, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes, WriteQuery rootQuery, ICollection<string> trustedAttributes, IServerEntity originalEntity)
        {
            //обобщим вопрос для опциональных родителей
            if (!_forCreate)
                AddOptionalParentCreateQuery(query, originalEntity, strAttributes, reqAttributes, trustedAttributes, _updateID, _optionalParentsQueries);

            if (entity.Parents == null)
                return;

            foreach (IServerEntity parent in entity.Parents)
            {
                // A parent that rootQuery already reports as included is skipped together with its
                // own ancestors.
                if (rootQuery.IsEntityInQuery(parent))
                    continue;

                IJoin join = parent.RootJoin;

                // The search starts at the root, so a parent whose root table already has a query
                // anywhere in the tree shares it through AddEntity instead of getting a second
                // query for the same table.
                WriteQuery parentQuery = FindQueryForTable(rootQuery, join.Table);
                if (parentQuery == null)
                {
                    parentQuery = new WriteQuery(parent, join.Table, null);
                    query.AddParentQuery(parentQuery);
                }
                else
                    parentQuery.AddEntity(parent);

                parentQuery.OriginalEntity = originalEntity;

                // The parent's attributes come from the same request dictionaries;
                // AddAttributesForJoin keeps only those that live on this join's table.
                AddAttributesForJoin(parentQuery, join, strAttributes, reqAttributes, trustedAttributes, _forCreate);
                AddParentQueries(parentQuery, parent, strAttributes, reqAttributes, rootQuery, trustedAttributes, originalEntity);
                AddQueriesForAddedJoins(parentQuery, parent, strAttributes, reqAttributes, trustedAttributes);

                //обобщим вопрос для опциональных родителей
                if (!_forCreate)
                    AddOptionalParentCreateQuery(parentQuery, originalEntity, strAttributes, reqAttributes, trustedAttributes, _updateID, _optionalParentsQueries);
            }
        }

        /// <summary>
        /// Depth-first search from query through ParentSeqQueries for a query on the given table,
        /// compared case-insensitively; returns the starting query itself if it matches, otherwise
        /// the first match found, or null.
        /// </summary>
        private static WriteQuery FindQueryForTable(WriteQuery query, string table)
        {
            if (string.Equals(query.Table, table, StringComparison.OrdinalIgnoreCase))
                return query;

            foreach (WriteQuery parent in query.ParentSeqQueries)
            {
                WriteQuery parentQuery = FindQueryForTable(parent, table);
                if (parentQuery != null)
                {
                    return parentQuery;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Keeps only the optional-parent inserts whose entity has no row with the given id, by
        /// running one count query per candidate. Example: when updating object 42 with two queued
        /// inserts, where one table already holds id 42 and the other does not, only the second is
        /// returned. Being virtual, the existence check can be overridden.
        /// </summary>
        protected internal virtual List<WriteQuery> FilterExistingOptionalParents(IEnumerable<WriteQuery> queries, object id)
        {
            var validQueries = new List<WriteQuery>();
            // A null id means no key was found, and an IFutureValue id is not known until
            // execution, so no row can be looked up and no insert is kept.
            if (id == null)
                return validQueries;

            if (id is IFutureValue)
            {
                log.Debug("FilterExistingOptionalParents, пропускаем IFutureValue");
                return validQueries;
            }
            
            foreach (WriteQuery q in queries)
            {
                IServerEntity entity = q.Entity;

                //свяжем запрос вставки с запросом обновления основной таблицы
                //поэтому если запись отсутствует, то при создании строки, сработает резервная вставка
                 var attConstr = new AttributeConstraint(ConstraintOperations.Equal, entity.SingleDatabaseKey, id);
                //не придётся проверять outer join на null
                 var rq = new ReadQuery(q.Entity, attConstr);
                // The count ignores access-right constraints, so a row the current user cannot see
                // still counts as existing.
                rq.Hints.SkipRightConstraintsApply = true;
                rq.Hints.ForceStrictInheritance = true;
                
                int count = 0;
                try
                {
                    // A failing count is logged with the entity name and rethrown, which aborts
                    // the whole update build.
                    count = SimpleDataLoader.GetCount(Container.DataManager, rq);
                }
                catch (Exception)
                {
                    log.WarnFormat("Не удалось установить наличие записи опционального родителя: entity=[{0}]", entity.Name);
                    throw;
                }

                // Only a missing row keeps the insert; a count of one or more means the record
                // already exists.
                if (count == 0)
                    validQueries.Add(q);
            }

            return validQueries;
        }

        /// <summary>
        /// Queues one insert per optional-parent table referenced by parentQuery's non-key
        /// attributes, where an attribute qualifies when its owner is among
        /// originalEntity.AllOptionalParents.
        /// </summary>
        private void AddOptionalParentCreateQuery(WriteQuery parentQuery, IServerEntity originalEntity, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes, ICollection<string> trustedAttributes, object optionalParentId, List<WriteQuery> addedQueries)
        {
            // Entities without optional parents add nothing, and the attribute scan is skipped.
            if (!originalEntity.AllOptionalParents.Any())
                return;

            //нашли атрибут записи, который отсылается к опциональному родителю
            //добавили насколько запросов на вставку в таблицы родителей
            foreach (IAttributeEntry<IServerAttribute> pair in parentQuery.Attributes)
            {
                IServerAttribute att = pair.Attribute;
                // Key attributes never trigger an insert, even when their owner is an optional
                // parent.
                if (att.ModelPrimaryKey || att.DatabasePrimaryKey)
                    continue;
                if (!originalEntity.AllOptionalParents.Contains(att.Owner))
                    continue;

                IServerEntity owner = att.Owner;
                // The owner's root table is the deduplication key; the check below compares it
                // with exact, case-sensitive equality, whereas FindQueryForTable ignores case.
                string optionalParentTable = owner.RootJoin.Table;

                //коллизия может возникать, когда 1 и 2 уровень опциональных родителей имеют 1 таблицу
                //для k1 - corporation+contractor, k2 - company+contractor
                //для k3 - company, когда к нему атачится некая сущность, то контракторов не один, а два
                //воспринимать это будет как два запроса с таблицей contractor
                //уровни контракторов разные, но суть проблемная                                                
                if (addedQueries.Exists(x => x.Table == optionalParentTable))
                    continue;

                WriteQuery q = BuildCreateOptionalParentQuery(owner, optionalParentTable, strAttributes, reqAttributes, trustedAttributes, optionalParentId);
                addedQueries.Add(q);
            }
        }

        /// <summary>
        /// Builds the insert for an optional parent's root table, flagged ForCreate and given
        /// create-time checks even during an update, with the parent's single database key forced
        /// to the updated object's id so the new row matches it. Example: updating object 42 whose
        /// optional-parent row is absent inserts that row with key 42.
        /// </summary>
        private WriteQuery BuildCreateOptionalParentQuery(IServerEntity optionalEntity, string optionalParentTable, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes, ICollection<string> trustedAttributes, object optionalParentId)
        {
            var q = new WriteQuery(optionalEntity, optionalParentTable, null);
            q.ForCreate = true;
            AddAttributesForJoin(q, optionalEntity.RootJoin, strAttributes, reqAttributes, trustedAttributes, true);
            q.AddTrustedAttribute(optionalEntity.SingleDatabaseKey, optionalParentId);
            return q;
        }


        /// <summary>
        /// Adds a query for each of the entity's joins that is flagged RequiredForCreate and
        /// ignores the others. Unlike AddParentQueries, the table lookup starts at the given query,
        /// not at the root.
        /// </summary>
        private void AddQueriesForAddedJoins(WriteQuery query, IServerEntity entity, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes, ICollection<string> trustedAttributes)
        {
            //Создание запросов для каждого добавленного join'а таблицы сущности
            foreach (IJoin join in entity.Joins)
            {
                if (!join.RequiredForCreate)
                    continue;

                WriteQuery joinQuery = FindQueryForTable(query, join.Table);
                // For a new table, the query is attached to query's parent list and receives this
                // join's attributes.
                if (joinQuery == null)
                {
                    joinQuery = new WriteQuery(entity, join.Table, null);
                    query.AddParentQuery(joinQuery);
                    AddAttributesForJoin(joinQuery, join, strAttributes, reqAttributes, trustedAttributes, _forCreate);
                }
                else if (!joinQuery.Entities.Contains(entity))
                {
                    // When the table already has a query from another entity, this entity joins it
                    // and adds its own columns; if the entity is already listed, nothing is added,
                    // so attributes are not stored twice.
                    joinQuery.AddEntity(entity);
                    AddAttributesForJoin(joinQuery, join, strAttributes, reqAttributes, trustedAttributes, _forCreate);
                }
            }
        }

        /// <summary>
        /// Добавляет все атрибуты в запрос изменения записи сущности
        /// </summary>
        private void AddAttributesForJoin(WriteQuery query, IJoin target, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes, ICollection<string> trustedAttributes, bool forCreate)
        {
            // Each request key is resolved only against the join owner's own attributes and stored
            // only if it lives on this join's table, so calling this once per join splits one flat
            // dictionary across the tables. A null trusted list is replaced by an empty one.
            if (trustedAttributes == null)
                trustedAttributes = new List<string>();
           
            //Проверяем каждый атрибут на наличие в таблице join'а записи запроса
            if (strAttributes != null)
            {
                foreach (var keyValuePair in strAttributes)
                {
                    IServerAttribute att = target.Owner.GetOnlyThisEntityAttribute(keyValuePair.Key).Cast<IServerAttribute>(true);
                    var linkedAtt = att as IServerLinkedAttribute;
                    //итого заходим только при создании равных авт. ключей
                    if (linkedAtt != null)
                    {
                        // A linked attribute whose source is a model primary key is written
                        // through the local reference attribute that holds the link; any other
                        // linked attribute is rejected with an exception.
                        if (linkedAtt.SourceAttribute.ModelPrimaryKey)
                        {
                            att = linkedAtt.SourceReference;
                            // If the reference already has a value, the first value stored wins
                            // and this key is skipped with an info message.
                            if (query.Attributes.Contains(att.Name))
                            {
                                log.InfoFormat("Присоединённый ключ {0}: ссылке {1}.{2} уже задано значение, пропускаем", linkedAtt, query.Entity, att);
                                continue;
                            }
                        }
                        else
                            throw new ProcessingException(log, "Запись присоединённого атрибута не поддерживается. entity `{0}`, attr `{1}`", att.Owner, att.Name);                                                  
                    }
                    
                    // Only attributes belonging to this join's table are stored here; the rest are
                    // stored by the call made for their own join.
                    if (att != null && att.Join == target)
                        StoreAttributeValue(query, keyValuePair, att, trustedAttributes);
                }
            }

            // Added-join queries record their join and return early, so
            // CheckAttributesForCreateQuery and CheckAttributesForUpdateQuery run only for joins
            // that are not IAddedJoin.
            if (target is IAddedJoin)
            {
                query.AddedJoin = target as IAddedJoin;
                return;
            }

            // forCreate comes in as a parameter rather than from the field, which lets
            // BuildCreateOptionalParentQuery force create checks during an update.
            if (forCreate)
                query.CheckAttributesForCreateQuery(reqAttributes, trustedAttributes);
            else
                query.CheckAttributesForUpdateQuery(reqAttributes, trustedAttributes);
        }


        /// <summary>
        /// Converts a request string into the value stored for an attribute, with null following
        /// TreatNullAsDbNull. Model primary keys and reference attributes are handled before the
        /// type switch: for Reference or Text keys, text containing '%' is returned unchanged,
        /// other non-empty text is parsed as a GUID and converted to an int, and empty text gives
        /// DBNull.
        /// </summary>
        protected object GetAttributeValue(IAttribute attribute, string value)
        {
            if (value == null)
            {
                if (!TreatNullAsDbNull)
                    return null;

                return DBNull.Value;
            }

            if (attribute.ModelPrimaryKey || attribute is ReferenceAttribute)
            {
                switch (attribute.Type)
                {
                    case DataTypes.Reference:
                    case DataTypes.Text:
                        {
                            if (!string.IsNullOrEmpty(value))
                            {
                                if (value.IndexOf('%') >= 0)
                                    return value;

                                int result = GuidHelper.ConvertToInt(GuidHelper.GetGuid(value));
                                return result;
                            }
                            return DBNull.Value;
                        }
                }
                // A key or reference attribute of any other type yields null, which
                // StoreAttributeValue turns into DBNull or drops, depending on TreatNullAsDbNull.
                return null;
            }

            switch (attribute.Type)
            {
                case DataTypes.ENUM:
                    {
                        // int.Parse throws on non-numeric text, and a number missing from
                        // attribute.EnumValues raises ProcessingException. Example: "3" is
                        // accepted only if EnumValues has the key 3.
                        var val = int.Parse(value);
                        if (attribute.EnumValues.ContainsKey(val))
                            return val;

                        throw new ProcessingException(log, "Среди допустимых значений для перечисляемого атрибута {0} нет значения {1}", attribute.Name, val);
                    }
                case DataTypes.Text:
                    {
                        if (string.IsNullOrEmpty(value))
                            return DBNull.Value;

                        //'%' - признак изменения для запросов обновления
                        if (value.IndexOf('%') >= 0)
                        {
                            return value;
                        }

                        // Non-key Text values without '%' are stored as ints through
                        // CommonUtils.ConvertTo<int>.
                        var res = CommonUtils.ConvertTo<int>(value);
                        return res;
                    }
                case DataTypes.Double:
                    {
                        // Treats the rightmost non-digit character at index 1 or later as the
                        // decimal separator and replaces every occurrence of it with the current
                        // culture's separator before parsing; index 0 is never examined, so a
                        // leading sign is left alone. Example in a culture using ',': "12.5" finds
                        // '.', becomes "12,5" and parses to 12.5, while "-5" finds no separator
                        // and parses as -5. Empty text throws FormatException.
                        CultureInfo ci = Thread.CurrentThread.CurrentCulture;
                        int i = value.Length - 1;
                        string Separators = "0123456789";
                        string _value = "";
                        for (; i > 0; i--)
                        {
                            if (!Separators.Contains(value.Substring(i, 1)))
                            {
                                _value = value.Substring(i, 1);
                                break;
                            }
                        }
                        string _double;
                        if (_value != "")
                            _double = value.Replace(_value, ci.NumberFormat.NumberDecimalSeparator);
                        else
                            _double = value;

                        double retur = double.Parse(_double, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint);
                        return retur;
                    }
                case DataTypes.Reference:
                    {
                        // Non-key Reference attributes keep GuidHelper.GetGuid's result, whereas
                        // key references are converted to an int above.
                        var result = GuidHelper.GetGuid(value);
                        return result;
                    }
                case DataTypes.BLOB:
                case DataTypes.Image:
                    {
                        // Base64 text is decoded; malformed input throws FormatException, which
                        // StoreAttributeValue logs and rethrows.
                        byte[] data = Convert.FromBase64String(value);
                        return data;
                    }
                case DataTypes.String:
                case DataTypes.BINARY:
                case DataTypes.Xml:
                    return value;
                case DataTypes.Date:
                case DataTypes.DateTime:
                case DataTypes.Time:
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            //полагаемся на парсинг даты в XmlDeserializer, а он уже умеет работать с любыми датами
                            DateTime result = value.StringToDate();
                            return result;
                        }
                        return DBNull.Value;
                    }
                // A string value for a TimeStamp is discarded: null is returned, so
                // StoreAttributeValue writes DBNull when TreatNullAsDbNull is on and otherwise
                // skips the attribute.
                case DataTypes.TimeStamp:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only string request values pass through GetAttributeValue; any other object is stored as
        /// given. Keys listed in trustedAttributes, matched by request key rather than attribute
        /// name, are added as trusted with source Trusted_RequestHandler, and all others go through
        /// AddAttribute.
        /// </summary>
        private void StoreAttributeValue(WriteQuery query, KeyValuePair<string, object> requestValue, IServerAttribute attribute, ICollection<string> trustedAttributes)
        {
            object value = requestValue.Value;
            try
            {
                string valAsStr = requestValue.Value as string;
                if (valAsStr != null)
                {
                    value = GetAttributeValue(attribute, valAsStr);
                }
            }
            catch (Exception ex)
            {
                // Conversion errors are logged with the attribute, raw value and owner, then
                // rethrown unchanged so the caller still sees the original exception.
                log.ErrorFormat("StoreAttributeValue: attr `{0}`, value `{1}`, entity `{2}`; {3}", attribute.Name, requestValue.Value, attribute.Owner, ex);
                throw;
            }

            // After this step, value is null only when TreatNullAsDbNull is off, in which case
            // nothing is stored.
            if (value == null && TreatNullAsDbNull)
                value = DBNull.Value;

            if (value != null)
            {
                if (trustedAttributes.Contains(requestValue.Key))
                {
                    query.AddTrustedAttribute(attribute, value, ValueSource.Trusted_RequestHandler);
                }
                else
                    query.AddAttribute(attribute, value);
            }
        }

        /// <summary>
        /// Finds the id of the updated object. The candidates are the single database key name,
        /// then the single model key name, each looked up in the body attributes, the URI
        /// attributes and the query's existing attributes, in that order, and the first hit wins. A
        /// composite key of either kind contributes no candidate, and if nothing is found the
        /// result is null.
        /// </summary>
        private object DetermineOptionalParentsID(WriteQuery updateQuery, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes)
        {
            IServerEntity entity = updateQuery.Entity;
            //есть только 2 мат. вида первичных ключей, искать в первую очередь авт. создания
            var attNames = new List<string>();
            if (entity.DatabaseKeys.Count == 1)
                attNames.Add(entity.SingleDatabaseKey.Name);
            if (entity.ModelKeys.Count == 1)
                attNames.Add(entity.SingleModelKey.Name);

            object id = null;
            IAttribute att = null;
            foreach (string name in attNames)
            {
                if (strAttributes != null && strAttributes.ContainsKey(name))
                {
                    att = entity.GetAttribute(name);
                    id = strAttributes[name];
                    break;
                }
                if (reqAttributes != null && reqAttributes.ContainsKey(name))
                {
                    att = entity.GetAttribute(name);
                    id = reqAttributes[name];
                    break;
                }
                if (updateQuery.Attributes.Contains(name))
                {
                    att = updateQuery.Attributes[name].Attribute;
                    id = updateQuery.Attributes[name].Value;
                    break;
                }
            }

            // Falls back to an AttributeConstraint on the query that names one of the candidates,
            // compared case-insensitively; because the loop has no break, a later matching
            // candidate overrides an earlier one.
            if (att == null && updateQuery.Constraint is AttributeConstraint)
            {
                var constr = updateQuery.Constraint as AttributeConstraint;
                foreach (string name in attNames)
                {
                    if (string.Compare(constr.AttributeName, name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        att = entity.GetAttribute(name);
                        id = constr.Value;
                    }
                }
            }

            if (att == null)
                return null;

            // A key found with a null value is logged as a warning and treated as no id, so no
            // optional-parent insert survives filtering.
            if (id == null)
            {
                string message = "Идентификатор обновляемого объекта не установлен!";
                log.Warn(message);

                return null;
            }
            
            // Future values pass through untouched; FilterExistingOptionalParents later skips
            // them.
            if (id is IFutureValue)
                return id;
            
            if (id is string)
            {
                // String ids go through the same conversion as request values, so GUID text for a
                // key becomes an int.
                return GetAttributeValue(att, id as string);
            }

            //преобразовываем int32 в int64, всегда
            return CommonUtils.ConvertTo<long>(id);
        }
        #endregion

        /// <summary>
        /// Shared by all instances and also passed to each ProcessingException thrown here.
        /// </summary>
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
