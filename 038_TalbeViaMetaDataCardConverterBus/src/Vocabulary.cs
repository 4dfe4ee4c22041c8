/*
 * Builds a vocabulary from a data record shaped like a VocabulariesQuery row and adds it to a
 * repository module as an entity. The constructor resolves the vocabulary's table through
 * Processor.tablesByID and maps ObjTpCategoryID to ObjectCategory. AddToRepository skips a table
 * that is already ambiguous or already has an entity. Otherwise it creates a VOCABULARY entity,
 * records it in Processor.entitiesByTable, adds every column except ID as an attribute and, for
 * non-system vocabularies, adds a child link on the VOCABULARIESLIST entity.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    using System;
    using System.Data;
    using System.Reflection;
    using TalbeVia.Common.Interfaces.Exceptions;
    using log4net;
    using TalbeVia.Repository;
    using TalbeVia.Server.Repository;
    using RepositoryModule = TalbeVia.Server.Repository.RepositoryModule;

    internal class Vocabulary
    {
        // ReSharper disable StringLiteralTypos
        private const string VisibleIndex = "-1";
        private const string AutoSearchIndex = "-1";
        private const bool IsLocable = false;
        private const int KeyNumber = 0;
        private const string ParentFieldName = "";
        // ReSharper restore StringLiteralTypos

        public string Name;
        public string Caption;
        public ObjectCategory Category;
        public decimal ID;
        public decimal TableID;
        public bool IsSystem;

        private readonly Table table;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// A static field initialised once, no later than the class's first use, so
        /// RGenRepositoryManager.InternalInstance must already hold a repository by then.
        /// </summary>
        private static readonly IEntity VocabulariesListEntity = RGenRepositoryManager.InternalInstance.Repository.GetEntity("VOCABULARIESLIST");

        public Vocabulary(IDataRecord reader)
        {
            // ReSharper disable StringLiteralTypos
            Name = reader.GetString(reader.GetOrdinal("Name"));
            Caption = reader.GetString(reader.GetOrdinal("DisplayLabel"));
            // Only the text + marks a system vocabulary; any other value reads as false.
            IsSystem = reader.GetString(reader.GetOrdinal("System")) == "+";
            ID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ID")));
            TableID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("TableID")));
            // The table must already be in Processor.tablesByID, or construction throws
            // LoggedException.
            if (!Processor.tablesByID.ContainsKey(TableID))
            {
                throw new LoggedException("Не найдена таблица ID = " + TableID + " для справочника '" + Name + "'", log);
            }
            table = Processor.tablesByID[TableID];

            // NULL gives ObjectCategory.None. A value the enum does not define is only logged, and
            // Category keeps its default value.
            if (reader.IsDBNull(reader.GetOrdinal("ObjTpCategoryID")))
            {
                Category = ObjectCategory.None;
            }
            else
            {
                decimal categoryID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ObjTpCategoryID")));
                if (!Enum.IsDefined(typeof(ObjectCategory), (int)categoryID))
                {
                    log.Error("Недопустимое значение ObjTpCategoryID = " + categoryID + " для справочника '" + Name + "'");
                }
                else
                {
                    Category = (ObjectCategory)Enum.Parse(typeof(ObjectCategory), categoryID.ToString());
                }
            }
            // ReSharper restore StringLiteralTypos
        }

        public void AddToRepository(RepositoryModule module)
        {
            // Tables that already map to several entities are skipped first.
            if (Processor.undefinedTables.Contains(table))
            {
                log.Info("Справочник '" + Name + "' уже есть в репозитории, и его таблице соответствуют несколько сущностей");
                return;
            }
            // The same table may have an entity already, from the repository or from an earlier
            // vocabulary; then nothing is added.
            if (Processor.entitiesByTable.ContainsKey(table))
            {
                log.Info("Справочник '" + Name + "' уже есть в репозитории - сущность'" + Processor.entitiesByTable[table].Name + "'");
                return;
            }

            if (IsSystem)
            {
                log.Warn("Добавляется системный справочник '" + Name + "'");
            }

            // The entity name is the upper-cased vocabulary name, e.g. Color gives COLOR, and its
            // parent is VOCABULARY.
            var entity = module.AddEntity(Name.ToUpper(), false, table.Name, null, null, "VOCABULARY", Name.ToUpper(), Caption, Category.ToString(), Name, false, false, 0, false);
            entity.RightConstraint = TalbeVia.Repository.Constraint.EmptyConstraint;
            // Registering the table here makes a later vocabulary on the same table stop at the
            // check above.
            Processor.entitiesByTable.Add(table, entity);

            foreach (var tableColumn in table.Columns)
            {
                // The ID column is recognised by its upper-case name and gets no attribute.
                if (tableColumn.UName == "ID")
                {
                    continue;
                }

                // Each remaining column becomes a ListItem attribute with Unused options, visible
                // and auto-search index -1, and its length as text.
                entity.AddAttribute(tableColumn.Name, tableColumn.RepoDataType, "ListItem", tableColumn.Name, null,
                                    false, false, false, null, null, null, "Unused", "Unused", 0, tableColumn.Caption, null, 0, null,
                                    VisibleIndex, tableColumn.Length.ToString(), 0, "", 0, AutoSearchIndex);
            }

            // Non-system vocabularies get a child on VOCABULARIESLIST in group GRKVOC, named by
            // appending S: Color gives ColorS, pointing to COLOR.
            if (!IsSystem)
            {
                ((TalbeVia.Server.Repository.Entity)VocabulariesListEntity).AddOne2ManyChild(Name + "S", "GRKVOC", Name.ToUpper(), null, null, true);
            }
        }
    }
}
