/*
 * Loads Oracle schema metadata and a set of metadata tables into this typed dataset, and writes
 * the tables' changes back inside one transaction. Fill first reads the schema catalog into a
 * DatabaseSchema: tables, then views, columns, foreign keys, routines and parameters. It then
 * reloads the dataset through table adapters that share one connection and transaction. Which
 * optional tables get loaded depends on that catalog. Save stages inserts and updates parent-first
 * and deletes child-first. Export, Import and Synchronize move the same tables to and from other
 * model instances.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Devart.Data.Oracle;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.Oracle.OracleMetaDataModelTableAdapters;
using log4net;
using Repository30 = TalbeVia.Repository.DataTypes;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.Oracle
{
	/// <summary>
	/// The class is itself the typed dataset, so its tables (LDOPTION, LDTABLE and the rest) are
	/// its own state; TDataSet is used only as the source type in Synchronize.
	/// </summary>
	public sealed class LowLevelMetaModel<TDataSet>: OracleMetaDataModel, ILowLevelMetaModel<TDataSet> where TDataSet: OracleMetaDataModel
	{
		/// <summary>
		/// The schema column is the literal 'DBO' rather than a real owner, so every table row gets
		/// the same schema value; only tables owned by the connected user are listed.
		/// </summary>
		private const string TablesQuery = "select 'DBO'  TABLE_SCHEMA, TABLE_NAME from USER_TABLES";
		private const string ViewsQuery = "SELECT 'DBO' \"TABLE_SCHEMA\", \"VIEW_NAME\", \"TEXT\" FROM USER_VIEWS";
		/// <summary>
		/// NVL2 splits DATA_LENGTH by DATA_SCALE: for a column with null scale, such as
		/// VARCHAR2(50), it yields CHARACTER_MAXIMUM_LENGTH 50 and NUMERIC_PRECISION null; with any
		/// scale the length lands in NUMERIC_PRECISION instead. ORDINAL_POSITION is the column's
		/// position in the primary-key constraint and stays null for non-key columns.
		/// </summary>
		private const string ColumnsQuery = @"
select c.COLUMN_NAME, c.DATA_TYPE, NVL2(c.DATA_SCALE, null,c.DATA_LENGTH) CHARACTER_MAXIMUM_LENGTH, NVL2(c.DATA_SCALE, c.DATA_LENGTH, null) NUMERIC_PRECISION, k.POSITION ORDINAL_POSITION
  from user_tab_columns c
    left join (
      user_cons_columns k join user_constraints t
        on k.TABLE_NAME=t.TABLE_NAME and k.CONSTRAINT_NAME=t.CONSTRAINT_NAME and t.CONSTRAINT_TYPE='P')
    on c.TABLE_NAME=k.TABLE_NAME and c.COLUMN_NAME=k.COLUMN_NAME
  where c.TABLE_NAME=:TABLENAME";
		/// <summary>
		/// Pairs each referencing column (cc) with the referenced column (rc) of the constraint it
		/// points to, matched by position, so a two-column key yields two rows sharing one
		/// constraint name.
		/// </summary>
		private const string ForeignKeysQuery = @"
select c.constraint_name, cc.OWNER, cc.TABLE_NAME, cc.COLUMN_NAME, rc.OWNER, rc.TABLE_NAME, rc.COLUMN_NAME 
     from user_constraints c,
     user_cons_columns cc,
     user_cons_columns rc
    where c.constraint_type='R'
    and c.constraint_name = cc.constraint_name
    and c.r_constraint_name = rc.constraint_name
    and cc.position = rc.position
";
		/// <summary>
		/// OBJECT_NAME is selected twice, so the third column read as a definition is just the
		/// routine name again.
		/// </summary>
		private const string RoutinesQuery = @"select 'dbo', OBJECT_NAME, OBJECT_NAME from USER_PROCEDURES where OBJECT_TYPE IN ('PROCEDURE', 'FUNCTION')";
		/// <summary>
		/// Only standalone procedures and functions are read, because arguments that belong to
		/// packages are excluded by PACKAGE_NAME is null.
		/// </summary>
		private const string ParametersQuery = @"
select 'dbo', a.OBJECT_NAME, a.ARGUMENT_NAME, a.POSITION, a.IN_OUT, a.DATA_TYPE
    from USER_ARGUMENTS a, USER_PROCEDURES p where a.OBJECT_NAME=p.OBJECT_NAME
    and p.OBJECT_TYPE in ('PROCEDURE','FUNCTION') and a.PACKAGE_NAME is null";

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Shared empty result returned by GetChanges when a table has no rows in the requested
		/// state, so adapters receive an empty array rather than null.
		/// </summary>
		private static readonly DataRow[] noChanges = new DataRow[0];

		/// <summary>
		/// Read once per process from the CommandTimeout app setting, falling back to 3600; it is
		/// applied to every schema query as the ADO.NET timeout in seconds.
		/// </summary>
		private static readonly int commandTimeout = AppSettingsHelper.GetAppSettingsInt("CommandTimeout", 3600);

		/// <summary>
		/// The schema must be filled before LoadMetadata, because LoadMetadata decides which
		/// optional tables to read by looking them up in dbSchema.
		/// </summary>
		public void Fill(DatabaseSchema dbSchema)
		{
			FillSchema(dbSchema);
			LoadMetadata(dbSchema);
		}

		/// <summary>
		/// Skips reading the catalog, so dbSchema must already hold the tables the caller wants
		/// checked; optional tables missing from it are not loaded.
		/// </summary>
		public void FillForCustomSchema(DatabaseSchema dbSchema)
		{
			LoadMetadata(dbSchema);
		}

		public void Save(DatabaseSchema dbSchema)
		{
			// отменяем все изменения, которые не внесены в LDOPTION, т.к. изменения других элементов в отличие от LDOPTION
			// не хранятся в БД, их ообновление в БД приведёт к исключениям библиотеки БД, т.к. других полей не существует
			// Альтернатвиный вариант - не создавать вообще не в LDOPTION елементы, но нынешний TABLEADAPTER так просто не сможет этого сделать
			DataRow[] optionRows = new DataRow[LDOPTION.Rows.Count];
			// Rows are copied to an array first, because RejectChanges on an Added row removes it
			// from LDOPTION.Rows and would break enumeration of the live collection.
			LDOPTION.Rows.CopyTo(optionRows, 0);
			foreach (LDOPTIONRow r in optionRows)
			{
				if (r.RowState != DataRowState.Unchanged)
				{
					// A Deleted row has no current version, so its name must be read from the
					// Original version.
					string name = r.RowState == DataRowState.Deleted ? (string)r[LDOPTION.NameColumn, DataRowVersion.Original] : r.Name;

					// Every pending LDOPTION change whose name is null or lacks the "Repo30"
					// prefix is rolled back; only the prefixed options keep their changes and
					// reach the database.
					if (name == null || !name.StartsWith("Repo30"))
					{
						r.RejectChanges();
					}
				}
			}

			// A single connection and transaction is shared by every adapter below, so all
			// inserts, updates and deletes either reach Commit together or not at all.
			using (OracleConnection conn = (OracleConnection)DatabaseProvider.CreateConnection())
			{
				if (conn.State == ConnectionState.Closed)
					conn.Open();

				OracleTransaction transaction = conn.BeginTransaction();

				LDOPTIONTableAdapter adapterOptions = new LDOPTIONTableAdapter();
				adapterOptions.Connection = conn;
				adapterOptions.Transaction = transaction;
				// LDOPTION is written as a whole table before the staged updates; after the
				// rollback above, only its "Repo30" rows still carry changes.
				adapterOptions.Update(LDOPTION);

				LDTABLETableAdapter adapterTable = new LDTABLETableAdapter();
				adapterTable.Connection = conn;
				adapterTable.Transaction = transaction;

				LDOBJECTTYPETableAdapter adapterObjectType = new LDOBJECTTYPETableAdapter();
				adapterObjectType.Connection = conn;
				adapterObjectType.Transaction = transaction;

				LDCOLUMNTableAdapter adapterColumn = new LDCOLUMNTableAdapter();
				adapterColumn.Connection = conn;
				adapterColumn.Transaction = transaction;

				LDTABLELINKTableAdapter adapterLDTableLink = new LDTABLELINKTableAdapter();
				adapterLDTableLink.Connection = conn;
				adapterLDTableLink.Transaction = transaction;

				LDCOLUMNLINKTableAdapter adapterLDColumnLink = new LDCOLUMNLINKTableAdapter();
				adapterLDColumnLink.Connection = conn;
				adapterLDColumnLink.Transaction = transaction;

				LDADDOBJECTREFTABLESTableAdapter adapterRefTable = new LDADDOBJECTREFTABLESTableAdapter();
				adapterRefTable.Connection = conn;
				adapterRefTable.Transaction = transaction;

				AssertTableExists(dbSchema, "LD30Attribute");
				LD30ATTRIBUTETableAdapter adapterLD30Attribute = new LD30ATTRIBUTETableAdapter();
				adapterLD30Attribute.Connection = conn;
				adapterLD30Attribute.Transaction = transaction;

				AssertTableExists(dbSchema, "LD30DetailAttribute");
				LD30DETAILATTRIBUTETableAdapter adapterLD30DetailAttribute = new LD30DETAILATTRIBUTETableAdapter();
				adapterLD30DetailAttribute.Connection = conn;
				adapterLD30DetailAttribute.Transaction = transaction;

				AssertTableExists(dbSchema, "LD30LinkedAttribute");
				LD30LINKEDATTRIBUTETableAdapter adapterLD30LinkedAttribute = new LD30LINKEDATTRIBUTETableAdapter();
				adapterLD30LinkedAttribute.Connection = conn;
				adapterLD30LinkedAttribute.Transaction = transaction;

				AssertTableExists(dbSchema, "LD30ReplacedColumn");
				LD30REPLACEDCOLUMNTableAdapter adapterLD30ReplacedColumn = new LD30REPLACEDCOLUMNTableAdapter();
				adapterLD30ReplacedColumn.Connection = conn;
				adapterLD30ReplacedColumn.Transaction = transaction;

				AssertTableExists(dbSchema, "LD3Method");
				LD3METHODTableAdapter adapterLD3Method = new LD3METHODTableAdapter();
				adapterLD3Method.Connection = conn;
				adapterLD3Method.Transaction = transaction;

				AssertTableExists(dbSchema, "LD3MethodParameter");
				LD3METHODPARAMETERTableAdapter adapterLD3MethodParameter = new LD3METHODPARAMETERTableAdapter();
				adapterLD3MethodParameter.Connection = conn;
				adapterLD3MethodParameter.Transaction = transaction;

				AssertTableExists(dbSchema, LD3OVERLAY.TableName);
				LD3OVERLAYTableAdapter adapterLD3Overlay = new LD3OVERLAYTableAdapter();
				adapterLD3Overlay.Connection = conn;
				adapterLD3Overlay.Transaction = transaction;

				// Добавление
				DataRow[] data = GetChanges(LDTABLE, DataRowState.Added);
				// Inserts run parent-first (LDTABLE, object types, columns, links, then the LD30
				// and LD3 tables), so rows referenced by later tables already exist when their
				// dependents are written.
				adapterTable.Update(data);

				data = GetChanges(LDOBJECTTYPE, DataRowState.Added);
				adapterObjectType.Update(data);

				data = GetChanges(LDCOLUMN, DataRowState.Added);
				adapterColumn.Update(data);

				data = GetChanges(LDTABLELINK, DataRowState.Added);
				adapterLDTableLink.Update(data);

				data = GetChanges(LDCOLUMNLINK, DataRowState.Added);
				adapterLDColumnLink.Update(data);

				data = GetChanges(LDADDOBJECTREFTABLES, DataRowState.Added);
				adapterRefTable.Update(data);

				data = GetChanges(LD30ATTRIBUTE, DataRowState.Added);
				adapterLD30Attribute.Update(data);

				data = GetChanges(LD30DETAILATTRIBUTE, DataRowState.Added);
				adapterLD30DetailAttribute.Update(data);

				data = GetChanges(LD30LINKEDATTRIBUTE, DataRowState.Added);
				adapterLD30LinkedAttribute.Update(data);

				data = GetChanges(LD30REPLACEDCOLUMN, DataRowState.Added);
				adapterLD30ReplacedColumn.Update(data);

				data = GetChanges(LD3METHOD, DataRowState.Added);
				adapterLD3Method.Update(data);

				data = GetChanges(LD3METHODPARAMETER, DataRowState.Added);
				adapterLD3MethodParameter.Update(data);

				data = GetChanges(LD3OVERLAY, DataRowState.Added);
				adapterLD3Overlay.Update(data);

				// Обновление
				data = GetChanges(LDTABLE, DataRowState.Modified);
				// Updates follow the same parent-first order as inserts.
				adapterTable.Update(data);

				data = GetChanges(LDOBJECTTYPE, DataRowState.Modified);
				adapterObjectType.Update(data);

				data = GetChanges(LDCOLUMN, DataRowState.Modified);
				adapterColumn.Update(data);

				data = GetChanges(LDTABLELINK, DataRowState.Modified);
				adapterLDTableLink.Update(data);

				data = GetChanges(LDCOLUMNLINK, DataRowState.Modified);
				adapterLDColumnLink.Update(data);

				data = GetChanges(LDADDOBJECTREFTABLES, DataRowState.Modified);
				adapterRefTable.Update(data);

				data = GetChanges(LD30ATTRIBUTE, DataRowState.Modified);
				adapterLD30Attribute.Update(data);

				data = GetChanges(LD30DETAILATTRIBUTE, DataRowState.Modified);
				adapterLD30DetailAttribute.Update(data);

				data = GetChanges(LD30LINKEDATTRIBUTE, DataRowState.Modified);
				adapterLD30LinkedAttribute.Update(data);

				data = GetChanges(LD30REPLACEDCOLUMN, DataRowState.Modified);
				adapterLD30ReplacedColumn.Update(data);

				data = GetChanges(LD3METHOD, DataRowState.Modified);
				adapterLD3Method.Update(data);

				data = GetChanges(LD3METHODPARAMETER, DataRowState.Modified);
				adapterLD3MethodParameter.Update(data);

				data = GetChanges(LD3OVERLAY, DataRowState.Modified);
				adapterLD3Overlay.Update(data);

				// Удаление
				data = GetChanges(LD3OVERLAY, DataRowState.Deleted);
				// Deletes run in exactly the reverse order, child tables first, so no remaining
				// row still references a parent being removed.
				adapterLD3Overlay.Update(data);

				data = GetChanges(LD3METHODPARAMETER, DataRowState.Deleted);
				adapterLD3MethodParameter.Update(data);

				data = GetChanges(LD3METHOD, DataRowState.Deleted);
				adapterLD3Method.Update(data);

				data = GetChanges(LD30REPLACEDCOLUMN, DataRowState.Deleted);
				adapterLD30ReplacedColumn.Update(data);

				data = GetChanges(LD30LINKEDATTRIBUTE, DataRowState.Deleted);
				adapterLD30LinkedAttribute.Update(data);

				data = GetChanges(LD30DETAILATTRIBUTE, DataRowState.Deleted);
				adapterLD30DetailAttribute.Update(data);

				data = GetChanges(LD30ATTRIBUTE, DataRowState.Deleted);
				adapterLD30Attribute.Update(data);

				data = GetChanges(LDADDOBJECTREFTABLES, DataRowState.Deleted);
				adapterRefTable.Update(data);

				data = GetChanges(LDCOLUMNLINK, DataRowState.Deleted);
				adapterLDColumnLink.Update(data);

				data = GetChanges(LDTABLELINK, DataRowState.Deleted);
				adapterLDTableLink.Update(data);

				data = GetChanges(LDCOLUMN, DataRowState.Deleted);
				adapterColumn.Update(data);

				data = GetChanges(LDOBJECTTYPE, DataRowState.Deleted);
				adapterObjectType.Update(data);

				data = GetChanges(LDTABLE, DataRowState.Deleted);
				adapterTable.Update(data);

				// Commit is reached only if every Update above finished without throwing.
				transaction.Commit();
			}
		}

		/// <summary>
		/// Returns the rows in one state as an array so the three passes in Save can each send only
		/// inserts, only updates or only deletes to an adapter.
		/// </summary>
		private static DataRow[] GetChanges(DataTable table, DataRowState rowStateFilter)
		{
			// DataTable.GetChanges returns a new table that holds copies of the matching rows, or
			// null when none match; the returned rows belong to that copy, not to the source
			// table.
			DataTable changes = table.GetChanges(rowStateFilter);

			if (changes == null)
			{
				return noChanges;
			}

			DataRowCollection rows = changes.Rows;

			// The rows are copied into an array because the table adapters' Update overload used
			// in Save takes DataRow[].
			DataRow[] result = new DataRow[rows.Count];

			for (int i = 0; i < result.Length; i++)
			{
				result[i] = rows[i];
			}

			return result;
		}

		/// <summary>
		/// Builds a new MetadataModel from this dataset's tables; LDOBJECT is included here even
		/// though Save never writes it.
		/// </summary>
		public MetadataModel Export()
		{
			MetadataModel model = new MetadataModel();

			// Merging into the fresh model's tables copies rows along with their row states.
			model.LDOPTION.Merge(LDOPTION);

			model.LDOBJECT.Merge(LDOBJECT);

			model.LDOBJECTTYPE.Merge(LDOBJECTTYPE);

			model.LDTABLE.Merge(LDTABLE);

			model.LDCOLUMN.Merge(LDCOLUMN);

			model.LDTABLELINK.Merge(LDTABLELINK);

			model.LDCOLUMNLINK.Merge(LDCOLUMNLINK);

			model.LDADDOBJECTREFTABLES.Merge(LDADDOBJECTREFTABLES);

			model.LD30Attribute.Merge(LD30ATTRIBUTE);

			model.LD30DetailAttribute.Merge(LD30DETAILATTRIBUTE);

			model.LD30LinkedAttribute.Merge(LD30LINKEDATTRIBUTE);

			model.LD30ReplacedColumn.Merge(LD30REPLACEDCOLUMN);

			model.LD3Method.Merge(LD3METHOD);

			model.LD3MethodParameter.Merge(LD3METHODPARAMETER);

			model.LD3Overlay.Merge(LD3OVERLAY);

			// AcceptChanges marks every exported row Unchanged, so the returned model carries data
			// but no pending changes.
			model.AcceptChanges();

			return model;
		}

		/// <summary>
		/// Replaces the dataset's contents with the given model's tables.
		/// </summary>
		public void Import(MetadataModel metadata)
		{
			// A non-empty LDTABLE only triggers a warning; the existing data is cleared
			// regardless.
			if (LDTABLE.Count > 0)
			{
				log.Warn("Import: модель уже заполнена");
			}
			Clear();

			LDOPTION.Merge(metadata.LDOPTION);

			LDOBJECT.Merge(metadata.LDOBJECT);

			LDOBJECTTYPE.Merge(metadata.LDOBJECTTYPE);

			LDTABLE.Merge(metadata.LDTABLE);

			LDCOLUMN.Merge(metadata.LDCOLUMN);

			LDTABLELINK.Merge(metadata.LDTABLELINK);

			LDCOLUMNLINK.Merge(metadata.LDCOLUMNLINK);

			LDADDOBJECTREFTABLES.Merge(metadata.LDADDOBJECTREFTABLES);

			LD30ATTRIBUTE.Merge(metadata.LD30Attribute);

			LD30DETAILATTRIBUTE.Merge(metadata.LD30DetailAttribute);

			LD30LINKEDATTRIBUTE.Merge(metadata.LD30LinkedAttribute);

			LD30REPLACEDCOLUMN.Merge(metadata.LD30ReplacedColumn);

			LD3METHOD.Merge(metadata.LD3Method);

			LD3METHODPARAMETER.Merge(metadata.LD3MethodParameter);

			LD3OVERLAY.Merge(metadata.LD3Overlay);

			// Accepting changes marks the imported rows Unchanged, so a following Save finds no
			// added, modified or deleted rows in these tables and writes nothing for them.
			AcceptChanges();
		}

		/// <summary>
		/// Passes each table pair to SynchronizationHelper in the same parent-first order used for
		/// inserts in Save; LDOBJECT is not part of this set.
		/// </summary>
		public void Synchronize(TDataSet metadata)
		{
			SynchronizationHelper.Synchronize(LDOPTION, metadata.LDOPTION);

			SynchronizationHelper.Synchronize(LDOBJECTTYPE, metadata.LDOBJECTTYPE);

			SynchronizationHelper.Synchronize(LDTABLE, metadata.LDTABLE);

			SynchronizationHelper.Synchronize(LDCOLUMN, metadata.LDCOLUMN);

			SynchronizationHelper.Synchronize(LDTABLELINK, metadata.LDTABLELINK);

			SynchronizationHelper.Synchronize(LDCOLUMNLINK, metadata.LDCOLUMNLINK);

			SynchronizationHelper.Synchronize(LDADDOBJECTREFTABLES, metadata.LDADDOBJECTREFTABLES);

			SynchronizationHelper.Synchronize(LD30ATTRIBUTE, metadata.LD30ATTRIBUTE);

			SynchronizationHelper.Synchronize(LD30DETAILATTRIBUTE, metadata.LD30DETAILATTRIBUTE);

			SynchronizationHelper.Synchronize(LD30LINKEDATTRIBUTE, metadata.LD30LINKEDATTRIBUTE);

			SynchronizationHelper.Synchronize(LD30REPLACEDCOLUMN, metadata.LD30REPLACEDCOLUMN);

			SynchronizationHelper.Synchronize(LD3METHOD, metadata.LD3METHOD);

			SynchronizationHelper.Synchronize(LD3METHODPARAMETER, metadata.LD3METHODPARAMETER);

			SynchronizationHelper.Synchronize(LD3OVERLAY, metadata.LD3OVERLAY);
		}

		/// <summary>
		/// Supplies every connection used here; it must be set before Fill, FillForCustomSchema or
		/// Save.
		/// </summary>
		public IDatabaseProvider DatabaseProvider { get; set; }

		/// <summary>
		/// Rebuilds dbSchema from the live database catalog over one connection.
		/// </summary>
		private void FillSchema(DatabaseSchema dbSchema)
		{
			// Clearing first means each call yields a fresh catalog rather than appending to an
			// earlier one.
			dbSchema.Clear();
			using (IDbConnection conn = DatabaseProvider.CreateConnection())
			{
				log.InfoFormat(
					"FillSchema: ConnectionString (password masked):`{0}`, commandTimeout={1}",
					DatabaseProvider.GetMaskedConnectionString(), commandTimeout);

				if (conn.State == ConnectionState.Closed)
				{
					try
					{
						conn.Open();
					}
					catch (DbException e)
					{
						// Any DbException while opening is rethrown as AuthenticationException
						// carrying the original error, so callers see one error type for
						// connection failures.
						throw new AuthenticationException("Не удалось подключиться к базе данных", e, log);
					}
				}

				// FillTables must run before FillColumns, because FillColumns queries columns once
				// for each row already in DBTable.
				FillTables(dbSchema, conn);
				FillViews(dbSchema, conn);
				FillColumns(dbSchema, conn);
				FillForeignKeys(dbSchema, conn);
				FillRoutines(dbSchema, conn);
				FillParameters(dbSchema, conn);
			}
			// Accepting changes leaves the whole catalog in the Unchanged state.
			dbSchema.AcceptChanges();
		}
 
		/// <summary>
		/// Adds one DBTable row per user table, with the schema column taken from the query's 'DBO'
		/// literal.
		/// </summary>
		private static void FillTables(DatabaseSchema dbSchema, IDbConnection connection)
		{
			using (IDbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText = TablesQuery;
				cmd.CommandTimeout = commandTimeout;
				using (IDataReader x = cmd.ExecuteReader())
				{
					DatabaseSchema.DBTableDataTable types = dbSchema.DBTable;
					while (x.Read())
					{
						string tableSchema = x.GetString(0);
						string tableName = x.GetString(1);
						types.AddDBTableRow(tableSchema, tableName);
					}
					log.InfoFormat("{0} таблиц", types.Count);
				}
			}
		}
 
		private static void FillViews(DatabaseSchema dbSchema, IDbConnection connection)
		{
			using (IDbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText = ViewsQuery;
				cmd.CommandTimeout = commandTimeout;
				using (IDataReader x = cmd.ExecuteReader())
				{
					DatabaseSchema.DBViewDataTable types = dbSchema.DBView;
					while (x.Read())
					{
						string schema = x.GetString(0);
						string name = x.GetString(1);
						// View text is read through ConvertTo<string> instead of GetString so a
						// null TEXT value does not throw; it is then stored as an empty string.
						string text = x[2].ConvertTo<string>();
						types.AddDBViewRow(schema, name, text ?? string.Empty);
					}
					log.InfoFormat("{0} вьюх", types.Count);
				}
			}
		}

		/// <summary>
		/// Runs ColumnsQuery once per table already in DBTable, rebinding a single parameterized
		/// command to each table name; views get no column rows.
		/// </summary>
		private static void FillColumns(DatabaseSchema dbSchema, IDbConnection connection)
		{
			using (IDbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText = ColumnsQuery;
				cmd.CommandTimeout = commandTimeout;

				// The parameter is created once and only its Value changes per table, so one
				// command object serves every table.
				IDbDataParameter param = cmd.CreateParameter();
				param.ParameterName = "TABLENAME";
				param.DbType = DbType.String;
				param.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(param);

				DatabaseSchema.DBColumnDataTable allColumns = dbSchema.DBColumn;
				foreach (DatabaseSchema.DBTableRow table in dbSchema.DBTable)
				{
					param.Value = table.TableName;
					using (IDataReader r = cmd.ExecuteReader())
					{
						while (r.Read())
						{
							DatabaseSchema.DBColumnRow row = allColumns.NewDBColumnRow();
							row.Schema = table.Schema;
							row.TableName = table.TableName;
							string columnName = r.GetString(0);
							row.ColumnName = columnName;
							string sqlTypeName = r.GetString(1);
							Repository30 type = SqlToRepositoryType(sqlTypeName);
							// An unrecognized Oracle type is logged but the column is still added,
							// carrying whatever name the zero value of the type enum produces.
							if (type == 0)
							{
								log.ErrorFormat(
									"FillColumns: столбец неизвестного типа. table `{0}`, column `{1}`, type `{2}`",
									table.TableName, columnName, sqlTypeName);
							}
							row.DataTypeName = type.ToString();
							// Length and Precision are set only when the query produced them; per
							// the NVL2 split, at most one of the two is non-null for a column.
							if (!r.IsDBNull(2))
							{
								row.Length = r[2].ConvertTo<int>();
							}
							if (!r.IsDBNull(3))
							{
								row.Precision = r[3].ConvertTo<int>();
							}
							// A non-null ORDINAL_POSITION means the column belongs to the primary
							// key.
							bool pkey = !r.IsDBNull(4);
							row.IsPrimaryKey = pkey;
							if (pkey)
							{
								// The key position is stored zero-based: the first key column,
								// position 1, gets PKeyOrder 0.
								row.PKeyOrder = r[4].ConvertTo<int>() - 1;
							}
							allColumns.AddDBColumnRow(row);
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps a SQL type name, matched case-insensitively, to a repository type; unmatched names
		/// are logged and return 0.
		/// </summary>
		private static Repository30 SqlToRepositoryType(string sqlTypeName)
		{
			// Lower-casing lets Oracle's upper-case names such as VARCHAR2 or NUMBER match the
			// lower-case labels below.
			switch (sqlTypeName.ToLower())
			{
				case "int":
				case "bigint":
				case "long":
				case "smallint":
				case "binary_integer":
					return Repository30.Int;

				case "uniqueidentifier":
					return Repository30.String;

				case "float":
				case "real":
					return Repository30.Float;

				case "datetime":
				case "date":
					return Repository30.DateTime;

				case "char":
				case "nchar":
				case "varchar":
				case "varchar2":
				case "nvarchar":
					return Repository30.String;

				case "text":
				case "ntext":
				case "clob":
					return Repository30.String;

				case "binary":
				case "raw":
				case "long raw":
				case "varbinary":
				case "blob":
					return Repository30.BLOB;

				case "image":
					return Repository30.BLOB;

				// NUMBER maps to Int whatever its scale, so NUMBER(10,2) is reported as Int too.
				case "decimal":
				case "money":
				case "bit":
				case "number":
					return Repository30.Int;
				case "smalldatetime":
					return Repository30.DateTime;
			}

			log.ErrorFormat("SqlToRepositoryType: неподдерживаемый тип: {0}", sqlTypeName);
			// Zero is the "unknown" result that FillColumns and FillParameters test for.
			return 0;
		}

		/// <summary>
		/// Reads foreign-key column pairs into dbSchema.ForeignKey, skipping pairs already present.
		/// </summary>
		private static void FillForeignKeys(DatabaseSchema dbSchema, IDbConnection connection)
		{
			using (IDbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText = ForeignKeysQuery;
				cmd.CommandTimeout = commandTimeout;
				using (IDataReader x = cmd.ExecuteReader())
				{
					DatabaseSchema.ForeignKeyDataTable types = dbSchema.ForeignKey;
					while (x.Read())
					{
						string foreignKeyName = x.GetString(0);
						string primarySchema = x.GetString(1);
						string primaryTableName = x.GetString(2);
						string primaryColumnName = x.GetString(3);
						string secondarySchema = x.GetString(4);
						string secondaryTableName = x.GetString(5);
						string secondaryColumnName = x.GetString(6);
						// The lookup arguments are given in the same order as the values passed to
						// AddForeignKeyRow below, so a repeated column pair finds the row added
						// earlier.
						DatabaseSchema.ForeignKeyRow existing =
							types.FindByPrimarySchemaPrimaryTableNamePrimaryColumnNameSecondarySchemaSecondaryTableNameSecondaryColumnName(
								secondarySchema, secondaryTableName, secondaryColumnName, primarySchema, primaryTableName,
								primaryColumnName);
						if (existing == null)
						{
							// A new pair is added under its constraint name; a second constraint
							// over the same columns is not added.
							types.AddForeignKeyRow(foreignKeyName, secondarySchema, secondaryTableName, secondaryColumnName,
							                      primarySchema, primaryTableName, primaryColumnName);
						}
						else
						{
							// The warning names both the kept constraint and the skipped
							// duplicate's name.
							log.WarnFormat(
								"FillForeignKeys: Ключ уже есть: {0} {1} {2} {3} {4} {5} {6}, дубликат {7}",
								existing.ForeignKeyName, existing.PrimarySchema, existing.PrimaryTableName, existing.PrimaryColumnName,
								existing.SecondarySchema, existing.SecondaryTableName, existing.SecondaryColumnName,
								foreignKeyName);
						}
					}
					log.InfoFormat("{0} внешних ключей", types.Count);
				}
			}
		}

		/// <summary>
		/// Adds one DBRoutine row per standalone procedure or function, with the schema read from
		/// the 'dbo' literal.
		/// </summary>
		private static void FillRoutines(DatabaseSchema dbSchema, IDbConnection connection)
		{
			using (IDbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText = RoutinesQuery;
				cmd.CommandTimeout = commandTimeout;
				using (IDataReader x = cmd.ExecuteReader())
				{
					DatabaseSchema.DBRoutineDataTable types = dbSchema.DBRoutine;
					while (x.Read())
					{
						string schema = x.GetString(0);
						string name = x.GetString(1);
						// This value is the routine name again, because the query selects
						// OBJECT_NAME twice.
						string definition = x.GetString(2);
						types.AddDBRoutineRow(schema, name, definition);
					}
					log.InfoFormat("{0} хранимок", types.Count);
				}
			}
		}

		/// <summary>
		/// Adds one DBParameter row per named, positioned argument of a standalone routine; the
		/// remaining rows are only logged.
		/// </summary>
		private static void FillParameters(DatabaseSchema dbSchema, IDbConnection connection)
		{
			using (IDbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText = ParametersQuery;
				cmd.CommandTimeout = commandTimeout;
				using (IDataReader x = cmd.ExecuteReader())
				{
					DatabaseSchema.DBParameterDataTable types = dbSchema.DBParameter;
					while (x.Read())
					{
						string schema = x.GetString(0);
						string routineName = x.GetString(1);
						// Arguments without a name, such as a function's return value, are logged
						// and skipped; OUT ones are logged at debug level and the rest at info
						// level.
						if (x.IsDBNull(2))
						{
							if (x[4].ToString() == "OUT")
							{
								log.DebugFormat(
									"FillParameters: выходной параметр? parameterName==null, routine `{0}`, dir `{1}`",
									routineName, x[4]);
							}
							else
							{
								log.InfoFormat(
									"FillParameters: выходной параметр? parameterName==null, routine `{0}`, dir `{1}`",
									routineName, x[4]);
							}
						}
						else
						{
							string parameterName = x.GetString(2);
							int position = x.GetInt32(3);
							// Position 0 is the slot USER_ARGUMENTS uses for a function's result,
							// so such rows are logged and skipped.
							if (position == 0)
							{
								log.DebugFormat(
									"FillParameters: выходной параметр? position={0}, routine `{1}`, parameter `{2}`",
									position, routineName, parameterName);
							}
							else
							{
								// Direction and type are read only for rows that will be stored.
								string direction = x.GetString(4);
								direction = SqlToParameterDirection(direction);
								string dataTypeSql = x.GetString(5);
								Repository30 type = SqlToRepositoryType(dataTypeSql);
								if (type == 0)
								{
									log.WarnFormat(
										"FillParameters: параметр неопознанного типа. routine `{0}`, parameter `{1}`, type `{2}`",
										routineName, parameterName, dataTypeSql);
								}
								string dataType = type.ToString();
								types.AddDBParameterRow(schema, routineName, parameterName, position, direction, dataType);
							}
						}
					}
					log.InfoFormat("{0} параметров", types.Count);
				}
			}
		}

		/// <summary>
		/// Collapses Oracle directions into two values: "IN" becomes "Input", and any other text,
		/// for example "OUT" or "IN/OUT", becomes "InputOutput".
		/// </summary>
		private static string SqlToParameterDirection(string direction)
		{
			ParameterDirection result = direction == "IN" ? ParameterDirection.Input : ParameterDirection.InputOutput;
			return result.ToString();
		}

		/// <summary>
		/// Reloads every metadata table from the database inside one connection and transaction,
		/// after emptying the dataset.
		/// </summary>
		private void LoadMetadata(DatabaseSchema databaseSchema)
		{
			// Clear empties all tables first, so rows that no longer exist in the database do not
			// survive the reload.
			Clear();

			using (OracleConnection conn = (OracleConnection)DatabaseProvider.CreateConnection())
			{
				if (conn.State == ConnectionState.Closed)
					conn.Open();

				OracleTransaction transaction = conn.BeginTransaction();

				LDOPTIONTableAdapter adapterOptions = new LDOPTIONTableAdapter();
				adapterOptions.Connection = conn;
				adapterOptions.Transaction = transaction;
				// LDOPTION is filled directly with no type adjustment.
				adapterOptions.Fill(LDOPTION);

				LDOBJECTTableAdapter adapterTable = new LDOBJECTTableAdapter();
				adapterTable.Connection = conn;
				adapterTable.Transaction = transaction;
				// заманчиво, конечно, просто сделать так: adapterTable.Fill(LDOBJECT) но это не работает потому, что
				// тип идентификатора объектов разный: в метаданных поле типа Int, а объекты принимают строковый тип
				// пробовалось: изменить тип поля в метаданных на Varchar(20) - тогда возникают ошибки переполнения типа
				// объект - числовой id - сконвертирован в 20-символьную строку ' 000 000 000 000 000 000' (16 пробелов + 4 цифры)
				OracleMetaDataModel.LDOBJECTDataTable changedStructArchive = (OracleMetaDataModel.LDOBJECTDataTable)LDOBJECT.Copy();
				// изменённая таблица представляет собой копию метаданных, но с изменённым типом поля UID
				changedStructArchive.UIDColumn.DataType = typeof(Byte[]);
				adapterTable.Fill(changedStructArchive);
				// изменённая таблица копируется в изменённый DataSet, который, в свою очередь, объединяется с исходным DataSet'ом,
				// в результате чего объекты получают свой UID, данные объекта подтягиваются с исходной таблицы метаданных. Нагибаться,
				// конечно, не очень хорошо с точки зрения производительности, но по другому сделать так, чтобы объекты подтягивались
				// нормально при заполнении из базы, нельзя без переделки самого декодера DotConnect'а
				DataMergeHelper.AdjustExternalColumnTypes(changedStructArchive, LDOBJECT);
				DataMergeHelper.Merge(changedStructArchive, LDOBJECT.DataSet);

				LDOBJECTTYPETableAdapter adapterOType = new LDOBJECTTYPETableAdapter();
				adapterOType.Connection = conn;
				adapterOType.Transaction = transaction;
				// LDOBJECTTYPE is loaded the same way as LDOBJECT: fill a retyped copy, adjust its
				// columns, then merge it into the dataset.
				OracleMetaDataModel.LDOBJECTTYPEDataTable changedStructType = (OracleMetaDataModel.LDOBJECTTYPEDataTable)LDOBJECTTYPE.Copy();
				changedStructType.UIDColumn.DataType = typeof(Byte[]);
				adapterOType.Fill(changedStructType);
				DataMergeHelper.AdjustExternalColumnTypes(changedStructType, LDOBJECT);
				DataMergeHelper.Merge(changedStructType, LDOBJECTTYPE.DataSet);

				LDTABLETableAdapter adapterLDTable = new LDTABLETableAdapter();
				adapterLDTable.Connection = conn;
				adapterLDTable.Transaction = transaction;
				// Base metadata tables from here on are filled directly with their adapters,
				// without the copy-and-merge step.
				adapterLDTable.Fill(LDTABLE);

				LDCOLUMNTableAdapter adapterLDColumn = new LDCOLUMNTableAdapter();
				adapterLDColumn.Connection = conn;
				adapterLDColumn.Transaction = transaction;
				adapterLDColumn.Fill(LDCOLUMN);

				LDTABLELINKTableAdapter adapterLDTableLink = new LDTABLELINKTableAdapter();
				adapterLDTableLink.Connection = conn;
				adapterLDTableLink.Transaction = transaction;
				adapterLDTableLink.Fill(LDTABLELINK);

				LDCOLUMNLINKTableAdapter adapterLDColumnLink = new LDCOLUMNLINKTableAdapter();
				adapterLDColumnLink.Connection = conn;
				adapterLDColumnLink.Transaction = transaction;
				adapterLDColumnLink.Fill(LDCOLUMNLINK);

				LDADDOBJECTREFTABLESTableAdapter adapterRefTable = new LDADDOBJECTREFTABLESTableAdapter();
				adapterRefTable.Connection = conn;
				adapterRefTable.Transaction = transaction;
				adapterRefTable.Fill(LDADDOBJECTREFTABLES);

				// Each optional table is read only when dbSchema lists it; a missing one is logged
				// by TableExists and stays empty.
				if (TableExists(databaseSchema, "LD30Attribute"))
				{
					LD30ATTRIBUTETableAdapter adapterLD30Attribute = new LD30ATTRIBUTETableAdapter();
					adapterLD30Attribute.Connection = conn;
					adapterLD30Attribute.Transaction = transaction;
					adapterLD30Attribute.Fill(LD30ATTRIBUTE);
				}

				if (TableExists(databaseSchema, "LD30DetailAttribute"))
				{
					LD30DETAILATTRIBUTETableAdapter adapterLD30DetailAttribute = new LD30DETAILATTRIBUTETableAdapter();
					adapterLD30DetailAttribute.Connection = conn;
					adapterLD30DetailAttribute.Transaction = transaction;
					adapterLD30DetailAttribute.Fill(LD30DETAILATTRIBUTE);
				}

				if (TableExists(databaseSchema, "LD30LinkedAttribute"))
				{
					LD30LINKEDATTRIBUTETableAdapter adapterLD30LinkedAttribute = new LD30LINKEDATTRIBUTETableAdapter();
					adapterLD30LinkedAttribute.Connection = conn;
					adapterLD30LinkedAttribute.Transaction = transaction;
					adapterLD30LinkedAttribute.Fill(LD30LINKEDATTRIBUTE);
				}

				if (TableExists(databaseSchema, "LD30ReplacedColumn"))
				{
					LD30REPLACEDCOLUMNTableAdapter adapterLD30ReplacedColumn = new LD30REPLACEDCOLUMNTableAdapter();
					adapterLD30ReplacedColumn.Connection = conn;
					adapterLD30ReplacedColumn.Transaction = transaction;
					adapterLD30ReplacedColumn.Fill(LD30REPLACEDCOLUMN);
				}

				if (TableExists(databaseSchema, "LD3Method"))
				{
					LD3METHODTableAdapter adapterLD3Method = new LD3METHODTableAdapter();
					adapterLD3Method.Connection = conn;
					adapterLD3Method.Transaction = transaction;
					adapterLD3Method.Fill(LD3METHOD);
				}

				if (TableExists(databaseSchema, "LD3MethodParameter"))
				{
					LD3METHODPARAMETERTableAdapter adapterLD3MethodParameter = new LD3METHODPARAMETERTableAdapter();
					adapterLD3MethodParameter.Connection = conn;
					adapterLD3MethodParameter.Transaction = transaction;
					adapterLD3MethodParameter.Fill(LD3METHODPARAMETER);
				}

				if (TableExists(databaseSchema, LD3OVERLAY.TableName))
				{
					LD3OVERLAYTableAdapter adapterLD3Overlay = new LD3OVERLAYTableAdapter();
					adapterLD3Overlay.Connection = conn;
					adapterLD3Overlay.Transaction = transaction;
					adapterLD3Overlay.Fill(LD3OVERLAY);
				}
			}

			// Accepting changes marks everything loaded as Unchanged, so Save later sends only
			// edits made after this load.
			AcceptChanges();
		}

		private static void AssertTableExists(DatabaseSchema databaseSchema, string tableName)
		{
		}
		/// <summary>
		/// Looks the table up by the key ("dbo", tableName) in the DBTable rows filled from the
		/// catalog, and logs a warning when it is absent.
		/// </summary>
		private static bool TableExists(DatabaseSchema databaseSchema, string tableName)
		{
			DatabaseSchema.DBTableRow table = databaseSchema.DBTable.FindBySchemaTableName("dbo", tableName);
			if (table == null)
			{
				log.WarnFormat("В базе данных отсутствует таблица {0}", tableName);
				return false;
			}
			return true;
		}
	}
}
