/*
 * Finds LDTABLE rows that share an ID but differ in name, ignoring case, by comparing each row
 * with every later row.
 */
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.MetadataModel;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
	public sealed class U002 : IMetadataTest
	{
		public const string ID = "U002";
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

		public IList<TestResult> Check(TestContext context)
		{
			var result = new List<TestResult>();
			LDTABLEDataTable table = context.MetadataModel.LDTABLE;
			for (int index1 = 0; index1 < table.Count; index1++)
			{
				// The flag is reset for each outer row, and the inner loop stops at the first
				// later row with the same ID and a different name.
				bool foundDuplicate = false;
				LDTABLERow table1 = table[index1];
				for (int index2 = index1 + 1; index2 < table.Count; index2++)
				{
					LDTABLERow table2 = table[index2];
					if (table1.ID == table2.ID)
					{
						if (!table1.Name.Equals(table2.Name, System.StringComparison.OrdinalIgnoreCase))
						{
							foundDuplicate = true;
							break;
						}
					}
				}
				// Only the earlier row of a conflicting pair is reported, at most once per row.
				// Rows "A", "B" and "a" with ID 5 yield findings for "A" and "B" but not for "a".
				// Names that differ only in case never count as a conflict.
				if (foundDuplicate)
				{
					result.Add(TestResult.AttributeTestResult(ID, Severity.Error, table1.Name, null, null, null, "Различные имена у таблиц в LDTable с одинаковым ID=" + table1.ID,
						null));
				}
			}

			return result;
		}
	}
}
