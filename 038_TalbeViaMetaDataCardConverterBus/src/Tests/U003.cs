/*
 * Finds LDCOLUMN rows that share an ID but differ either in name, ignoring case, or in TableID.
 * Each row is compared with every later row, and the earlier row of a conflict is reported, with
 * its table name looked up in LDTABLE.
 */
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.MetadataModel;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
	public sealed class U003 : IMetadataTest
	{
		public const string ID = "U003";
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
			LDCOLUMNDataTable columns = context.MetadataModel.LDCOLUMN;
			for (int index1 = 0; index1 < columns.Count; index1++)
			{
				bool foundDuplicate = false;
				LDCOLUMNRow column1 = columns[index1];
				for (int index2 = index1+1; index2 < columns.Count ; index2++)
				{					
					LDCOLUMNRow column2 = columns[index2];
					if (column1.ID == column2.ID)
					{
						// Either difference is enough. Two rows with ID 9 named "Code" and "CODE"
						// but with TableID 1 and 2 are a conflict, even though their names match
						// when case is ignored.
						if (!column1.Name.Equals(column2.Name, System.StringComparison.OrdinalIgnoreCase) || column1.TableID != column2.TableID)
						{
							foundDuplicate = true;
							break;
						}
					}
				}
				// The table name comes from column1's TableID, and the finding carries a null
				// table name if LDTABLE has no such row. As in the loop above, only rows that have
				// a later conflicting row are reported.
				if (foundDuplicate)
				{
					LDTABLERow table2 = context.MetadataModel.LDTABLE.FindByID(column1.TableID);
					result.Add(TestResult.AttributeTestResult(ID, Severity.Error, table2 == null ? null : table2.Name, column1.Name, null, null, "Различные имена или таблицы у колонок с одинаковым ID=" + column1.ID, null));
				}
			}

			return result;
		}
	}
}
