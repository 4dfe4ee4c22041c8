/*
 * Looks for reference columns whose target type is not recorded in the metadata. For each object
 * type that has a table, it takes that table's non-deleted, non-key columns with no referenced
 * object type set. It then looks in the database schema for foreign keys from those columns, in
 * schema dbo, to tables that belong to some object type. Each such match gives a warning; an
 * object type whose table is missing from LDTABLE gives an error instead.
 */
using System.Linq;

using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.DatabaseSchema;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.MetadataModel;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    /// <summary>Все ссылочные поля определены в LDCOLUMN.</summary>
    public sealed class MA010 : IMetadataTest
    {
        /// <summary>
        /// Code written into every TestResult this check produces.
        /// </summary>
        public const string ID = "010";

        public const TestCategory Category = TestCategory.MetadataBasic;

        string IMetadataTest.ID { get { return ID; } }

        TestCategory IMetadataTest.Category { get { return Category; } }

        /// <summary>
        /// Needs the database schema for foreign keys and the metadata model for types and columns,
        /// but no repository.
        /// </summary>
        public bool RequireDatabaseSchema { get { return true; } }

        public bool RequireMetadata { get { return true; } }

        public bool RequireRepository { get { return false; } }



        public System.Collections.Generic.IList<TestResult> Check(TestContext context)
        {
            var list = new System.Collections.Generic.List<TestResult>();
            foreach (LDOBJECTTYPERow objectType in context.MetadataModel.LDOBJECTTYPE)
            {
                // Types without a table have no columns to check.
                if (objectType.IsTableIDNull()) continue;
                var table = context.MetadataModel.LDTABLE.FindByID(objectType.TableID);
                if (table == null)
                {
                    list.Add(TestResult.AttributeTestResult(
                        ID, Severity.Error, null, null, null, null,
                        "Таблица для типа не найдена",
                        string.Format("objectType.ID={0}, objectType.TableID={1}", objectType.ID,
                                      objectType.TableID)));
                    // Without the table row, neither its ID nor its name is available to match
                    // columns or keys.
                    continue;
                }
                // Columns that already carry a referenced object type are considered defined, and
                // primary keys are excluded, so only unlabelled candidates remain.
                var columns = context.MetadataModel.LDCOLUMN.Where(
                    column => (!column.IsDeleted) && (column.TableID == table.ID) &&
                              (!column.IsPrimaryKey) && (column.IsRefObjectTypeIDNull()));
                foreach (LDCOLUMNRow column in columns)
                {
                    string columnName = column.Name;
                    // Keys where this column is the referencing (secondary) side. Names are
                    // compared with ==, so the match is case-sensitive.
                    var keys = context.DatabaseSchema.ForeignKey.Where(
                        key => (key.SecondaryColumnName == columnName) && (key.SecondaryTableName == table.Name) &&
                               (key.SecondarySchema == "dbo"));
                    // Maps each referenced table name to its LDTABLE ID. Several keys or
                    // same-named tables yield several IDs, and each one is checked.
                    var directTables = keys.Join(
                        context.MetadataModel.LDTABLE, key => key.PrimaryTableName, ldtable => ldtable.Name,
                        (key, ldtable) => ldtable.ID);
                    foreach (int directTable in directTables)
                    {
                        foreach (LDOBJECTTYPERow refObjectType in context.MetadataModel.LDOBJECTTYPE)
                        {
                            if ((!refObjectType.IsTableIDNull()) && (refObjectType.TableID == directTable))
                            {
                                list.Add(TestResult.AttributeTestResult(
                                    ID, Severity.Warning, table.Name, columnName, null, null,
                                    "Для ссылочного поля не определён тип ссылаемого объекта",
                                    string.Format("column.ID={0}, refObjectType.ID={1}", column.ID,
                                                  refObjectType.ID)));
                                // Stops at the first object type stored in that table, so there is
                                // at most one warning per referenced table ID.
                                break;
                            }
                        }
                    }
                }
            }
            return list;
        }
    }
}
