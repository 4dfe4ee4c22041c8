/*
 * Checks each non-deleted metadata column that belongs to a live table of type "T" against the
 * database schema. It reports an error when the column's table is missing from the metadata, when
 * no matching dbo column exists, when the data type ID has no mapping, or when the mapped type
 * name differs from the database type name. All findings go into one list, and the column loop
 * carries on after each one.
 */
using System.Collections.Generic;
using System.Linq;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.Repository;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
	public sealed class MA120 : IMetadataTest
	{
		public const string ID = "120";
		public const TestCategory Category = TestCategory.MetadataBasic;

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
			foreach (var column in context.MetadataModel.LDCOLUMN)
			{
				if (column.IsDeleted)
					continue;
				// A column whose TableID has no LDTABLE row is reported with a null table name,
				// because no table name is available.
				var table = context.MetadataModel.LDTABLE.FindByID(column.TableID);

				if (table == null)
				{
					result.Add(TestResult.AttributeTestResult(ID, Severity.Error, null, column.Name, null,
						null, "Таблица не найдена", "column.ID=" + column.ID + ", TableID=" + column.TableID));
					continue;
				}

				// Deleted tables, and tables whose Type is anything other than exactly "T", are
				// skipped silently, so their columns are never compared.
				if (table.IsDeleted || table.Type != "T")
					continue;

				// Table and column names are matched ignoring case through _ci, but the schema
				// must equal "dbo" exactly.
				var dbCols = context.DatabaseSchema.DBColumn.Where(col =>
					_ci.Equals(col.TableName, table.Name) && _ci.Equals(col.ColumnName, column.Name) && col.Schema == "dbo")
					.ToList();

				if (dbCols.Count == 0)
				{
					result.Add(TestResult.AttributeTestResult(ID, Severity.Error, table.Name, column.Name, null,
						null, "Столбец не найден в базе данных", "column.ID=" + column.ID + ", TableID=" + column.TableID));
					continue;
				}

				// The list cannot be empty here; when several rows match, only the first one is
				// compared.
				var dbColumn = dbCols.FirstOrDefault();
				var dataType = TypeByID(column.DataTypeID);
				if (dataType == DataTypes.Unknown)
				{
					result.Add(TestResult.AttributeTestResult(ID, Severity.Error, table.Name, column.Name, null, null,
						"Столбец с неопознанным типом данных", "column.DataTypeID=" + column.DataTypeID + ", dbColumn.DataTypeName=" + dbColumn.DataTypeName + ", column.ID=" + column.ID));
					continue;
				}

				// A metadata String column stored under the database type name DateTime counts as
				// compatible and skips the final comparison.
				if (dbColumn.DataTypeName == DataTypes.DateTime.ToString() &&
					dataType == DataTypes.String)
					continue;

				// Compares the enum name with the database type name ordinally and
				// case-sensitively; for example, DataTypeID 7 maps to Long, which passes only if
				// DataTypeName is exactly "Long".
				if (dataType.ToString() != dbColumn.DataTypeName)
					result.Add(TestResult.AttributeTestResult(ID, Severity.Error, table.Name, column.Name, null, null,
						"Тип столбца по метаданным несовместим с типом в базе данных", "column.DataTypeID=" + column.DataTypeID + ", dbColumn.DataTypeName=" + dbColumn.DataTypeName + ", column.ID=" + column.ID));
			}
			return result;
		}

		/// <summary>
		/// Several IDs share a result: 2 and 5 give String, and 3, 4 and 8 give Date. Any ID not
		/// listed, such as 6, yields Unknown, which Check reports as an unrecognised type.
		/// </summary>
		private static DataTypes TypeByID(int ldTypeID)
		{
			switch (ldTypeID)
			{
				case 1:
					return DataTypes.Integer;
				case 2:
					return DataTypes.String;
				case 3:
					return DataTypes.Date;
				case 4:
					return DataTypes.Date;
				case 5:
					return DataTypes.String;
				case 7:
					return DataTypes.Long;
				case 8:
					return DataTypes.Date;
				default:
					return DataTypes.Unknown;
			}
		}

		/// <summary>
		/// Case-insensitive ordinal comparer, used only for the name matching in Check.
		/// </summary>
		private readonly System.StringComparer _ci = System.StringComparer.OrdinalIgnoreCase;
	}
}
