/*
 * Turns card rows into repository entities, one entity per card, with each card inheriting from
 * its parent card. The constructor reads a card row and resolves its table. AddToRepositoryByView
 * or AddToRepositoryByMetadata then registers the card's entity in a RepositoryModule, and each
 * handles the parent card first through Processor.cardsByID. The view route runs Parse, which
 * copies the parent's alias, reference, field and attribute maps, or loads them from the DOCUMENT
 * entity at the root, and adds this card's own joins and columns. Paths are upper-case strings
 * such as "DOCUMENT.AUTHORID-ID.PERSON", and they key most of that shared state.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using log4net;
using System.Reflection;
using System.Linq;
using System.Data;
using IEntity = TalbeVia.Repository.IEntity;
using RepositoryModule = TalbeVia.Server.Repository.RepositoryModule;
using ReferenceAttribute = TalbeVia.Server.Repository.ReferenceAttribute;
using Entity = TalbeVia.Server.Repository.Entity;
using ViewAttribute = TalbeVia.Server.Repository.ViewAttribute;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{

	/// <summary>
	/// Holds one card and the state built while turning it into an entity. Parse copies a parent's
	/// dictionaries into new ones, so a card sees every entry of its ancestors plus its own, and
	/// adding to them leaves the parent unchanged.
	/// </summary>
	internal class Card
	{
		/// <summary>
		/// Fixed values passed as arguments to the AddAttribute, AddReference and
		/// AddLinkedAttribute calls below. Those parameters take strings, so the indexes are kept
		/// as strings.
		/// </summary>
		const string VisibleIndex = "-1";
		const string AutoSearchIndex = "-1";
		const string ValueLength = "0";
		const Boolean IsLocable = false;
        const Int32 KeyNumber = 0;
		const String ParentFieldName = "";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The card whose ID equals Constants.DocumentEntityID is named DOCUMENT, and any other
        /// card gets "DOCUMENT_" plus its ID, so ID 15 gives DOCUMENT_15. The AddToRepository
        /// methods drop the name DOCUMENT from the child lists they build.
        /// </summary>
        public String EntityName
        {
            get
            {
                return ID == Constants.DocumentEntityID ? "DOCUMENT" : "DOCUMENT_" + ID;
            }
        }
        /// <summary>
        /// Set in the constructor from Processor.tablesByID, using the default table ID when the
        /// row's TableID is unknown.
        /// </summary>
        public readonly Table table;
        public String Name;
        public String Caption;
        public Guid GUID;
        public Decimal ID;
        public Decimal ViewTableID;
        public Decimal TableID;
        public Decimal ParentID;
        /// <summary>
        /// Filled from Processor.cardsByID by the AddToRepository methods. It stays null for the
        /// root card or when ParentID is unknown, and Parse then takes the root branch.
        /// </summary>
        public Card Parent;
        internal View CardView;
		/// <summary>
		/// View aliases whose path first appeared in this card during Parse. AddToRepositoryByView
		/// adds joins only for these, so a join already brought in by an ancestor's view is not
		/// added again.
		/// </summary>
		readonly List<String> joinAliases = new List<String>();
		/// <summary>
		/// Keys of the form "PATH.COLUMN$FORMAT" for fields that this card or an ancestor already
		/// exposes. Parse skips any view column whose key is already present.
		/// </summary>
		Set allFields = new Set();
		/// <summary>
		/// View columns that are new to this card. AddToRepositoryByView turns them into
		/// attributes, references or linked attributes.
		/// </summary>
		readonly List<ViewColumn> usedViewColumns = new List<ViewColumn>();
		/// <summary>
		/// Upper-case attribute names already taken by this card and its ancestors, checked by
		/// BuildUniqueEntityFieldAlias.
		/// </summary>
		public Set entityAttributes = new Set();
        /// <summary>
        /// Makes both AddToRepository methods run at most once per card, even when they are reached
        /// again through several child cards.
        /// </summary>
        private Boolean added;
		/// <summary>Алиас таблицы => Спецификация родительских соединений</summary>
		public Dictionary<string, string> path2CardAlias = new Dictionary<string, string>();
		/// <summary>
		/// Maps an upper-case path prefix ending in "." to the reference that reaches it.
		/// FindReference4Path matches these keys by prefix.
		/// </summary>
		Dictionary<String, ReferenceRecord> path2ReferenceRecord = new Dictionary<String, ReferenceRecord>();
		/// <summary>
		/// Ties a path prefix to its reference attribute, the entity it points to and the card that
		/// created it. Records are copied down to child cards, so that card can be an ancestor.
		/// </summary>
		private class ReferenceRecord
		{
			public ReferenceAttribute reference;
			public IServerEntity referencedEntity;
			public String path;
			public Card card;
		}
        /// <summary>Инициализация данных карточки</summary>
        public Card(IDataRecord reader)
		{
            // Name, DisplayLabel, ID, Guid and ParentID must be non-null. ViewTableID and TableID
            // fall back to default IDs when they are DBNull.
            Name = reader.GetString(reader.GetOrdinal("Name"));
            Caption = reader.GetString(reader.GetOrdinal("DisplayLabel"));
            ID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ID")));
            // The Guid is parsed from the value's text, so the column may hold either a Guid or
            // its string form.
            GUID = new Guid(reader.GetValue(reader.GetOrdinal("Guid")).ToString());
            ParentID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ParentID")));
            Int32 viewTableIDOrdinal = reader.GetOrdinal("ViewTableID");
            ViewTableID = reader.IsDBNull(viewTableIDOrdinal) ? 108 : Convert.ToDecimal(reader.GetValue(viewTableIDOrdinal));
            Int32 tableIDOrdinal = reader.GetOrdinal("TableID");
            TableID = reader.IsDBNull(tableIDOrdinal) ? 38 : Convert.ToDecimal(reader.GetValue(tableIDOrdinal));
            // An unknown TableID is logged and replaced by the default, so the indexer on the next
            // line relies on the default table being present in tablesByID.
            if (!Processor.tablesByID.ContainsKey(TableID))
            {
                log.Error("Не найдена таблица для карточки '" + Caption + "' ('" + Name + "')', используется таблица по умолчанию. TableID = " + TableID);
                TableID = 38;
            }
            table = Processor.tablesByID[TableID];
        }
		/// <summary> Разбор карточки для достуна к представлению и конечному набору полей </summary>
		private Boolean Parse()
		{
			log.Debug("Метод Parse(), вход Name='" + this.Name + "'");
			// TryGetValue leaves CardView null when the ID is missing. The fallback then forces
			// ViewTableID to the default view, which must exist in viewsByID.
			Processor.viewsByID.TryGetValue(ViewTableID, out CardView);
            if (CardView == null)
            {
                log.Error("Не найдено представление для карточки '" + this.Caption + "'('" + this.Name + "')', используется представление по умолчанию. ViewTableID=" + this.ViewTableID);
                this.ViewTableID = 108;
                CardView = Processor.viewsByID[this.ViewTableID];
            }
            // Оболочка
            if (!CardView.Parse())
            {
                log.Error("Ошибка разборки карточки '" + Caption + "'('" + Name + "')', ParentID=" + ParentID);
                return false;
            }
            if (ID != Constants.DocumentEntityID && Parent == null)
            {
                log.Error("Не найдена родительская карточка для карточки '" + Caption + "'('" + Name + "')', ParentID=" + ParentID);
            }
            // A root card loads the joins and attributes of the repository entity DOCUMENT. A
            // child card starts from copies of its parent's maps, but the ReferenceRecord objects
            // inside them are shared with the parent.
            if (Parent == null)
            {
                LoadEntityContent("DOCUMENT");
            }
            else
            {
                path2CardAlias = new Dictionary<string, string>(Parent.path2CardAlias);
                path2ReferenceRecord = new Dictionary<string, ReferenceRecord>(Parent.path2ReferenceRecord);
                entityAttributes = new Set(Parent.entityAttributes);
                allFields = new Set(Parent.allFields);
                if (this.TableID != Parent.TableID)
                {
                    // Колонки справочной таблицы
                    String refTable = table.Name;
                    // When the view itself includes the table, its path alias is made unique.
                    // Otherwise an inherited alias is reused by removing the key first, so that
                    // the Add below does not throw on a duplicate key.
                    String aliasSpec = CardView.GetPathAlias(refTable);
                    if (aliasSpec != null)
                    {
                        // Справочник участвует в представлении
                        aliasSpec = BuildUniqueAlias(aliasSpec);
                    }
                    else
                    {
                        // Простой справочник 
                        if (path2CardAlias.ContainsKey(refTable))
                        {
                            aliasSpec = path2CardAlias[refTable];
                            path2CardAlias.Remove(refTable);
                        }
                        else
                        {
                            aliasSpec = BuildUniqueAlias(refTable);
                        }
                    }
                    path2CardAlias.Add(refTable, aliasSpec);
                    foreach (Column c in table.Columns)
                    {
                        String cc = refTable + '.' + c.UName + '$';
                        if (c.UName != "ID" && !allFields.Contains(cc))
                            allFields.Add(cc);
                    }
                }
                // A card whose view differs from its parent's adds that view's joins and columns.
                // A card that shares its parent's view adds nothing here and relies on the copied
                // maps.
                if (this.ViewTableID != Parent.ViewTableID)
                {
                    // Соединения
                    foreach (String alias in CardView.Tables.Keys)
                    {
                        // Aliases with no entry in tablePaths are reported as parsing errors and
                        // skipped.
                        if (!CardView.tablePaths.ContainsKey(alias))
                        {
                            Processor.RegisterParsingError("Таблица путей не содержит алиаса [{0}]", alias);
                            continue;
                        }
                        String path = CardView.tablePaths[alias];
                        // Paths that are already mapped, whether from the parent or from DOCUMENT,
                        // keep their alias and produce no new join.
                        if (!path2CardAlias.ContainsKey(path))
                        {
                            path2CardAlias.Add(path, BuildUniqueAlias(alias));
                            joinAliases.Add(alias);
                        }
                    }
                    // Колонки представления
                    foreach (ViewColumn vc in CardView.Columns)
                    {
                        if (!CardView.tablePaths.ContainsKey(vc.TableAlias))
                        {
                            Processor.RegisterParsingError("Таблица путей не содержит алиаса [{0}]", vc.TableAlias);
                            continue;
                        }
                        // For example, path "DOCUMENT.AUTHORID-ID.PERSON" and column Name with no
                        // formula give "DOCUMENT.AUTHORID-ID.PERSON.NAME$". The column name is
                        // used when Column is null.
                        String key = CardView.tablePaths[vc.TableAlias] + "." + (vc.Column ?? vc.Name).ToUpper() + '$' + vc.Formula;
                        if (allFields.Contains(key))
                            continue;
                        usedViewColumns.Add(vc);
                        allFields.Add(key);
                    }
                }
            }
			return true;
		}

        /// <summary> Возвращает алиас, если его не было </summary>
        private String BuildUniqueAlias(String alias)
		{
			String result = alias;
			int index = 0;
			while (path2CardAlias.ContainsKey(result))
			{
				result = alias + index;
				index++;
			}
			return result;
		}
        /// <summary> Добавление сущности </summary>
        private void LoadEntityContent(String entityName)
        {
            IServerEntity server = RGenRepositoryManager.InternalInstance.Repository.GetEntity(entityName);
            Collection<IJoin> remaining = new Collection<IJoin>();
            foreach (IJoin j in server.AllJoins)
                remaining.Add(j);
            Dictionary<IJoin, String> join2path = new Dictionary<IJoin, String>();
            // Each pass resolves one join and restarts the scan, so an added join listed before
            // its source join is handled on a later pass.
            while (remaining.Count > 0)
            {
                foreach (IJoin join in remaining)
                {
                    if (join is IAddedJoin) {
                        IAddedJoin addedJoin = (IAddedJoin)join;
                        // Skipped for now because its source join has no path yet.
                        if (!join2path.ContainsKey(addedJoin.FromJoin))
                            continue;
                        // For example, source path DOCUMENT, columns AuthorID and ID, and table
                        // Person give "DOCUMENT.AUTHORID-ID.PERSON".
                        String path = join2path[addedJoin.FromJoin] + "." + addedJoin.FromColumn + '-' + addedJoin.ToColumn + '.' + join.Table;
                        path = path.ToUpper();
                        path2CardAlias.Add(path, join.Alias);
                        remaining.Remove(join);
                        join2path.Add(join, path);
                        // The break is needed because the join was just removed from the
                        // collection being enumerated. Continuing the foreach would make the
                        // enumerator throw.
                        break;
                    }
                    else {
                        String path = join.Table.ToUpper();
                        path2CardAlias.Add(path, join.Alias);
                        remaining.Remove(join);
                        join2path.Add(join, path);
                        break;
                    }
                }
            }
            // Every attribute name is reserved in entityAttributes. Linked attributes produce a
            // field key only when their source attribute is not itself linked, and reference
            // attributes produce a ReferenceRecord instead of a key.
            foreach (IServerAttribute attr in server.AllServerAttributes)
            {
                String allFieldsEntryString = null;
                if (attr is IServerLinkedAttribute)
                {
                    IServerLinkedAttribute prop = attr as IServerLinkedAttribute;
                    if (!(prop.SourceAttribute is IServerLinkedAttribute))
                    {
                        // The key runs from the reference's join path, across the reference column
                        // to the referenced entity's key column, then to the source attribute's
                        // own join path, column and format.
                        allFieldsEntryString = join2path[prop.SourceReference.Join] + "." + prop.SourceReference.Column + '-' + prop.SourceReference.Entity.SingleDatabaseKey.Column + '.' + GetEntityJoinPath(prop.SourceAttribute.Join) + "." + prop.SourceAttribute.Column + '$' + attr.FormatString;
                    }
                }
                else if (attr is IServerReferenceAttribute)
                {
                    ReferenceRecord rr = new ReferenceRecord();
                    rr.card = this;
                    rr.reference = attr as ReferenceAttribute;
                    rr.referencedEntity = rr.reference.ServerEntity;
                    // The trailing "." makes the key a prefix only of paths that go through this
                    // reference, for example "DOCUMENT.AUTHORID-ID.".
                    rr.path = (join2path[attr.Join] + "." + attr.Column + '-' + rr.referencedEntity.SingleDatabaseKey.Column + '.').ToUpper();
                    path2ReferenceRecord.Add(rr.path, rr);
                }
                else {
                    allFieldsEntryString = join2path[attr.Join] + "." + attr.Column + '$' + attr.FormatString;
                }
                entityAttributes.Add(attr.Name.ToUpper());
                if (allFieldsEntryString != null)
                    allFields.Add(allFieldsEntryString.ToUpper());
            }
        }
        /// <summary> Продолжаем обработку карточки</summary>
        public void AddToRepositoryByView(RepositoryModule module)
		{
            if (added)
            {
                return;
            }
            added = true;
            if (!Processor.cardsByID.ContainsKey(ParentID))
            {
                Parse();
                return;
            }
            Parent = Processor.cardsByID[ParentID];
            Parent.AddToRepositoryByView(module);
			if (!Parse())
				return;
			Entity entity;
            // When the card shares its parent's table, the entity gets no table or alias of its
            // own. Its child list is this name and the parent's name without DOCUMENT: DOCUMENT_15
            // under DOCUMENT gives "DOCUMENT_15", and under DOCUMENT_7 it gives
            // "DOCUMENT_15,DOCUMENT_7".
            if (TableID == Parent.TableID)
            {
				String[] entityNames = new [] { EntityName, Parent.EntityName }.Except(new[] { "DOCUMENT" }).ToArray();
                String entityNamesString = string.Join(",", entityNames);
                entity = module.AddEntity(EntityName, false, null, null,
					CardView.Name, Parent.EntityName, entityNamesString, 
					Caption, Name, false);
            }
            else
            {
                // The tables differ in this branch, so Parse has already stored the alias for
                // table.Name.
                String fromAlias = path2CardAlias[table.Name];
                String[] entityNames = new[] { EntityName, Parent.EntityName }.Except(new[] { "DOCUMENT" }).ToArray();
                String entityNamesString = string.Join(",", entityNames);
                entity = module.AddEntity(EntityName, isBase: false, table: table.Name, @alias: fromAlias,
					view: CardView.Name, parent
					: Parent.EntityName, childs: entityNamesString, caption: Caption, form: Name, isSingle: false);
                // Попытка добавить колонки справочника
                foreach (Column column in table.Columns)
                {
                    // Проверки, есть ли такие атрибут или ссылка
                    if (column.UName != "ID")
                    {
                        ViewColumn vc = CardView.GetColumn(column.UName);
                        // A column is handled here unless the view has a formula column bound to
                        // this exact Column object. That case is left to the view-column pass.
                        if (vc == null || vc.Formula == null || !ReferenceEquals(vc.TableColumn, column)) {
                            // A name already taken by an attribute or reference of the entity is
                            // reported, and the column is skipped.
                            if (entity.Attributes.Any(x => x.Name.ToUpper() == column.UName)
                                || entity.Referencies.Any(x => x.Name.ToUpper() == column.UName))
                            {
                                Processor.RegisterParsingError("Столбец с именем [{0}] уже объявлен в сущности [{1}]", column.Name, entity.Name);
                                continue;
                            }
                            entityAttributes.Add(column.UName);
                            if (column.ReferenceTo != null && Processor.entitiesByTable.ContainsKey(column.ReferenceTo))
                            {
                                String columnName = column.UName;
                                // For example, CUSTOMERID becomes CUSTOMER and CODE becomes
                                // CODE_REF. LastIndexOf finds the last "ID", so IDID becomes ID.
                                if (columnName.Length > 2 && columnName.LastIndexOf("ID") == columnName.Length - 2)
                                {
                                    columnName = columnName.Substring(0, columnName.Length - 2);
                                }
                                else
                                {
                                    columnName = columnName + "_REF";
                                }
                                // BuildUniqueEntityFieldAlias already reserves the name, for
                                // example CUSTOMER0 when CUSTOMER is taken.
                                columnName = BuildUniqueEntityFieldAlias(columnName);
                                entityAttributes.Add(columnName);
                                ReferenceAttribute reference = entity.AddReference(columnName, "LinkedFields", column.Name, fromAlias, false, false, true, false, null, null, null, "Optional", "Optional", Processor.entitiesByTable[column.ReferenceTo].Name, VisibleIndex, column.Length.ToString(), KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);
                                reference.AddLinkedAttribute(column.Name, "LinkedFields", "ID", SortModes.None, null, null, 0, null, null, null, null, null, VisibleIndex, AutoSearchIndex);

                                ReferenceRecord rr = new ReferenceRecord();
                                // The path uses the table name as stored and ends with "-ID.".
                                // FindReference4Path compares paths ignoring case.
                                rr.path = table.Name + "." + column.UName + "-ID.";
                                rr.reference = reference;
                                rr.referencedEntity = Processor.entitiesByTable[column.ReferenceTo];
                                rr.card = this;
                                path2ReferenceRecord.Add(rr.path, rr);
                            }
                            else
                            {
                                // A column that cannot become a reference only gets a warning when
                                // its name ends with ID. It is then added as a plain attribute.
                                if (column.UName.Length >= 2 && column.UName.Substring(column.UName.Length - 2, 2) == "ID") {
                                    if (column.ReferenceTo != null)
                                    {
                                        log.Warn("Поле '" + column.UName + "' сущности '" + entity.Name + "' является ссылкой, для которой нет сущности. Таблица: '" + column.ReferenceTo.Name + "'");
                                    }
                                    else {
                                        log.Warn("Поле '" + column.UName + "' сущности '" + entity.Name + "' таблицы '" + column.Owner.Name + "' похоже на ссылку, но не ссылка");
                                    }
                                }
                                if (column.UName != "ID")
                                {
                                    entity.AddAttribute(column.Name, column.RepoDataType, "ListItem", column.Name, fromAlias, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, column.Caption, null, 0, null, VisibleIndex, column.Length.ToString(), KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);
                                } else {
                                    entity.AddAttribute(column.Name, column.RepoDataType, "ListItem", column.Name, fromAlias, false, false, false, null, "%ParentID%", "%ParentID%", "ServerOnly", "ServerOnly", SortModes.None, column.Caption, null, 0, null, VisibleIndex, column.Length.ToString(), KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);
                                }
                            }
                        }
                    }
                }
            }
            // Adds the joins of view aliases that are new to this card. Each one becomes a
            // reference, is skipped, or becomes a plain join.
            foreach (String joinAlias in joinAliases)
            {
                Join join = CardView.assignedJoins.GetByKey(joinAlias);
                if (join == null)
                {
                    log.Error("Не удалось найти соединение в карточке '" + Name + "'");
                    continue;
                }
                // A join whose path lies under a known reference is skipped, because that
                // reference's linked attributes already reach it.
                if (FindReference4Path(CardView.tablePaths[joinAlias]) != null)
                {
                    log.Info("Соединение '" + CardView.tablePaths[joinAlias] + "' в карточке '" + Name + "' относится к ссылке - пропускаем");
                    continue;
                }
                String currentTableName = CardView.Tables[join.LeftTableAlias].ToUpper();
                // A join whose left column is a foreign key to a table that has an entity is added
                // as a reference, and continue skips AddJoin. The left column must not be ID.
                if (Processor.tablesByUName.ContainsKey(currentTableName) && join.LeftColumn.ToUpper() != "ID") {
                    Column column = Processor.tablesByUName[currentTableName].GetColumn(join.LeftColumn);
                    if (column != null && column.ReferenceTo != null && Processor.entitiesByTable.ContainsKey(column.ReferenceTo))
                    {
                        String columnName = column.UName;
                        // A name ending in "ID" loses the suffix and any other name gets "_REF",
                        // for example "AUTHORID" becomes "AUTHOR".
                        if (columnName.Length > 2 && columnName.LastIndexOf("ID") == columnName.Length - 2)
                        {
                            columnName = columnName.Substring(0, columnName.Length - 2);
                        }
                        else
                        {
                            columnName = columnName + "_REF";
                        }
                        columnName = BuildUniqueEntityFieldAlias(columnName);
                        entityAttributes.Add(columnName);
                        // The reference is bound to the alias of the join's left-side path, which
                        // Parse or an ancestor has mapped.
                        ReferenceAttribute reference = entity.AddReference(columnName, "LinkedFields", column.Name, path2CardAlias[CardView.tablePaths[join.LeftTableAlias]], false, false, true, false, null, null, null, "Optional", "Optional", Processor.entitiesByTable[column.ReferenceTo].Name, VisibleIndex, column.Length.ToString(), KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);

                        ReferenceRecord rr = new ReferenceRecord();
                        rr.path = CardView.tablePaths[join.LeftTableAlias] + "." + column.UName + "-ID.";
                        rr.reference = reference;
                        rr.referencedEntity = Processor.entitiesByTable[column.ReferenceTo];
                        rr.card = this;
                        path2ReferenceRecord.Add(rr.path, rr);
                        continue;
                    }
                }
                // A join from a column ending in ID to a right column ID that was not turned into
                // a reference only gets a warning. The join is still added below.
                if (join.LeftColumn.Length > 2 && join.LeftColumn.ToUpper().LastIndexOf("ID") == join.LeftColumn.Length - 2 && join.RightColumn.ToUpper() == "ID")
                {
                    log.Warn("Соединение '" + join.LeftColumn + "->" + CardView.Tables[joinAlias] + "' сущности '" + entity.Name + "' похоже на ссылку, но не ссылка");
                }
				entity.AddJoin(
					CardView.Tables[joinAlias] /* Название справочника */,
					path2CardAlias[CardView.tablePaths[joinAlias]] /* Спецификация родительских соединений от верхней карточки до карточки с данным соединением */,
					join.LeftColumn /* Поле первого дополнительного справочника, например OBJECTID */,
					path2CardAlias[CardView.tablePaths[join.LeftTableAlias]] /* Спецификация соединения до поля первого дополнительного справочника */,
					join.RightColumn /* Поле второго дополнительного справочника, например ID */,
					join.IsInner /* Внутреннее соединение */
				);
            }
            // Each view column that passes CheckColumn becomes a plain attribute or a new
            // reference when no reference covers its path. Otherwise it becomes a linked attribute
            // of the covering reference.
            foreach (ViewColumn column in usedViewColumns)
            {
                if (!CheckColumn(column))
                    continue;
                Column columnEntry = column.ColumnEntry;
                ReferenceRecord rr = FindReference4Path(CardView.tablePaths[column.TableAlias]);
                // The name is reserved here even in cases that later add nothing, such as when the
                // reference path already exists.
                String fieldName = BuildUniqueEntityFieldAlias(column.Name);
                // Columns with a positive width go to DefaultAttributes, and the rest go to
                // ListItem.
                String fieldDisplayGroup = column.Width > 0 ? "DefaultAttributes" : "ListItem";

                if (rr == null)
                {
                    Column c = column.TableColumn;
                    if (c != null && c.ReferenceTo != null && Processor.entitiesByTable.ContainsKey(c.ReferenceTo))
                    {
                        // For example, table path DOCUMENT and column AUTHORID give
                        // "DOCUMENT.AUTHORID-ID.".
                        String path = CardView.tablePaths[column.TableAlias] + "." + column.Column.ToUpper() + "-ID.";
                        path = path.ToUpper();
                        // When a reference for this path already exists, the column adds nothing.
                        if (!path2ReferenceRecord.ContainsKey(path))
                        {
                            String columnName = column.Name.ToUpper();
                            if (columnName.Length > 2 && columnName.LastIndexOf("ID") == columnName.Length - 2)
                            {
                                columnName = columnName.Substring(0, columnName.Length - 2);
                            }
                            else
                            {
                                columnName = columnName + "_REF";
                            }
                            columnName = BuildUniqueEntityFieldAlias(columnName);
                            entityAttributes.Add(columnName);
                            ReferenceAttribute reference = entity.AddReference(columnName, "LinkedFields", column.Column, path2CardAlias[CardView.tablePaths[column.TableAlias]], false, false, true, false, null, null, null, "Optional", "Optional", Processor.entitiesByTable[c.ReferenceTo].Name, VisibleIndex, "0", KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);
                            reference.AddLinkedAttribute(column.Name, "LinkedFields", "ID", SortModes.None, null, null, 0, null, null, null, null, null, VisibleIndex,AutoSearchIndex);

                            ReferenceRecord newRecord = new ReferenceRecord();
                            newRecord.path = path;
                            newRecord.reference = reference;
                            newRecord.referencedEntity = Processor.entitiesByTable[c.ReferenceTo];
                            newRecord.card = this;
                            path2ReferenceRecord.Add(path, newRecord);
                        }
                    }
                    else
                    {
                        if (column.Name.Length >= 2 && column.Name.ToUpper().Substring(column.Name.Length - 2, 2) == "ID")
                        {
                            log.Warn("Поле '" + fieldName + "' сущности '" + entity.Name + "' похоже на ссылку, но не ссылка");
                        }
                        // Without a table column entry, the attribute is typed String and has no
                        // caption.
                        if (columnEntry != null)
                        {
                            // A field named ID gets %ParentID% as its validate and default value
                            // and ServerOnly edit statuses, and any other field is Optional.
                            if (fieldName.ToUpper() != "ID")
                            {
                                entity.AddAttribute(fieldName, columnEntry.RepoDataType, fieldDisplayGroup, column.Column, path2CardAlias[CardView.tablePaths[column.TableAlias]], false, false, false, null, null, null, "Optional", "Optional", SortModes.None, columnEntry.Caption, null, column.Width, column.Formula, VisibleIndex, "0", KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);
                            }
                            else {
                                entity.AddAttribute(fieldName, columnEntry.RepoDataType, fieldDisplayGroup, column.Column, path2CardAlias[CardView.tablePaths[column.TableAlias]], false, false, false, null, "%ParentID%", "%ParentID%", "ServerOnly", "ServerOnly", SortModes.None, columnEntry.Caption, null, column.Width, column.Formula, VisibleIndex, "0", KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);
                            }
                        }
                        else {
                            if (fieldName.ToUpper() != "ID")
                            {
                                entity.AddAttribute(fieldName, DataTypes.String, fieldDisplayGroup, column.Column, path2CardAlias[CardView.tablePaths[column.TableAlias]], false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, null, column.Width, column.Formula, VisibleIndex, "0", KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);
                            }
                            else {
                                entity.AddAttribute(fieldName, DataTypes.String, fieldDisplayGroup, column.Column, path2CardAlias[CardView.tablePaths[column.TableAlias]], false, false, false, null, "%ParentID%","%ParentID%", "ServerOnly", "ServerOnly", SortModes.None, null, null, column.Width, column.Formula, VisibleIndex, "0", KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);
                            }
                        }
                    }
                }
                else {
                    String columnPath = CardView.tablePaths[column.TableAlias];
                    // Strips the reference prefix, so "DOCUMENT.AUTHORID-ID.PERSON" under
                    // "DOCUMENT.AUTHORID-ID." leaves "PERSON". That remainder is matched against
                    // the referenced entity's join paths.
                    columnPath = columnPath.Substring(rr.path.Length);
                    // When the reference belongs to an ancestor card, the name and field key are
                    // recorded on that card. Cards that copy from it later then see them.
                    if (!ReferenceEquals(rr.card, this)) {
                        if (rr.card.entityAttributes.Contains(fieldName.ToUpper()))
                        {
                            // On a clash in the owning card, a new name is built from the column
                            // rather than the view column name, and it is reserved in both cards.
                            fieldName = rr.card.BuildUniqueEntityFieldAlias(column.Column);
                            entityAttributes.Add(fieldName.ToUpper());
                        }
                        else {
                            rr.card.entityAttributes.Add(fieldName.ToUpper());
                        }
                        String fieldEntryKey = CardView.tablePaths[column.TableAlias] + "." + column.Column.ToUpper() + '$' + column.Formula;
                        rr.card.allFields.Add(fieldEntryKey);
                    }
                    // Without a matching attribute in the referenced entity, the linked attribute
                    // cannot be added, so the column is logged and skipped.
                    IAttribute attr = FindAttributeInEntity(rr.referencedEntity, columnPath, column.Column);
                    if (attr == null)
                    {
                        log.Error("Не удалось найти источник для прилинкованного атрибута '" + column.Column + "' представления '" + CardView.Name + "'");
                        continue;
                    }
                    rr.reference.AddLinkedAttribute(fieldName, fieldDisplayGroup, attr.Name, SortModes.None, columnEntry == null ? null : columnEntry.Caption, null, column.Width, column.Formula, null, null, null, null, column.VisibleIndex.ToString(), AutoSearchIndex);
                }
            }
        }

        /// <summary>
        /// Builds the entity without Parse, using the card's table columns and the columns of the
        /// table whose ID equals the view's ID. It returns silently for a card with no known
        /// parent, so the root gets no entity. A missing view is reported and the card is left out.
        /// </summary>
        public void AddToRepositoryByMetadata(RepositoryModule module)
        {
            if (added)
            {
                return;
            }
            added = true;
            // Добавляем родителя
            if (!Processor.cardsByID.ContainsKey(ParentID))
            {
                return;
            }
            Parent = Processor.cardsByID[ParentID];

            // Добавляем представление
			if (!Processor.viewsByID.ContainsKey(ViewTableID))
            {
                Processor.RegisterParsingError("Не найдено представление для карточки [{0}] ({1}). ViewID = {2}", Caption, Name, ViewTableID);
                return;
            }
            CardView = Processor.viewsByID[ViewTableID];

            // The parent is handled before this entity is added, so parent entities are added to
            // the module first.
            Parent.AddToRepositoryByMetadata(module);

            Entity entity;
            // Добавляем таблицу (способом с таблицами)
            if (TableID == Parent.TableID)
            {
                // The parent argument lists the common tables for this card's ID followed by the
                // parent entity, joined by "%". With common table T1 and parent DOCUMENT_7, it is
                // "T1%DOCUMENT_7" and the child list is "T1,DOCUMENT_7,DOCUMENT_15".
                List<String> parents = GetParents(Parent.EntityName);
                String parentNames = String.Join("%", parents);
                IEnumerable<String> uall = parents.Union(new[] { EntityName });
                String[] entityNames = uall.Except(new[] { "DOCUMENT" }).ToArray();
                String entityNamesString = string.Join(",", entityNames);
                entity = module.AddEntity(EntityName, false, null, null, CardView.Name, parentNames, entityNamesString, Caption, Name, false);
            }
            else {
                //Columns
                List<String> parents = GetParents(Parent.EntityName);
                String parentNames = String.Join("%", parents);
                IEnumerable<String> uall = parents.Union(new[] { EntityName });
                String[] entityNames = uall.Except(new[] { "DOCUMENT" }).ToArray();
                String entityNamesString = string.Join(",", entityNames);
                entity = module.AddEntity(EntityName, false, table.Name, null, CardView.Name, parentNames, entityNamesString, Caption, Name, false);
                // Every column of the table registered under the view's ID becomes a view
                // attribute, with indexes counting from 1.
                Table tab = Processor.tablesByID[CardView.ID];
                Int32 vindex = 0;
                foreach (Column column in tab.Columns)
                {
                    ViewAttribute prop = new ViewAttribute(entity, column.Name, column.RepoDataType, "ListItem", column.Name, CardView.Name,++vindex, 0, column.Caption);
                    entity.AddViewAttribute(prop);
                }
                // Отдельные поля
                foreach (Column column in table.Columns)
                {
                    if (column.PKey)
                    {
                        // Only a single-column primary key that is not also in the parent's key
                        // adds the pair DatabaseID and ID. ID is the key, defaults to %ParentID%
                        // and is ServerOnly.
                        if (table.PKeyColumns.Count == 1 && !Parent.table.PKeyColumns.Contains(column.UName))
                        {
                            entity.AddAttribute(name: "DatabaseID", datatype: column.RepoDataType, styleId: "Unused", column: column.Name, join: this.table.Name, isKey: false,usedInView:true, isParent: false, controlType: null, validate: null, defaultValue: null, GuestEditStatus: "Unused", AdminEditStatus: "Unused", sort: SortModes.None, caption: column.Caption, action: null, width: 0, formula: null, VisibleIndex: VisibleIndex, valueLength: column.Length.ToString(), KeyNumber: KeyNumber, ParentFieldName: ParentFieldName, listDataType: DataTypes.String, AutoSearchIndex: AutoSearchIndex);
                            entity.AddAttribute(name: "ID", datatype: column.RepoDataType, styleId: "Minimal", column: column.Name, join: table.Name, isKey: true, usedInView: false, isParent: false, controlType: null, validate: null, defaultValue: "%ParentID%", GuestEditStatus: "ServerOnly", AdminEditStatus: "ServerOnly", sort: SortModes.None, caption: column.Caption, action: null, width: 0, formula: null, VisibleIndex: VisibleIndex, valueLength: column.Length.ToString(), KeyNumber: KeyNumber, ParentFieldName: ParentFieldName, listDataType: DataTypes.String, AutoSearchIndex: AutoSearchIndex);
                        }
                    }
                    else {
                        entityAttributes.Add(column.UName);
                        // Non-key columns that point to a table with an entity become references,
                        // named as in AddToRepositoryByView.
                        if (column.ReferenceTo != null && Processor.entitiesByTable.ContainsKey(column.ReferenceTo))
                        {
                            String columnName = column.UName;
                            if (columnName.Length > 2 && columnName.LastIndexOf("ID") == columnName.Length - 2)
                            {
                                columnName = columnName.Substring(0, columnName.Length - 2);
                            }
                            else
                            {
                                columnName = columnName + "_REF";
                            }
                            columnName = BuildUniqueEntityFieldAlias(columnName);
                            entityAttributes.Add(columnName);
                            Entity entity1 = entity;
                            String name = columnName;
                            String displayGroup = "LinkedFields";
                            String column1 = column.Name;
                            String join = this.table.Name;
                            Boolean isKey = false;
                            Boolean usedInView = false;
                            Boolean isParent = true;
                            Boolean isLocable = false;
                            String controlType = null;
                            String validate = null;
                            String defaultValue = null;
                            String guestEditStatus = "Optional";
                            String adminEditStatus = "Optional";
                            String entityName = Processor.entitiesByTable[column.ReferenceTo].Name;
                            String visibleIndex = VisibleIndex;
                            Int32 valueLength = column.Length;
                            Int32 KeyNumber = 0;
                            String ParentFieldName = "";
                            DataTypes ListDataType = DataTypes.String;
                            String AutoSearchIndex = "-1";
                            ReferenceAttribute reference = entity1.AddReference(name, displayGroup, column1, join, isKey, usedInView, isParent, isLocable, controlType, validate, defaultValue, guestEditStatus, adminEditStatus, entityName, visibleIndex, valueLength.ToString(), KeyNumber, ParentFieldName, ListDataType, AutoSearchIndex);
                            IServerEntity refEntity = Processor.entitiesByTable[column.ReferenceTo];
                            // The linked attribute and the record path use the referenced entity's
                            // model key name in place of "ID".
                            reference.AddLinkedAttribute(column.Name, "LinkedFields", refEntity.SingleModelKey.Name, SortModes.None, null, null, 0, null, null, null, null, null, "-1","-1");

                            ReferenceRecord rr = new ReferenceRecord();
                            rr.path = this.table.Name + "." + column.UName + '-' + refEntity.SingleModelKey.Name + '.';
                            rr.reference = reference;
                            rr.referencedEntity = refEntity;
                            rr.card = this;
                            path2ReferenceRecord.Add(rr.path, rr);
                        }
                        else
                        {
                            if (column.UName.Length >= 2 && column.UName.Substring(column.UName.Length - 2, 2) == "ID") {
                                if (column.ReferenceTo != null)
                                {
                                    log.Warn("Поле '" + column.UName + "' сущности '" + entity.Name + "' является ссылкой, для которой нет сущности. Таблица: '" + column.ReferenceTo.Name + "'");
                                }
                                else {
                                    log.Warn("Поле '" + column.UName + "' сущности '" + entity.Name + "' таблицы '" + column.Owner.Name + "' похоже на ссылку, но не ссылка");
                                }
                            }
                            // Any other non-key column becomes a plain ListItem attribute joined
                            // on the card's table name.
                            entity.AddAttribute(column.Name, column.RepoDataType, "ListItem", column.Name, this.table.Name, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, column.Caption, null, 0, null, VisibleIndex, column.Length.ToString(), KeyNumber, ParentFieldName, DataTypes.String, AutoSearchIndex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lists the names of the common tables registered for this card's ID, then the given
        /// parent name. With no common tables, the list holds only the parent name.
        /// </summary>
        List<String> GetParents(String parentName)
		{
			List<String> result = new List<String>();
			if (Processor.commonTablesByObjectTypeID.ContainsKey(ID))
				foreach (Table t in Processor.commonTablesByObjectTypeID[ID])
					result.Add(t.Name);
			result.Add(parentName);
			return result;
		}
		/// <summary>
		/// Returns the first attribute whose column matches, ignoring case, and whose join path
		/// equals tablePath exactly. The paths it builds are upper case, so tablePath must be upper
		/// case too.
		/// </summary>
		static IAttribute FindAttributeInEntity(TalbeVia.Server.Repository.Interfaces.IServerEntity entity, String tablePath, String column)
		{
            foreach (IServerAttribute attr in entity.AllServerAttributes)
            {
                if (attr is IServerLinkedAttribute)
                {
                    IServerLinkedAttribute attrLinked = attr as IServerLinkedAttribute;
                    if (!(attrLinked.SourceAttribute is IServerLinkedAttribute) && attrLinked.SourceAttribute.Column.ToUpper() == column.ToUpper())
                    {
                        // Linked attributes are matched through their source reference's path,
                        // "-ID.", and the source attribute's join path.
                        String linkedPath = GetEntityJoinPath(attrLinked.SourceReference.Join) + '.' + attrLinked.SourceReference.Column.ToUpper() + "-ID." + GetEntityJoinPath(attrLinked.SourceAttribute.Join);
                        if (linkedPath == tablePath)
                        {
                            return attr;
                        }
                    }
                }
                else if (attr.Column.ToUpper() == column.ToUpper() && GetEntityJoinPath(attr.Join) == tablePath)
                {
                    return attr;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds the same path form as LoadEntityContent, recursing through each added join's
        /// source join.
        /// </summary>
        static String GetEntityJoinPath(IJoin join)
        {
            if (join is IAddedJoin)
            {
                IAddedJoin addedJoin = join as IAddedJoin;
                return GetEntityJoinPath(addedJoin.FromJoin) + "." + addedJoin.FromColumn.ToUpper() + "-" + addedJoin.ToColumn.ToUpper() + "." + join.Table.ToUpper();
            }
            else {
                return join.Table.ToUpper();
            }
        }
        /// <summary>
        /// Returns the record whose key is a prefix of the path, ignoring case, taking the first
        /// match in the dictionary's enumeration order. It returns null when none matches.
        /// </summary>
        ReferenceRecord FindReference4Path(String path)
		{
			foreach (String key in path2ReferenceRecord.Keys)
				if (path.StartsWith(key, StringComparison.OrdinalIgnoreCase))
					return path2ReferenceRecord[key];
			return null;
		}
		/// <summary>
		/// Unlike BuildUniqueAlias, this reserves the result. Names are compared in upper case
		/// while the suffix is added to the original text, so "Author" with AUTHOR taken gives
		/// "Author0".
		/// </summary>
		String BuildUniqueEntityFieldAlias(String name)
		{
			String result = name;
			Int32 i = 0;
			while (entityAttributes.Contains(result.ToUpper()))
			{
				result = name + i;
				i++;
			}
			entityAttributes.Add(result.ToUpper());
			return result;
		}
        /// <summary>
        /// Rejects columns whose table path is "LDERC" or starts with "LDERC.".
        /// </summary>
        internal Boolean CheckColumn(ViewColumn column)
        {
            String path = CardView.tablePaths[column.TableAlias];
            if (path == null)
                return false;
            return !path.StartsWith("LDERC" + '.') && path != "LDERC";
        }
	}
}
