using System;
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
  /// <summary>
  /// 
  /// Check correspondence between metadata.View and database schema.View
  /// 
  /// For every View from metadata: it must be present in the database schema as a View
  /// 
  /// </summary>
  public sealed class D002 : IMetadataTest
  {
    public const string ID = "D002";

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

      // Views are matched only in the "dbo" schema, with the same "+" deleted marker as D001.
      foreach (var table in context.MetadataModel.LDTABLE)
      {
        // Skip deleted tables doesn't need to check it in SQL schema
        if (table.Deleted == "+")
        {
          continue;
        }

        // Skip tables -- they will be matched by other test
        if (table.Type != "V")
        {
          continue;
        }

        // Lookup view in DBView table
        var dbViewRow = context.DatabaseSchema.DBView.FindBySchemaViewName("dbo", table.Name);
        // A missing view gives an Error and the loop continues, so every missing view is reported
        // once.
        if (dbViewRow == null)
        {
          var testResult = TestResult.AttributeTestResult(ID, Severity.Error, table.Name, null, null, null, "Представление отсутствует в схеме базы данных", null);

          testResults.Add(testResult);
        }
      }

      return testResults;
    }

  }

}
