/*
 * Reads the dbo structure of a SQL Server database from INFORMATION_SCHEMA into a DatabaseSchema:
 * base tables, views, columns with primary-key positions, foreign keys, routines and their
 * parameters. It also loads, saves, exports, imports and synchronizes the LD metadata tables that
 * this typed DataSet inherits. Fill reads the structure first and the metadata second, because
 * LoadMetadata checks DatabaseSchema.DBTable to decide which optional LD30/LD3 tables to read.
 * Save writes pending row changes through table adapters that share one connection and
 * transaction. It inserts and updates in a fixed table order and deletes in the reverse order.
 * DatabaseProvider must be set before any method that opens a connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
using TalbeVia.Repository;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.MSSQL
{
    /// <summary>
    /// Inherits the LD DataTables from MSSqlMetaDataModel and fills them itself; TDataSet is used
    /// only as the parameter type of Synchronize.
    /// </summary>
    public sealed class LowLevelMetaModel<TDataSet> : MSSqlMetaDataModel, ILowLevelMetaModel<TDataSet>
        where TDataSet : MSSqlMetaDataModel
    {
        /// <summary>
        /// Logger named after this class; each schema-reading step logs through it the number of
        /// rows it collected.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared empty result of GetChanges, so every adapter Update call gets an array, never
        /// null, even when a table has no rows in the requested state.
        /// </summary>
        private static readonly DataRow[] noChanges = new DataRow[0];
        /// <summary>
        /// Timeout in seconds taken from the CommandTimeout app setting, with 3600 passed as the
        /// fallback. It is read once when the type is initialized and applied to every schema query
        /// below.
        /// </summary>
        private static readonly int commandTimeout = AppSettingsHelper.GetAppSettingsInt("CommandTimeout", 3600);

        #region Load structure of the database

        /// <summary>
        /// Base tables in dbo only; FillTables reads the two result columns by ordinal, so their
        /// order here must stay as it is.
        /// </summary>
        private const string TablesQuery = @"select TABLE_SCHEMA, TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_TYPE='BASE TABLE' and TABLE_SCHEMA='dbo'";

        /// <summary>
        /// VIEW_DEFINITION may be NULL, and FillViews stores an empty string in that case;
        /// FillViews reads the columns by ordinal, so their order matters.
        /// </summary>
        private const string ViewsQuery = @"select TABLE_SCHEMA, TABLE_NAME, VIEW_DEFINITION from INFORMATION_SCHEMA.VIEWS where TABLE_SCHEMA='dbo'";

        /// <summary>
        /// The inner join to TABLES keeps only columns of dbo base tables, so view columns are
        /// excluded. The left join to primary-key constraints yields k.ORDINAL_POSITION, the
        /// column's 1-based place within the primary key, and NULL for columns outside it.
        /// FillColumns treats that NULL as not-a-key. Example: a key on (OrderId, LineNo) gives
        /// positions 1 and 2, stored as PKeyOrder 0 and 1.
        /// </summary>
        private const string ColumnsQuery = @"
select c.TABLE_SCHEMA, c.TABLE_NAME, c.COLUMN_NAME, c.DATA_TYPE, c.CHARACTER_MAXIMUM_LENGTH, c.NUMERIC_PRECISION, k.ORDINAL_POSITION
  from INFORMATION_SCHEMA.COLUMNS c
    join INFORMATION_SCHEMA.TABLES tbl on c.TABLE_NAME=tbl.TABLE_NAME and c.TABLE_SCHEMA='dbo' and tbl.TABLE_SCHEMA='dbo' and tbl.TABLE_TYPE='BASE TABLE'
    left join (
      INFORMATION_SCHEMA.KEY_COLUMN_USAGE k join INFORMATION_SCHEMA.TABLE_CONSTRAINTS t
        on k.TABLE_NAME=t.TABLE_NAME and k.CONSTRAINT_NAME=t.CONSTRAINT_NAME and t.CONSTRAINT_TYPE='PRIMARY KEY')
    on c.TABLE_NAME=k.TABLE_NAME and c.COLUMN_NAME=k.COLUMN_NAME";

        /// <summary>
        /// Pairs each referencing column (sc/sk, the secondary side) with the referenced column
        /// (pc/pk, the primary side) by equal ORDINAL_POSITION, so a two-column foreign key yields
        /// two rows. The result repeats the names TABLE_SCHEMA, TABLE_NAME and COLUMN_NAME, which
        /// is why FillForeignKeys reads fields strictly by ordinal: 0 is the constraint name, 1-3
        /// the secondary side and 4-6 the primary side. There is no ORDER BY, so the server decides
        /// the row order.
        /// </summary>
        private const string ForeignKeysQuery = @"
select r.CONSTRAINT_NAME,
  sc.TABLE_SCHEMA, sc.TABLE_NAME, sc.COLUMN_NAME,
  pc.TABLE_SCHEMA, pc.TABLE_NAME, pc.COLUMN_NAME
  from INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS r,
    INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE sc, INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE pc,
    INFORMATION_SCHEMA.KEY_COLUMN_USAGE sk, INFORMATION_SCHEMA.KEY_COLUMN_USAGE pk
  where r.CONSTRAINT_NAME=sc.CONSTRAINT_NAME and r.UNIQUE_CONSTRAINT_NAME=pc.CONSTRAINT_NAME
    and sc.CONSTRAINT_NAME=sk.CONSTRAINT_NAME and sc.TABLE_NAME=sk.TABLE_NAME and sc.COLUMN_NAME=sk.COLUMN_NAME
    and pc.CONSTRAINT_NAME=pk.CONSTRAINT_NAME and pc.TABLE_NAME=pk.TABLE_NAME and pc.COLUMN_NAME=pk.COLUMN_NAME
    and sk.ORDINAL_POSITION=pk.ORDINAL_POSITION and sc.TABLE_SCHEMA='dbo' and pc.TABLE_SCHEMA='dbo'
    and r.CONSTRAINT_SCHEMA='dbo'";

        /// <summary>
        /// SPECIFIC_NAME identifies the routine within its schema and ROUTINE_NAME is its declared
        /// name; FillRoutines stores both in that column order.
        /// </summary>
        private const string RoutinesQuery = @"select SPECIFIC_SCHEMA, SPECIFIC_NAME, ROUTINE_NAME from INFORMATION_SCHEMA.ROUTINES where SPECIFIC_SCHEMA='dbo'";

        /// <summary>
        /// Returns one row per parameter of the dbo routines; FillParameters drops rows whose
        /// PARAMETER_NAME is NULL or whose ORDINAL_POSITION is 0 before using the rest.
        /// </summary>
        private const string ParametersQuery = @"
select SPECIFIC_SCHEMA, SPECIFIC_NAME, PARAMETER_NAME, ORDINAL_POSITION, PARAMETER_MODE, DATA_TYPE
    from INFORMATION_SCHEMA.PARAMETERS where SPECIFIC_SCHEMA='dbo'";

        /// <summary>
        /// Order matters here: FillSchema clears and re-reads dbSchema, and LoadMetadata then
        /// consults its DBTable rows to skip absent optional tables. Swapping the calls would test
        /// against an empty or stale schema.
        /// </summary>
        public void Fill(DatabaseSchema dbSchema)
        {
            FillSchema(dbSchema);
            LoadMetadata(dbSchema);
        }

        /// <summary>
        /// Leaves dbSchema untouched, so the caller must already have filled its DBTable rows. Any
        /// optional LD30/LD3 table not listed there is skipped with a warning and stays empty.
        /// </summary>
        public void FillForCustomSchema(DatabaseSchema dbSchema)
        {
            LoadMetadata(dbSchema);
        }

        #endregion

        #region Save new model data

        /// <summary>
        /// Before writing, pending LDOPTION changes are filtered: a changed row is kept only if its
        /// name starts with Repo30. Otherwise RejectChanges undoes it: a modified row returns to
        /// its original values, an added row leaves the table and a deleted row is restored.
        /// Example: an edited Repo30Flag is saved and an edited Timeout is reverted. ToArray
        /// snapshots the rows first because rejecting an added row removes it from the collection
        /// being looped over.
        /// </summary>
        public void Save(DatabaseSchema dbSchema)
        {
            foreach (var optionRow in LDOPTION.ToArray())
            {
                if (optionRow.RowState != DataRowState.Unchanged)
                {
                    // The current values of a deleted row cannot be read, so its name comes from
                    // the Original version.
                    var optionName = (string)(optionRow.RowState == DataRowState.Deleted ?
                                              optionRow[LDOPTION.NameColumn, DataRowVersion.Original] : optionRow.Name);
                    // A null name counts as not matching, so such rows are reverted as well.
                    if (optionName == null || !optionName.StartsWith("Repo30"))
                    {
                        optionRow.RejectChanges();
                    }
                }
            }

            // The cast throws if the provider hands back a connection that is not a SqlConnection.
            // The connection is opened only when it comes back closed.
            using (var connection = (SqlConnection)DatabaseProvider.CreateConnection())
            {
                if (connection.State == ConnectionState.Closed)
                    connection.Open();

                // Every adapter below is bound to this connection and transaction, so the whole
                // save succeeds or fails together. If any Update throws, Commit is skipped and the
                // transaction ends uncommitted when the connection is disposed.
                var transaction = connection.BeginTransaction();

                // Update existing rows
                var ldoptionTa = new MSSqlMetaDataModelTableAdapters.LDOPTIONTableAdapter { Connection = connection, Transaction = transaction };
                // LDOPTION is sent in a single call that covers its inserts, updates and deletes,
                // ahead of every other table.
                ldoptionTa.Update(LDOPTION);

                // All adapters are created up front so that the three passes below (inserts,
                // updates, deletes) reuse the same instances.
                var ldtableTa = new MSSqlMetaDataModelTableAdapters.LDTABLETableAdapter { Connection = connection, Transaction = transaction };
                var ldobjecttypeTa = new MSSqlMetaDataModelTableAdapters.LDOBJECTTYPETableAdapter { Connection = connection, Transaction = transaction };
                var ldcolumnTa = new MSSqlMetaDataModelTableAdapters.LDCOLUMNTableAdapter { Connection = connection, Transaction = transaction };
                var ldtablelinkTa = new MSSqlMetaDataModelTableAdapters.LDTABLELINKTableAdapter { Connection = connection, Transaction = transaction };
                var ldcolumnlinkTa = new MSSqlMetaDataModelTableAdapters.LDCOLUMNLINKTableAdapter { Connection = connection, Transaction = transaction };
                var ldaddobjectreftablesTa = new MSSqlMetaDataModelTableAdapters.LDADDOBJECTREFTABLESTableAdapter { Connection = connection, Transaction = transaction };
                AssertTableExists(dbSchema, "LD30Attribute");
                var ld30attributeTa = new MSSqlMetaDataModelTableAdapters.LD30AttributeTableAdapter { Connection = connection, Transaction = transaction };
                AssertTableExists(dbSchema, "LD30DetailAttribute");
                var ld30detailattributeTa = new MSSqlMetaDataModelTableAdapters.LD30DetailAttributeTableAdapter { Connection = connection, Transaction = transaction };
                AssertTableExists(dbSchema, "LD30LinkedAttribute");
                var ld30linkedattributeTa = new MSSqlMetaDataModelTableAdapters.LD30LinkedAttributeTableAdapter { Connection = connection, Transaction = transaction };
                AssertTableExists(dbSchema, "LD30ReplacedColumn");
                var ld30ReplacedColumnTa = new MSSqlMetaDataModelTableAdapters.LD30ReplacedColumnTableAdapter { Connection = connection, Transaction = transaction };
                AssertTableExists(dbSchema, "LD3Method");
                var ld3methodTa = new MSSqlMetaDataModelTableAdapters.LD3MethodTableAdapter { Connection = connection, Transaction = transaction };
                AssertTableExists(dbSchema, "LD3MethodParameter");
                var ld3methodparameterTa = new MSSqlMetaDataModelTableAdapters.LD3MethodParameterTableAdapter { Connection = connection, Transaction = transaction };
                AssertTableExists(dbSchema, LD3Overlay.TableName);
                var ld3overlayTa = new MSSqlMetaDataModelTableAdapters.LD3OverlayTableAdapter { Connection = connection, Transaction = transaction };

                // Add new rows

                var changes = GetChanges(LDTABLE, DataRowState.Added);
                // Inserts go in this table order, starting with LDTABLE, so that where a later
                // table refers to an earlier one, the referenced row is written first.
                ldtableTa.Update(changes);

                changes = GetChanges(LDOBJECTTYPE, DataRowState.Added);
                ldobjecttypeTa.Update(changes);

                changes = GetChanges(LDCOLUMN, DataRowState.Added);
                ldcolumnTa.Update(changes);

                changes = GetChanges(LDTABLELINK, DataRowState.Added);
                ldtablelinkTa.Update(changes);

                changes = GetChanges(LDCOLUMNLINK, DataRowState.Added);
                ldcolumnlinkTa.Update(changes);

                changes = GetChanges(LDADDOBJECTREFTABLES, DataRowState.Added);
                ldaddobjectreftablesTa.Update(changes);

                changes = GetChanges(LD30Attribute, DataRowState.Added);
                ld30attributeTa.Update(changes);

                changes = GetChanges(LD30DetailAttribute, DataRowState.Added);
                ld30detailattributeTa.Update(changes);

                changes = GetChanges(LD30LinkedAttribute, DataRowState.Added);
                ld30linkedattributeTa.Update(changes);

                changes = GetChanges(LD30ReplacedColumn, DataRowState.Added);
                ld30ReplacedColumnTa.Update(changes);

                changes = GetChanges(LD3Method, DataRowState.Added);
                ld3methodTa.Update(changes);

                changes = GetChanges(LD3MethodParameter, DataRowState.Added);
                ld3methodparameterTa.Update(changes);

                changes = GetChanges(LD3Overlay, DataRowState.Added);
                ld3overlayTa.Update(changes);

                // Update modified rows

                changes = GetChanges(LDTABLE, DataRowState.Modified);
                // Updates follow the same table order as the inserts.
                ldtableTa.Update(changes);

                changes = GetChanges(LDOBJECTTYPE, DataRowState.Modified);
                ldobjecttypeTa.Update(changes);

                changes = GetChanges(LDCOLUMN, DataRowState.Modified);
                ldcolumnTa.Update(changes);

                changes = GetChanges(LDTABLELINK, DataRowState.Modified);
                ldtablelinkTa.Update(changes);

                changes = GetChanges(LDCOLUMNLINK, DataRowState.Modified);
                ldcolumnlinkTa.Update(changes);

                changes = GetChanges(LDADDOBJECTREFTABLES, DataRowState.Modified);
                ldaddobjectreftablesTa.Update(changes);

                changes = GetChanges(LD30Attribute, DataRowState.Modified);
                ld30attributeTa.Update(changes);

                changes = GetChanges(LD30DetailAttribute, DataRowState.Modified);
                ld30detailattributeTa.Update(changes);

                changes = GetChanges(LD30LinkedAttribute, DataRowState.Modified);
                ld30linkedattributeTa.Update(changes);

                changes = GetChanges(LD30ReplacedColumn, DataRowState.Modified);
                ld30ReplacedColumnTa.Update(changes);

                changes = GetChanges(LD3Method, DataRowState.Modified);
                ld3methodTa.Update(changes);

                changes = GetChanges(LD3MethodParameter, DataRowState.Modified);
                ld3methodparameterTa.Update(changes);

                changes = GetChanges(LD3Overlay, DataRowState.Modified);
                ld3overlayTa.Update(changes);

                // Delete rows being deleted

                changes = GetChanges(LD3Overlay, DataRowState.Deleted);
                // Deletes run in exactly the reverse order of the inserts, LD3Overlay first and
                // LDTABLE last. Rows that may refer to others are therefore removed before the
                // rows they refer to.
                ld3overlayTa.Update(changes);

                changes = GetChanges(LD3MethodParameter, DataRowState.Deleted);
                ld3methodparameterTa.Update(changes);

                changes = GetChanges(LD3Method, DataRowState.Deleted);
                ld3methodTa.Update(changes);

                changes = GetChanges(LD30ReplacedColumn, DataRowState.Deleted);
                ld30ReplacedColumnTa.Update(changes);

                changes = GetChanges(LD30LinkedAttribute, DataRowState.Deleted);
                ld30linkedattributeTa.Update(changes);

                changes = GetChanges(LD30DetailAttribute, DataRowState.Deleted);
                ld30detailattributeTa.Update(changes);

                changes = GetChanges(LD30Attribute, DataRowState.Deleted);
                ld30attributeTa.Update(changes);

                changes = GetChanges(LDADDOBJECTREFTABLES, DataRowState.Deleted);
                ldaddobjectreftablesTa.Update(changes);

                changes = GetChanges(LDCOLUMNLINK, DataRowState.Deleted);
                ldcolumnlinkTa.Update(changes);

                changes = GetChanges(LDTABLELINK, DataRowState.Deleted);
                ldtablelinkTa.Update(changes);

                changes = GetChanges(LDCOLUMN, DataRowState.Deleted);
                ldcolumnTa.Update(changes);

                changes = GetChanges(LDOBJECTTYPE, DataRowState.Deleted);
                ldobjecttypeTa.Update(changes);

                changes = GetChanges(LDTABLE, DataRowState.Deleted);
                ldtableTa.Update(changes);

                // Reached only when every Update above has succeeded; nothing becomes permanent
                // before this call.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Returns the rows of table that are in rowStateFilter. DataTable.GetChanges returns null
        /// when no row is in that state, and the shared empty array is returned then. The rows come
        /// from the new table that GetChanges builds, so they are copies: the adapter updates those
        /// copies, and the rows in this model keep their row state. Example: a table with two Added
        /// rows and one Modified row gives two rows for Added and one for Modified.
        /// </summary>
        private static DataRow[] GetChanges(DataTable table, DataRowState rowStateFilter)
        {
            var changeTable = table.GetChanges(rowStateFilter);
            if (changeTable == null)
                return noChanges;
            var changes = changeTable.Rows;
            var result = new DataRow[changes.Count];
            for (var i = 0; i < result.Length; i++)
            {
                result[i] = changes[i];
            }
            return result;
        }

        #endregion

        #region Export/import metadata

        /// <summary>
        /// Builds a standalone MetadataModel by merging each LD table into it, including LDOBJECT,
        /// LDOPERTYPE and LDRIGHT, which Save does not write. AcceptChanges marks every exported
        /// row Unchanged, so the copy carries no pending changes even if this model had some.
        /// </summary>
        public MetadataModel Export()
        {
            var ds = new MetadataModel();
            ds.LDOPTION.Merge(LDOPTION);
            ds.LDOBJECT.Merge(LDOBJECT);
            ds.LDOBJECTTYPE.Merge(LDOBJECTTYPE);
            ds.LDTABLE.Merge(LDTABLE);
            ds.LDCOLUMN.Merge(LDCOLUMN);
            ds.LDTABLELINK.Merge(LDTABLELINK);
            ds.LDCOLUMNLINK.Merge(LDCOLUMNLINK);
            ds.LDADDOBJECTREFTABLES.Merge(LDADDOBJECTREFTABLES);
            ds.LD30Attribute.Merge(LD30Attribute);
            ds.LD30DetailAttribute.Merge(LD30DetailAttribute);
            ds.LD30LinkedAttribute.Merge(LD30LinkedAttribute);
            ds.LD30ReplacedColumn.Merge(LD30ReplacedColumn);
            ds.LD3Method.Merge(LD3Method);
            ds.LD3MethodParameter.Merge(LD3MethodParameter);
            ds.LD3Overlay.Merge(LD3Overlay);
            ds.LDOPERTYPE.Merge(LDOPERTYPE);
            ds.LDRIGHT.Merge(LDRIGHT);
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// Replaces this model's content with the imported tables. A non-empty LDTABLE only
        /// produces a warning, and Clear then empties every table before merging, so imported rows
        /// are not combined with old ones. LDOBJECT is imported but LDOPERTYPE and LDRIGHT are not,
        /// so those two stay empty after Clear. The final AcceptChanges leaves the imported rows
        /// Unchanged, so a following Save sends none of them unless they are edited.
        /// </summary>
        public void Import(MetadataModel metadata)
        {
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
            LD30Attribute.Merge(metadata.LD30Attribute);
            LD30DetailAttribute.Merge(metadata.LD30DetailAttribute);
            LD30LinkedAttribute.Merge(metadata.LD30LinkedAttribute);
            LD30ReplacedColumn.Merge(metadata.LD30ReplacedColumn);
            LD3Method.Merge(metadata.LD3Method);
            LD3MethodParameter.Merge(metadata.LD3MethodParameter);
            LD3Overlay.Merge(metadata.LD3Overlay);
            AcceptChanges();
        }

        /// <summary>
        /// Hands each table pair to SynchronizationHelper in the order Save inserts them, with
        /// LDOPTION first; LDOBJECT, LDOPERTYPE and LDRIGHT are not passed.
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
            SynchronizationHelper.Synchronize(LD30Attribute, metadata.LD30Attribute);
            SynchronizationHelper.Synchronize(LD30DetailAttribute, metadata.LD30DetailAttribute);
            SynchronizationHelper.Synchronize(LD30LinkedAttribute, metadata.LD30LinkedAttribute);
            SynchronizationHelper.Synchronize(LD30ReplacedColumn, metadata.LD30ReplacedColumn);
            SynchronizationHelper.Synchronize(LD3Method, metadata.LD3Method);
            SynchronizationHelper.Synchronize(LD3MethodParameter, metadata.LD3MethodParameter);
            SynchronizationHelper.Synchronize(LD3Overlay, metadata.LD3Overlay);
        }

        #endregion

        /// <summary>
        /// Source of connections and of the masked connection string; it must be set before Fill,
        /// FillForCustomSchema or Save is called.
        /// </summary>
        public IDatabaseProvider DatabaseProvider { get; set; }

        #region Fill schema private methods

        /// <summary>
        /// Clears dbSchema, then runs the version log and the six schema reads on one connection,
        /// and finally marks all rows read Unchanged. A DbException while opening is rethrown as
        /// AuthenticationException, passing the original exception along. Failures in the reads
        /// themselves propagate as they are.
        /// </summary>
        private void FillSchema(DatabaseSchema dbSchema)
        {
            dbSchema.Clear();
            using (var connection = DatabaseProvider.CreateConnection())
            {
                // Only the masked form of the connection string is logged, together with the
                // timeout in effect.
                log.InfoFormat("FillSchema: ConnectionString (password masked):`{0}`, commandTimeout={1}", DatabaseProvider.GetMaskedConnectionString(), commandTimeout);
                if (connection.State == ConnectionState.Closed)
                {
                    try
                    {
                        connection.Open();
                    }
                    catch (DbException exception)
                    {
                        // Only DbException is wrapped; any other exception from Open passes
                        // through unchanged.
                        throw new AuthenticationException("Не удалось подключиться к базе данных", exception, log);
                    }
                }

                LogServerVersion(connection);
                FillTables(dbSchema, connection);
                FillViews(dbSchema, connection);
                FillColumns(dbSchema, connection);
                FillForeignKeys(dbSchema, connection);
                FillRoutines(dbSchema, connection);
                FillParameters(dbSchema, connection);
            }
            dbSchema.AcceptChanges();
        }

        private static void LogServerVersion(IDbConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = "select @@version";
                cmd.CommandTimeout = commandTimeout;
                log.Info(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Adds one DBTable row per result row. TableExists later searches this list, so
        /// LoadMetadata treats a table that is missing here as absent.
        /// </summary>
        private static void FillTables(DatabaseSchema dbSchema, IDbConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = TablesQuery;
                cmd.CommandTimeout = commandTimeout;
                using (var reader = cmd.ExecuteReader())
                {
                    var dbTableDataTable = dbSchema.DBTable;
                    while (reader.Read())
                    {
                        var Schema = reader.GetString(0);
                        var TableName = reader.GetString(1);
                        dbTableDataTable.AddDBTableRow(Schema, TableName);
                    }
                    log.InfoFormat("{0} таблиц", dbTableDataTable.Count);
                }
            }
        }

        private static void FillViews(DatabaseSchema dbSchema, IDbConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = ViewsQuery;
                cmd.CommandTimeout = commandTimeout;

                using (var reader = cmd.ExecuteReader())
                {
                    var dbViewDataTable = dbSchema.DBView;
                    while (reader.Read())
                    {
                        var Schema = reader.GetString(0);
                        var TableName = reader.GetString(1);
                        // reader[2] yields DBNull for a NULL definition; when ConvertTo returns
                        // null, an empty string is stored instead.
                        var VIEW_DEFINITION = CommonUtils.ConvertTo<string>(reader[2]);
                        dbViewDataTable.AddDBViewRow(Schema, TableName, VIEW_DEFINITION ?? String.Empty);
                    }
                    log.InfoFormat("{0} вьюх", dbViewDataTable.Count);
                }
            }
        }

        /// <summary>
        /// Builds one DBColumn row per result row. DATA_TYPE is translated by SqlToRepositoryType
        /// and stored as the enum name. An unmapped type is kept under the name of
        /// DataTypes.Unknown rather than dropped, with a warning naming the table and column.
        /// Length and Precision are assigned only when the source value is not NULL. For example,
        /// nvarchar(50) sets Length 50, int sets Precision 10, and nvarchar(max) reports Length -1.
        /// </summary>
        private static void FillColumns(DatabaseSchema dbSchema, IDbConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = ColumnsQuery;
                cmd.CommandTimeout = commandTimeout;

                using (var reader = cmd.ExecuteReader())
                {
                    var dbColumnDataTable = dbSchema.DBColumn;
                    while (reader.Read())
                    {
                        var row = dbColumnDataTable.NewDBColumnRow();
                        row.Schema = reader.GetString(0);
                        row.TableName = reader.GetString(1);
                        var COLUMN_NAME = reader.GetString(2);
                        row.ColumnName = COLUMN_NAME;
                        var DATA_TYPE = reader.GetString(3);
                        var dataType = SqlToRepositoryType(DATA_TYPE);
                        if (dataType == DataTypes.Unknown)
                        {
                            log.WarnFormat("FillColumns: столбец неопознанного типа `{2}`. table `{0}`, column `{1}`", row.TableName, COLUMN_NAME, DATA_TYPE);
                        }
                        row.DataTypeName = dataType.ToString();
                        if (!reader.IsDBNull(4))
                        {
                            row.Length = CommonUtils.ConvertTo<int>(reader[4]);
                        }
                        if (!reader.IsDBNull(5))
                        {
                            row.Precision = CommonUtils.ConvertTo<int>(reader[5]);
                        }
                        // A NULL key position from the left join means the column is outside the
                        // primary key.
                        var isKey = !reader.IsDBNull(6);
                        row.IsPrimaryKey = isKey;
                        if (isKey)
                        {
                            // Converts the 1-based key position to 0-based, so the second key
                            // column gets PKeyOrder 1.
                            row.PKeyOrder = CommonUtils.ConvertTo<int>(reader[6]) - 1;
                        }
                        dbColumnDataTable.AddDBColumnRow(row);
                    }
                    log.InfoFormat("{0} колонок", dbColumnDataTable.Count);
                }
            }
        }

        /// <summary>
        /// Maps INFORMATION_SCHEMA type names by exact, case-sensitive match. Several SQL types
        /// share one result: bit and tinyint become Integer, datetime2 becomes DateTime and
        /// uniqueidentifier becomes BINARY. Any unlisted name, such as numeric, time or xml, logs a
        /// warning and returns Unknown, and the callers then log a second warning with their own
        /// context.
        /// </summary>
        private static DataTypes SqlToRepositoryType(String sqlTypeName)
        {
            switch (sqlTypeName)
            {
                case "int":
                case "bigint":
                case "smallint":
                    return DataTypes.Integer;
                case "uniqueidentifier":
                    return DataTypes.BINARY;
                case "float":
                case "real":
                    return DataTypes.Float;
                case "date":
                case "datetime":
                    return DataTypes.DateTime;
                case "char":
                case "nchar":
                case "varchar":
                case "nvarchar":
                    return DataTypes.String;
                case "text":
                case "ntext":
                    return DataTypes.String;
                case "binary":
                case "varbinary":
                    return DataTypes.ByteArray;
                case "image":
                    return DataTypes.ByteArray;
                case "decimal":
                case "money":
                case "bit":
                case "tinyint":
                    return DataTypes.Integer;
                case "datetime2":
                case "smalldatetime":
                    return DataTypes.DateTime;
                default:
                    log.WarnFormat("SqlToRepositoryType: неподдерживаемый тип: {0}", sqlTypeName);
                    return DataTypes.Unknown;
            }
        }

        /// <summary>
        /// Adds one ForeignKey row per column pair. Before adding, it looks for a row with the same
        /// six values: primary and secondary schema, table and column. If such a row exists, the
        /// new pair is skipped and a warning names the kept constraint and the duplicate. Example:
        /// two constraints that both link Orders.CustomerId to Customers.Id leave only the one read
        /// first, and the query has no ORDER BY, so the server decides which one that is.
        /// </summary>
        private static void FillForeignKeys(DatabaseSchema dbSchema, IDbConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = ForeignKeysQuery;
                cmd.CommandTimeout = commandTimeout;

                using (var reader = cmd.ExecuteReader())
                {
                    var foreignKeyDataTable = dbSchema.ForeignKey;
                    while (reader.Read())
                    {
                        var ForeignKeyName = reader.GetString(0);
                        var SecondarySchema = reader.GetString(1);
                        var SecondaryTableName = reader.GetString(2);
                        var SecondaryColumnName = reader.GetString(3);
                        var PrimarySchema = reader.GetString(4);
                        var PrimaryTableName = reader.GetString(5);
                        var PrimaryColumnName = reader.GetString(6);

                        var row =
                            foreignKeyDataTable.FindByPrimarySchemaPrimaryTableNamePrimaryColumnNameSecondarySchemaSecondaryTableNameSecondaryColumnName(
                                PrimarySchema, PrimaryTableName, PrimaryColumnName,
                                SecondarySchema, SecondaryTableName, SecondaryColumnName);
                        // A null result means this column pair has not been seen yet.
                        if (row == null)
                        {
                            foreignKeyDataTable.AddForeignKeyRow(
                                ForeignKeyName,
                                PrimarySchema, PrimaryTableName, PrimaryColumnName,
                                SecondarySchema, SecondaryTableName, SecondaryColumnName);
                        }
                        else
                        {
                            log.WarnFormat("FillForeignKeys: Ключ уже есть: {0} {1} {2} {3} {4} {5} {6}, дубликат {7}",
                                           row.ForeignKeyName,
                                           row.PrimarySchema, row.PrimaryTableName, row.PrimaryColumnName,
                                           row.SecondarySchema, row.SecondaryTableName, row.SecondaryColumnName,
                                           ForeignKeyName);
                        }
                    }
                    log.InfoFormat("{0} внешних ключей", foreignKeyDataTable.Count);
                }
            }
        }

        /// <summary>
        /// Adds one DBRoutine row per dbo routine, storing schema, specific name and routine name
        /// exactly as read.
        /// </summary>
        private static void FillRoutines(DatabaseSchema dbSchema, IDbConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = RoutinesQuery;
                cmd.CommandTimeout = commandTimeout;
                using (var reader = cmd.ExecuteReader())
                {
                    var routineDataTable = dbSchema.DBRoutine;
                    while (reader.Read())
                    {
                        var SPECIFIC_SCHEMA = reader.GetString(0);
                        var SPECIFIC_NAME = reader.GetString(1);
                        var ROUTINE_NAME = reader.GetString(2);
                        routineDataTable.AddDBRoutineRow(SPECIFIC_SCHEMA, SPECIFIC_NAME, ROUTINE_NAME);
                    }
                    log.InfoFormat("{0} хранимок", routineDataTable.Count);
                }
            }
        }

        /// <summary>
        /// Adds one DBParameter row per named parameter whose position is not 0. Rows with a NULL
        /// name are logged at Info and skipped, and rows at position 0 are logged at Debug and
        /// skipped. Mode and data type are converted to enum names before storing, so the table
        /// holds Input/InputOutput and DataTypes names rather than SQL text.
        /// </summary>
        private static void FillParameters(DatabaseSchema dbSchema, IDbConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = ParametersQuery;
                cmd.CommandTimeout = commandTimeout;
                using (var reader = cmd.ExecuteReader())
                {
                    var dbParameterDataTable = dbSchema.DBParameter;
                    while (reader.Read())
                    {
                        var SPECIFIC_SCHEMA = reader.GetString(0);
                        var SPECIFIC_NAME = reader.GetString(1);
                        if (reader.IsDBNull(2))
                        {
                            log.InfoFormat("FillParameters: выходной параметр? parameterName==null, routine `{0}`", SPECIFIC_NAME);
                            continue;
                        }

                        var PARAMETER_NAME = reader.GetString(2);
                        var ORDINAL_POSITION = reader.GetInt32(3);
                        if (ORDINAL_POSITION == 0)
                        {
                            // Первый параметр с нулевой позицией всегда выходной? Иногда встречается почему-то. В качестве осевого пропускаем.
                            log.DebugFormat("FillParameters: выходной параметр? position={0}, routine `{1}`, parameter `{2}`", ORDINAL_POSITION, SPECIFIC_NAME, PARAMETER_NAME);
                            continue;
                        }

                        var PARAMETER_MODE = reader.GetString(4);
                        // Mode text is replaced by a ParameterDirection name; see
                        // SqlToParameterDirection for the mapping.
                        PARAMETER_MODE = SqlToParameterDirection(PARAMETER_MODE);
                        var DATA_TYPE = reader.GetString(5);
                        var dataType = SqlToRepositoryType(DATA_TYPE);
                        if (dataType == DataTypes.Unknown)
                        {
                            log.WarnFormat("FillParameters: параметр неопознанного типа `{2}`. routine `{0}`, parameter `{1}`", SPECIFIC_NAME, PARAMETER_NAME, DATA_TYPE);
                        }
                        // An unmapped parameter type is stored under the name of
                        // DataTypes.Unknown, the same way as for columns.
                        DATA_TYPE = dataType.ToString();
                        dbParameterDataTable.AddDBParameterRow(SPECIFIC_SCHEMA, SPECIFIC_NAME, PARAMETER_NAME, ORDINAL_POSITION, PARAMETER_MODE, DATA_TYPE);
                    }
                    log.InfoFormat("{0} параметров", dbParameterDataTable.Count);
                }
            }
        }

        /// <summary>
        /// Exact comparison: "IN" gives "Input", and any other mode, such as "OUT" or "INOUT",
        /// gives "InputOutput".
        /// </summary>
        private static String SqlToParameterDirection(string direction)
        {
            var parameterDirection = direction == "IN" ? ParameterDirection.Input : ParameterDirection.InputOutput;
            return parameterDirection.ToString();
        }

        #endregion

        #region Load metadata private methods

        /// <summary>
        /// Clears this DataSet, then fills the LD tables in sequence through adapters that share
        /// one connection and transaction. Each adapter must carry the transaction because
        /// SqlClient rejects commands on a connection with a pending local transaction unless they
        /// are enlisted in it. Tables without a TableExists check are read unconditionally, so if
        /// one of them is missing its Fill call fails with a SQL error.
        /// </summary>
        private void LoadMetadata(DatabaseSchema databaseSchema)
        {
            Clear();
            using (var connection = (SqlConnection)DatabaseProvider.CreateConnection())
            {
                if (connection.State == ConnectionState.Closed)
                    connection.Open();

                var transaction = connection.BeginTransaction();

                var ldoptionTable = new MSSqlMetaDataModelTableAdapters.LDOPTIONTableAdapter { Connection = connection, Transaction = transaction };
                ldoptionTable.Fill(LDOPTION);

                var ldobjectTable = new MSSqlMetaDataModelTableAdapters.LDOBJECTTableAdapter { Connection = connection, Transaction = transaction };
                ldobjectTable.Fill(LDOBJECT);

                var ldobjecttypeTable = new MSSqlMetaDataModelTableAdapters.LDOBJECTTYPETableAdapter { Connection = connection, Transaction = transaction };
                ldobjecttypeTable.Fill(LDOBJECTTYPE);

                var ldtableTable = new MSSqlMetaDataModelTableAdapters.LDTABLETableAdapter { Connection = connection, Transaction = transaction };
                ldtableTable.Fill(LDTABLE);

                var ldcolumnTable = new MSSqlMetaDataModelTableAdapters.LDCOLUMNTableAdapter { Connection = connection, Transaction = transaction };
                ldcolumnTable.Fill(LDCOLUMN);

                var ldtablelinkTable = new MSSqlMetaDataModelTableAdapters.LDTABLELINKTableAdapter { Connection = connection, Transaction = transaction };
                ldtablelinkTable.Fill(LDTABLELINK);

                var ldcolumnlinkTable = new MSSqlMetaDataModelTableAdapters.LDCOLUMNLINKTableAdapter { Connection = connection, Transaction = transaction };
                ldcolumnlinkTable.Fill(LDCOLUMNLINK);

                var ldaddobjectreftablesTable = new MSSqlMetaDataModelTableAdapters.LDADDOBJECTREFTABLESTableAdapter { Connection = connection, Transaction = transaction };
                ldaddobjectreftablesTable.Fill(LDADDOBJECTREFTABLES);

                // Optional tables are read only when the schema lists them under dbo; otherwise
                // they stay empty after Clear and a warning is logged.
                if (TableExists(databaseSchema, "LD30Attribute"))
                {
                    var ld30attributeTable = new MSSqlMetaDataModelTableAdapters.LD30AttributeTableAdapter { Connection = connection, Transaction = transaction };
                    ld30attributeTable.Fill(LD30Attribute);
                }

                if (TableExists(databaseSchema, "LD30DetailAttribute"))
                {
                    var ld30detailattributeTable = new MSSqlMetaDataModelTableAdapters.LD30DetailAttributeTableAdapter { Connection = connection, Transaction = transaction };
                    ld30detailattributeTable.Fill(LD30DetailAttribute);
                }

                if (TableExists(databaseSchema, "LD30LinkedAttribute"))
                {
                    var ld30linkedattributeTable = new MSSqlMetaDataModelTableAdapters.LD30LinkedAttributeTableAdapter { Connection = connection, Transaction = transaction };
                    ld30linkedattributeTable.Fill(LD30LinkedAttribute);
                }

                if (TableExists(databaseSchema, "LD30ReplacedColumn"))
                {
                    var ld30ReplacedColumnTa = new MSSqlMetaDataModelTableAdapters.LD30ReplacedColumnTableAdapter { Connection = connection, Transaction = transaction };
                    ld30ReplacedColumnTa.Fill(LD30ReplacedColumn);
                }

                if (TableExists(databaseSchema, "LD3Method"))
                {
                    var ld3MethodTa = new MSSqlMetaDataModelTableAdapters.LD3MethodTableAdapter { Connection = connection, Transaction = transaction };
                    ld3MethodTa.Fill(LD3Method);
                }

                if (TableExists(databaseSchema, "LD3MethodParameter"))
                {
                    var ld3methodparameterTable = new MSSqlMetaDataModelTableAdapters.LD3MethodParameterTableAdapter { Connection = connection, Transaction = transaction };
                    ld3methodparameterTable.Fill(LD3MethodParameter);
                }

                // The check uses the typed table's own TableName rather than a literal, so it
                // follows that table's name.
                if (TableExists(databaseSchema, LD3Overlay.TableName))
                {
                    var ld3overlayTable = new MSSqlMetaDataModelTableAdapters.LD3OverlayTableAdapter { Connection = connection, Transaction = transaction };
                    ld3overlayTable.Fill(LD3Overlay);
                }

                // LDOPERTYPE and LDRIGHT are loaded so that Export can include them; Save does not
                // write them.
                var ldOperTypTable = new MSSqlMetaDataModelTableAdapters.LDOPERTYPETableAdapter { Connection = connection, Transaction = transaction };
                ldOperTypTable.Fill(LDOPERTYPE);

                var qaTable = new MSSqlMetaDataModelTableAdapters.LDRIGHTTableAdapter { Connection = connection, Transaction = transaction };
                qaTable.Fill(LDRIGHT);
            }
            // Marks every loaded row Unchanged, making the loaded state the baseline against which
            // Save finds changes.
            AcceptChanges();
        }

        private static void AssertTableExists(DatabaseSchema databaseSchema, String tableName)
        {
        }

        /// <summary>
        /// Looks up the key (dbo, tableName) in DBTable; a miss logs a warning and returns false.
        /// Example: with an empty schema, every optional table is reported absent and LoadMetadata
        /// skips it.
        /// </summary>
        private static Boolean TableExists(DatabaseSchema databaseSchema, String tableName)
        {
            var exists = databaseSchema.DBTable
                                       .FindBySchemaTableName("dbo", tableName) != null;
            if (!exists)
            {
                log.WarnFormat("В базе данных отсутствует таблица {0}", tableName);
            }
            return exists;
        }

        #endregion
    }
}
