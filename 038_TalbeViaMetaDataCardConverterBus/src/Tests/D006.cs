/*
 * Reports object types whose tables repeat a non-key column or attribute name, ignoring case.
 * Check takes each live "T" table and each object type built on it. For that type it collects
 * names from its own table, its ancestors' tables (through CheckNamesForType) and its "S"
 * reference tables. All of these calls share one name dictionary and one visited-table list, which
 * are cleared after each type, so names are compared only within one type's hierarchy. Each repeat
 * becomes an Error result that points back to the first definition.
 */
using System.Collections.Generic;
using System.Linq;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    /// <summary>
    /// A metadata test that needs only the loaded metadata model, not a database schema or a
    /// repository.
    /// </summary>
    public sealed class D006 : IMetadataTest
    {
        public const string ID = "D006";
        public const TestCategory Category = TestCategory.DatabaseBasic;

        /// <summary>
        /// Records where a name was first seen. Each add sets either Column or Attribute, and
        /// ObjectTypeID holds the type ID that was passed in when the table was read.
        /// </summary>
        private struct AttributeEntry
        {
            public int ObjectTypeID;
            public MetadataModel.LD30AttributeRow Attribute;
            public MetadataModel.LDCOLUMNRow Column;
        }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 

        public D006()
        {
        }

        string IMetadataTest.ID
        {
            get { return ID; }
        }

        TestCategory IMetadataTest.Category
        {
            get { return TestCategory.DatabaseBasic; }
        }

        public bool RequireDatabaseSchema
        {
            get { return false; }
        }

        public bool RequireMetadata
        {
            get { return true; }
        }

        public bool RequireRepository
        {
            get { return false; }
        }

        /// <summary>
        /// Returns one result per duplicate name found; an empty list means every checked type has
        /// unique names.
        /// </summary>
        public IList<TestResult> Check(TestContext context)
        {
            var results = new List<TestResult>();
            var tables = new List<int>();
            var attributes = new Dictionary<string, AttributeEntry>();

            // Проверяем уникальность названий столбцов и атрибутов SET по всем объектам верхнего уровня
            // Результаты оформляем как на 2-м уровне - по объектам
            foreach (var table in context.MetadataModel.LDTABLE)
            {
                // Deleted tables ("+") and tables whose Type is not "T" are skipped, so only the
                // remaining tables decide which object types are checked.
                if (table.Deleted == "+") continue;
                if (table.Type != "T") continue;

                foreach (var type in context.MetadataModel.LDOBJECTTYPE)
                {
                    if (type.IsTableIDNull() || type.TableID != table.ID) continue;

                    // The type's own and ancestor tables are read before its sets, so when a set
                    // column repeats an inherited name, the set column is the one reported.
                    CheckNamesForType(type.ID, context.MetadataModel, results, attributes, tables);
                    foreach (var set in context.MetadataModel.LDADDOBJECTREFTABLES)
                    {
                        // Only "S" rows belonging directly to this type are added; sets of
                        // ancestor types are not visited here.
                        if (set.Type != "S" || set.ObjectTypeID != type.ID) continue;

                        CheckNamesForTable(set.TableID, type.ID, context.MetadataModel, results, attributes, tables);
                    }

                    // Clearing here makes each object type a separate scope; otherwise names from
                    // one type would be flagged again as duplicates in the next.
                    attributes.Clear();
                    tables.Clear();
                }
            }

            return results;
        }

        /// <summary>
        /// Registers each live non-key, non-replaced column and then each live attribute of one
        /// table under its upper-cased name, reporting a result whenever the name is already
        /// present. Because columns come first, an attribute named like a column of the same table
        /// is the one reported.
        /// </summary>
        private static void CheckNamesForTable(int tableID, int typeID, MetadataModel metadata, List<TestResult> results, 
            Dictionary<string, AttributeEntry> attributes, List<int> tables)
        {
            // A table already read for this type is skipped, e.g. when a parent type uses the
            // child's table; otherwise each of its names would collide with itself.
            if (tables.Contains(tableID)) return;
            tables.Add(tableID);

            var table = metadata.LDTABLE.FindByID(tableID);

            foreach (var column in metadata.LDCOLUMN)
            {
                if (column.Deleted == "+") continue;
                if (column.TableID != tableID) continue;
                if (column.PKey == "+") continue;
                
                // Пропускаем столбцы которые переопределили (удалили/создали столбцы временно)
                if (metadata.LD30ReplacedColumn.Any(x => x.ColumnID == column.ID)) continue;
                
                // Upper-invariant keys make "Name" and "NAME" the same name.
                var attr = column.Name.ToUpperInvariant();
                if (attributes.ContainsKey(attr))
                {
                    results.Add(TestResult.AttributeTestResult(ID, Severity.Error, table.Name, column.Name, null, null, 
                                        "Имя столбца не уникально", GetPreviousDefinitionDescription(attributes[attr], metadata, typeID)));
                }
                else
                {
                    // Only the first definition is stored; later repeats are reported against it
                    // and never replace it.
                    attributes.Add(attr, new AttributeEntry() { Column = column, ObjectTypeID = typeID });
                }
            }

            foreach (var a in metadata.LD30Attribute)
            {
                if (a.Deleted == "+") continue;
                if (a.TableID != tableID) continue;
                
                var attr = a.AttributeName.ToUpperInvariant();
                if (attributes.ContainsKey(attr))
                {
                    results.Add(TestResult.AttributeTestResult(ID, Severity.Error, table.Name, null, null, a.AttributeName, 
                                        "Имя атрибута не уникально", GetPreviousDefinitionDescription(attributes[attr], metadata, typeID)));
                }
                else
                {
                    attributes.Add(attr, new AttributeEntry() { Attribute = a, ObjectTypeID = typeID });
                }
            }
        }

        /// <summary>
        /// Builds a result's detail text from the stored first definition: its column or attribute
        /// name, its table's name (empty in the text when the table is not found), and both type
        /// IDs, the earlier one first. For example, type 5 and its parent 3 both defining NAME
        /// gives "types 5 and 3".
        /// </summary>
        private static string GetPreviousDefinitionDescription(AttributeEntry entry, MetadataModel metadata, int typeID)
        {
            var column = entry.Column;
            if (column != null)
            {
                var t = metadata.LDTABLE.FindByID(column.TableID);
                var tableName = t == null ? null : t.Name;
                return string.Format("Предыдущее объявление столбца `{0}` в таблице `{1}`, типы {2} и {3}",
                                     column.Name, tableName, entry.ObjectTypeID, typeID);
            }
            var attribute = entry.Attribute;
            if (attribute != null)
            {
                var t = metadata.LDTABLE.FindByID(attribute.TableID);
                var tableName = t == null ? null : t.Name;
                return string.Format("Предыдущее объявление атрибута `{0}` в таблице `{1}`, типы {2} и {3}",
                                     attribute.AttributeName, tableName, entry.ObjectTypeID, typeID);
            }
            // Reached only when the entry holds neither a column nor an attribute.
            return "Не определено предыдущее объявление";
        }

        /// <summary>
        /// Adds the names from a type's base table, then recurses to its parent, so the whole
        /// inheritance chain shares one dictionary.
        /// </summary>
        private static void CheckNamesForType(int typeID, MetadataModel metadata, List<TestResult> results,
            Dictionary<string, AttributeEntry> attributes, List<int> tables)
        {
            // Проверяем столбцы и атрибуты базовой таблицы объекта
            var type = metadata.LDOBJECTTYPE.FindByID(typeID);
            if (!type.IsTableIDNull())
            {
                CheckNamesForTable(type.TableID, typeID, metadata, results, attributes, tables);
            }

            // Если есть предок
            if (!type.IsParentIDNull())
            {
                // The parent's own ID is passed down, so names from ancestor tables are stored
                // under the ancestor's ID; recursion stops at a type whose ParentID is null.
                CheckNamesForType(type.ParentID, metadata, results, attributes, tables);
            }
        }
    }
}
