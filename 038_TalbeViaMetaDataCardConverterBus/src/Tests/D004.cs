/*
 * Warns about dbo foreign keys whose secondary table is active in the metadata while the primary
 * table it refers to is not. For each key in the schema's ForeignKey table, Check asks
 * IsActiveTable about both ends. IsActiveTable does a linear, case-insensitive name scan over
 * LDTABLE. A table that is missing from the metadata counts as inactive, so a key that points to
 * an unknown primary table is reported as well. Each result is keyed by the primary table name.
 */
using System;
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
  /// <summary>
  /// 
  /// Check correspondence between database schema.ForeignKey and metadata.Table
  /// 
  /// For every foreign key from the database schema: if its secondary table is active in metadata, its primary table must be active too
  /// 
  /// </summary>
  public sealed class D004 : IMetadataTest
  {
    public const string ID = "D004";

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

      foreach (var foreignKey in context.DatabaseSchema.ForeignKey)
      {
        // Because of short-circuiting, the primary table is looked up only when the secondary
        // table is active. For example, with secondary "Orders" (Deleted "-") and primary
        // "Customers" (Deleted "+"), this produces a warning.
        if (IsActiveTable(foreignKey.SecondaryTableName, context.MetadataModel) && ! IsActiveTable(foreignKey.PrimaryTableName, context.MetadataModel))
        {
          var testResult = TestResult.AttributeTestResult(ID, Severity.Warning, foreignKey.PrimaryTableName, null, null, null, "Первичная таблица внешнего ключа неактивна", string.Format("Ключ `{0}`, первичная таблица `{1}` неактивна, вторичная `{2}` активна", foreignKey.ForeignKeyName, foreignKey.PrimaryTableName, foreignKey.SecondaryTableName));

          testResults.Add(testResult);
        }
      }

      return testResults;
    }

    /// <summary>
    /// A table is active only when a row with the same name, ignoring case, has Deleted exactly
    /// "-". Any other value, such as "+", leaves the scan running.
    /// </summary>
    private static bool IsActiveTable(string name, MetadataModel metadata)
    {
      foreach(var table in metadata.LDTABLE)
      {
        if (table.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && table.Deleted == "-")
        {
          return true;
        }
      }

      // This is reached when no row matches, including when LDTABLE is empty.
      return false;
    }
  }

}
