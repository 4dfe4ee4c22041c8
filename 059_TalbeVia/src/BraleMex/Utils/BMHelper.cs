/*
 * Bridges the web-service schema types and the server's DataSet-based API. It converts call
 * parameters and results between schema values (SimpleValue, Binary, GlobalUID, Table, RowSet,
 * ObjectData) and CLR values, and splits query DataSets into one result per object. A typical
 * *Impl method converts the wsdl enums by name, calls conn.Server, renames and logs the returned
 * DataSet, and hands it to a SchemaObjectFormatter. That formatter either serializes the set to
 * XML or uses BuildObjectData with a ListFormatter to produce ObjectData or ObjectDataRS arrays.
 * Entity method calls go through CallMethodImpl and a CallMethodResultFormatter instead. Entity
 * metadata comes from WebRepositoryManager, which EnsureRepository resynchronises under a lock at
 * most once per refresh interval; user and member lookups are cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TalbeVia.WebServices.Server.Interfaces;
using System.Data;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Exceptions.Documents;
using TalbeVia.Repository.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Client.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using System.Collections;
using ObjectData = TalbeVia.WebServices.Server.Interfaces.ObjectData;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Web.BusinessLogic.Utils;
using BraleMex.Folders;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using BraleMex.Journals;
using ObjectDataRS = TalbeVia.WebServices.Server.Interfaces.ObjectDataRS;
using CallResult = TalbeVia.WebServices.Server.Interfaces.CallResult;
using Type = TalbeVia.WebServices.Server.Interfaces.Type;
using GroupAttributes = TalbeVia.WebServices.Server.Interfaces.GroupAttributes;
using InstructionType = TalbeVia.WebServices.Server.Interfaces.InstructionType;
using JournalType = TalbeVia.WebServices.Server.Interfaces.JournalType;
using IClientRepositoryManager = Talbevia.Client.CommonTypes.IClientRepositoryManager;
using ConstraintGroups = TalbeVia.Repository.ConstraintGroups;
using RepositorySynchronizer = Talbevia.Client.CommonTypes.RepositorySynchronizer;
using System.Reflection;

namespace BraleMex.Utils
{
    /// <summary>
    /// Вспомогательные функции для организации бизнесс-методов в объектах типа *.BusinessMethodsWeb
    /// 
    /// Помогает решать следующие задачи:
    /// 1. Подключение к серверу
    /// 2. Обработка исключений
    /// 3. Аккуратный выхода из метода
    /// 4. Приведение типов передаваемых данных между различными форматами
    /// 5. Логгирование бизнесс-методов
    /// </summary>
    public static class BMHelper
    {
        /// <summary>
        /// The logger is named after BMHelper, taken by reflection from the type initializer's
        /// declaring type. Every warning and debug message in this class goes through this single
        /// instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);



        #region CallMethod

        // формат "генерального" результата работы метода базового сервиса
        private class CallResultProxy<T>
            where T : new()
        {
            /// <summary>
            /// The wrapped result, created in the constructor. It is either a CallResult or a
            /// CallResultRS; the two types share no base type here, so every accessor casts it.
            /// </summary>
            private T _holder;
            /// <summary>
            /// Fixed once in the constructor from T. Item and OutputParameters use it to pick the
            /// cast, so the 'as' casts below always match the real type of _holder.
            /// </summary>
            private bool isRS;

            public T Holder
            {
                get { return _holder; }
                set { _holder = value; }
            }

            public Object Item
            {
                get
                {
                    // The 'as' casts cannot yield null because the constructor only ever creates
                    // the type that isRS names.
                    return isRS ? (_holder as CallResultRS).Item : (_holder as CallResult).Item;
                }
                set
                {
                    if (isRS)
                        (_holder as CallResultRS).Item = value;
                    else
                        (_holder as CallResult).Item = value;
                }
            }

            public NameValue[] OutputParameters
            {
                get
                {
                    return isRS ? (_holder as CallResultRS).OutputParameters : (_holder as CallResult).OutputParameters;
                }
                set
                {
                    if (isRS)
                        (_holder as CallResultRS).OutputParameters = value;
                    else
                        (_holder as CallResult).OutputParameters = value;
                }
            }

            public CallResultProxy()
            {
                // Only CallResult and CallResultRS are accepted. Any other T throws
                // ArgumentException here, so a formatter built for an unsupported type fails at
                // its own construction, before any server call.
                System.Type t = typeof(T);
                if (t == typeof(CallResult))
                    isRS = false;
                else if (t == typeof(CallResultRS))
                    isRS = true;
                else
                    throw new ArgumentException("Базовый тип не реализован: type=" + t);

                // Created with T's parameterless constructor. Item and OutputParameters keep that
                // type's defaults until a formatter sets them.
                _holder = new T();
            }
        }

        // formatter - генератор ответа сервиса
        public abstract class CallMethodResultFormatter<T>
            where T : new()
        {
            /// <summary>
            /// Each formatter owns one proxy, created with the formatter and never reset. An
            /// instance therefore builds exactly one result, and every Set* call writes into that
            /// same object.
            /// </summary>
            private CallResultProxy<T> _holder = new CallResultProxy<T>();
            /// <summary>
            /// Turns the first DataSet table into the subclass's wire form, either Table or RowSet.
            /// A null return means some column type has no schema mapping.
            /// </summary>
            protected abstract Object FormatDataTable(DataTable tbl);

            // получение результата
            public T GetResult()
            {
                // Returns the proxy's underlying result object itself, with whatever Set* calls
                // have filled in so far.
                return _holder.Holder;
            }

            // выходные параметры
            public void SetOutputParameters(IDictionary<string, object> prms)
            {
                if (prms == null)
                {
                    _holder.OutputParameters = null;
                    return;
                }

                // Each dictionary entry becomes a NameValue whose SimpleValue holds the converted
                // value. For example, {"count": 3 as Int32} gives Name "count" and Item 3 as
                // Int64. The lazy Select runs only at ToArray below.
                IEnumerable<NameValue> wsdlPrms = prms.Select(x => new NameValue()
                {
                    Name = x.Key,
                    Value = new SimpleValue()
                    {
                        Item = ConvertFromServerToSchemaType(x.Value)
                    }
                });
                _holder.OutputParameters = wsdlPrms.ToArray();
            }

            // возвращаемый List
            public void SetList(System.Collections.IList list)
            {
                if (list == null)
                {
                    _holder.OutputParameters = null;
                    return;
                }

                // Elements are converted one by one in index order. For example, [1, "a",
                // DBNull.Value] becomes SimpleValues holding 1L, "a" and null.
                SimpleValue[] arr = new SimpleValue[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    arr[i] = new SimpleValue()
                    {
                        Item = ConvertFromServerToSchemaType(list[i])
                    };
                }

                List lst = new List();
                lst.Values = arr;
                _holder.Item = lst;
            }

            // возвращаемый датасет
            public void SetDataSet(DataSet dataSet)
            {
                if (dataSet == null)
                {
                    _holder.OutputParameters = null;
                    return;
                }

                // Only table 0 is ever used. Zero tables logs at debug and leaves Item as it was;
                // more than one table logs a warning and the extra tables are dropped.
                if (dataSet.Tables.Count == 0)
                    log.DebugFormat("Пустой dataSet в результате метода сущности");
                if (dataSet.Tables.Count > 1)
                    log.WarnFormat("Более одной таблицы в результате метода сущности");

                if (dataSet.Tables.Count >= 1)
                {
                    DataTable tbl = dataSet.Tables[0];

                    // TableFormatter and RowSetFormatter return null when any column has an
                    // unmapped CLR type. In that case Item ends up null instead of a partial
                    // table.
                    Object wsdlTbl = FormatDataTable(tbl);
                    if (wsdlTbl != null)
                    {
                        _holder.Item = wsdlTbl;
                        return;
                    }

                    _holder.Item = null;
                }
            }

            // возвращаемое простое значение
            public void SetSimpleValue(Object value)
            {
                // A null return value leaves Item null rather than a SimpleValue wrapping null.
                if (value == null)
                {
                    _holder.Item = null;
                    return;
                }

                // The value is mapped to its schema form. A Guid becomes a GlobalUID, a byte[]
                // becomes Binary, and an Int32 widens to Int64.
                _holder.Item = new SimpleValue()
                {
                    Item = ConvertFromServerToSchemaType(value)
                };
            }
        }

        // CallResult formatter
        public class CallResultFormatter : CallMethodResultFormatter<CallResult>
        {
            protected override Object FormatDataTable(DataTable tbl)
            {
                // CallResult carries tables as Table, with column headers and numbered records.
                return TableFormatter(tbl);
            }
        }

        // CallResultRS formatter
        public class CallResultRSFormatter : CallMethodResultFormatter<CallResultRS>
        {
            protected override Object FormatDataTable(DataTable tbl)
            {
                // CallResultRS carries tables as RowSet, where each cell repeats its column name.
                return RowSetFormatter(tbl);
            }
        }

        // метод метода сущности
        public static T CallMethodImpl<T>(ITalbeViaConnection conn, string entity, string method, NameValue[] parameters, CallMethodResultFormatter<T> fmt) where T : new()
        {
            // формируем параметры
            Dictionary<string, object> prms = new Dictionary<string, object>();
            // Schema parameters become a name-to-CLR-value dictionary: Binary becomes byte[] and
            // GlobalUID becomes Guid, which throws ArgumentException if it cannot be parsed. A
            // duplicate parameter name makes Dictionary.Add throw ArgumentException before the
            // server is ever called.
            if (parameters != null)
            {
                foreach (NameValue p in parameters)
                {
                    object value = ConvertFromSchemaToServerType(p.Value.Item);
                    prms.Add(p.Name, value);
                }
            }

            // вызываем метод сущности
            CallMethodResult res = conn.Server.CallMethod(conn.SessionID, entity, method, prms);

            // разбираем результат
            if (res.ReturnValue is DataSet)
            {
                // The shape of the return value decides the output. DataSet is tested first and
                // yields table 0 as Table or RowSet. Any IList, arrays included, yields a List of
                // SimpleValue. Everything else, null included, yields one SimpleValue.
                fmt.SetDataSet(res.ReturnValue as DataSet);

            }
            else if (res.ReturnValue is System.Collections.IList)
            {
                fmt.SetList(res.ReturnValue as System.Collections.IList);
            }
            else
            {
                fmt.SetSimpleValue(res.ReturnValue);
            }
            // Output parameters are set only when the server returned some; otherwise the result
            // keeps the default from its constructor.
            if (res.OutParameters != null)
            {
                fmt.SetOutputParameters(res.OutParameters);
            }

            // The result is the single object that the Set* calls above filled in on this
            // formatter.
            return fmt.GetResult();
        }

        #endregion

        #region Object <-> DataSet

        /// <summary>
        /// Finds which table holds the entity's own attribute rows. For object requests, table 0 is
        /// taken even when its name differs from the entity, with only a warning, so the set must
        /// have at least one table there. For list requests the match ignores case and the loop
        /// never stops early, so with tables "Doc" and "DOC" the later one wins. No match gives
        /// null.
        /// </summary>
        public static string DetermineEntityTableName(DataSet objDataSet, IEntity entity, bool objRequestFlag)
        {
            string entityTableName = null;

            // Не нужно смотреть в имя таблицы для объектных запросов, 
            // так как там имя таблицы повторяет имя сущности.
            // Однако, в объектном запросе также может быть выгружены
            // произвольные дочерние объекты.
            if (objRequestFlag)
            {
                entityTableName = objDataSet.Tables[0].TableName;

                if (entityTableName != entity.Name)
                {
                    log.WarnFormat("В объектном запросе нулевая таблица не является таблицей сущности: entityName=[{0}], table=[{1}]", entity.Name, entityTableName);
                }
            }
            else
            {
                // для запросов списков, нужно ищем таблицу по имени сущности
                for (int i = 0; i < objDataSet.Tables.Count; i++)
                {
                    // ToUpper on both sides makes "document" match an entity named "DOCUMENT".
                    if (objDataSet.Tables[i].TableName.ToUpper() == entity.Name.ToUpper())
                    {
                        entityTableName = objDataSet.Tables[i].TableName;
                    }
                }

                // A null name is not an error here. DetermineSpecialSplitMode reads it as a set
                // that holds only child lists.
                if (entityTableName == null)
                {
                    log.DebugFormat("Отсутствует таблица аттрибутов сущности: entityName=[{0}]", entity.Name);
                }
            }

            return entityTableName;
        }

        /// <summary>
        /// Returns true when some one-to-many child without an OwnerReference has a table in the
        /// set, matched by the child's name. Such a child table has no column pointing back to a
        /// parent row, so it cannot be split per parent.
        /// </summary>
        public static bool CheckChildOwnerReferenceNull(IEntity entity, DataSet ds)
        {
            return entity.AllChilds.Any(child => IsNullOwnerReferenceChild(child) && ds.Tables.Contains(child.Name));
        }

        private static bool IsNullOwnerReferenceChild(IChild child)
        {
            // Many-to-many children and one-to-many children that do have an OwnerReference never
            // count here.
            return (child is IOne2ManyChild) && (((IOne2ManyChild)child).OwnerReference == null);
        }

        /// <summary>
        /// Returns true to treat the whole set as one object holding every table as a list, and
        /// false to build one object per row of the entity table. The out flag tells the per-row
        /// path to drop child lists that have no OwnerReference.
        /// </summary>
        public static bool DetermineSpecialSplitMode(DataSet objDataSet, IEntity entity, bool objRequestFlag, out bool mustIgnoreNullOwnerReference)
        {
            mustIgnoreNullOwnerReference = false;

            string entityTableName = DetermineEntityTableName(objDataSet, entity, objRequestFlag);

            // посчитаем количество записей в единственной таблице
            int recCnt = -1;
            // recCnt stays -1 when there is no entity table; the -1 is then not greater than 1 in
            // the check below.
            if (entityTableName != null && objDataSet.Tables.Contains(entityTableName))
            {
                DataTable tbl = objDataSet.Tables[entity.Name];
                recCnt = tbl.Rows.Count;
            }

            // для сущностей с дочерними объектами без ссылкок на родителя -- особая статья
            if (CheckChildOwnerReferenceNull(entity, objDataSet))
            {
                // узнаем кол-во записей
                if (recCnt > 1) // больше одной записи не умеем обрабатывать дочерние списки
                // сразу идем в обычную обработку
                {
                    // For example, an entity table with 3 rows plus a table for a null-owner child
                    // gives flag true and a false return. The rows are split normally and that
                    // child's list is left out of every object.
                    mustIgnoreNullOwnerReference = true;

                    log.WarnFormat("Дочерние 1-* списки без явной ссылки на родителя будут проигнорированы. Необходимо грузить их для каждого конкретного объекта отдельно. entity=[{0}]", entity.Name);

                    return false;
                }

                log.DebugFormat("Имеются дочерние 1-* сущности с OnwerReference = null: entity=[{0}]", entity.Name);

                // With 0 or 1 entity rows, or no entity table at all, a set holding a null-owner
                // child is treated as one object that owns all the lists.
                return true;
            }

            // для объектных запросов всегда обычная обработка
            if (objRequestFlag)
            {
                // Object requests without null-owner children always split per row, even with 0 or
                // 1 entity rows. For list requests, the code below returns true for a missing
                // table or for 0 or 1 rows; for example, 5 rows returns false.
                return false;
            }

            // определяем есть ли таблица сущности
            if (entityTableName == null)
            {
                // нет таблицы аттрибутов сущности
                // заходим в специализированную обработку 
                // только дочерние объекты
                return true;
            }
            else
            {
                // объект не найден
                if (recCnt == 0)
                {
                    // только дочерние объекты
                    return true;
                }

                // имеется ровно одна запись сущности
                if (recCnt == 1)
                {
                    // только дочерние объекты
                    return true;
                }

                // обычная обработка
                return false;
            }
        }

        /// <summary>
        /// Output of DetermineAttrRoles: the column that keys each entity row, and, for each child
        /// entity name, the column in that child's table that refers back to the parent row.
        /// </summary>
        public class AttributeRoles
        {
            /// <summary>
            /// Имя модельного первичного ключа в таблице атрибутов
            /// </summary>
            public String PkAttrName { get; set; }

            /// <summary>
            /// Имена ссылочных атрибутов для сопоставления с дочерними сущностями
            /// </summary>
            public Dictionary<String, String> RefAttrNames { get; set; }
        }

        public static AttributeRoles DetermineAttrRoles(DataSet objDataSet, IEntity entity, bool objRequestFlag, bool ignoreNullOwnerReference)
        {
            // Built up while checking each child. The method returns it only after the key column
            // is confirmed; otherwise it returns null.
            AttributeRoles rl = new AttributeRoles();
            Dictionary<String, String> refAttrNames = new Dictionary<string, string>();

            // найдем имя первичного ключа
            String pkAttrName = entity.AllAttributes.Where(x => x.ModelPrimaryKey).Select(x => x.Name).FirstOrDefault();
            // The first attribute flagged ModelPrimaryKey is used if there are several. With none,
            // the method returns null, and SplitObjData treats that as a failure for the whole
            // set.
            if (pkAttrName == null)
            {
                log.WarnFormat("Не найден модельный идентификатор сущности: entityName=[{0}]", entity.Name);
                return null;
            }
            rl.PkAttrName = pkAttrName;

            // подготовим таблицы для дочерних сущностей
            foreach (IChild child in entity.AllChilds)
            {
                // This must use the same filter as ExtractChildLists, so that both agree on which
                // child lists are produced.
                if (ignoreNullOwnerReference && IsNullOwnerReferenceChild(child))
                {
                    // игнорируем данный дочерний список по причине явного указания 
                    // программистом. для загрузки этого списка необходимо
                    // программно пробежаться по таблице атрибутов и для каждого
                    // объекта грузить его списки отдельно
                    continue;
                }

                IEntity chEntity = child.Entity;
                // The string indexer of DataTableCollection returns null for an unknown name
                // instead of throwing, so children whose data was not loaded are just skipped.
                DataTable chData = objDataSet.Tables[child.Name];
                if (chData == null)
                {
                    // даные по дочерней сущности не подгружены
                    log.DebugFormat("Таблица данных по дочерней сущности не подгружена: entityName=[{0}], childEntityName=[{1}]", entity.Name, chEntity.Name);
                    // обрабатываем только то, что подгрузилось
                    continue;
                }

                String refAttrName = null;
                // определим атрибут для связки с родителем
                if (child is IOne2ManyChild)
                {
                    // The parent-reference column name is the string form of ReferencedModelPK. It
                    // is then looked up as a column name in the child table.
                    refAttrName = ((IOne2ManyChild)child).OwnerReference.ReferencedModelPK.ToString();
                }
                else if (child is IMany2ManyChild)
                {
                    log.DebugFormat("Связи Many2Many игнорируются: entityName=[{0}], childEntityName=[{1}]", entity.Name, chEntity.Name);
                    continue; // пропустим M2M
                }

                // Children whose table lacks that column get no entry. ExtractChildLists then
                // finds no reference name for them and leaves them out.
                if (!chData.Columns.Contains(refAttrName))
                {
                    log.WarnFormat("В дочерних сущностях отсутствуют ссылочные атрибуты на родительский объект: entityName=[{0}], childEntityName=[{1}], attrName=[{2}]", entity.Name, chEntity.Name, refAttrName);
                    continue;
                }

                // будут полезны для сопоставляения атрибутов
                refAttrNames[child.Entity.Name] = refAttrName;
            }

            // Entries are keyed by child entity name. Two children of the same entity therefore
            // overwrite each other, and the later one in AllChilds wins.
            rl.RefAttrNames = refAttrNames;

            return rl;
        }

        // разбор датасета на объекты заданного формата
        public static T[] BuildObjectData<T>(IEntity entity, DataSet objDataSet, bool objRequestFlag, ListFormatter<T> fmt)
            where T : class
        {
            // Entry point for splitting a DataSet into T objects. A set with no tables gives null.
            // The special mode gives a one-element array; otherwise there is one element per
            // entity row.
            if (objDataSet.Tables.Count == 0)
            {
                log.WarnFormat("Пустой датасет: entityName=[{0}]", entity != null ? entity.Name : null);
                return null;
            }

            bool ignoreNullOwnerReference;
            // ignoreNullOwnerReference is only set to true on the per-row path, and is passed on
            // from there.
            bool specialMode = DetermineSpecialSplitMode(objDataSet, entity, objRequestFlag, out ignoreNullOwnerReference);
            if (specialMode)
            {
                // весь датасет -- один объект
                T single = SplitObjDataSpecial(objDataSet, entity, objRequestFlag, fmt);
                // The single object may have null Attributes when the set has no entity table or
                // the table has not exactly one row.
                return new T[] { single };
            }

            return SplitObjData(objDataSet, entity, objRequestFlag, ignoreNullOwnerReference, fmt);
        }

        // обычная обработка: по объекту на каждую запись таблицы сущности
        private static T[] SplitObjData<T>(DataSet objDataSet, IEntity entity, bool objRequestFlag, bool ignoreNullOwnerReference, ListFormatter<T> fmt)
            where T : class
        {
            // The entity table name is found again the same way DetermineSpecialSplitMode found
            // it, so both always agree on the same table.
            string entityTableName = DetermineEntityTableName(objDataSet, entity, objRequestFlag);
            if (entityTableName == null)
            {
                log.WarnFormat("Таблица дочерней сущности отсутствует в датасете: entity=[{0}]", entity.Name);
                return null;
            }

            // The holder is reset once for the whole loop. Each row then overwrites both lists and
            // attributes, and GetResult builds a fresh ObjectData or ObjectDataRS, so rows never
            // share arrays.
            fmt.ResetHolder();
            DataTable entityTable = objDataSet.Tables[entityTableName];
            // Without a key column there is no way to filter child rows per parent, so the whole
            // result is null.
            AttributeRoles roles = DetermineAttrRoles(objDataSet, entity, objRequestFlag, ignoreNullOwnerReference);
            if (roles == null)
            {
                log.WarnFormat("Не удалось определить связочные аттрибуты между основной и дочерними сущностями: entityName=[{0}]", entity.Name);
                return null;
            }

            // One slot per entity row, in table order, so result[i] is row i.
            T[] result = new T[entityTable.Rows.Count];
            for (int i = 0; i < entityTable.Rows.Count; i++)
            {
                DataRow row = entityTable.Rows[i];
                // The key value of this row is used to filter every child table. The column must
                // exist, or the DataRow indexer throws ArgumentException.
                object entityId = row[roles.PkAttrName];

                // подробности пишем в лог только для первой записи
                List<DataTable> childLists = ExtractChildLists(objDataSet, entityId, entity, roles, ignoreNullOwnerReference, i == 0);
                if (childLists == null)
                {
                    log.WarnFormat("Список листов дочерних объектов null: entityName=[{0}], entityID={1}", entity.Name, entityId);
                    continue;
                }

                // The lists for this row are filtered copies that hold only the child rows
                // pointing at entityId.
                fmt.SetLists(childLists);

                Dictionary<string, object> attrs = new Dictionary<string, object>();
                // Every column of the entity table becomes an attribute, not only the modelled
                // ones. The values are converted here and again inside SetAttributes. The second
                // pass maps Int64, Double and the like to themselves, and passes Binary and
                // GlobalUID through unchanged with a warning, since they map to no schema type.
                foreach (string colName in GetColNamesAsArray(entityTable))
                {
                    attrs[colName] = ConvertFromServerToSchemaType(row[colName]);
                }
                fmt.SetAttributes(attrs);

                // The result is built from the holder as it stands now; the next row overwrites
                // that state.
                result[i] = fmt.GetResult();
            }

            return result;
        }

        // специальная обработка: все таблицы, кроме таблицы сущности, -- дочерние списки одного объекта
        private static T SplitObjDataSpecial<T>(DataSet objDataSet, IEntity entity, bool objRequestFlag, ListFormatter<T> fmt)
            where T : class
        {
            // A null entity table name means every table becomes a list of the single object.
            string entityTableName = DetermineEntityTableName(objDataSet, entity, objRequestFlag);
            fmt.ResetHolder();

            List<DataTable> lists = new List<DataTable>();
            // Every table except the entity table becomes a list, in DataSet order, including
            // tables that are not children of the entity.
            for (int i = 0; i < objDataSet.Tables.Count; i++)
            {
                if (entityTableName != objDataSet.Tables[i].TableName)
                {
                    DataTable tbl = objDataSet.Tables[i];
                    if (tbl != null)
                    {
                        lists.Add(tbl);
                    }
                }
            }
            fmt.SetLists(lists);

            if (entityTableName != null)
            {
                DataTable entityTable = objDataSet.Tables[entityTableName];
                string[] colNames = GetColNamesAsArray(entityTable);
                // Attributes are set only when there is exactly one entity row. With 0 or several
                // rows a warning is logged and Attributes stay null.
                if (entityTable.Rows.Count == 1)
                {
                    DataRow row = entityTable.Rows[0];
                    Dictionary<string, object> attrs = new Dictionary<string, object>();
                    foreach (string colName in colNames)
                    {
                        attrs[colName] = ConvertFromServerToSchemaType(row[colName]);
                    }
                    fmt.SetAttributes(attrs);
                }
                else
                {
                    log.WarnFormat("В основной таблице сущности запроса нет единственной записи: table=[{0}], #rows={1}", entityTableName, entityTable.Rows.Count);
                }
            }

            return fmt.GetResult();
        }

        // отбирает записи дочерних списков, относящиеся к объекту с заданным идентификатором
        public static List<DataTable> ExtractChildLists(DataSet entityDataSet, object entityId, IEntity entity, AttributeRoles attrRoles, bool ignoreNullOwnerReference, bool logging)
        {
            // Builds per-parent filtered copies in AllChilds order, skipping filtered-out
            // children. The result's indexes therefore do not match AllChilds one to one. The
            // logging flag only silences messages after the first row.
            List<DataTable> result = new List<DataTable>();

            foreach (IChild child in entity.AllChilds)
            {
                if (ignoreNullOwnerReference && IsNullOwnerReferenceChild(child))
                {
                    log.WarnFormat("Пропускаем список без явной ссылки на родителя: child={0}", child.Name);
                    continue;
                }

                IEntity chEntity = child.Entity;
                DataTable chData = entityDataSet.Tables[child.Name];
                if (chData == null)
                {
                    if (logging)
                    {
                        log.DebugFormat("Таблица данных по дочерней сущности не подгружена: entityName=[{0}], childEntityName=[{1}]", entity.Name, chEntity.Name);
                    }
                    continue;
                }

                string refAttrName;
                // TryGetValue leaves null for children that DetermineAttrRoles dropped, so the
                // roles decide which lists appear.
                attrRoles.RefAttrNames.TryGetValue(chEntity.Name, out refAttrName);
                if (refAttrName == null)
                {
                    continue;
                }

                if (!chData.Columns.Contains(refAttrName))
                {
                    if (logging)
                    {
                        log.WarnFormat("В дочерних сущностях отсутствуют ссылочные атрибуты на родительский объект: entityName=[{0}], childEntityName=[{1}], attrName=[{2}]", entity.Name, chEntity.Name, refAttrName);
                    }
                    continue;
                }

                // Uses DataTable.Select expression syntax. For example, refAttrName "OwnerID" with
                // entityId 42 gives "OwnerID = 42", which matches the child rows whose OwnerID
                // equals 42.
                string filter = string.Format("{0} = {1}", refAttrName, entityId);
                // Clone copies the schema only. Rows are copied through ItemArray because a
                // DataRow that belongs to another table cannot be added directly; Rows.Add would
                // throw ArgumentException.
                DataTable filtered = chData.Clone();
                foreach (DataRow srcRow in chData.Select(filter))
                {
                    DataRow newRow = filtered.NewRow();
                    newRow.ItemArray = srcRow.ItemArray;
                    filtered.Rows.Add(newRow);
                }
                // The copy is added even when no rows match, so a parent without children still
                // gets an empty table for that child.
                result.Add(filtered);
            }

            return result;
        }

        // абстрактный трансформер объектной модели для бизнесс-методов
        public abstract class ListFormatter<T>
            where T : class
        {
            /// <summary>
            /// Stateful: ResetHolder replaces the holder, and SetLists and SetAttributes then fill
            /// it in before each GetResult. One instance is reused across all rows of a split.
            /// </summary>
            private ObjectDataProxy<T> _holder = new ObjectDataProxy<T>();

            // создание нового экземпляра объекта
            public void ResetHolder()
            {
                // The new proxy starts with no lists and null Attributes.
                _holder = new ObjectDataProxy<T>();
            }

            // таблицы дочерних связей
            public void SetLists(IList<DataTable> lists)
            {
                if (lists == null)
                {
                    _holder.Lists = null;
                    return;
                }

                // For example, 2 tables give 2 empty wrappers. A table for which FormatTable
                // returns null leaves its wrapper's Holder null, which shows up as a null entry in
                // the result's Lists.
                _holder.Lists = new ObjectDataProxy<T>.List[lists.Count];
                for (int i = 0; i < lists.Count; i++)
                {
                    object tbl = FormatTable(lists[i]);
                    if (tbl != null)
                    {
                        _holder.Lists[i].Holder = tbl;
                    }
                }
            }

            // атрибуты
            public void SetAttributes(Dictionary<String, object> attrs)
            {
                // Each entry becomes a NameValue with a SimpleValue holding the converted value,
                // in the dictionary's enumeration order.
                NameValue[] nvs = attrs.Select(x => new NameValue()
                {
                    Name = x.Key,
                    Value = new SimpleValue()
                    {
                        Item = ConvertFromServerToSchemaType(x.Value)
                    }
                }).ToArray();

                _holder.Attributes = nvs;
            }

            // возвращает (наконец-то) результат, полученный по датасету
            public T GetResult()
            {
                // Each call builds a new object from the current lists and attributes.
                return _holder.Holder;
            }

            /// <summary>
            /// Returns a Table or RowSet, or null when some column type cannot be mapped.
            /// </summary>
            protected abstract Object FormatTable(DataTable table);
        }

        // conrete formatters
        public class ObjectDataListFormatter : ListFormatter<ObjectData>
        {
            protected override object FormatTable(DataTable table)
            {
                // ObjectData lists are built as Table values.
                return TableFormatter(table);
            }
        }

        public class ObjectDataRSListFormatter : ListFormatter<ObjectDataRS>
        {
            protected override object FormatTable(DataTable table)
            {
                // ObjectDataRS lists are built as RowSet values.
                return RowSetFormatter(table);
            }
        }

        // содержит результат работы методов BMHelper для каждого конкретного типа объекта
        // является расшерением обычной структуры авторезиции списка
        private class ObjectDataProxy<T>
             where T : class
        {
            /// <summary>
            /// One wrapper per child list, each holding a converted table as an object.
            /// </summary>
            private ObjectDataProxy<T>.List[] _lists;
            /// <summary>
            /// Set from T in the constructor: false builds ObjectData, true builds ObjectDataRS.
            /// </summary>
            private bool isRS = false;

            public NameValue[] Attributes { get; set; }

            public ObjectDataProxy<T>.List[] Lists
            {
                get { return _lists; }
                set
                {
                    // Always allocates a fresh wrapper array of the same length, so each SetLists
                    // starts from empty holders.
                    _lists = new List[value.Length];
                    for (int i = 0; i < _lists.Length; i++)
                    {
                        _lists[i] = new List();

                        if (value[i] != null)
                            _lists[i].Holder = value[i];
                    }
                }
            }

            public class List
            {
                /// <summary>
                /// Holds a Table or a RowSet, typed as object so that one wrapper class serves both
                /// result types.
                /// </summary>
                private Object _holder;
                private bool isRS = false;

                public Object Holder
                {
                    get { return _holder; }
                    set { _holder = value; }
                }

                public List()
                {
                    // Runs the same type check as the proxy, so wrappers for an unsupported T
                    // throw too.
                    isRS = CheckRS(typeof(T));
                }
            }

            public T Holder
            {
                get
                {
                    // Each call builds a fresh ObjectData or ObjectDataRS. The 'as Table' and 'as
                    // RowSet' casts give null for any holder of the other kind. With no lists the
                    // result gets an empty array rather than null. The Attributes array is passed
                    // by reference.
                    return !isRS
                        ? new ObjectData()
                        {
                            Lists = _lists != null
                                ? _lists.Select(x => x.Holder as Table).ToArray()
                                : new Table[0],
                            Attributes = Attributes
                        } as T
                        : new ObjectDataRS()
                        {
                            Lists = _lists != null
                                ? _lists.Select(x => x.Holder as RowSet).ToArray()
                                : new RowSet[0],
                            Attributes = Attributes
                        } as T;
                }
            }

            public ObjectDataProxy()
            {
                // Throws ArgumentException for any T other than ObjectData and ObjectDataRS.
                isRS = CheckRS(typeof(T));
            }

            /// <summary>
            /// Проверяет тип объекта
            /// </summary>
            /// <param name="type">Тип объекта</param>
            /// <returns>true для ObjectDataRS, false для ObjectData</returns>
            private static bool CheckRS(System.Type type)
            {
                // The result depends only on T, so it is the same for every call with a given
                // proxy type.
                System.Type t = typeof(T);
                if (t == typeof(ObjectData))
                    return false;
                else if (t == typeof(ObjectDataRS))
                    return true;

                throw new ArgumentException("Базовый тип не реализован: type=" + t);
            }
        }

        // фабрики объектов
        public delegate Object DataTableFormatter(DataTable dataSet);

        /// <summary>
        /// Used as: SetDataSet, SetEntity and SetObjectRequestFlag, then GetResult. The state stays
        /// on the instance, so the order of the setters does not matter, but all of them must come
        /// before GetResult.
        /// </summary>
        public abstract class SchemaObjectFormatter<T>
        {
            /// <summary>
            /// True when the set describes one requested object, so that table 0 is taken as the
            /// entity table.
            /// </summary>
            protected bool objRequestFlag;
            /// <summary>
            /// Null means no data; every subclass then returns null from GetResult.
            /// </summary>
            protected DataSet ds;
            /// <summary>
            /// May stay null. The ObjectData formatters then look the entity up by the name of
            /// table 0.
            /// </summary>
            protected IEntity entity;

            // получение результата
            public abstract T GetResult();

            public void SetEntity(IEntity targetEntity)
            {
                this.entity = targetEntity;
            }

            public void SetObjectRequestFlag(bool flag)
            {
                objRequestFlag = flag;
            }

            // установк объектной модели
            public void SetDataSet(String dsXml)
            {
                // A null XML string clears the data set instead of being deserialized.
                if (dsXml == null)
                {
                    ds = null;
                    return;
                }

                // The XML string is turned back into a DataSet by DataSerializer before any
                // formatting.
                ds = DataSerializer.DeserializeDataSet(dsXml);
            }

            public void SetDataSet(DataSet dataSet)
            {
                ds = dataSet;
            }
        }

        // форматтер xml
        public class XmlObjectFormatter : SchemaObjectFormatter<String>
        {
            public override String GetResult()
            {
                // Entity and request flag play no part here; only the data set is written back out
                // as XML.
                return ds == null ? null : DataSerializer.SerializeDataSet(ds, true);
            }
        }

        // 	форматтер ObjectData
        public class ObjectDataFormatter : SchemaObjectFormatter<ObjectData[]>
        {
            public override ObjectData[] GetResult()
            {
                // Null data gives a null array, not an empty one.
                if (ds == null)
                {
                    return null;
                }

                // With a known entity it splits directly. Otherwise the entity is resolved from
                // the first table's name through the repository.
                return (entity != null
                    ? ReturnAsObjectData(ds, entity, objRequestFlag, new ObjectDataListFormatter())
                    : ReturnAsObjectData<ObjectData>(ds, objRequestFlag, new ObjectDataListFormatter()));
            }
        }

        // форматтер ObjectDataRS
        public class ObjectDataRSFormatter : SchemaObjectFormatter<ObjectDataRS[]>
        {
            public override ObjectDataRS[] GetResult()
            {
                if (ds == null)
                {
                    return null;
                }

                return (entity != null
                    ? ReturnAsObjectData(ds, entity, objRequestFlag, new ObjectDataRSListFormatter())
                    : ReturnAsObjectData(ds, objRequestFlag, new ObjectDataRSListFormatter()));
            }
        }

        private static T[] ReturnAsObjectData<T>(DataSet ds, IEntity entity, bool objRequestFlag, ListFormatter<T> fmt)
            where T : class
        {
            // Thin forwarder, so that both formatter paths end up in BuildObjectData.
            return BuildObjectData(entity, ds, objRequestFlag, fmt);
        }

        private static T[] ReturnAsObjectData<T>(DataSet ds, bool objRequestFlag, ListFormatter<T> fmt)
            where T : class
        {
            // A set with no tables is passed on with a null entity. BuildObjectData then logs with
            // a null name, which is why its log message checks for null, and returns null.
            if (ds.Tables.Count == 0)
            {
                return ReturnAsObjectData(ds, null, objRequestFlag, fmt);
            }

            // для типов объектов, нужно знать сущность, что бы определить типы атрибутов
            string entityName = ds.Tables[0].TableName;
            // The entity is looked up by the first table's name. An unknown name gives a null
            // result instead of an exception.
            IEntity entity = WebRepositoryManager.Instance.GetEntity(entityName);
            if (entity == null)
            {
                // сущность не найдена
                log.WarnFormat("Не удалось найти сущность по имени первой таблицы в датасете: table=[{0}]", entityName);
                return null;
            }

            return ReturnAsObjectData(ds, entity, objRequestFlag, fmt);
        }

        // форматтер таблицы
        public static Table TableFormatter(DataTable table)
        {
            // Returns null for the whole table if any column type is unmapped. Columns and records
            // are numbered from 1. For example, columns ID (Int32) and Name (String) with two rows
            // give headers (ID, 1, LONG) and (Name, 2, STRING), plus records 1 and 2, each holding
            // an Int64 and a string.
            Table newTable = new Table();

            //take the first column header of the dataset
            if (!CheckTableColumnTypes(table))
            {
                log.WarnFormat("Не удалось преобразовать таблицу: table=[{0}]", table.TableName);
                return null; // не удалось сделать так, что бы можно было вернуть SOAP клиенту
            }

            // .Value below is safe because CheckTableColumnTypes has already confirmed that every
            // column maps.
            ColumnHeader[] headers = new ColumnHeader[table.Columns.Count];
            for (int i = 0; i < table.Columns.Count; i++)
            {
                DataColumn col = table.Columns[i];
                headers[i] = new ColumnHeader()
                {
                    ColumnName = col.ColumnName,
                    OrderNumber = i + 1,
                    Type = GetSimpleValueType(col.DataType).Value
                };
            }
            newTable.Columns = headers;

            //take the columns info
            Record[] records = new Record[table.Rows.Count];
            for (int i = 0; i < table.Rows.Count; i++)
            {
                Record newRecord = new Record();
                SimpleValue[] values = new SimpleValue[table.Columns.Count];
                newRecord.OrderNumber = i + 1;
                newRecord.Values = values;
                records[i] = newRecord;

                //loop throug the rows of the one tableadapter and take its colums contens
                DataRow row = table.Rows[i];
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    SimpleValue sv = new SimpleValue();
                    // A DBNull cell becomes a SimpleValue with a null Item.
                    sv.Item = ConvertFromServerToSchemaType(row[j]);
                    values[j] = sv;
                }
            }
            newTable.Records = records;

            //for now its the the table name that was the DataSet.Tables name
            newTable.Name = table.TableName;

            return newTable;
        }

        // форматтер rowset
        public static RowSet RowSetFormatter(DataTable table)
        {
            // Runs the same column-type check as TableFormatter but builds no header list. Width
            // is the column count, and every cell carries its own column name.
            RowSet newRowSet = new RowSet();

            if (!CheckTableColumnTypes(table))
            {
                return null; // не удалось сделать так, что бы можно было вернуть SOAP клиенту
            }

            newRowSet.Width = table.Columns.Count;

            Row[] records = new Row[table.Rows.Count];
            for (int i = 0; i < table.Rows.Count; i++)
            {
                Row newRecord = new Row();
                NameValue[] values = new NameValue[table.Columns.Count];
                newRecord.OrderNumber = i + 1;
                newRecord.Cells = values;
                records[i] = newRecord;

                //loop throug the rows of the one tableadapter and take its colums contens
                DataRow row = table.Rows[i];
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    SimpleValue sv = new SimpleValue();
                    sv.Item = ConvertFromServerToSchemaType(row[j]);
                    // The column name is repeated in every row's cells, since RowSet has no
                    // separate header.
                    values[j] = new NameValue
                    {
                        Name = table.Columns[j].ColumnName,
                        Value = sv
                    };
                }
            }
            newRowSet.Rows = records;

            //for now its the the table name that was the DataSet.Tables name
            newRowSet.Name = table.TableName;

            return newRowSet;
        }

        /// <summary>
        /// Null in gives null out; otherwise the names come in column order.
        /// </summary>
        private static string[] GetColNamesAsArray(DataTable table)
        {
            if (table == null)
            {
                return null;
            }

            string[] s = new string[table.Columns.Count];
            for (int i = 0; i < table.Columns.Count; i++)
            {
                s[i] = table.Columns[i].ColumnName;
            }
            return s;
        }

        //prepare the result to be converted to XML - the server will serialize it
        public static string GetSimpleValueString(SimpleValue sv)
        {
            // Renders a schema value as text for logging (ParametersToText). A null value or a
            // null Item gives an empty string.
            if (sv == null)
            {
                return "";
            }

            if (sv.Item == null)
            {
                return "";
            }

            if (sv.Item is GlobalUID)
            {
                GlobalUID newGUID = sv.Item as GlobalUID;
                string strNewGUID = null;
                // A GlobalUID renders as its Hex text, or as empty when Hex is null.
                strNewGUID = newGUID.Hex ?? "";
                return string.Format("{0}", strNewGUID);
            }
            if (sv.Item is Binary)
            {
                Binary newBinary = sv.Item as Binary;
                if (newBinary.Data == null)
                {
                    return "";
                }
                // Bytes render as a decimal list; see ByteArrayToString.
                return ByteArrayToString(newBinary.Data);
            }

            // Everything else uses ToString, which for numbers and dates follows the current
            // culture.
            return sv.Item.ToString();
        }

        /// <summary>
        /// Stops at the first column with no schema mapping, for example a Boolean column, and logs
        /// its type and table name.
        /// </summary>
        private static bool CheckTableColumnTypes(DataTable table)
        {
            // проверяем типы значений столбцов
            for (int i = 0; i < table.Columns.Count; i++)
            {
                System.Type colType = table.Columns[i].DataType;
                if (GetSimpleValueType(colType) == null)
                {
                    // The format indexes are swapped on purpose: {1} takes the table name and {0}
                    // the type.
                    log.WarnFormat(@"На системный тип не замэплен ни один тип схемы данных: tableName=[{1}], systemType=[{0}]", colType, table.TableName);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The reverse of ConvertFromServerToSchemaType, used for incoming call parameters. Plain
        /// values pass through unchanged, so a long stays a long.
        /// </summary>
        public static object ConvertFromSchemaToServerType(object value)
        {
            if (value == null) return null;

            // если тип схемы -- Binary
            if (value is Binary)
            {
                // Returns the Data array reference as it is, possibly null.
                return ((Binary)value).Data;
            }
            // если тип схемы -- GUID
            else if (value is GlobalUID)
            {
                Guid? guid = null;
                GlobalUID guidInfo = (GlobalUID)value;
                if (guidInfo.Hex != null)
                {
                    Guid tryGuid;
                    // Guid.TryParse accepts the standard text forms. An unparsable Hex is warned
                    // about, and both that case and a null Hex end in the ArgumentException below.
                    if (!Guid.TryParse(guidInfo.Hex, out tryGuid))
                    {
                        log.WarnFormat("Тип Guid передан неверно: строковый формат неопознан [{0}]", guidInfo.Hex);
                    }
                    else
                    {
                        guid = tryGuid;
                    }
                }

                if (guid == null)
                {
                    throw new ArgumentException("Тип Guid передан неверно: не заполнено ни одно поле данных");
                }

                return guid.Value;
            }

            return value;
        }

        /// <summary>
        /// DBNull becomes null. A type with no mapping is returned as it is, with a warning; for
        /// example, a bool true stays a bool.
        /// </summary>
        public static object ConvertFromServerToSchemaType(object value)
        {
            if (value == null) return null;

            System.Type valType = value.GetType();
            if (valType == typeof(DBNull))
                return null; // для NULL значений

            // системный тип -> тип схемы данных
            Nullable<Type> schemaType = GetSimpleValueType(valType);
            if (schemaType == null)
            {
                log.WarnFormat(@"На системный тип не замэплен ни один тип схемы данных: type=" + valType);

                // в крайнем случае, оставляем так, как есть
                return value;
            }

            // преобразуем специально тип значений для подтипов (Binary и GUID)
            if (schemaType.Value == Type.BINARY)
            {
                // This cast is safe because only byte[] maps to BINARY.
                byte[] origValue = (byte[])value;

                Binary binary = new Binary();
                binary.Data = origValue;

                return binary;
            }

            if (schemaType.Value == Type.GUID)
            {
                Guid origValue = (Guid)value;
                // Guid.ToString() gives the hyphenated 32-digit form, which
                // ConvertFromSchemaToServerType can parse back.
                string strGuid = origValue.ToString(); // hex - строка

                GlobalUID guidInfo = new GlobalUID();

                guidInfo.Hex = strGuid;

                return guidInfo;
            }

            // для остальных -- простое преобразвание
            System.Type sysType = GetSystemValueType(schemaType.Value);
            // Converts to the canonical CLR type of the schema type. For example, Int16 7 becomes
            // Int64 7 and Single 0.5f becomes Double 0.5, while Decimal stays Decimal.
            return System.Convert.ChangeType(value, sysType);
        }

        /// <summary>
        /// The parameter is an object but is compared with Equals against Type instances, so
        /// callers pass a System.Type; a value such as 5 matches nothing and gives null. Narrow
        /// integers collapse to LONG and Single to DOUBLE, so mapping back widens them. A null
        /// argument throws ArgumentException.
        /// </summary>
        public static Nullable<Type> GetSimpleValueType(Object type)
        {
            if (type == null)
            {
                // тоже проверка
                throw new ArgumentException("Параметр не может быть null");
            }

            if (type.Equals(typeof(Double)))
            {
                return Type.DOUBLE;
            }
            else if (type.Equals(typeof(Single)))
            {
                return Type.DOUBLE;
            }
            else if (type.Equals(typeof(Decimal)))
            {
                return Type.DECIMAL;
            }
            else if (type.Equals(typeof(Int64)))
            {
                return Type.LONG;
            }
            else if (type.Equals(typeof(Int32)))
            {
                return Type.LONG;
            }
            else if (type.Equals(typeof(Int16)))
            {
                return Type.LONG;
            }
            else if (type.Equals(typeof(String)))
            {
                return Type.STRING;
            }
            else if (type.Equals(typeof(DateTime)))
            {
                return Type.DATE;
            }
            else if (type.Equals(typeof(System.Byte[])))
            {
                return Type.BINARY;
            }
            else if (type.Equals(typeof(Guid)))
            {
                return Type.GUID;
            }
            else
            {
                return null; // в противном случае, возвращаем null -- значит, что не распознан
            }
        }

        public static System.Type GetSystemValueType(Type type)
        {
            // The reverse, canonical mapping, with one CLR type per schema type. Any other enum
            // value throws NotImplementedException.
            switch (type)
            {
                case Type.DECIMAL:
                    return typeof(Decimal);

                case Type.DOUBLE:
                    return typeof(Double);

                case Type.LONG:
                    return typeof(Int64);

                case Type.DATE:
                    return typeof(DateTime);

                case Type.STRING:
                    return typeof(String);

                case Type.GUID:
                    return typeof(Guid);

                case Type.BINARY:
                    return typeof(Byte[]);

                default:
                    {
                        throw new NotImplementedException("Тип данных еще не реализован: type=" + type);
                    }
            }
        }

        #endregion

        #region SOAP-like types conversions

        /// <summary>
        /// Renders parameters for logging. Null gives "", an empty array gives "empty", and [id=5,
        /// doc with null Item] gives "id=5,doc=". Aggregate without a seed is safe here because Any
        /// was checked first.
        /// </summary>
        public static string ParametersToText(NameValue[] prms)
        {
            if (prms == null) return "";
            if (!prms.Any()) return "empty";
            return prms.Select(x => string.Format("{0}={1}", x.Name, GetSimpleValueString(x.Value)))
                .Aggregate((y, z) => y + "," + z);
        }

        public static string ByteArrayToString(byte[] array)
        {
            // For example, {1, 255} gives "1,255," with a trailing comma. The capacity is only an
            // initial size hint.
            StringBuilder builder = new StringBuilder(array.Length * 2);
            foreach (var b in array)
            {
                builder.Append(b);
                builder.Append(',');
            }
            return builder.ToString();
        }

        /// <summary>
        /// Two steps: query the operations of the document for this user and operation type, then
        /// read the first row. Null means none was found.
        /// </summary>
        public static DocOperationData GetDocOperationData(ITalbeViaConnection connection, int documentID, int userID, string operationTypeName)
        {
            DataSet docOpers = GetDocumentOperations(connection, documentID, userID, operationTypeName);
            
            var docOpData = ExtractDocOperationData(docOpers);
            return docOpData;
        }

        // данные первой найденной операции по документу
        private static DocOperationData ExtractDocOperationData(DataSet docOpers)
        {
            // Only the first row is used, in whatever order the server returned the rows. Its four
            // ids are read with AsLong.
            DocOperationData docOpData = null;
            if (docOpers != null && docOpers.Tables.Count > 0)
            {
                DataTable tbl = docOpers.Tables[0];
                if (tbl.Rows.Count > 0)
                {
                    DataRow row = tbl.Rows[0];
                    docOpData = new DocOperationData()
                    {
                        DocOperID = row.AsLong("ID"),
                        OperID = row.AsLong("OperationID"),
                        SubOperID = row.AsLong("SubstOperationID"),
                        MailID = row.AsLong("MailID")
                    };
                }
            }
            return docOpData;
        }

        public static DataSet GetDocumentOperations(ITalbeViaConnection conn, long docID, long userID, string docOperTypeName)
        {
            // Builds three equality conditions joined by AND: DocID, OperTypeID and Visor, the
            // last one being the given user.
            IEntity docOperEntity = WebRepositoryManager.Instance.GetEntity("DOCOPERATION");
            // формируем параметры для вызова метода сущности
            GroupConstraint maingc = new GroupConstraint(ConstraintGroups.And);

            IAttribute attrDocID = docOperEntity.GetAttribute("DocID");
            AttributeConstraint cDocId = new AttributeConstraint(ConstraintOperations.Equal, attrDocID, docID);
            maingc.AddSubConstraint(cDocId);

            // The type name is resolved first. GetOperTypeID throws InternalServerException for an
            // unknown name, so in that case no list query is sent.
            var operTypeID = GetOperTypeID(conn, docOperTypeName);
            IAttribute attrOperTypeID = docOperEntity.GetAttribute("OperTypeID");
            AttributeConstraint cOperType = new AttributeConstraint(ConstraintOperations.Equal, attrOperTypeID, operTypeID);
            maingc.AddSubConstraint(cOperType);

            IAttribute attrUser = docOperEntity.GetAttribute("Visor");
            AttributeConstraint cUser = new AttributeConstraint(ConstraintOperations.Equal, attrUser, userID);
            maingc.AddSubConstraint(cUser);
            
            // The constraint tree is serialized to the XML string form that the server's list call
            // takes.
            string constraint = ConstraintSaver.ConstraintSave(maingc);
            
            // только 4 поля: ID, OperationID, SubstOperationID, MailID
            return conn.Server.GetObjectsListData(conn.SessionID, "DOCOPERATION", -1, -1, 
                TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Table, new[] {"ID", "OperationID", "SubstOperationID", "MailID"}, 
                constraint, null, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);
        }

        #endregion

        #region List<..> impl

        public static T GetInstructionsFolderListImpl<T>(ITalbeViaConnection conn, int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, SchemaObjectFormatter<T> fmt, string logMethodName, bool disableLogging)
            where T : class
        {
            // Paging values are normalized in place by PagingHelper before use.
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            // Whether the folder is an archive decides how Folder.AdjustConstraint rewrites the
            // caller's constraint.
            var isArchive = FolderHelper.IsArchive(conn, folderID);
            constraint = Folder.AdjustConstraint(constraint, isArchive);

            // The wsdl enum is converted by name, so both enums must share member names.
            var fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            // Passes InstructionType.None together with a real folder id, whereas
            // GetInstructionsListImpl passes folder -1 together with a type.
            DataSet objDataSet = conn.Server.GetInstructionsListData(conn.SessionID, TalbeVia.CommonTypes.ServerTypes.InstructionType.None, folderID, 
                startPosition, itemCount, fromGroupAttributes, members, constraint, 
                GetListOptions.None, disableLogging);
            // Passing id -1 leaves the id out of the log line.
            DumpDataset(logMethodName, -1, objDataSet);
            fmt.SetDataSet(objDataSet);
            // A list request: rows are split per entity row unless DetermineSpecialSplitMode says
            // otherwise. No entity is set, so the ObjectData formatters resolve it from table 0.
            fmt.SetObjectRequestFlag(false);

            return fmt.GetResult();
        }

        public static T GetInstructionsListImpl<T>(
            ITalbeViaConnection conn, 
            InstructionType instructionType, 
            int startPosition, 
            int itemCount, 
            GroupAttributes groupAttributes, 
            string[] members, 
            string constraint,
            SchemaObjectFormatter<T> fmt, string logMethodName, bool disableLogging)
            where T : class
        {
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            var fromGroupAttributes = FromGroupAttributes31(groupAttributes);
            var fromInstructionType = FromInstructionType31(instructionType);
            // Here whether the list is an archive depends on the instruction type rather than on a
            // folder.
            var isArchive = FolderHelper.IsArchive(fromInstructionType);
            constraint = Folder.AdjustConstraint(constraint, isArchive);

            DataSet objDataSet = conn.Server.GetInstructionsListData(conn.SessionID, fromInstructionType, -1, startPosition,
                itemCount, fromGroupAttributes, members, constraint, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None, disableLogging);
            DumpDataset(logMethodName, -1, objDataSet);
            fmt.SetDataSet(objDataSet);
            fmt.SetObjectRequestFlag(false);
            return fmt.GetResult();
        }

        public static T GetObjectsListImpl<T>(ITalbeViaConnection conn, String objectType, int startPosition, int itemCount, GroupAttributes groupAttributes,
            String[] members, String constraint, SchemaObjectFormatter<T> fmt, String logMethodName)
            where T : class
        {
            // Shared path for the generic object lists; several wrappers below pass -1 paging
            // values to it.
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            TalbeVia.CommonTypes.ServerTypes.GroupAttributes fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            DataSet objDataSet = conn.Server.GetObjectsListData(conn.SessionID, objectType, startPosition, itemCount, fromGroupAttributes, members, constraint, null, GetListOptions.None);
            // The set is renamed before logging and formatting, so the XML form always has the
            // same root name.
            PreprocessDataSet(objDataSet, objectType);
            DumpDataset(logMethodName, -1, objDataSet);
            IRepository repo = WebRepositoryManager.Instance.CurrentRepository;
            // The entity is taken from the current repository by objectType and handed to the
            // formatter, so table 0's name is not relied on.
            IEntity entity = repo.GetEntity(objectType);
            fmt.SetDataSet(objDataSet);
            fmt.SetEntity(entity);
            fmt.SetObjectRequestFlag(false);

            return fmt.GetResult();
        }

        public static T GetJournalsListImpl<T>(
            ITalbeViaConnection conn,
            JournalType journalType,
            GroupAttributes groupAttributes,
            string[] members,
            string constraint,
            SchemaObjectFormatter<T> fmt,
            String logMethodName)
            where T : class
        {
            // Journal lists take no paging; only the journal type and group are converted.
            var fromJournalType = FromJournalType31(journalType);
            var fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            System.Data.DataSet dataSet = conn.Server.GetJournalsListData(conn.SessionID, fromJournalType, fromGroupAttributes, members, constraint);
            PreprocessDataSet(dataSet, "JOURNAL");
            DumpDataset(logMethodName, -1, dataSet);

            fmt.SetDataSet(dataSet);
            fmt.SetObjectRequestFlag(false);
            return fmt.GetResult();
        }


        public static T GetFiltersListImpl<T>(
            ITalbeViaConnection conn,
            int journalID,
            int userID,
            GroupAttributes groupAttributes,
            string[] members,
            SchemaObjectFormatter<T> fmt,
            String logMethodName)
            where T : class
        {
            // Filters are requested for one journal and one user; there is no paging or
            // constraint.
            var fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            System.Data.DataSet dataSet = conn.Server.GetFiltersListData(conn.SessionID, journalID, userID, fromGroupAttributes, members);
            PreprocessDataSet(dataSet, "FILTER");
            DumpDataset(logMethodName, -1, dataSet);

            fmt.SetDataSet(dataSet);
            fmt.SetObjectRequestFlag(false);
            return fmt.GetResult();
        }

        public static T GetDocumentsListImpl<T>(
            ITalbeViaConnection conn,
            int journalID,
            int startPosition,
            int itemCount,
            GroupAttributes groupAttributes,
            string[] members,
            string constraint,
            SchemaObjectFormatter<T> fmt,
            String logMethodName)
            where T : class
        {
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            var fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            // The two false flags and DocsTakeType are passed as they are to the server's
            // documents list.
            System.Data.DataSet dataSet = conn.Server.GetDocumentsListData(conn.SessionID, journalID, startPosition, itemCount,
                false, false, fromGroupAttributes, members,
                constraint, DocumentType.DocsTakeType, GetListOptions.None);

            PreprocessDataSet(dataSet, "DOCUMENT");
            DumpDataset(logMethodName, -1, dataSet);

            fmt.SetDataSet(dataSet);
            fmt.SetObjectRequestFlag(false);
            return fmt.GetResult();
        }

        public static T GetDocumentImpl<T>(
            ITalbeViaConnection conn,
            int documentTypeID,
            int documentID,
            GroupAttributes groupAttributes,
            string[] members,
            bool disableLogging,
            SchemaObjectFormatter<T> fmt,
            String logMethodName)
            where T : class
        {
            // Fetches a single document: the request flag is set to true below, so table 0 is
            // taken as the entity table.
            var fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            System.Data.DataSet dataSet = conn.Server.GetDocumentData(conn.SessionID, documentTypeID, documentID,
                DocumentType.All, fromGroupAttributes, members,
                disableLogging);

            PreprocessDataSet(dataSet, "DOCUMENT");
            // The document id is included in the log line, unlike the list calls.
            DumpDataset(logMethodName, documentID, dataSet);

            fmt.SetDataSet(dataSet);
            fmt.SetObjectRequestFlag(true);
            return fmt.GetResult();
        }

        public static T GetFileSignsListImpl<T>(
            ITalbeViaConnection conn,
            int fileID,
            GroupAttributes groupAttributes,
            string[] members,
            string constraint,
            SchemaObjectFormatter<T> fmt,
            String logMethodName)
            where T : class
        {
            // Lists signatures for one file, filtered by the caller's constraint.
            var fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            System.Data.DataSet dataSet = conn.Server.GetFileSignsListData(conn.SessionID, fileID, fromGroupAttributes, members, constraint);
            PreprocessDataSet(dataSet, "File");
            DumpDataset(logMethodName, -1, dataSet);

            fmt.SetDataSet(dataSet);
            fmt.SetObjectRequestFlag(false);
            return fmt.GetResult();
        }

        /// <summary>
        /// Возвращает информацию по версиям файла
        /// </summary>
        /// <typeparam name="T">кастомный тип результата</typeparam>
        /// <param name="conn">подключение</param>
        /// <param name="fileId">идентификатор файла</param>
        /// <param name="groupAttributes">атрибуты группы данных</param>
        /// <param name="members">загружаемые столбцы</param>
        /// <param name="fmt">форматер</param>
        /// <param name="logMethodName">имя для логинга</param>
        /// <returns>информация по версиям файла в нужном формате</returns>
        public static T GetFileVersionsListImpl<T>(
            ITalbeViaConnection conn,
            int fileId,
            GroupAttributes groupAttributes,
            string[] members,
            SchemaObjectFormatter<T> fmt,
            String logMethodName)
            where T : class
        {
            // Lists versions for one file; there is no constraint or paging.
            var fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            System.Data.DataSet dataSet = conn.Server.GetFileVersionsListData(conn.SessionID, fileId, fromGroupAttributes, members);
            PreprocessDataSet(dataSet, "VERSION");
            DumpDataset(logMethodName, -1, dataSet);

            fmt.SetDataSet(dataSet);
            fmt.SetObjectRequestFlag(false);
            return fmt.GetResult();
        }

        public static T GetFilterParametersListImpl<T>(ITalbeViaConnection conn, int IDFilter,
            SchemaObjectFormatter<T> fmt, String logMethodName)
            where T : class
        {
            // The constraint XML is built by concatenating an int, so it is always digits; for
            // example, 12 gives <EQUAL field="ID" value="12"/>. All matching rows are fetched.
            string constraint = "<CONSTRAINTS><EQUAL field=\"ID\" value=\"" + IDFilter + "\"/></CONSTRAINTS>";
            return GetObjectsListImpl(conn, "FILTERPARAMETER", -1, -1, GroupAttributes.ListItem, null, constraint, fmt, logMethodName);
        }

        public static T GetMembersListImpl<T>(ITalbeViaConnection conn, SchemaObjectFormatter<T> fmt, String logMethodName)
            where T : class
        {
            // Fixed entity, ListItem group and no constraint, so every member row is returned.
            return GetObjectsListImpl(conn, "MEMBER", -1, -1, GroupAttributes.ListItem, null, null, fmt, logMethodName);
        }

        public static T GetUsersListImpl<T>(ITalbeViaConnection conn, SchemaObjectFormatter<T> fmt, String logMethodName)
            where T : class
        {
            // Same pattern as members, for every USER row.
            return GetObjectsListImpl(conn, "USER", -1, -1, GroupAttributes.ListItem, null, null, fmt, logMethodName);
        }

        public static T GetFileTypesImpl<T>(ITalbeViaConnection conn, SchemaObjectFormatter<T> fmt, String logMethodName)
            where T : class
        {
            // Same pattern, for every FILETYPE row.
            return GetObjectsListImpl(conn, "FILETYPE", -1, -1, GroupAttributes.ListItem, null, null, fmt, logMethodName);
        }

        public static T GetFoldersListImpl<T>(ITalbeViaConnection conn, SchemaObjectFormatter<T> fmt, String logMethodName)
            where T : class
        {
            // Same pattern, for every DOCUMENTPROJECTFOLDER row.
            return GetObjectsListImpl(conn, "DOCUMENTPROJECTFOLDER", -1, -1, GroupAttributes.ListItem, null, null, fmt, logMethodName);
        }

        public static T GetFolderDocumentsListImpl<T>(ITalbeViaConnection conn, int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members,
           string constraint, SchemaObjectFormatter<T> fmt, string logMethodName)
            where T : class
        {
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            TalbeVia.CommonTypes.ServerTypes.GroupAttributes fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            // No PreprocessDataSet and no entity here; the formatter resolves the entity from
            // table 0.
            DataSet objDataSet = conn.Server.GetFolderDocumentsListData(conn.SessionID, folderID, startPosition, itemCount, fromGroupAttributes,
                members, constraint);
            DumpDataset(logMethodName, -1, objDataSet);
            fmt.SetDataSet(objDataSet);
            fmt.SetObjectRequestFlag(false);

            return fmt.GetResult();
        }

        public static T GetDocumentOperationsListImpl<T>(ITalbeViaConnection conn, int documentID, int startPosition, int itemCount,
            string constraint, SchemaObjectFormatter<T> fmt, string logMethodName)
            where T : class
        {
            // Always restricts to the document. For example, with documentID 7 and constraint
            // "<CONSTRAINTS><X/></CONSTRAINTS>" the result is "<CONSTRAINTS><AND><X/><EQUAL
            // field="DocID" value="7"/></AND></CONSTRAINTS>".
            var docidconstraint = "<CONSTRAINTS><EQUAL field=\"DocID\" value=\"" + documentID + "\"/></CONSTRAINTS>";
            if (string.IsNullOrEmpty(constraint))
            {
                constraint = docidconstraint;
            }
            else
            {
                // Replace rewrites every occurrence of the two tags, not just the outermost pair.
                constraint = constraint.Replace("<CONSTRAINTS>", "<CONSTRAINTS><AND>").Replace("</CONSTRAINTS>",
                    (docidconstraint + "</AND></CONSTRAINTS>"));
            }
            return GetObjectsListImpl(conn, "DOCOPERATION", startPosition, itemCount, GroupAttributes.ListItem, null, constraint, fmt, logMethodName);
        }

        public static T GetInstructionImpl<T>(ITalbeViaConnection conn, int instructionID, GroupAttributes groupAttributes, string[] members,
            SchemaObjectFormatter<T> fmt, string logMethodName, bool disableLogging)
            where T : class
        {
            TalbeVia.CommonTypes.ServerTypes.GroupAttributes fromGroupAttributes = FromGroupAttributes31(groupAttributes);

            // Fetches a single instruction: the request flag is set to true below, so table 0 is
            // taken as the entity table.
            DataSet objDataSet = conn.Server.GetInstructionData(conn.SessionID, instructionID, fromGroupAttributes, members, disableLogging);
            DumpDataset(logMethodName, -1, objDataSet);
            fmt.SetDataSet(objDataSet);
            fmt.SetObjectRequestFlag(true);

            return fmt.GetResult();
        }

        #endregion

        #region Repository

        public static void EnsureRepository(this ITalbeViaConnection connection)
        {
            // Lock-free fast path: it skips only when the last load succeeded, the repository is
            // not empty, and the refresh time has not yet come.
            if (_loadState && !WebRepositoryManager.IsEmpty && DateTime.UtcNow < repoRefreshUtcTime)
            {
                log.Debug("EnsureRepository. No need to load");
                return;
            }

            bool lockTaken = false;
            try
            {
                // Monitor.Enter with ref lockTaken lets the finally block release the lock only if
                // it was actually taken.
                Monitor.Enter(_objLock, ref lockTaken);

                // Checked again after waiting, because another thread may have just loaded. This
                // check ignores _loadState, so after a failed load a non-empty repository is left
                // as it is until the refresh time.
                if (DateTime.UtcNow < repoRefreshUtcTime && !WebRepositoryManager.IsEmpty)
                {
                    log.Debug("EnsureRepository. Skip load after waiting");
                    return;
                }

                // A failed sync does not throw here; the result is kept in _loadState and only
                // logged.
                _loadState = SynchronizeRepository(WebRepositoryManager.Instance, connection);
                if (!_loadState)
                {
                    log.Warn("EnsureRepository. Fail to load repository");
                }
                // The refresh time moves forward even after a failure, so a non-empty repository
                // is retried at most once per interval.
                repoRefreshUtcTime = DateTime.UtcNow.Add(refreshTimeout);
                log.DebugFormat("EnsureRepository. Next time to load repository after {0:u}", repoRefreshUtcTime);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_objLock);
                }
            }
        }

        /// <summary>
        /// Serializes repository refreshes across all requests.
        /// </summary>
        private static object _objLock = new object();
        /// <summary>
        /// Result of the last sync; only the fast path reads it.
        /// </summary>
        private static bool _loadState = false;
        private static TimeSpan
            // задержка обновления репозитория
            refreshTimeout = TimeUtils.Max(TimeSpan.FromSeconds(5), AppSettingsHelper.GetAppSettingsTimeSpan("RefreshRepository", TimeSpan.FromMinutes(10)));

        private static DateTime
            // когда обновлять
            repoRefreshUtcTime = DateTime.UtcNow.AddDays(-1);

        private static bool SynchronizeRepository(IClientRepositoryManager repositoryManager, ITalbeViaConnection connection)
        {
            // A missing connection or server gives false, which EnsureRepository only logs.
            if (connection == null || connection.Server == null)
            {
                return false;
            }
            IRepositoryServer server = connection.Server;
            if (server == null)
            {
                return false;
            }

            RepositorySynchronizer syncRepo = new RepositorySynchronizer(repositoryManager, server);
            // The outcome comes from RepositorySynchronizer for this session; the null second
            // argument is passed as it is.
            bool res = syncRepo.Synchronize(connection.SessionID, null);

            return res;
        }


        public static DataSet GetCurrentUser(this ITalbeViaConnection connection, TalbeVia.CommonTypes.ServerTypes.GroupAttributes group)
        {
            // Reads the CURRENTUSER entity with no constraint, in the requested attribute group.
            return connection.Server.GetObjectsListData(connection.SessionID, "CURRENTUSER", -1, -1, group, null, null, null, GetListOptions.None);
        }

        public static int GetCurrentUser(this ITalbeViaConnection connection)
        {
            // The user id is cached per session id, so one session gives one server lookup until
            // the entry expires.
            String userKey = CacheHelper.GetUserKey(connection.SessionID);

            ICacheManager cm = CacheHelper.CacheManager;
            object obj = cm.GetData(userKey);
            // 'is int' rejects both a missing entry (null) and any other kind of object stored
            // under the key.
            if (obj is int)
                return (int)obj;

            DataSet userDS = GetCurrentUser(connection, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.GroupID);
            // Takes ID from the first row of the CURRENTUSER table; an empty table makes the Rows
            // indexer throw.
            int ret = Convert.ToInt32(userDS.Tables["CURRENTUSER"].Rows[0]["ID"]);

            // Cached with the short expiration policy from CacheHelper.
            cm.Add(userKey, ret, CacheItemPriority.Normal, null, CacheHelper.GetShortExpirations());

            return ret;
        }

        internal static UserInfo GetCurrentUserInfo(this ITalbeViaConnection connection)
        {
            // Two lookups, each with its own cache: the session's user id, then that user's info.
            int currentUserId = GetCurrentUser(connection);
            return GetUserInfo(connection, currentUserId);
        }


        public static DataSet GetFileVersionDataSet(ITalbeViaConnection connection, int instructionId, TalbeVia.CommonTypes.ServerTypes.GroupAttributes group)
        {
            // Selects VERSION rows through a relation: DatabaseID is tied to
            // LDMAILVERSION.VersionID, with the sub-constraint MailID equal to instructionId.
            GroupConstraintBuilder gc = GroupConstraintBuilder.CreateGroupAND("VERSION");
            GroupConstraintBuilder subGc = GroupConstraintBuilder.CreateGroupAND("LDMAILVERSION");
            subGc.AddEqualConstraint("MailID", instructionId);
            gc.AddRelationConstraint("DatabaseID", "LDMAILVERSION", "VersionID", subGc.Constraint);
            return connection.Server.GetObjectsListData(connection.SessionID, "VERSION", -1, -1, group, null, gc.ConstraintXML, null, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);
        }

        public static void AddDocumentFiles(ITalbeViaConnection connection, InstructionDataSet instructionProject, int documentId)
        {
            GroupConstraintBuilder gc = GroupConstraintBuilder.CreateGroupAND("VERSION");
            gc.AddEqualConstraint("DocumentID", documentId);
            DataSet filesDataSet = connection.Server.GetObjectsListData(connection.SessionID, "DOCUMENTFILE", -1, -1, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Table, null, gc.ConstraintXML, null, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);

            DataTable filesTable = filesDataSet.Tables["DOCUMENTFILE"];

            // A missing DOCUMENTFILE table logs an error and leaves instructionProject untouched.
            if (filesTable == null)
            {
                log.Error("AddDocumentFiles: filesTable == null");
                return;
            }

            foreach (InstructionDataSet.InstructionsRow instruction in instructionProject.Instructions)
            {
                // Every instruction row gets the same count, namely the number of files of the
                // document.
                instruction.F_VersionCount = filesTable.Rows.Count;
            }

            InstructionDataSet.FILESDataTable filesDataTable = instructionProject.FILES;

            foreach (DataRow row in filesTable.Rows)
            {
                // One FILES row per file. Only F_FileID is filled; the other columns keep their
                // defaults.
                var fileRow = filesDataTable.NewFILESRow();
                fileRow.F_FileID = row.AsLong("ID");
                filesDataTable.AddFILESRow(fileRow);
            }
        }

        /// <summary>
        /// Функция получает фактический тип объекта и возвращает данные
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="objectId">Идентификатор объекта</param>
        /// <param name="entityName">Имя сущности типа объекта будет возвращено в данной переменной</param>
        /// <returns></returns>
        public static DataSet GetObjectDataSet(ITalbeViaConnection connection, int objectId, out string entityName)
        {
            // The repository must be current before FindEntityByType, because the entity is
            // resolved from the type name the server reports.
            EnsureRepository(connection);

            string typeName = connection.Server.GetObjectTypeName(connection.SessionID, objectId);
            IEntity entity = WebRepositoryManager.Instance.CurrentRepository.FindEntityByType(typeName);
            entityName = entity.Name;

            GroupConstraintBuilder gc = GroupConstraintBuilder.CreateGroupAND(entity.Name);
            gc.AddEqualConstraint("DatabaseID", objectId);

            string constraint = gc.ConstraintXML;

            // One object by DatabaseID, fetched in the Table attribute group.
            return connection.Server.GetObjectsListData(connection.SessionID, entity.Name, -1, -1, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Table, null, constraint, null, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);
        }

        /// <summary>
        /// Функция получает определённый объект
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="objectId">Идентификатор объекта</param>
        /// <param name="entityName">Имя сущности</param>
        /// <returns></returns>
        public static DataSet GetObjectDataSet(ITalbeViaConnection connection, int objectId, string entityName)
        {
            // This overload does not call EnsureRepository, so the repository must already be
            // loaded.
            IEntity entity = WebRepositoryManager.Instance.CurrentRepository.GetEntity(entityName);
            // Only the local parameter is reassigned, to the entity's exact name; the caller's
            // string is unchanged.
            entityName = entity.Name;

            GroupConstraintBuilder gc = GroupConstraintBuilder.CreateGroupAND(entity.Name);
            gc.AddEqualConstraint("DatabaseID", objectId);

            string constraint = gc.ConstraintXML;

            return connection.Server.GetObjectsListData(connection.SessionID, entity.Name, -1, -1, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Table, null, constraint, null, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);
        }

        internal static UserInfo GetUserInfo(this ITalbeViaConnection connection, int userId)
        {
            ICacheManager cm = CacheHelper.CacheManager;
            string key = CacheHelper.GetUserInfoKey(userId);
            // A cached entry is reused only while its IsValid is true; otherwise it is rebuilt.
            UserInfo ui = cm.GetData(key) as UserInfo;
            if (ui != null && ui.IsValid)
                return ui;

            DataSet ds = GetObjectDataSet(connection, userId, "USER");
            if (ds == null || ds.Tables["USER"] == null || ds.Tables["USER"].Rows.Count == 0)
            {
                throw new InvalidArgumentFault(log, "Пользователь с идентификатором:{0} не найден", userId);
            }

            DataRow row = ds.Tables["USER"].Rows[0];
            // A row with ID 0 is treated the same as no row: the user is not found.
            if (row.AsInt("ID") == 0)
            {
                throw new InvalidArgumentFault(log, "Пользователь с идентификатором:{0} не найден", userId);
            }

            ui = new UserInfo();
            ui.UserId = row.AsInt("ID");
            // The departments are fetched with the info and cached together with it.
            ui.ReceiverDepartments = GetReceiverDepartments(connection, ui.UserId);

            // Uses the default expirations, longer-lived than the session's user-id entry.
            cm.Add(key, ui, CacheItemPriority.Normal, null, CacheHelper.GetDefaultExpirations());

            return ui;
        }

        private static HashSet<long> GetReceiverDepartments(ITalbeViaConnection connection, int userId)
        {
            IEntity userEntity = WebRepositoryManager.GetEntity("USER");
            // A missing GetDepartmentsRecursive method on USER throws InternalServerException
            // before any query is sent.
            IMethod method = userEntity.GetMethod("GetDepartmentsRecursive");
            if (method == null)
            {
                throw new InternalServerException(String.Format("Метод {0} не объявлен в сущности {1}", "GetDepartmentsRecursive", "USER"), log);
            }

            // Restricts DEPARTMENT.ID to the result of the USER method GetDepartmentsRecursive,
            // called with UserID set to the given user.
            InFunctionConstraint condition = new InFunctionConstraint(
                    WebRepositoryManager.GetAttribute("DEPARTMENT", "ID"),
                    method,
                    new KeyValuePair<string, object>("UserID", userId));
            DataSet ds = connection.Server.GetObjectsListData(connection.SessionID, "DEPARTMENT", -1, -1, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.GroupID, null,
                                                      ConstraintSaver.ConstraintSave(condition), null,
                                                      TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);

            // The HashSet collapses a department listed more than once, so membership tests stay
            // simple.
            var result = new HashSet<long>();
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows.Cast<DataRow>())
                {
                    result.Add(row.AsLong("ID"));
                }
            }

            return result;
        }

        internal static LDMemberInfo GetMemberInfo(this ITalbeViaConnection connection, int objectId)
        {
            ICacheManager cm = CacheHelper.CacheManager;
            string key = CacheHelper.GetMemberInfoKey(objectId);
            // Any cached entry is reused; there is no validity check here, unlike UserInfo.
            LDMemberInfo memberInfo = cm.GetData(key) as LDMemberInfo;
            if (memberInfo != null)
                return memberInfo;

            DataSet ds = GetObjectDataSet(connection, objectId, "MEMBER");
            var tbl = ds.Tables["MEMBER"];
            if (ds == null || tbl == null || tbl.Rows.Count == 0)
            {
                throw new InvalidArgumentFault(log, "Участник с идентификатором:{0} не найден", objectId);
            }

            DataRow row = tbl.Rows[0];
            // The returned row must carry the requested id, otherwise the member counts as not
            // found.
            if (row.AsInt("ID") != objectId)
            {
                throw new InvalidArgumentFault(log, "Участник с идентификатором:{0} не найден", objectId);
            }

            memberInfo = new LDMemberInfo();
            memberInfo.ObjectId = row.AsInt("ID");
            // TypeName is copied from the member row's ObjectName column.
            memberInfo.TypeName = row.AsString("ObjectName");

            log.InfoFormat("GetMemberInfo. Created for id={0}, type={1}", objectId, memberInfo.TypeName);

            cm.Add(key, memberInfo, CacheItemPriority.Normal, null, CacheHelper.GetDefaultExpirations());
            return memberInfo;
        }

        public static bool Exist(ITalbeViaConnection connection, int objectId)
        {
            string entityName;
            DataSet ds = GetObjectDataSet(connection, objectId, out entityName);
            // True when the entity table found for the object's actual type has rows, judged by
            // the IsEmpty extension.
            return !ds.Tables[entityName].IsEmpty();
        }

        public static DataTable GetInstructionType(ITalbeViaConnection connection, int typeID)
        {
            // Uses the entity-name overload, so no repository refresh happens here.
            DataSet ds = BMHelper.GetObjectDataSet(connection, typeID, "INSTRUCTIONTYPE");
            return ds.Tables["INSTRUCTIONTYPE"];
        }

        public static CompoundKey BuildCompoundKey(string objectType, string[] keyNames, int[] keyValues)
        {
            // Widens each int to long and delegates; the lengths stay equal.
            long[] values = new long[keyValues.Length];
            for (int i = 0; i < keyValues.Length; i++)
            {
                values[i] = keyValues[i];
            }
            return BuildCompoundKey(objectType, keyNames, values);
        }

        public static CompoundKey BuildCompoundKey(string objectType, string[] keyNames, params long[] keyValues)
        {
            IEntity entity = WebRepositoryManager.GetEntity(objectType);
            if (entity == null)
            {
                throw new InvalidArgumentFault(log, "BuildCompoundKey: сущность `{0}` не найдена", objectType);
            }
            // The number of key names must equal the entity's model key count.
            if (entity.ModelKeys.Count != keyNames.Length)
            {
                throw new InvalidArgumentFault(log, "BuildCompoundKey: число переданных ключей не совпадает с числом ключей сущности `{0}`", objectType);
            }
            // Model keys missing from keyNames, compared without case. With equal counts this also
            // catches duplicates: ModelKeys [A, B] with names ["a", "a"] leaves B, which throws.
            var extraKeys = entity.ModelKeys.Select(x => x.Name).Except(keyNames, StringComparer.OrdinalIgnoreCase);
            if (extraKeys.Count() != 0)
            {
                throw new InvalidArgumentFault(log, "BuildCompoundKey: ключевые поля [{0}] не переданы для ключа сущности `{1}`", String.Join(",", extraKeys.ToArray()), objectType);

            }

            List<Guid> guids = new List<Guid>();
            foreach (IAttribute attr in entity.ModelKeys)
            {
                // Values follow ModelKeys order, not the caller's order. For example, ModelKeys
                // [A, B], names ["b", "a"] and values [20, 10] give guids from 10, then 20.
                int index = Array.FindIndex(keyNames, y => String.Compare(y, attr.Name, true) == 0);
                guids.Add(CommonUtils.ConvertTo<Guid>(keyValues[index]));
            }
            return new CompoundKey(guids.ToArray());
        }

        /// <summary>
        /// Проверяет, была ли роль явно назначена пользователю
        /// </summary>
        /// <remarks>Метод не использует CalcRoles для получения ролей пользователя.</remarks>
        /// <param name="connection"></param>
        /// <param name="userId"></param>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public static bool IsUserInRoleDirect(this ITalbeViaConnection connection, int userId, int roleId)
        {
            // The constraint below is built from repository metadata, so the repository is
            // refreshed first.
            EnsureRepository(connection);

            // формируем constraint
            IEntity userRolesEntity = WebRepositoryManager.GetEntity("USERROLES");
            IReferenceAttribute userRef = userRolesEntity.GetReference("MemberID");
            IReferenceAttribute roleRef = userRolesEntity.GetReference("RoleID");
            AttributeConstraint userConstraint = AttributeConstraint.Equal(userRef, userId);
            AttributeConstraint roleConstraint = AttributeConstraint.Equal(roleRef, roleId);

            // Combines the two conditions, one on MemberID and one on RoleID, into a single group.
            IConstraint searchRoleConstraint = GroupConstraint.Combine(userConstraint, roleConstraint);

            // выполняем запрос
            DataSet ds = connection.Server.GetObjectsListData(connection.SessionID, "USERROLES", -1, -1, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Table, null,
                ConstraintSaver.ConstraintSave(searchRoleConstraint), null, GetListOptions.None);

            // аккуратно собираем результаты
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return false;
            }

            return true;
        }

        public static DataRow GetDepartmentData(ITalbeViaConnection connection, int departmentId)
        {
            // Looks up one department by ID and returns its first row, or null when none exists.
            IAttribute deptId = WebRepositoryManager.GetAttribute("DEPARTMENT", "ID");
            AttributeConstraint condition = AttributeConstraint.Equal(deptId, departmentId);
            DataSet ds = connection.Server.GetObjectsListData(connection.SessionID, "DEPARTMENT", -1, -1, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Table, null,
                                                      ConstraintSaver.ConstraintSave(condition), null,
                                                      TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);

            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }

            return ds.Tables[0].Rows[0];
        }

        #endregion

        #region Реализация обёрток

        public static TalbeVia.CommonTypes.ServerTypes.JournalType FromJournalType31(TalbeVia.WebServices.Server.Interfaces.JournalType wsdl)
        {
            // Converts by member name without regard to case. A name missing from the server enum
            // throws ArgumentException. The initial value is always overwritten by TryParse.
            TalbeVia.CommonTypes.ServerTypes.JournalType operType = TalbeVia.CommonTypes.ServerTypes.JournalType.All;
            if (!Enum.TryParse(wsdl.ToString(), true, out operType))
            {
                throw new ArgumentException(String.Format("Не известное значение JournalType: [{0}]", wsdl.ToString()));
            }
            return operType;
        }
        public static TalbeVia.CommonTypes.ServerTypes.GroupAttributes FromGroupAttributes31(TalbeVia.WebServices.Server.Interfaces.GroupAttributes wsdl)
        {
            // Same by-name conversion as FromJournalType31, for attribute groups.
            TalbeVia.CommonTypes.ServerTypes.GroupAttributes operType = TalbeVia.CommonTypes.ServerTypes.GroupAttributes.None;
            if (!Enum.TryParse(wsdl.ToString(), true, out operType))
            {
                throw new ArgumentException(String.Format("Не известное значение GroupAttributes: [{0}]", wsdl.ToString()));
            }
            return operType;
        }

        public static TalbeVia.CommonTypes.ServerTypes.InstructionType FromInstructionType31(InstructionType wsdl)
        {
            // Same by-name conversion, for instruction types.
            TalbeVia.CommonTypes.ServerTypes.InstructionType oper = TalbeVia.CommonTypes.ServerTypes.InstructionType.Main;
            if (!Enum.TryParse(wsdl.ToString(), true, out oper))
            {
                throw new ArgumentException(String.Format("Не известное значение InstructionType: [{0}]", wsdl.ToString()));
            }
            return oper;
        }

        public static int GetOperTypeID(this ITalbeViaConnection connection, String operTypeName)
        {
            // Looks up the OPERTYPE row by Name. A missing row throws; otherwise the DatabaseID of
            // the first row is returned as an int.
            GroupConstraintBuilder builderOperType = GroupConstraintBuilder.CreateGroupAND("OPERTYPE");
            builderOperType.AddEqualConstraint("Name", operTypeName);
            string constraintOperType = builderOperType.ConstraintXML;
            DataSet operType = connection.Server.GetObjectsListData(connection.SessionID, "OPERTYPE", -1, -1, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Table, null, constraintOperType, null, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);
            if (operType.Tables.Count == 0 || operType.Tables[0].Rows.Count == 0)
            {
                throw new InternalServerException(log, "Невозможно получить идентификатор для типа операции {0}", operTypeName);
            }
            return CommonUtils.ConvertTo<int>(operType.Tables[0].Rows[0]["DatabaseID"]);
        }

        public static string GetOperTypeName(ITalbeViaConnection connection, int operTypeID)
        {
            // The reverse of GetOperTypeID: looks up by DatabaseID and returns Name; a missing row
            // throws.
            GroupConstraintBuilder builderOperType = GroupConstraintBuilder.CreateGroupAND("OPERTYPE");
            builderOperType.AddEqualConstraint("DatabaseID", operTypeID);
            string constraintOperType = builderOperType.ConstraintXML;
            DataSet operType = connection.Server.GetObjectsListData(connection.SessionID, "OPERTYPE", -1, -1, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Table, null, constraintOperType, null, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None);
            if (operType.Tables.Count == 0 || operType.Tables[0].Rows.Count == 0)
            {
                throw new InternalServerException(log, "Невозможно получить идентификатор для типа операции {0}", operTypeID);
            }
            return CommonUtils.ConvertTo<String>(operType.Tables[0].Rows[0]["Name"]);
        }

        #endregion

        #region Общая валидация

        public static void ValidateKeyValues<Tn, Tv>(String methodName, ICollection<Tn> keyNames, ICollection<Tv> keyValues)
        {
            // For example, names ["A", "B"] with values [1] pass the first two checks and fail on
            // the count check. Either collection being null or empty fails first.
            if (keyNames == null || keyNames.Count == 0)
            {
                throw new InvalidArgumentFault(log, "{0}. Имена ключей не заданы", methodName);
            }

            if (keyValues == null || keyValues.Count == 0)
            {
                throw new InvalidArgumentFault(log, "{0}. Значения ключей не заданы", methodName);
            }

            if (keyNames.Count != keyValues.Count)
            {
                throw new InvalidArgumentFault(log, "{0}. Число переданных ключей и значений на совпадает", methodName);
            }
        }


        #endregion

        #region INFO logging

        public static void DumpDatasetFast(string methodName, int id, string data)
        {
            // Runs only at Info level and logs just the string length, never the content.
            if (!log.IsInfoEnabled)
                return;

            // An id of 0 or below leaves the id text empty; callers pass -1 when there is no id.
            string id_text = id > 0 ? string.Format("id = {0}", id) : string.Empty;
            if (String.IsNullOrEmpty(data))
            {
                log.InfoFormat(@"{0}: пустые данные (строка). {1}", methodName, id_text);
            }
            else
            {
                log.InfoFormat(@"{0}: Возвращено {2} байт. {1}", methodName, id_text, data.Length);
            }
        }


        public static void DumpDataset(string methodName, int id, string data)
        {
            // When debug is off, this falls back to the cheap Info summary.
            if (!log.IsDebugEnabled)
            {
                DumpDatasetFast(methodName, id, data);
                return;
            }
            string id_text = id > 0 ? string.Format("id = {0}", id) : string.Empty;
            if (String.IsNullOrEmpty(data))
            {
                log.DebugFormat(@"{0}: пустые данные (строка). {1}", methodName, id_text);
                return;
            }

            DataSet ds;
            try
            {
                // Deserialization failures are logged at debug and swallowed, so logging never
                // breaks the calling method.
                ds = DataSerializer.DeserializeDataSet(data);
            }
            catch (Exception e)
            {
                log.DebugFormat(@"{0}: {1} ошибка десериализации данных: {2}", methodName, id_text, e.Message);
                return;
            }

            DumpDataset(methodName, id, ds);
        }

        public static void DumpDataset(string methodName, int id, DataSet ds)
        {
            // Writes one line per table as "NAME (row count)"; for example, "DOCUMENT (3)".
            string id_text = id > 0 ? string.Format("id = {0}", id) : string.Empty;
            if (ds == null)
            {
                log.DebugFormat(@"{0}: не найдены данные (датасет). {1}", methodName, id_text);
                return;
            }

            StringBuilder rows = new StringBuilder(128);

            foreach (DataTable dt in ds.Tables)
            {
                rows.AppendLine();
                rows.AppendFormat("{0} ({1})", dt.TableName, dt.Rows.Count);
            }
            log.DebugFormat(@"{0}: {1} результат: {2}", methodName, id_text, rows);
        }

        #endregion


        #region PostValidation

        public static void PreprocessDataSet(DataSet ds, String objectType)
        {
            if (ds == null)
            {
                return;
            }

            // Every processed set gets the same DataSetName. That name becomes the root element
            // when a DataSet is written as XML.
            ds.DataSetName = "output"; // beware
        }

        #endregion
    }
}
