using System;
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
  /// <summary>
  /// 
  /// Check correspondence between metadata.Table and database schema.Table
  /// 
  /// For every table from metadata: it must be present in the database schema as a table
  /// 
  /// </summary>
  public sealed class D001 : IMetadataTest
  {
    public const string ID = "D001";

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

      // Tables are matched only in the "dbo" schema, so a table living under another schema is
      // reported as missing.
      foreach (var table in context.MetadataModel.LDTABLE)
      {
        // Skip deleted tables doesn't need to check it in SQL schema
        if (table.Deleted == "+")
        {
          continue;
        }

        // Skip views -- they will be matched by other test
        if (table.Type != "T")
        {
          continue;
        }

        // Lookup table in DBTable table
        var dbTableRow = context.DatabaseSchema.DBTable.FindBySchemaTableName("dbo", table.Name);
        // Missing tables give an Error; an empty LDTABLE gives an empty list.
        if (dbTableRow == null)
        {
          var testResult = TestResult.AttributeTestResult(ID, Severity.Error, table.Name, null, null, null, "Таблица отсутствует в схеме базы данных", null);

          testResults.Add(testResult);
        }
      }

      return testResults;
    }

  }

}
