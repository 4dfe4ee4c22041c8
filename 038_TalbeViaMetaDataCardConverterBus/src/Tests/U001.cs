/*
 * Reports an error for each metadata table that is not deleted, has Type exactly "T", and has no
 * table of the same name in the "dbo" schema of the database schema model. All other tables are
 * ignored.
 */
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
	public sealed class U001 : IMetadataTest
	{
		public const string ID = "U001";
		public const TestCategory Category = TestCategory.MetadataUpdate;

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
			var result = new List<TestResult>();

			foreach (var table in context.MetadataModel.LDTABLE)
			{
				if (!table.IsDeleted && table.Type == "T")
				{
					// The lookup passes the fixed schema "dbo", so a table with the same name
					// under another schema does not count as found.
					if (context.DatabaseSchema.DBTable.FindBySchemaTableName("dbo", table.Name) == null)
					{
						result.Add(TestResult.AttributeTestResult(ID, Severity.Error, table.Name, null, null, null,
							"Таблица не найдена", null));
					}
				}
			}

			return result;
		}
	}
}
