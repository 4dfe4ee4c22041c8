/*
 * Holds a typed ADO.NET DataSet that describes the structure of a database in six tables: base
 * tables, views, table columns, foreign-key column pairs, routines and routine parameters. The
 * DataSet constructor builds each table once and registers it in Tables. Each table class declares
 * its columns, marks which ones reject DBNull and sets a composite primary key; its Find method
 * looks rows up by those key values through Rows.Find. The row classes wrap column access by name.
 * Getters for nullable columns throw StrongTypingException on DBNull and pair with an IsXNull
 * test. No DataRelation joins the tables; they refer to each other only through equal name values.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas
{
    using System;
    using System.Data;

    /// <summary>
    /// Structure of the live database as read by a low level metadata model: tables, views, columns,
    /// foreign keys, routines and their parameters.
    /// </summary>
    [Serializable]
    public partial class DatabaseSchema : DataSet
    {
        /// <summary>
        /// Each field is assigned once in the constructor and never replaced, so the typed
        /// properties below always return the instances registered in Tables.
        /// </summary>
        private readonly DBTableDataTable _tableDBTable;
        private readonly DBViewDataTable _tableDBView;
        private readonly DBColumnDataTable _tableDBColumn;
        private readonly ForeignKeyDataTable _tableForeignKey;
        private readonly DBRoutineDataTable _tableDBRoutine;
        private readonly DBParameterDataTable _tableDBParameter;

        public DatabaseSchema()
        {
            // DataSetName and Namespace become the root element name and XML namespace when the
            // DataSet is written with WriteXml or WriteXmlSchema.
            DataSetName = "DatabaseSchema";
            Namespace = "http://schemas.vendor.example/MetaData/201101/DatabaseSchema";
            // Each table is created and added to Tables straight away. A DataTable can belong to
            // only one DataSet, so these instances cannot join another one. No DataRelation is
            // added, so a DBColumn row belongs to a DBTable row only because its Schema and
            // TableName values are equal.
            _tableDBTable = new DBTableDataTable();
            Tables.Add(_tableDBTable);
            _tableDBView = new DBViewDataTable();
            Tables.Add(_tableDBView);
            _tableDBColumn = new DBColumnDataTable();
            Tables.Add(_tableDBColumn);
            _tableForeignKey = new ForeignKeyDataTable();
            Tables.Add(_tableForeignKey);
            _tableDBRoutine = new DBRoutineDataTable();
            Tables.Add(_tableDBRoutine);
            _tableDBParameter = new DBParameterDataTable();
            Tables.Add(_tableDBParameter);
        }

        public DBTableDataTable DBTable
        {
            get { return _tableDBTable; }
        }

        public DBViewDataTable DBView
        {
            get { return _tableDBView; }
        }

        public DBColumnDataTable DBColumn
        {
            get { return _tableDBColumn; }
        }

        public ForeignKeyDataTable ForeignKey
        {
            get { return _tableForeignKey; }
        }

        public DBRoutineDataTable DBRoutine
        {
            get { return _tableDBRoutine; }
        }

        public DBParameterDataTable DBParameter
        {
            get { return _tableDBParameter; }
        }

        /// <summary>
        /// Base tables.
        /// </summary>
        [Serializable]
        public partial class DBTableDataTable : TypedTableBase<DBTableRow>
        {
            /// <summary>
            /// Both columns reject DBNull and together form the primary key, which also adds a
            /// unique constraint. A second row with the same Schema and TableName throws
            /// ConstraintException. String comparison follows CaseSensitive, which is false by
            /// default, so HR/EMP and hr/emp count as the same key.
            /// </summary>
            public DBTableDataTable()
            {
                TableName = "DBTable";
                Columns.Add(new DataColumn("Schema", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("TableName", typeof(string)) { AllowDBNull = false });
                PrimaryKey = new[] { SchemaColumn, TableNameColumn };
            }

            /// <summary>
            /// Count and the indexer read the Rows collection directly. An index outside 0 to Count
            /// - 1 throws IndexOutOfRangeException.
            /// </summary>
            public int Count
            {
                get { return Rows.Count; }
            }

            public DBTableRow this[int index]
            {
                get { return (DBTableRow)Rows[index]; }
            }

            public DataColumn SchemaColumn
            {
                get { return Columns["Schema"]; }
            }

            public DataColumn TableNameColumn
            {
                get { return Columns["TableName"]; }
            }

            /// <summary>
            /// NewRow goes through NewRowFromBuilder below, so this cast always succeeds. The row
            /// stays detached, holding DBNull in every column, until it is filled and added.
            /// </summary>
            public DBTableRow NewDBTableRow()
            {
                return (DBTableRow)NewRow();
            }

            /// <summary>
            /// The row must come from this table's NewDBTableRow and must not be added already,
            /// otherwise Rows.Add throws ArgumentException. A DBNull key value throws
            /// NoNullAllowedException, and a repeated Schema and TableName pair throws
            /// ConstraintException.
            /// </summary>
            public void AddDBTableRow(DBTableRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Both key values are set before Rows.Add, so the constraint check sees the final row.
            /// A null for either argument makes the call throw, and no row is added.
            /// </summary>
            public DBTableRow AddDBTableRow(string @schema, string @tablename)
            {
                var row = NewDBTableRow();
                row.Schema = @schema;
                row.TableName = @tablename;
                Rows.Add(row);
                return row;
            }

            /// <summary>
            /// Rows.Find takes the values in primary-key order, Schema then TableName, and returns
            /// null when nothing matches. For example, after AddDBTableRow("HR", "EMP"),
            /// FindBySchemaTableName("HR", "EMP") returns that row, while ("HR", "DEPT") returns
            /// null.
            /// </summary>
            public DBTableRow FindBySchemaTableName(string @schema, string @tableName)
            {
                return (DBTableRow)Rows.Find(new object[] { @schema, @tableName });
            }

            /// <summary>
            /// DataTable.Clone and Copy call CreateInstance, so copies of this table stay
            /// DBTableDataTable.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new DBTableDataTable();
            }

            /// <summary>
            /// Every row this table creates, through NewRow or while loading data, comes from here.
            /// This is what keeps the casts to DBTableRow elsewhere in the class valid.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DBTableRow(builder);
            }

            /// <summary>
            /// DataTable uses this type for the row arrays it builds, such as the result of Select.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(DBTableRow);
            }
        }

        public partial class DBTableRow : DataRow
        {
            /// <summary>
            /// The constructor is internal, so rows are made only by the table through
            /// NewRowFromBuilder.
            /// </summary>
            internal DBTableRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Schema
            {
                // This is a plain cast with no null check. Once the row is in the table the column
                // cannot hold DBNull, but on a fresh detached row that was never set the cast
                // throws InvalidCastException.
                get { return (string)this["Schema"]; }
                set { this["Schema"] = value; }
            }

            public string TableName
            {
                get { return (string)this["TableName"]; }
                set { this["TableName"] = value; }
            }
        }

        /// <summary>
        /// Views with their definition text.
        /// </summary>
        [Serializable]
        public partial class DBViewDataTable : TypedTableBase<DBViewRow>
        {
            public DBViewDataTable()
            {
                // The key is Schema and ViewName. Views and base tables sit in separate tables, so
                // a view may share a name with a table without any conflict.
                TableName = "DBView";
                Columns.Add(new DataColumn("Schema", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("ViewName", typeof(string)) { AllowDBNull = false });
                // ViewDefinition is the only column of this table that may stay DBNull.
                Columns.Add(new DataColumn("ViewDefinition", typeof(string)) { AllowDBNull = true });
                PrimaryKey = new[] { SchemaColumn, ViewNameColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public DBViewRow this[int index]
            {
                get { return (DBViewRow)Rows[index]; }
            }

            public DataColumn SchemaColumn
            {
                get { return Columns["Schema"]; }
            }

            public DataColumn ViewNameColumn
            {
                get { return Columns["ViewName"]; }
            }

            public DataColumn ViewDefinitionColumn
            {
                get { return Columns["ViewDefinition"]; }
            }

            public DBViewRow NewDBViewRow()
            {
                return (DBViewRow)NewRow();
            }

            public void AddDBViewRow(DBViewRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Schema and ViewName must be non-null and must form a new key. Otherwise the call
            /// throws and no row is added.
            /// </summary>
            public DBViewRow AddDBViewRow(string @schema, string @viewname, string @viewdefinition)
            {
                var row = NewDBViewRow();
                row.Schema = @schema;
                row.ViewName = @viewname;
                row.ViewDefinition = @viewdefinition;
                Rows.Add(row);
                return row;
            }

            /// <summary>
            /// Arguments follow key order, Schema then ViewName. Returns null when no view matches.
            /// </summary>
            public DBViewRow FindBySchemaViewName(string @schema, string @viewName)
            {
                return (DBViewRow)Rows.Find(new object[] { @schema, @viewName });
            }

            /// <summary>
            /// The same roles as in DBTableDataTable: typed copies, typed rows and typed row
            /// arrays.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new DBViewDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DBViewRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(DBViewRow);
            }
        }

        public partial class DBViewRow : DataRow
        {
            internal DBViewRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Schema
            {
                get { return (string)this["Schema"]; }
                set { this["Schema"] = value; }
            }

            public string ViewName
            {
                get { return (string)this["ViewName"]; }
                set { this["ViewName"] = value; }
            }

            /// <summary>
            /// A DBNull definition is not returned as null; the getter throws
            /// StrongTypingException. Callers that may meet a view without text test
            /// IsViewDefinitionNull first.
            /// </summary>
            public string ViewDefinition
            {
                get
                {
                    if (IsNull("ViewDefinition"))
                    {
                        throw new StrongTypingException("The value for column 'ViewDefinition' in table 'DBView' is DBNull.", null);
                    }
                    return (string)this["ViewDefinition"];
                }
                set { this["ViewDefinition"] = value; }
            }

            public bool IsViewDefinitionNull()
            {
                return IsNull("ViewDefinition");
            }
        }

        /// <summary>
        /// Table columns; DataTypeName holds the repository type name.
        /// </summary>
        [Serializable]
        public partial class DBColumnDataTable : TypedTableBase<DBColumnRow>
        {
            public DBColumnDataTable()
            {
                // Schema, TableName, ColumnName and IsPrimaryKey reject DBNull and must be set
                // before the row is added. DataTypeName, Length, Precision and PKeyOrder may stay
                // DBNull.
                TableName = "DBColumn";
                Columns.Add(new DataColumn("Schema", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("TableName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("ColumnName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("DataTypeName", typeof(string)) { AllowDBNull = true });
                Columns.Add(new DataColumn("Length", typeof(int)) { AllowDBNull = true });
                Columns.Add(new DataColumn("Precision", typeof(int)) { AllowDBNull = true });
                // IsPrimaryKey is required even for ordinary columns, which set it to false.
                // PKeyOrder is a separate nullable column, and no constraint ties it to
                // IsPrimaryKey.
                Columns.Add(new DataColumn("IsPrimaryKey", typeof(bool)) { AllowDBNull = false });
                Columns.Add(new DataColumn("PKeyOrder", typeof(int)) { AllowDBNull = true });
                // The key order is Schema, ColumnName, TableName, which is not the order in which
                // the columns are declared. Rows.Find and FindBySchemaColumnNameTableName expect
                // their values in this key order.
                PrimaryKey = new[] { SchemaColumn, ColumnNameColumn, TableNameColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public DBColumnRow this[int index]
            {
                get { return (DBColumnRow)Rows[index]; }
            }

            public DataColumn SchemaColumn
            {
                get { return Columns["Schema"]; }
            }

            public DataColumn TableNameColumn
            {
                get { return Columns["TableName"]; }
            }

            public DataColumn ColumnNameColumn
            {
                get { return Columns["ColumnName"]; }
            }

            public DataColumn DataTypeNameColumn
            {
                get { return Columns["DataTypeName"]; }
            }

            public DataColumn LengthColumn
            {
                get { return Columns["Length"]; }
            }

            public DataColumn PrecisionColumn
            {
                get { return Columns["Precision"]; }
            }

            public DataColumn IsPrimaryKeyColumn
            {
                get { return Columns["IsPrimaryKey"]; }
            }

            public DataColumn PKeyOrderColumn
            {
                get { return Columns["PKeyOrder"]; }
            }

            public DBColumnRow NewDBColumnRow()
            {
                return (DBColumnRow)NewRow();
            }

            /// <summary>
            /// This table offers only the row overload of Add. Callers fill a NewDBColumnRow, set
            /// at least the four required columns and pass the row here. A missing required value
            /// throws NoNullAllowedException, and a repeated Schema, ColumnName, TableName triple
            /// throws ConstraintException.
            /// </summary>
            public void AddDBColumnRow(DBColumnRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// The column name comes before the table name. For example, ("HR", "ID", "EMP") finds
            /// column ID of table HR.EMP; swapping the last two arguments finds nothing and returns
            /// null.
            /// </summary>
            public DBColumnRow FindBySchemaColumnNameTableName(string @schema, string @columnName, string @tableName)
            {
                return (DBColumnRow)Rows.Find(new object[] { @schema, @columnName, @tableName });
            }

            /// <summary>
            /// The same roles as in DBTableDataTable: typed copies, typed rows and typed row
            /// arrays.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new DBColumnDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DBColumnRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(DBColumnRow);
            }
        }

        public partial class DBColumnRow : DataRow
        {
            internal DBColumnRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Schema
            {
                get { return (string)this["Schema"]; }
                set { this["Schema"] = value; }
            }

            public string TableName
            {
                get { return (string)this["TableName"]; }
                set { this["TableName"] = value; }
            }

            public string ColumnName
            {
                get { return (string)this["ColumnName"]; }
                set { this["ColumnName"] = value; }
            }

            /// <summary>
            /// Like every nullable getter in this row, this throws StrongTypingException on DBNull
            /// instead of returning a default. IsDataTypeNameNull tests for DBNull first.
            /// </summary>
            public string DataTypeName
            {
                get
                {
                    if (IsNull("DataTypeName"))
                    {
                        throw new StrongTypingException("The value for column 'DataTypeName' in table 'DBColumn' is DBNull.", null);
                    }
                    return (string)this["DataTypeName"];
                }
                set { this["DataTypeName"] = value; }
            }

            public bool IsDataTypeNameNull()
            {
                return IsNull("DataTypeName");
            }

            /// <summary>
            /// DBNull is not read as 0 here; it throws. IsLengthNull is what tells an unknown
            /// length from a stored zero.
            /// </summary>
            public int Length
            {
                get
                {
                    if (IsNull("Length"))
                    {
                        throw new StrongTypingException("The value for column 'Length' in table 'DBColumn' is DBNull.", null);
                    }
                    return (int)this["Length"];
                }
                set { this["Length"] = value; }
            }

            public bool IsLengthNull()
            {
                return IsNull("Length");
            }

            /// <summary>
            /// Nullable in the same way as Length. IsPrecisionNull tests for DBNull before reading.
            /// </summary>
            public int Precision
            {
                get
                {
                    if (IsNull("Precision"))
                    {
                        throw new StrongTypingException("The value for column 'Precision' in table 'DBColumn' is DBNull.", null);
                    }
                    return (int)this["Precision"];
                }
                set { this["Precision"] = value; }
            }

            public bool IsPrecisionNull()
            {
                return IsNull("Precision");
            }

            /// <summary>
            /// This is a plain cast, because the column rejects DBNull once the row is in the
            /// table.
            /// </summary>
            public bool IsPrimaryKey
            {
                get { return (bool)this["IsPrimaryKey"]; }
                set { this["IsPrimaryKey"] = value; }
            }

            /// <summary>
            /// Nullable like Length. IsPKeyOrderNull tests for DBNull before reading.
            /// </summary>
            public int PKeyOrder
            {
                get
                {
                    if (IsNull("PKeyOrder"))
                    {
                        throw new StrongTypingException("The value for column 'PKeyOrder' in table 'DBColumn' is DBNull.", null);
                    }
                    return (int)this["PKeyOrder"];
                }
                set { this["PKeyOrder"] = value; }
            }

            public bool IsPKeyOrderNull()
            {
                return IsNull("PKeyOrder");
            }
        }

        /// <summary>
        /// Foreign keys, one row per referencing and referenced column pair.
        /// </summary>
        [Serializable]
        public partial class ForeignKeyDataTable : TypedTableBase<ForeignKeyRow>
        {
            public ForeignKeyDataTable()
            {
                TableName = "ForeignKey";
                // All seven columns are required. ForeignKeyName is not part of the key, which is
                // made of the six schema, table and column names of both sides. A column pair is
                // therefore stored once even if two constraints cover it, and repeating a pair
                // throws ConstraintException.
                Columns.Add(new DataColumn("ForeignKeyName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("PrimarySchema", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("PrimaryTableName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("PrimaryColumnName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("SecondarySchema", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("SecondaryTableName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("SecondaryColumnName", typeof(string)) { AllowDBNull = false });
                // A multi-column constraint takes one row per column pair, all sharing
                // ForeignKeyName. For example, FK_X with primary side HR.CUST(A, B) and secondary
                // side HR.ORD(A, B) becomes two rows: one for A to A and one for B to B.
                PrimaryKey = new[] { PrimarySchemaColumn, PrimaryTableNameColumn, PrimaryColumnNameColumn, SecondarySchemaColumn, SecondaryTableNameColumn, SecondaryColumnNameColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public ForeignKeyRow this[int index]
            {
                get { return (ForeignKeyRow)Rows[index]; }
            }

            public DataColumn ForeignKeyNameColumn
            {
                get { return Columns["ForeignKeyName"]; }
            }

            public DataColumn PrimarySchemaColumn
            {
                get { return Columns["PrimarySchema"]; }
            }

            public DataColumn PrimaryTableNameColumn
            {
                get { return Columns["PrimaryTableName"]; }
            }

            public DataColumn PrimaryColumnNameColumn
            {
                get { return Columns["PrimaryColumnName"]; }
            }

            public DataColumn SecondarySchemaColumn
            {
                get { return Columns["SecondarySchema"]; }
            }

            public DataColumn SecondaryTableNameColumn
            {
                get { return Columns["SecondaryTableName"]; }
            }

            public DataColumn SecondaryColumnNameColumn
            {
                get { return Columns["SecondaryColumnName"]; }
            }

            public ForeignKeyRow NewForeignKeyRow()
            {
                return (ForeignKeyRow)NewRow();
            }

            public void AddForeignKeyRow(ForeignKeyRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// All seven values are set before Rows.Add. Every argument must be non-null, or the
            /// call throws and no row is added.
            /// </summary>
            public ForeignKeyRow AddForeignKeyRow(string @foreignkeyname, string @primaryschema, string @primarytablename, string @primarycolumnname, string @secondaryschema, string @secondarytablename, string @secondarycolumnname)
            {
                var row = NewForeignKeyRow();
                row.ForeignKeyName = @foreignkeyname;
                row.PrimarySchema = @primaryschema;
                row.PrimaryTableName = @primarytablename;
                row.PrimaryColumnName = @primarycolumnname;
                row.SecondarySchema = @secondaryschema;
                row.SecondaryTableName = @secondarytablename;
                row.SecondaryColumnName = @secondarycolumnname;
                Rows.Add(row);
                return row;
            }

            /// <summary>
            /// Arguments come in key order, primary side first. The constraint name cannot be
            /// searched here because it is not in the key; finding all rows of one constraint takes
            /// Select or a loop. Returns null when nothing matches.
            /// </summary>
            public ForeignKeyRow FindByPrimarySchemaPrimaryTableNamePrimaryColumnNameSecondarySchemaSecondaryTableNameSecondaryColumnName(string @primarySchema, string @primaryTableName, string @primaryColumnName, string @secondarySchema, string @secondaryTableName, string @secondaryColumnName)
            {
                return (ForeignKeyRow)Rows.Find(new object[] { @primarySchema, @primaryTableName, @primaryColumnName, @secondarySchema, @secondaryTableName, @secondaryColumnName });
            }

            /// <summary>
            /// The same roles as in DBTableDataTable: typed copies, typed rows and typed row
            /// arrays.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new ForeignKeyDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ForeignKeyRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(ForeignKeyRow);
            }
        }

        public partial class ForeignKeyRow : DataRow
        {
            internal ForeignKeyRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ForeignKeyName
            {
                get { return (string)this["ForeignKeyName"]; }
                set { this["ForeignKeyName"] = value; }
            }

            public string PrimarySchema
            {
                get { return (string)this["PrimarySchema"]; }
                set { this["PrimarySchema"] = value; }
            }

            public string PrimaryTableName
            {
                get { return (string)this["PrimaryTableName"]; }
                set { this["PrimaryTableName"] = value; }
            }

            public string PrimaryColumnName
            {
                get { return (string)this["PrimaryColumnName"]; }
                set { this["PrimaryColumnName"] = value; }
            }

            public string SecondarySchema
            {
                get { return (string)this["SecondarySchema"]; }
                set { this["SecondarySchema"] = value; }
            }

            public string SecondaryTableName
            {
                get { return (string)this["SecondaryTableName"]; }
                set { this["SecondaryTableName"] = value; }
            }

            public string SecondaryColumnName
            {
                get { return (string)this["SecondaryColumnName"]; }
                set { this["SecondaryColumnName"] = value; }
            }
        }

        /// <summary>
        /// Stored routines; RoutineQName is the specific name their parameters refer to.
        /// </summary>
        [Serializable]
        public partial class DBRoutineDataTable : TypedTableBase<DBRoutineRow>
        {
            public DBRoutineDataTable()
            {
                TableName = "DBRoutine";
                Columns.Add(new DataColumn("Schema", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("RoutineQName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("RoutineName", typeof(string)) { AllowDBNull = false });
                // The key is Schema and RoutineQName, not RoutineName. Two routines with the same
                // RoutineName in one schema can both be stored as long as their RoutineQName
                // values differ.
                PrimaryKey = new[] { SchemaColumn, RoutineQNameColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public DBRoutineRow this[int index]
            {
                get { return (DBRoutineRow)Rows[index]; }
            }

            public DataColumn SchemaColumn
            {
                get { return Columns["Schema"]; }
            }

            public DataColumn RoutineQNameColumn
            {
                get { return Columns["RoutineQName"]; }
            }

            public DataColumn RoutineNameColumn
            {
                get { return Columns["RoutineName"]; }
            }

            public DBRoutineRow NewDBRoutineRow()
            {
                return (DBRoutineRow)NewRow();
            }

            public void AddDBRoutineRow(DBRoutineRow row)
            {
                Rows.Add(row);
            }

            public DBRoutineRow AddDBRoutineRow(string @schema, string @routineqname, string @routinename)
            {
                var row = NewDBRoutineRow();
                row.Schema = @schema;
                row.RoutineQName = @routineqname;
                row.RoutineName = @routinename;
                Rows.Add(row);
                return row;
            }

            /// <summary>
            /// Looks up by Schema and RoutineQName, in that order, and returns null when no routine
            /// matches.
            /// </summary>
            public DBRoutineRow FindBySchemaRoutineQName(string @schema, string @routineQName)
            {
                return (DBRoutineRow)Rows.Find(new object[] { @schema, @routineQName });
            }

            protected override DataTable CreateInstance()
            {
                return new DBRoutineDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DBRoutineRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(DBRoutineRow);
            }
        }

        public partial class DBRoutineRow : DataRow
        {
            internal DBRoutineRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Schema
            {
                get { return (string)this["Schema"]; }
                set { this["Schema"] = value; }
            }

            public string RoutineQName
            {
                get { return (string)this["RoutineQName"]; }
                set { this["RoutineQName"] = value; }
            }

            public string RoutineName
            {
                get { return (string)this["RoutineName"]; }
                set { this["RoutineName"] = value; }
            }
        }

        /// <summary>
        /// Routine parameters; Position starts at 1.
        /// </summary>
        [Serializable]
        public partial class DBParameterDataTable : TypedTableBase<DBParameterRow>
        {
            public DBParameterDataTable()
            {
                TableName = "DBParameter";
                // Every column of this table rejects DBNull, so all six values are needed before a
                // row can be added.
                Columns.Add(new DataColumn("Schema", typeof(string)) { AllowDBNull = false });
                // A parameter is tied to its routine only through equal Schema and RoutineQName
                // values. Removing a DBRoutine row leaves its parameters in place, and a parameter
                // may name a routine that has no row.
                Columns.Add(new DataColumn("RoutineQName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("ParameterName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("Position", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("Direction", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("DataTypeName", typeof(string)) { AllowDBNull = false });
                // The key is Schema, RoutineQName and ParameterName, so a name may occur only once
                // per routine, and a parameter without a name needs some non-null name to be
                // stored. Position is not in the key, and no constraint checks its range or that
                // positions are unique. Direction is free text.
                PrimaryKey = new[] { SchemaColumn, RoutineQNameColumn, ParameterNameColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public DBParameterRow this[int index]
            {
                get { return (DBParameterRow)Rows[index]; }
            }

            public DataColumn SchemaColumn
            {
                get { return Columns["Schema"]; }
            }

            public DataColumn RoutineQNameColumn
            {
                get { return Columns["RoutineQName"]; }
            }

            public DataColumn ParameterNameColumn
            {
                get { return Columns["ParameterName"]; }
            }

            public DataColumn PositionColumn
            {
                get { return Columns["Position"]; }
            }

            public DataColumn DirectionColumn
            {
                get { return Columns["Direction"]; }
            }

            public DataColumn DataTypeNameColumn
            {
                get { return Columns["DataTypeName"]; }
            }

            public DBParameterRow NewDBParameterRow()
            {
                return (DBParameterRow)NewRow();
            }

            public void AddDBParameterRow(DBParameterRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// All six values are set before Rows.Add. A duplicate name within the routine throws
            /// ConstraintException.
            /// </summary>
            public DBParameterRow AddDBParameterRow(string @schema, string @routineqname, string @parametername, int @position, string @direction, string @datatypename)
            {
                var row = NewDBParameterRow();
                row.Schema = @schema;
                row.RoutineQName = @routineqname;
                row.ParameterName = @parametername;
                row.Position = @position;
                row.Direction = @direction;
                row.DataTypeName = @datatypename;
                Rows.Add(row);
                return row;
            }

            /// <summary>
            /// Arguments follow key order, Schema, RoutineQName, ParameterName. Returns null when
            /// nothing matches.
            /// </summary>
            public DBParameterRow FindBySchemaRoutineQNameParameterName(string @schema, string @routineQName, string @parameterName)
            {
                return (DBParameterRow)Rows.Find(new object[] { @schema, @routineQName, @parameterName });
            }

            /// <summary>
            /// The same roles as in DBTableDataTable: typed copies, typed rows and typed row
            /// arrays.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new DBParameterDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DBParameterRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(DBParameterRow);
            }
        }

        public partial class DBParameterRow : DataRow
        {
            internal DBParameterRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Schema
            {
                get { return (string)this["Schema"]; }
                set { this["Schema"] = value; }
            }

            public string RoutineQName
            {
                get { return (string)this["RoutineQName"]; }
                set { this["RoutineQName"] = value; }
            }

            public string ParameterName
            {
                get { return (string)this["ParameterName"]; }
                set { this["ParameterName"] = value; }
            }

            /// <summary>
            /// All getters in this row are plain casts, because every column rejects DBNull once
            /// the row is in the table.
            /// </summary>
            public int Position
            {
                get { return (int)this["Position"]; }
                set { this["Position"] = value; }
            }

            public string Direction
            {
                get { return (string)this["Direction"]; }
                set { this["Direction"] = value; }
            }

            public string DataTypeName
            {
                get { return (string)this["DataTypeName"]; }
                set { this["DataTypeName"] = value; }
            }
        }
    }
}
