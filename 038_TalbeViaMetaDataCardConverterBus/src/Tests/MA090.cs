/*
 * Cross-checks database foreign keys against the metadata model for document tables. Check first
 * collects candidate tables: the main tables of qualifying object types, plus tables listed with
 * type "S" in LDADDOBJECTREFTABLES. For each foreign key whose secondary table is a candidate, it
 * checks three things. A non-deleted metadata column must exist for the key. The column's
 * referenced object type must point at the key's primary table. A LDTABLELINK/LDCOLUMNLINK entry
 * must lead to that same table. Each mismatch is added to the returned list as a warning or error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    /// <summary>
    /// Проверка соответствия между внешними ключами СУБД и полями "ссылка на объект" в таблицах документов.
    /// </summary>
    public sealed class MA090 : IMetadataTest
    {
        public const string ID = "090";
        public const TestCategory Category = TestCategory.MetadataBasic;

        const string Message = "Ссылка по полю таблицы в метаданных СУБД не согласуется с метаданными LD2";

        /// <summary>
        /// All table and column names from the schema and metadata are matched by ordinal
        /// comparison that ignores case.
        /// </summary>
        readonly StringComparer _ci = StringComparer.OrdinalIgnoreCase;

        string IMetadataTest.ID { get { return ID; } }
        TestCategory IMetadataTest.Category { get { return TestCategory.MetadataBasic; } }

        public bool RequireDatabaseSchema
        {
            get { return true; }
        }

        public bool RequireMetadata
        {
            get { return true; }
        }

        public bool RequireRepository
        {
            get { return false; }
        }

        public IList<TestResult> Check(TestContext context)
        {
            var result = new List<TestResult>();

            // These names are filtered only from the main-table set, so a table listed here is
            // still checked if it appears among the additional reference tables.
            var excludedTables = new[] { "LDERC", "LDLifeCycle", "LDDocState", "LDSTATEDOCUMENT" };

            var tables = context.MetadataModel.LDTABLE;

            // A type qualifies when it has a table, its ID is above 100, and either its parent ID
            // is 4 or its category is the document category. For example, a type with ID 100 is
            // never included. Only non-deleted tables of type "T" count.
            var mainTables =
                (from ty in context.MetadataModel.LDOBJECTTYPE
                 where !ty.IsTableIDNull() && (!ty.IsParentIDNull() && ty.ParentID == 4 || !ty.IsObjTpCategoryIDNull() && ty.ObjTpCategoryID == Constants.DocumentTypeCategory) && ty.ID > 100
                 join t in context.MetadataModel.LDTABLE on ty.TableID equals t.ID
                 where !t.IsDeleted && t.Type == "T" && !excludedTables.Contains(t.Name, _ci)
                 select t);

            // Union drops repeated rows, so a table found by both queries is checked once.
            var tablesCandidates = mainTables.Union(
                   from addt in context.MetadataModel.LDADDOBJECTREFTABLES
                   where !addt.IsTypeNull() && addt.Type == "S"
                   join t in tables on addt.TableID equals t.ID
                   where !t.IsDeleted && t.Type == "T"
                   select t);

            foreach (var table in tablesCandidates)
            {
                // The query is deferred, so all foreign keys are scanned again for every candidate
                // table.
                var foreignKeys = 
                    from k in context.DatabaseSchema.ForeignKey
                    where _ci.Equals(k.SecondaryTableName, table.Name)
                    select k;
                foreach (var foreignKey in foreignKeys)
                {
                    var columns = 
                        from col in context.MetadataModel.LDCOLUMN
                        where col.TableID == table.ID && !col.IsDeleted && _ci.Equals(col.Name, foreignKey.SecondaryColumnName)
                        select col;
                    // With no matching column the key gets a warning, and every further check for
                    // it is skipped, including the column link check.
                    if (!columns.Any())
                    {
                        result.Add(TestResult.AttributeTestResult(ID, Severity.Warning, table.Name, foreignKey.SecondaryColumnName, null, null, Message, detailedMessage: $"Внешний ключ есть, а по метаданным такого поля нет. table.ID={table.ID}"));
                        continue;
                    }

                    // Primary key columns skip the reference-type checks, but their key still
                    // reaches the column link check below.
                    foreach (var column in columns.Where(col => !col.IsPrimaryKey))
                    {
                        // Only the first object type whose main table has the key's primary table
                        // name is used, even if several types share that table.
                        var typesForMainTable =
                            from tp in context.MetadataModel.LDOBJECTTYPE
                            where !tp.IsTableIDNull()
                            join mainTable in tables on tp.TableID equals mainTable.ID
                            select new { tp, mainTable };
                        var objType =
                            (from a in typesForMainTable
                             where _ci.Equals(a.mainTable.Name, foreignKey.PrimaryTableName)
                             select a.tp).FirstOrDefault();
                        // An unset reference is fine when no type owns the primary table, and a
                        // warning otherwise. The continue only moves on to the next column; the
                        // column link check for the key still runs.
                        if (column.IsRefObjectTypeIDNull()) { 
                            if (objType != null)
                            {
                                result.Add(TestResult.AttributeTestResult(ID, Severity.Warning, table.Name, foreignKey.SecondaryColumnName, null, null, Message, detailedMessage: $"Ссылка в поле не задана, а первичная таблица ключа ({foreignKey.PrimaryTableName}) является главной для типа {objType.Name}. column.ID={column.ID}"));
                            }
                            continue;
                        }
                        
                        if (objType == null)
                        {
                            result.Add(TestResult.AttributeTestResult(ID, Severity.Warning, table.Name, foreignKey.SecondaryColumnName, null, null, Message, detailedMessage: $"Ссылка в поле задана, а первичная таблица ключа ({foreignKey.PrimaryTableName}) не является главной ни для одного типа. column.ID={column.ID}"));
                            continue;
                        }

                        // If the referenced type is missing, has no table, or its table is
                        // missing, refTableName stays null and an error is reported with an empty
                        // name.
                        var refType = context.MetadataModel.LDOBJECTTYPE.FindByID(column.RefObjectTypeID);
                        var table2 = refType == null || refType.IsTableIDNull() ? null : tables.FindByID(refType.TableID);
                        var refTableName = table2?.Name;
                        if (refTableName == null || !_ci.Equals(refTableName, foreignKey.PrimaryTableName))
                        {
                            result.Add(TestResult.AttributeTestResult(ID, Severity.Error, table.Name, foreignKey.SecondaryColumnName, null, null, Message, detailedMessage: $"По метаданным ссылка на таблицу `{refTableName}`, по ключу - на `{foreignKey.PrimaryTableName}`; column.ID={column.ID}"));
                        }
                    }
                    
                    var tableLinks =
                        from tlink in context.MetadataModel.LDTABLELINK
                        where tlink.FromTableID == table.ID
                        join clink in context.MetadataModel.LDCOLUMNLINK on tlink.ID equals clink.TableLinkID
                        join fcol in context.MetadataModel.LDCOLUMN on clink.FromColumnID equals fcol.ID
                        where _ci.Equals(fcol.Name, foreignKey.SecondaryColumnName)
                        select clink;
                    // Only the first column link found for this column name is compared.
                    var columnLink = tableLinks.FirstOrDefault();
                    if (columnLink == null)
                    {
                        result.Add(TestResult.AttributeTestResult(ID, Severity.Warning, table.Name, foreignKey.SecondaryColumnName, null, null, Message, detailedMessage: $"Для внешнего ключа не найдена ссылка в LDCOLUMNLINK. table.ID={table.ID}"));
                        continue;
                    }

                    var tableLink = context.MetadataModel.LDTABLELINK.FindByID(columnLink.TableLinkID);
                    var toTable = tableLink == null ? null : tables.FindByID(tableLink.ToTableID);
                    var toTableName = toTable?.Name;
                    // When the link or its target table is missing, toTableName is null, the
                    // comparison fails, and an error is reported.
                    if (!_ci.Equals(foreignKey.PrimaryTableName, toTableName))
                    {
                        result.Add(TestResult.AttributeTestResult(ID, Severity.Error, table.Name, foreignKey.SecondaryColumnName, null, null, Message, detailedMessage: $"Внешний ключ ссылается на таблицу `{foreignKey.PrimaryTableName}`, а ссылка в LDCOLUMNLINK - на `{toTableName}`. columnLink.FromColumnID={columnLink.FromColumnID}"));
                    }
                    
                }
            }
            // An empty list means every checked foreign key agrees with the metadata.
            return result;
        }
    }
}
