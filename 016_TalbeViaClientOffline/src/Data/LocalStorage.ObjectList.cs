/*
 * Reads a page of local objects of one entity type into a DataSet by composing one SELECT over
 * header, per-row record, parent-link and detail tables from the entity's attribute schema.
 * GetObjectList first resolves the concrete local entity, which may carry a card suffix. It then
 * turns the constraint, requested members and optional parent link into WHERE text, a column list
 * and FROM joins, and runs the query through ReadEntity. Afterwards it gives the result table a
 * primary key and may stamp LastAccessTime on every returned header row. When exactly one object
 * is returned, it recurses into itself to load each requested list attribute as an extra table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Data.Common;
using System.Collections;
using System.Text;
using TalbeVia.BusinessObjects.Interfaces;
using log4net;
using TalbeVia.BusinessObjects.Utils;
using Talbevia.Client.CommonTypes;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Offline.Common.Utils;
using TalbeVia.Repository;


namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Класс работы с клиентской базой данных
    /// </summary>
    public partial class LocalStorage : ILocalDataStorage, ISchedulerDataStorage, IDisposable
    {
        #region Public utils

        #region Object list

        /// <summary>
        /// Получить список объектов
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="members">Список выбираемых атрибутов</param>
        /// <param name="constraint">Условие</param>
        /// <param name="skip">Количество пропускаемых записей</param>
        /// <param name="count">Количество возвращаемых записей</param>
        /// <param name="parentKey">Ключ родительского объекта, если получается список дочерних объектов</param>
        /// <param name="parentAttribute">Атрибут родительского объекта, если получается список дочерних объектов</param>
        /// <param name="needUpdateHeader">Необходимо ли обновить заголовки в БД</param>
        /// <returns></returns>
        private DataSet GetObjectList(string objectType, string[] members, IConstraint constraint, int skip, int count,
                                      BusinessObjectKey parentKey, ILocalAttribute parentAttribute, bool needUpdateHeader)
        {
            // Every SQL fragment below is built on one command, so parameters added while
            // composing the text must share that command with the final CommandText.
            Log.DebugFormat("Получение списка объектов {0}", objectType);

            #region Log total

            // totalSw times the whole call, while sw is restarted per phase; the phase timings
            // only feed the slow-call log at the end.
            Stopwatch totalSw = Stopwatch.StartNew();
            long buildQueryElapsed = 0, execQueryElapsed = 0;
            long indexElapsed = 0, updateLastModifiedElapsed = 0;
            var setIndexElapsed = new List<long>();
            long childLoadingElapsed = 0;

            #endregion

            DataSet dataSet = new DataSet();
            Stopwatch sw = Stopwatch.StartNew();
            IEntity rsEntity = RepositoryManager.GetEntity(objectType);
            // Entities whose parent list includes one named "DOCUMENT" are stored under a
            // card-specific local type, so the parent's CardID is read first through a one-row
            // recursive call without a parent key.
            if (parentKey != null && rsEntity.Parents != null)
            {
                if (rsEntity.Parents.FirstOrDefault(e => e.Name == "DOCUMENT") != null)
                {
                    DataSet localStorage =
                        GetObjectList(parentKey.ObjectType, new[] { "CardID" },
                                 new AttributeConstraint(ConstraintOperations.Equal, rsEntity.GetAttribute("ID"),
                                                         CommonUtils.ConvertToLong(parentKey.Key), false, false), -1, 1, null, null, false);
                    long cardID = CommonUtils.ConvertToLong(localStorage.Tables[0].Rows[0]["CardID"]);
                    // A CardID of 0 keeps the plain type name; otherwise, for example, type "X"
                    // with card 42 becomes "X_42" and every lookup below uses that name.
                    if (cardID != 0)
                    {
                        objectType += string.Format("_{0}", cardID);
                    }
                }
            }

            LocalEntity dicEntity = Entities.GetEntity(objectType);
            ILocalAttribute[] fullSchema = Attributes.GetAttributeSchema(dicEntity.EntityId);
            Attributes.CheckMembers(fullSchema, members);
            // Header attributes are read straight from the header table alias o. EntityName is
            // treated as a header column only when the schema has no real attribute of that name.
            List<string> headerAttributes = members.Where(m => Attributes.SystemHeaderAttributes.ContainsKey(m) &&
                                                             !(m == "EntityName" && fullSchema.Any(a => a.Name == m)))
                                                  .ToList();
            var attributeNames = members.ToList();
            List<ILocalAttribute> attributeSchema =
                fullSchema.Where(a => attributeNames.Contains(a.Name)).ToList();

            // Attributes used only in the constraint still need their row joins so the WHERE text
            // can reference them, hence the separate list merged into allAttrs.
            List<ILocalAttribute> constrAttrs = GetConstraintAttributes(constraint, fullSchema).ToList();

            List<ILocalAttribute> allAttrs = attributeSchema.Union(constrAttrs).ToList();

            // Header attributes are removed after the union so they are not selected a second time
            // through a record-row join.
            attributeSchema = attributeSchema.Where(a => !headerAttributes.Contains(a.Name)).ToList();

            using (var scope = OpenConnectionScope())
            using (var cmd = scope.Connection.CreateCommand())
            {

                #region Преобразуем ограничение построенное клиентом в SQL-условие

                var conds = new StringBuilder();
                // An empty constraint yields " AND ()", which is exactly 7 characters, so that
                // length means there is no condition and the text is dropped.
                conds.AppendFormat(" AND ({0})", BuildConstraint(constraint, constrAttrs, cmd, parentAttribute != null));
                if (conds.Length == 7)
                    conds.Length = 0;

                // For IsMKey 2 with no condition, only the header with ObjectID 0 is selected.
                if (dicEntity.IsMKey == 2 && conds.Length == 0)
                {
                    conds.Append(" AND o.ObjectID=0");
                }
                #endregion

                #region Строим список колонок возвращаемого DataSet-а

                // Each pair holds the SQL expression (First) and the DataSet column alias
                // (Second); the alias list is also handed to ReadEntity.
                var columns = new List<Pair<string, string>>();

                // keys later becomes the result table's primary key and drives the LastAccessTime
                // update, so its order matters for multi-key entities.
                var keys = fullSchema.Where(a => a.AttributeType == AttributeTypeEnum.IsKey || a.AttributeType == AttributeTypeEnum.KeyReference).ToList();
                string[] refKeys = new string[0];
                columns.AddRange(keys.Select(a => new Pair<string, string>(string.Format("o.{0}", a.FieldName), a.Name)));
                // An IsMKey 2 entity without key attributes still gets an ID column from
                // o.ObjectID; the child-list loading below relies on that name.
                if (dicEntity.IsMKey == 2 && columns.Count == 0)
                {
                    columns.Add(new Pair<string, string>("o.ObjectID", "ID"));
                }
                columns.AddRange(headerAttributes.Select(a => new Pair<string, string>(string.Format("o.{0}", a), a)));
                // Top-level reads and IsMKey 1 use RowNumber/FieldName, while child lists use
                // ListRowNumber/ListFieldName. For example, RowNumber 3 and FieldName F5 give
                // "r3.F5 as [Name]".
                columns.AddRange(
                    attributeSchema.Where(a => a.AttributeType == AttributeTypeEnum.Simple)
                                   .Select(a => new Pair<string, string>(string.Format("r{0}.{1}", parentKey == null || dicEntity.IsMKey == 1 ? a.RowNumber : a.ListRowNumber, parentKey == null || dicEntity.IsMKey == 1 ? a.FieldName : a.ListFieldName), a.Name)).ToArray());
                #endregion

                #region Строим LEFT JOIN строк

                var listJoins = new List<string>();

                // Attributes sharing a row number share one join, so the join count equals the
                // number of distinct rows touched by selected or constraint attributes.
                var rowNumbers = allAttrs
                    .Where(a => a.AttributeType == AttributeTypeEnum.Simple)
                    .Select(a => parentKey == null || dicEntity.IsMKey == 1 ? a.RowNumber : a.ListRowNumber)
                    .Distinct().ToList();
                string tableAlias = dicEntity.IsMKey == 1
                                        ? "MKeyObject"
                                        : parentKey == null ? "ObjectRecord" : "ObjectListRecord";
                // For an ordinary entity, row 2 yields "LEFT JOIN ObjectRecord r2 ON
                // o.ObjectID=r2.ObjectID AND o.EntityIDForSQL=r2.EntityIDForSQL AND
                // r2.rowNumber=2"; LEFT keeps objects that have no such row.
                foreach (int rowNumber in rowNumbers)
                {
                    string on = dicEntity.IsMKey == 1
                        ? string.Format(
                            "o.ObjectID1=r{0}.ObjectID1 AND o.ObjectID2=r{0}.ObjectID2 AND o.ObjectID3=r{0}.ObjectID3 AND o.ObjectID4=r{0}.ObjectID4 AND o.EntityID=r{0}.EntityID AND r{0}.rowNumber={0}",
                            rowNumber)
                        : string.Format(
                            "o.ObjectID=r{0}.ObjectID AND o.EntityIDForSQL=r{0}.EntityIDForSQL AND r{0}.rowNumber={0}",
                            rowNumber);
                    listJoins.Add(string.Format("LEFT JOIN {0} r{1} ON {2}", tableAlias, rowNumber, on));
                }
                #endregion

                #region Строим FROM

                List<string> fromClause = new List<string>();
                fromClause.Add(string.Format("{0} o {1}",
                     dicEntity.IsMKey == 1 ? "MKeyObjectHeader" : "ObjectHeader",
                     string.Join("\n", listJoins.ToArray())));

                // For a child list, o is restricted to objects that the parent references through
                // the given attribute or its base attribute.
                if (parentKey != null)
                {
                    string objectIdFilter = dicEntity.IsMKey == 1
                                                ? "reflist.ReferencedObjectID1=o.ObjectID1 AND reflist.ReferencedObjectID2=o.ObjectID2 AND reflist.ReferencedObjectID3=o.ObjectID3 AND reflist.ReferencedObjectID4=o.ObjectID4 AND reflist.ReferencedEntityID=o.EntityID"
                                                : "reflist.ReferencedObjectID=o.ObjectID AND reflist.ReferencedEntityIDForSQL=o.EntityIDForSQL";
                    fromClause.Add(string.Format("JOIN {0} reflist ON {1}", dicEntity.IsMKey == 1 ? "ObjectMKeyList" : "ObjectList", objectIdFilter));

                    LocalEntity parentEntity = Entities.GetEntity(parentKey.ObjectType);
                    // An IsMKey 2 parent is always addressed as ObjectID 0, matching the header
                    // filter used for such entities above.
                    cmd.AddParameter("@parentObjectId", parentEntity.IsMKey == 2
                        ? 0L
                        : CommonUtils.ConvertToLong(parentKey.Key));
                    conds.Append(" AND reflist.ObjectID=@parentObjectId");

                    cmd.AddParameter("@parentEntityId", parentEntity.EntityIdForSql);
                    conds.Append(" AND reflist.EntityIDForSQL=@parentEntityId");

                    if (parentAttribute == null)
                    {
                        throw new LocalStorageException(Log, "При запросе дочернего списка не указан атрибут для обекта {0}", parentKey);
                    }
                    cmd.AddParameter("@parentAttributeId", parentAttribute.AttributeId);
                    conds.Append(" AND (reflist.AttributeID=@parentAttributeId");

                    if (parentAttribute.BaseAttributeId.HasValue)
                    {
                        cmd.AddParameter("@parentBaseAttributeId", parentAttribute.BaseAttributeId.Value);
                        conds.Append("  OR reflist.AttributeID=@parentBaseAttributeId");
                    }
                    conds.Append(")");

                    // Detail attributes hold values stored on the link between parent and child
                    // rather than on the child, so each of their row numbers gets its own
                    // ObjectListDetail join.
                    List<LocalDetailAttribute> detailAttributes = Attributes.GetDetailAttributeSchema(parentAttribute.AttributeId).ToList();
                    if (detailAttributes.Count > 0)
                    {
                        columns.AddRange(detailAttributes.Select(a => new Pair<string, string>(string.Format("da_{0}_{1}.{2}", parentAttribute.Name, a.RowNumber, a.FieldName), a.Name)).ToArray());

                        // The cast requires the parent's child to be many-to-many. Its link-key
                        // detail attributes are appended to the primary key so one object linked
                        // several times with different link keys does not count as a duplicate.
                        var child = (IMany2ManyChild)RepositoryManager.GetChild(parentEntity.Name, parentAttribute.Name);
                        refKeys = child.DetailAttributes.Where(a => a.IsLinkKey).Select(a => a.Name).ToArray();

                        var rowNubers = detailAttributes.Select(a => a.RowNumber).Distinct().ToList();
                        foreach (var rowNumber in rowNubers)
                        {
                            string detailAlias = string.Format("da_{0}_{1}", parentAttribute.Name, rowNumber);
                            fromClause.Add(
                                string.Format(
                                    "\nLEFT JOIN ObjectListDetail {0} ON {0}.ObjectID=@parentObjectId AND {0}.EntityIDForSQL=@parentEntityId AND ({0}.AttributeID=@parentAttributeId {2})AND o.ObjectID={0}.ReferencedObjectID AND o.EntityIDForSQL={0}.ReferencedEntityIDForSQL AND {0}.rowNumber={1}", detailAlias, rowNumber, parentAttribute.BaseAttributeId.HasValue
                                    ? string.Format(" OR {0}.AttributeID=@parentBaseAttributeId", detailAlias)
                                    : ""));
                        }
                    }
                }

                // These three calls receive the same column and FROM lists, so they run after the
                // parent joins and before the SELECT text is assembled.
                FillBlobAttributesParts(dicEntity, attributeSchema, constrAttrs, columns, fromClause);

                FillReferenceAttributesParts(dicEntity, attributeSchema, constrAttrs, columns, fromClause);

                FillLinkedAttributesParts(dicEntity, attributeSchema, constrAttrs, columns, fromClause);
                #endregion

                // A negative skip is clamped to 0, while count goes through unchanged, including
                // the -1 passed by the recursive child-list calls.
                var paging = string.Format(" LIMIT {0},{1}", Math.Max(0, skip), count);
                // The capacity estimate adds 7 characters per column for " as [" and "]," around
                // the alias; the final trailing comma is cut off afterwards.
                var select = new StringBuilder(columns.Sum(p => p.First.Length + p.Second.Length + 6 + 1));
                foreach (Pair<string, string> p in columns)
                {
                    select.Append(p.First);
                    select.Append(" as [");
                    select.Append(p.Second);
                    select.Append("],");
                }
                select.Length -= 1;

                // DISTINCT collapses duplicates produced by the joins. IsMKey 1 filters on
                // EntityID and orders by ObjectID1, and the others use EntityIDForSQL and
                // ObjectID, giving for example "ORDER BY o.ObjectID DESC LIMIT 0,20".
                cmd.CommandText = string.Format(
                    "SELECT DISTINCT {0}\nFROM {1}\nWHERE o.{5}=@entityId{2}\nORDER BY o.ObjectID{3} DESC {4}",
                    select, string.Join(" ", fromClause.Where(a => !string.IsNullOrEmpty(a)).ToArray()), conds,
                    dicEntity.IsMKey == 1 ? "1" : "", paging,
                    dicEntity.IsMKey == 1 ? "EntityID" : "EntityIDForSQL");

                sw.Stop();
                buildQueryElapsed = sw.ElapsedMilliseconds;

                // The @entityId value must match the column chosen in the WHERE above: EntityId
                // for IsMKey 1, EntityIdForSql otherwise.
                cmd.AddParameter("@entityId", dicEntity.IsMKey == 1 ? dicEntity.EntityId : dicEntity.EntityIdForSql);
                sw = Stopwatch.StartNew();
                dataSet = ReadEntity(rsEntity, cmd, columns.Select(p => p.Second).ToArray());
                sw.Stop();
                execQueryElapsed = sw.ElapsedMilliseconds;

                #region Добавляем ключи

                DataTable entityTable = dataSet.Tables[0];
                // Adding the constraint with true makes these columns the table's primary key; the
                // child merge below depends on PrimaryKey being set.
                if (keys.Count > 0 || refKeys.Length > 0)
                {
                    try
                    {
                        sw = Stopwatch.StartNew();
                        IEnumerable<string> entityKeys = keys.Select(k => k.Name).Union(refKeys);
                        entityTable.Constraints.Add(string.Format("PK_{0}", dicEntity.Name),
                                                    entityKeys.Select(name => entityTable.Columns[name]).ToArray(), true);
                        indexElapsed = sw.ElapsedMilliseconds;
                        sw.Stop();
                    }
                    catch
                    {
                        // Duplicate key values or a missing key column fail the constraint. The
                        // exception message then carries every returned row, the query parameters
                        // and the SQL text.
                        var sb = new StringBuilder();
                        sb.AppendFormat(
    "дублируемая информация в возвращаемом списке типа {0}\nродительский объект ID={1} Entity={2} Atribute={3}: ", objectType,
    parentKey != null ? parentKey.Key.ToString() : "-", parentKey != null ? parentKey.ObjectType : "-", parentAttribute != null ? parentAttribute.Name : "-");
                        foreach (DataColumn column in entityTable.Columns)
                        {
                            sb.Append(column.ColumnName + "\t");
                        }
                        foreach (DataRow dataRow in entityTable.Rows)
                        {
                            sb.AppendLine();
                            foreach (object item in dataRow.ItemArray)
                            {
                                sb.AppendFormat("{0}\t", item);
                            }
                        }
                        sb.AppendLine("параметры запроса:");
                        foreach (IDataParameter parameter in cmd.Parameters)
                        {
                            sb.AppendFormat("{0}={1}\n", parameter.ParameterName, parameter.Value);
                        }
                        sb.AppendLine();
                        sb.AppendLine("запрос:");
                        sb.Append(cmd.CommandText);
                        sb.AppendLine();
                        throw new LocalStorageException(sb.ToString(), Log);
                    }
                }
                #endregion

                #region Обновление времени последнего доступа к объекту

                // Access time is stamped only for top-level reads of IsMKey 0 or 1 entities and
                // only when the caller asks; the recursive calls pass false.
                if (parentKey == null && dicEntity.IsMKey < 2 && needUpdateHeader)
                {
                    sw = Stopwatch.StartNew();
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        using (var scopeT = OpenTransactionScope())
                        using (var cmdU = scopeT.Connection.CreateCommand())
                        {
                            // IsMKey 1 binds ObjectID1..ObjectIDn, one per key attribute, and
                            // other entities bind a single ObjectID parameter.
                            var keyParameters = new IDataParameter[keys.Count];
                            if (dicEntity.IsMKey == 1)
                            {
                                for (var i = 0; i < keys.Count; i++)
                                {
                                    keyParameters[i] = cmdU.AddParameter("ObjectID" + (i + 1), 0L);
                                }
                            }
                            else
                            {
                                keyParameters[0] = cmdU.AddParameter("ObjectID", 0L);
                            }
                            // Each parameter contributes its name twice plus "=@" and " AND " (7
                            // characters), and the trailing " AND " (5 characters) is removed,
                            // giving for example "ObjectID=@ObjectID".
                            var conditions = new StringBuilder(keyParameters.Sum(p => p.ParameterName.Length) * 2 + keyParameters.Length * 7);
                            foreach (IDataParameter p in keyParameters)
                            {
                                conditions.AppendFormat("{0}=@{0} AND ", p.ParameterName);
                            }
                            conditions.Length -= 5;

                            cmdU.CommandText = string.Format("UPDATE {0} SET {1}=@newTime WHERE {2} AND {3}=@entityId",
                                                             dicEntity.IsMKey == 1 ? "MKeyObjectHeader" : "ObjectHeader",
                                                             "LastAccessTime",
                                                             conditions, dicEntity.IsMKey == 1 ? "EntityID" : "EntityIDForSQL");
                            cmdU.AddParameter("@newTime", DateTime.Now.ToString(DB_DATETIME_FORMAT));
                            cmdU.AddParameter("@entityId", dicEntity.EntityIdForSql);
                            // The command is prepared once and re-executed per row with only the
                            // key parameter values changed, all inside one transaction committed
                            // by Complete.
                            cmdU.Prepare();

                            foreach (DataRow row in dataSet.Tables[0].Rows)
                            {
                                long[] rowKeyValues = keys.Select(a => CommonUtils.ConvertToLong(row[a.Name])).ToArray();
                                for (int i = 0; i < keyParameters.Length; i++)
                                {
                                    // If a row has fewer key values than parameters, the remaining
                                    // parameters are set to 0.
                                    keyParameters[i].Value = rowKeyValues.Length > i ? rowKeyValues[i] : 0;
                                }
                                cmdU.ExecuteNonQuery();
                            }
                            scopeT.Complete();
                        }
                    }
                    sw.Stop();
                    updateLastModifiedElapsed = sw.ElapsedMilliseconds;
                }
                #endregion
            }
            sw = Stopwatch.StartNew();
            // IsMKey 1 entities never load child lists here.
            if (dicEntity.IsMKey != 1)
            {
                #region Добавляем дочерние списки

                // The key passed to the child query is the single key attribute. For IsMKey 2 it
                // is the synthetic ID column added earlier, and Single requires exactly one key
                // attribute for the other entities.
                ILocalAttribute objectKeyAttribute = dicEntity.IsMKey == 2
                                                         ? new LocalAttribute { Name = "ID" }
                                                         : fullSchema.Single(
                                                             a =>
                                                             a.AttributeType == AttributeTypeEnum.IsKey ||
                                                             a.AttributeType == AttributeTypeEnum.KeyReference);
                foreach (ILocalAttribute key in attributeSchema.Where(a => a.AttributeType == AttributeTypeEnum.List || a.AttributeType == AttributeTypeEnum.MultiList))
                {
                    // Child lists are loaded only when exactly one object was read, so list
                    // attributes on multi-row results stay unfilled.
                    if (dataSet.Tables[objectType].Rows.Count == 1)
                    {
                        DataRow row = dataSet.Tables[objectType].Rows[0];
                        IEntity entity = RepositoryManager.GetChild(objectType, key.Name).Entity;
                        string type = entity.Name;
                        string[] childMembers = entity.GetAllGroupMembers("ListItem").Select(a => a.Name).ToArray();
                        const int skipRows = -1;
                        const int countRows = -1;
                        // The child read takes the child entity's ListItem group members with no
                        // constraint or paging, and it is keyed by this row's key and the list
                        // attribute.
                        DataSet childDataTable = GetObjectList(type, childMembers, null, skipRows, countRows, new BusinessObjectKey(objectType, new CompoundKey(new[] { row[objectKeyAttribute.Name] })), Attributes.GetAttribute(objectType, key.Name), false);
                        DataTable childTable = childDataTable.Tables[0];
                        DataTable table;
                        // Each list attribute's rows go into a table named after the attribute,
                        // created on first use as a schema clone of the child table, which also
                        // copies its primary key.
                        if (dataSet.Tables.Contains(key.Name))
                            table = dataSet.Tables[key.Name];
                        else
                        {
                            table = childTable.Clone();
                            table.TableName = key.Name;
                            dataSet.Tables.Add(table);
                        }

                        foreach (DataRow childrow in childTable.Rows)
                        {
                            // Rows whose primary key already exists in the target table are
                            // skipped rather than imported twice.
                            if (table.Rows.Contains(childrow.Table.PrimaryKey.Select(c => childrow[c]).ToArray()) == false)
                            {
                                table.ImportRow(childrow);
                            }
                        }
                    }
                }
                #endregion
            }

            sw.Stop();
            childLoadingElapsed = sw.ElapsedMilliseconds;

            // AcceptChanges marks all loaded and imported rows as unchanged, so change tracking by
            // callers starts from the read state.
            dataSet.AcceptChanges();

            totalSw.Stop();
            // Calls over 500 ms are logged with their phase timings; childCount is the table count
            // minus the main table.
            if (totalSw.ElapsedMilliseconds > 500)
            {
                Log.InfoFormat("время выполнения метода {0} ms. type {1}, members {2}, rowCount {10}, childCount {3}\nПостроение запроса {4} Выполнение запроса {5}\nДобавление схемы ключей {6} Обновление заголовков {7} ms: {8}\nЗаполнение дочерних списков {9} ms", totalSw.ElapsedMilliseconds,
                               objectType, members != null ? members.Length : 0, dataSet.Tables.Count - 1, buildQueryElapsed, execQueryElapsed,
                               indexElapsed, updateLastModifiedElapsed, setIndexElapsed.ToArray().LogStructArray(),
                               childLoadingElapsed, dataSet.Tables.Count == 0 ? 0 : dataSet.Tables[0].Rows.Count);
            }
            return dataSet;
        }
        #endregion

        #endregion
    }
}
