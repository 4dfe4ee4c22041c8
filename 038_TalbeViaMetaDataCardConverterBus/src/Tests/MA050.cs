/*
 * Checks that reference columns in the metadata of document object types agree with the database's
 * foreign keys. For each qualifying object type, Check gathers the tables it spans by walking up
 * its parent chain, then adds its extra reference tables. It then inspects every live reference
 * column in those tables. A result is reported when a column's referenced type is missing, or when
 * a foreign key on that column targets a table other than the one the referenced type maps to.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.MetadataModel;

// ReSharper disable once CheckNamespace
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    public sealed class MA050 : IMetadataTest
    {
        /// <summary>
        /// Stamped on every result this test produces.
        /// </summary>
        public const string ID = "050";
        public const TestCategory Category = TestCategory.MetadataBasic;

        /// <summary>
        /// The explicit interface members return the public constants, so both routes give the same
        /// values.
        /// </summary>
        string IMetadataTest.ID
        {
            get
            {
                return ID;
            }
        }

        TestCategory IMetadataTest.Category
        {
            get
            {
                return Category;
            }
        }

        /// <summary>
        /// True because Check reads context.DatabaseSchema.ForeignKey; the repository is never
        /// touched, hence RequireRepository is false.
        /// </summary>
        public bool RequireDatabaseSchema
        {
            get
            {
                return true;
            }
        }

        public bool RequireMetadata
        {
            get
            {
                return true;
            }
        }

        public bool RequireRepository
        {
            get
            {
                return false;
            }
        }

        public IList<TestResult> Check(TestContext context)
        {
            var result = new List<TestResult>();
            foreach (LDOBJECTTYPERow objectType in context.MetadataModel.LDOBJECTTYPE)
            {
                // Only types in the document-type category are checked, and the DocumentEntityID
                // type itself is skipped.
                if (!objectType.IsObjTpCategoryIDNull() && objectType.ObjTpCategoryID == Constants.DocumentTypeCategory && objectType.ID != Constants.DocumentEntityID)
                {
                    List<int> tableIdReferenceList = new List<int>();
                    // The walk ends when a parent lookup finds nothing, when it reaches the
                    // DocumentEntityID type, or at the break below. The starting type's own table
                    // is collected first.
                    for (LDOBJECTTYPERow objectTypeTable = objectType; objectTypeTable != null && objectTypeTable.ID != Constants.DocumentEntityID; objectTypeTable = context.MetadataModel.LDOBJECTTYPE.FindByID(objectTypeTable.ParentID))
                    {
                        // Duplicate table IDs and table ID 38 are not added, so each table's
                        // columns are joined only once.
                        if (!objectTypeTable.IsTableIDNull() && !tableIdReferenceList.Contains(objectTypeTable.TableID) && objectTypeTable.TableID != 38)
                        {
                            tableIdReferenceList.Add(objectTypeTable.TableID);
                        }
                        // The break has to come before the loop's update step, which reads
                        // ParentID on this row.
                        if (objectTypeTable.IsParentIDNull())
                        {
                            break;
                        }
                    }

                    IEnumerable<int> additionalTablesIdReferenceList = from table in context.MetadataModel.LDADDOBJECTREFTABLES
                                                                       where table.ObjectTypeID == objectType.ID
                                                                       select table.TableID;
                    foreach (int additionalTableIdReference in additionalTablesIdReferenceList)
                    {
                        if (!tableIdReferenceList.Contains(additionalTableIdReference))
                        {
                            tableIdReferenceList.Add(additionalTableIdReference);
                        }
                    }

                    // This joins every column of the collected tables and keeps only the ones that
                    // are not deleted and have a referenced object type.
                    IEnumerable<LDCOLUMNRow> refColumnsList = from a in (from tableID in tableIdReferenceList
                                                                         join refColumn in context.MetadataModel.LDCOLUMN on tableID equals refColumn.TableID
                                                                         select new
                                                                         {
                                                                             tableID = tableID,
                                                                             refColumn = refColumn
                                                                         })
                                                              where !a.refColumn.IsRefObjectTypeIDNull() && !a.refColumn.IsDeleted
                                                              select a.refColumn;

                    foreach (LDCOLUMNRow refColumn in refColumnsList)
                    {
                        // If the table is not found, tableName is null, and it will then match no
                        // foreign key that has a non-null table name.
                        string tableName = context.MetadataModel.LDTABLE.FindByID(refColumn.TableID)?.Name;
                        string columnName = refColumn.Name;
                        LDOBJECTTYPERow refObjectType = context.MetadataModel.LDOBJECTTYPE.FindByID(refColumn.RefObjectTypeID);
                        if (refObjectType == null)
                        {
                            result.Add(TestResult.AttributeTestResult(ID, Severity.Error, tableName, columnName, null, null, "Не найден тип для ссылочного поля", $"objectType.ID={objectType.ID}, refColumn.ID={refColumn.ID}, refColumn.RefObjectTypeID={refColumn.RefObjectTypeID}"));
                        }
                        else if (!refObjectType.IsTableIDNull())
                        {
                            string referencedTableName = context.MetadataModel.LDTABLE.FindByID(refObjectType.TableID)?.Name;
                            foreach (Schemas.DatabaseSchema.ForeignKeyRow row in context.DatabaseSchema.ForeignKey)
                            {
                                // Example: Orders.ClientID references a type mapped to Clients. A
                                // foreign key Orders.ClientID→Persons adds an error, while
                                // →Clients adds nothing. A column with no foreign key is never
                                // reported, and each mismatching key adds its own result.
                                if (_ci.Equals(row.SecondaryTableName, tableName) && _ci.Equals(row.SecondaryColumnName, columnName) && !_ci.Equals(row.PrimaryTableName, referencedTableName))
                                {
                                    result.Add(TestResult.AttributeTestResult(ID, Severity.Error, tableName, columnName, null, null, "Связи между типами объектов не соответствуют связям между таблицами", $"objectType.ID={objectType.ID}, refColumn.ID={refColumn.ID}, LDPrimaryTableName={referencedTableName}, BDPrimaryTableName={row.PrimaryTableName}"));
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Makes table and column name matching ordinal and case-insensitive.
        /// </summary>
        private readonly StringComparer _ci = StringComparer.OrdinalIgnoreCase;
    }
}
