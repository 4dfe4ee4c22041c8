/*
 * Checks that the tables behind each document type form one foreign-key chain to the root table,
 * LDTABLE row 38. The tables come from the type's parent chain up to Constants.DocumentEntityID,
 * plus its additional reference tables. They are numbered, with the root at position 1, and
 * foreign keys between them become pairs of positions. From each pair's primary side the check
 * follows further pairs and reports an error when position 1 cannot be reached. A parent chain
 * that never reaches the document entity also gives an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.DatabaseSchema;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.MetadataModel;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    /// <summary>Таблицы типа документа и LDERC в одной цепочке наследования.</summary>
    public sealed class MA040 : IMetadataTest
    {
        public const string ID = "040";

        public const TestCategory Category = TestCategory.MetadataBasic;

        string IMetadataTest.ID { get { return ID; } }

        TestCategory IMetadataTest.Category { get { return Category; } }

        public bool RequireDatabaseSchema { get { return true; } }

        public bool RequireMetadata { get { return true; } }

        public bool RequireRepository { get { return false; } }



        public IList<TestResult> Check(TestContext context)
        {
            var list = new List<TestResult>();
            foreach (LDOBJECTTYPERow objectType in context.MetadataModel.LDOBJECTTYPE)
            {
                if (objectType.IsObjTpCategoryIDNull()) continue;
                if (objectType.ObjTpCategoryID != Constants.DocumentTypeCategory) continue; // документы
                var tables = new List<int>();
                LDOBJECTTYPERow current = objectType;
                // The walk ends normally with current on the document-entity row. It ends with
                // current null when a parent is missing or not found.
                while (current != null && current.ID != Constants.DocumentEntityID)
                {
                    // Collects table IDs without duplicates, ordered from the type up through its
                    // ancestors. The document entity's own table is not added.
                    if (!current.IsTableIDNull() && !tables.Contains(current.TableID))
                    {
                        tables.Add(current.TableID);
                    }
                    if (current.IsParentIDNull())
                    {
                        current = null;
                        break;
                    }
                    current = context.MetadataModel.LDOBJECTTYPE.FindByID(current.ParentID);
                }
                if (current == null)
                {
                    list.Add(TestResult.AttributeTestResult(
                        ID, Severity.Error, null, null, null, null,
                        "Нарушена ссылочная целостность между таблицами, участвующими в формировании реквизитов типа документа",
                        string.Format("Документ не унаследован от LDERC: objectType.ID={0}", objectType.ID)));
                    continue;
                }
                var addRefTables = from table in context.MetadataModel.LDADDOBJECTREFTABLES
                                   where table.ObjectTypeID == objectType.ID
                                   select table.TableID;
                foreach (int addRefTable in addRefTables)
                {
                    // Table 38 already takes position 1, so it is not listed again.
                    if (addRefTable == 38) continue;
                    if (!tables.Contains(addRefTable))
                    {
                        tables.Add(addRefTable);
                    }
                }
                LDTABLEDataTable ldTables = context.MetadataModel.LDTABLE;
                // Both lists are keyed by position: intNames holds the table name and intIds the
                // LDTABLE ID. For example, tables [120, 57] give 1→38, 2→120, 3→57.
                var intNames = new SortedList<int, string>();
                var intIds = new SortedList<int, int>();
                LDTABLERow root = ldTables.FindByID(38);
                if (root == null)
                {
                    list.Add(TestResult.AttributeTestResult(
                        ID, Severity.Error, "LDERC", null, null, null,
                        "Не найдена корневая таблица документов", "ID=" + 38));
                    // Leaves the loop over all object types, not just this one. The root lookup
                    // does not depend on the type, so it would fail for every type anyway.
                    break;
                }
                intNames.Add(1, root.Name);
                intIds.Add(1, 38);
                int index = 2;
                foreach (int tableId in tables)
                {
                    LDTABLERow table = ldTables.FindByID(tableId);
                    if (table == null)
                    {
                        list.Add(TestResult.AttributeTestResult(
                            ID, Severity.Error, null, null, null, null, "Не найдена таблица", "ID=" + tableId));
                        // A missing table gets no position, and index is not advanced, so
                        // positions stay consecutive.
                        continue;
                    }
                    intNames.Add(index, table.Name);
                    intIds.Add(index, tableId);
                    index++;
                }

                var relations = new List<KeyValuePair<int, int>>();
                // Each foreign key whose two table names match listed tables, ignoring case,
                // becomes a pair (referencing position, referenced position).
                foreach (ForeignKeyRow foreignKeyRow in context.DatabaseSchema.ForeignKey)
                {
                    foreach (KeyValuePair<int, string> secondaryName in intNames)
                    {
                        if (!_ci.Equals(foreignKeyRow.SecondaryTableName, secondaryName.Value)) continue;
                        foreach (KeyValuePair<int, string> primaryName in intNames)
                        {
                            if (!_ci.Equals(foreignKeyRow.PrimaryTableName, primaryName.Value)) continue;
                            relations.Add(new KeyValuePair<int, int>(secondaryName.Key, primaryName.Key));
                        }
                    }
                }

                foreach (KeyValuePair<int, int> relation in relations)
                {
                    // Ищем цепочку от таблицы документа до корневой таблицы LDERC
                    int lastPrimary = relation.Value;
                    // Follows the first outgoing relation from each primary until reaching
                    // position 1. Positions already visited are not followed again, so a cycle
                    // that does not reach 1 ends the walk with an error.
                    var visited = new HashSet<int> { lastPrimary };
                    while (lastPrimary != 1)
                    {
                        IEnumerable<int> foundParentTable =
                            relations.Where(pair => pair.Key == lastPrimary && !visited.Contains(pair.Value)).Select(pair => pair.Value);
                        if (foundParentTable.Any())
                        {
                            lastPrimary = foundParentTable.First();
                            visited.Add(lastPrimary);
                            continue;
                        }
                        // relation.Key is a position, so it is mapped back to its LDTABLE ID for
                        // this lookup.
                        LDTABLERow table = ldTables.FindByID(intIds[relation.Key]);
                        if (table == null)
                        {
                            list.Add(TestResult.AttributeTestResult(
                                ID, Severity.Error, null, null, null, null, "Не найдена таблица",
                                "ID=" + intIds[relation.Key]));
                            break;
                        }
                        // lastPrimary here is a position, not a table ID. For example, with pairs
                        // (2,3) and (3,2), the walk from 3 moves to 2, finds only the visited 3,
                        // and reports lastPrimary=2.
                        list.Add(TestResult.AttributeTestResult(
                            ID, Severity.Error, table.Name, null, null, null,
                            "Нарушена ссылочная целостность между таблицами, участвующими в формировании реквизитов типа документа",
                            string.Format("rootID={0}, lastPrimary={1}", intIds[relation.Key], lastPrimary)));
                        break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Foreign-key names in the schema and LDTABLE names are matched ordinally, ignoring case.
        /// </summary>
        private readonly StringComparer _ci = StringComparer.OrdinalIgnoreCase;
    }
}
