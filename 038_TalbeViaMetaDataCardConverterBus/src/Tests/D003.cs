/*
 * Checks that every live metadata column exists as a column of its table in the dbo database
 * schema. Check walks LDCOLUMN, resolves each column's owning table through its TableID, and keeps
 * only columns whose table is not deleted, has type "T", and is itself present in dbo. A column
 * whose TableID matches no metadata table is reported as an error, because no table name is
 * available for the schema lookup. Each failure becomes an Error result that carries the column
 * ID, and Check returns the results in scan order.
 */
using System;
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
  /// <summary>
  /// 
  /// Check correspondence between metadata.LDCOLUMN and database schema.DBCOLUMN
  /// 
  /// </summary>
  public sealed class D003 : IMetadataTest
  {
    public const string ID = "D003";

    public const TestCategory Category = TestCategory.DatabaseBasic;

    string IMetadataTest.ID
    {
      get { return ID; }
    }

    TestCategory IMetadataTest.Category
    {
      get { return Category; }
    }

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
      var testResults = new List<TestResult>();

      // The DBColumn table is fetched once, outside the loop, and reused for every column lookup.
      var dbColumnDataTable = context.DatabaseSchema.DBColumn;
      foreach (var column in context.MetadataModel.LDCOLUMN)
      {
        // Skip deleted columns
        if (column.IsDeleted)
        {
          continue;
        }

        var table = context.MetadataModel.LDTABLE.FindByID(column.TableID);
        if (table == null)
        {
          var testResult = TestResult.AttributeTestResult(ID, Severity.Error, null, column.Name, null, null, "Для столбца отсутствует таблица в метаданных", string.Format("column.ID={0}, column.TableID={1}", column.ID, column.TableID));

          testResults.Add(testResult);
          // Continuing here is required, since the steps below read table.IsDeleted and
          // table.Name.
          continue;
        }

        // Skip deleted tables
        if (table.IsDeleted)
        {
          continue;
        }

        // Skip table if it is a view, or is absent in SQL schema
        if (table.Type != "T")
        {
          continue;
        }

        // A missing table is skipped instead of reported, so one missing table does not also
        // produce an error for each of its columns; D001 reports the table itself.
        var dbTableRow = context.DatabaseSchema.DBTable.FindBySchemaTableName("dbo", table.Name);
        if (dbTableRow == null)
        {
          continue;
        }

        // Lookup column in DBColumn table
        var dbColumnRow = dbColumnDataTable.FindBySchemaColumnNameTableName("dbo", column.Name, table.Name);
        if (dbColumnRow == null)
        {
          var testResult = TestResult.AttributeTestResult(ID, Severity.Error, table.Name, column.Name, null, null, "Столбец отсутствует в схеме базы данных", string.Format("column.ID={0}", column.ID));

          testResults.Add(testResult);
        }
      }

      return testResults;
    }
  }

}
