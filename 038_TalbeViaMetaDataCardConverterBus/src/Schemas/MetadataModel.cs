/*
 * Holds an in-memory copy of the card metadata as one DataSet of named tables: object types,
 * tables, columns, table and column links, additional reference tables, attributes with their
 * detail, linked and replaced-column parts, options and objects, plus five untyped tables that
 * start without columns. The constructor builds each table, adds it to Tables and keeps it in a
 * readonly field that a property of the same name returns. The typed tables define their columns,
 * nullability and primary key. Most of them also create their own row class and offer Count, an
 * indexer, New and Add row methods and a Find by key. Their rows expose columns as typed
 * properties, and nullable ones throw on DBNull unless checked first with the matching IsNull
 * method.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas
{
    using System;
    using System.Data;

    /// <summary>
    /// Provider-neutral copy of the card metadata tables (LD*): what a low level metadata model exports,
    /// imports and what the tests and the generator read.
    /// </summary>
    [Serializable]
    public partial class MetadataModel : DataSet
    {
        /// <summary>
        /// Each field holds the one table instance the constructor adds to Tables. Being readonly,
        /// it is set only there, so the matching property returns that same instance on every call.
        /// If a table is later removed from Tables directly, the field still points at the detached
        /// table.
        /// </summary>
        private readonly LDOBJECTTYPEDataTable _tableLDOBJECTTYPE;
        private readonly LDTABLEDataTable _tableLDTABLE;
        private readonly LDCOLUMNDataTable _tableLDCOLUMN;
        private readonly LDTABLELINKDataTable _tableLDTABLELINK;
        private readonly LDCOLUMNLINKDataTable _tableLDCOLUMNLINK;
        private readonly LDADDOBJECTREFTABLESDataTable _tableLDADDOBJECTREFTABLES;
        private readonly LD30AttributeDataTable _tableLD30Attribute;
        private readonly LD30DetailAttributeDataTable _tableLD30DetailAttribute;
        private readonly LD30LinkedAttributeDataTable _tableLD30LinkedAttribute;
        private readonly LD30ReplacedColumnDataTable _tableLD30ReplacedColumn;
        private readonly LDOPTIONDataTable _tableLDOPTION;
        private readonly LDOBJECTDataTable _tableLDOBJECT;
        /// <summary>
        /// These five start as plain DataTable instances with no columns, no primary key and no row
        /// class of their own, unlike the typed fields above.
        /// </summary>
        private readonly DataTable _tableLD3Method;
        private readonly DataTable _tableLD3MethodParameter;
        private readonly DataTable _tableLD3Overlay;
        private readonly DataTable _tableLDOPERTYPE;
        private readonly DataTable _tableLDRIGHT;

        /// <summary>
        /// Builds the whole set in one fixed order. Each typed table is constructed first, so its
        /// columns and primary key exist, and is then added to Tables. The position of a table in
        /// Tables follows this order, so reaching a table by index depends on it. Tables.Add throws
        /// DuplicateNameException when a name repeats, which is why every table name here is
        /// distinct.
        /// </summary>
        public MetadataModel()
        {
            // DataSetName becomes the root element name when the set is written as XML. Namespace
            // becomes the XML namespace of that document and of the schema returned by
            // GetXmlSchema.
            DataSetName = "MetadataModel";
            Namespace = "http://schemas.vendor.example/MetaData/201101/MetadataModel";
            _tableLDOBJECTTYPE = new LDOBJECTTYPEDataTable();
            Tables.Add(_tableLDOBJECTTYPE);
            _tableLDTABLE = new LDTABLEDataTable();
            Tables.Add(_tableLDTABLE);
            _tableLDCOLUMN = new LDCOLUMNDataTable();
            Tables.Add(_tableLDCOLUMN);
            _tableLDTABLELINK = new LDTABLELINKDataTable();
            Tables.Add(_tableLDTABLELINK);
            _tableLDCOLUMNLINK = new LDCOLUMNLINKDataTable();
            Tables.Add(_tableLDCOLUMNLINK);
            _tableLDADDOBJECTREFTABLES = new LDADDOBJECTREFTABLESDataTable();
            Tables.Add(_tableLDADDOBJECTREFTABLES);
            _tableLD30Attribute = new LD30AttributeDataTable();
            Tables.Add(_tableLD30Attribute);
            _tableLD30DetailAttribute = new LD30DetailAttributeDataTable();
            Tables.Add(_tableLD30DetailAttribute);
            _tableLD30LinkedAttribute = new LD30LinkedAttributeDataTable();
            Tables.Add(_tableLD30LinkedAttribute);
            _tableLD30ReplacedColumn = new LD30ReplacedColumnDataTable();
            Tables.Add(_tableLD30ReplacedColumn);
            _tableLDOPTION = new LDOPTIONDataTable();
            Tables.Add(_tableLDOPTION);
            _tableLDOBJECT = new LDOBJECTDataTable();
            Tables.Add(_tableLDOBJECT);
            // Methods, their parameters, overlays, operation types and rights are carried over as
            // the database gives them: the adapter's fill adds their columns.
            _tableLD3Method = Tables.Add("LD3Method");
            _tableLD3MethodParameter = Tables.Add("LD3MethodParameter");
            _tableLD3Overlay = Tables.Add("LD3Overlay");
            _tableLDOPERTYPE = Tables.Add("LDOPERTYPE");
            _tableLDRIGHT = Tables.Add("LDRIGHT");
        }

        /// <summary>
        /// Returns the option table built in the constructor. Its key is the option name, so
        /// lookups go through Rows.Find with a string.
        /// </summary>
        public LDOPTIONDataTable LDOPTION
        {
            get { return _tableLDOPTION; }
        }

        public LDOBJECTDataTable LDOBJECT
        {
            get { return _tableLDOBJECT; }
        }

        /// <summary>
        /// The untyped tables are returned as DataTable, so their rows are read by column name
        /// through the DataRow indexer. A name that no column has throws ArgumentException there.
        /// </summary>
        public DataTable LD3Method
        {
            get { return _tableLD3Method; }
        }

        public DataTable LD3MethodParameter
        {
            get { return _tableLD3MethodParameter; }
        }

        public DataTable LD3Overlay
        {
            get { return _tableLD3Overlay; }
        }

        public DataTable LDOPERTYPE
        {
            get { return _tableLDOPERTYPE; }
        }

        public DataTable LDRIGHT
        {
            get { return _tableLDRIGHT; }
        }

        /// <summary>
        /// Typed tables are returned as their own classes, so callers get the typed Find, New and
        /// Add methods and typed rows without any conversion.
        /// </summary>
        public LDOBJECTTYPEDataTable LDOBJECTTYPE
        {
            get { return _tableLDOBJECTTYPE; }
        }

        public LDTABLEDataTable LDTABLE
        {
            get { return _tableLDTABLE; }
        }

        public LDCOLUMNDataTable LDCOLUMN
        {
            get { return _tableLDCOLUMN; }
        }

        public LDTABLELINKDataTable LDTABLELINK
        {
            get { return _tableLDTABLELINK; }
        }

        public LDCOLUMNLINKDataTable LDCOLUMNLINK
        {
            get { return _tableLDCOLUMNLINK; }
        }

        public LDADDOBJECTREFTABLESDataTable LDADDOBJECTREFTABLES
        {
            get { return _tableLDADDOBJECTREFTABLES; }
        }

        public LD30AttributeDataTable LD30Attribute
        {
            get { return _tableLD30Attribute; }
        }

        public LD30DetailAttributeDataTable LD30DetailAttribute
        {
            get { return _tableLD30DetailAttribute; }
        }

        public LD30LinkedAttributeDataTable LD30LinkedAttribute
        {
            get { return _tableLD30LinkedAttribute; }
        }

        public LD30ReplacedColumnDataTable LD30ReplacedColumn
        {
            get { return _tableLD30ReplacedColumn; }
        }

        /// <summary>
        /// Object types (card kinds) with their parent type and main table.
        /// </summary>
        [Serializable]
        public partial class LDOBJECTTYPEDataTable : TypedTableBase<LDOBJECTTYPERow>
        {
            /// <summary>
            /// Columns are added before PrimaryKey is set because IDColumn looks the column up by
            /// name and would find nothing if called earlier. Setting the key makes ID unique. For
            /// example, adding a second row with ID 7 throws ConstraintException while the data set
            /// enforces constraints.
            /// </summary>
            public LDOBJECTTYPEDataTable()
            {
                TableName = "LDOBJECTTYPE";
                Columns.Add(new DataColumn("ID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("Name", typeof(string)) { AllowDBNull = false });
                // A type without a parent, main table or category stores DBNull in these columns.
                // The set declares no relations, so a ParentID or TableID is accepted whether or
                // not a row with that ID exists.
                Columns.Add(new DataColumn("ParentID", typeof(int)) { AllowDBNull = true });
                Columns.Add(new DataColumn("TableID", typeof(int)) { AllowDBNull = true });
                Columns.Add(new DataColumn("ObjTpCategoryID", typeof(int)) { AllowDBNull = true });
                PrimaryKey = new[] { IDColumn };
            }

            /// <summary>
            /// Counts Rows, including rows whose RowState is Deleted after DataRow.Delete but
            /// before AcceptChanges. Reading fields of such a row through the indexer throws
            /// DeletedRowInaccessibleException.
            /// </summary>
            public int Count
            {
                get { return Rows.Count; }
            }

            /// <summary>
            /// Casts the row at a zero-based position. An index outside 0 to Count minus 1 throws
            /// IndexOutOfRangeException. The cast holds because NewRowFromBuilder makes every row
            /// of this table an LDOBJECTTYPERow.
            /// </summary>
            public LDOBJECTTYPERow this[int index]
            {
                get { return (LDOBJECTTYPERow)Rows[index]; }
            }

            /// <summary>
            /// The column properties look the column up by name on each call rather than keeping a
            /// reference.
            /// </summary>
            public DataColumn IDColumn
            {
                get { return Columns["ID"]; }
            }

            public DataColumn NameColumn
            {
                get { return Columns["Name"]; }
            }

            public DataColumn ParentIDColumn
            {
                get { return Columns["ParentID"]; }
            }

            public DataColumn TableIDColumn
            {
                get { return Columns["TableID"]; }
            }

            public DataColumn ObjTpCategoryIDColumn
            {
                get { return Columns["ObjTpCategoryID"]; }
            }

            /// <summary>
            /// The object type's UID; only a provider that stores one adds this column.
            /// </summary>
            public DataColumn UIDColumn
            {
                // The name lookup returns null when no UID column has been added, so the result
                // must be tested for null before use.
                get { return Columns["UID"]; }
            }

            /// <summary>
            /// NewRow goes through NewRowFromBuilder, so the cast succeeds. The new row is detached
            /// and its columns hold DBNull until set, so reading ID or Name before assigning them
            /// throws InvalidCastException.
            /// </summary>
            public LDOBJECTTYPERow NewLDOBJECTTYPERow()
            {
                return (LDOBJECTTYPERow)NewRow();
            }

            /// <summary>
            /// Rows.Add checks the row at this point. A DBNull in ID or Name throws
            /// NoNullAllowedException, a repeated ID throws ConstraintException, and a row that
            /// belongs to another table throws ArgumentException.
            /// </summary>
            public void AddLDOBJECTTYPERow(LDOBJECTTYPERow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Looks the row up through the primary key index and returns null, rather than
            /// throwing, when no row has that ID. For example, with IDs 3 and 7 present,
            /// FindByID(7) returns the second row and FindByID(8) returns null.
            /// </summary>
            public LDOBJECTTYPERow FindByID(int @iD)
            {
                return (LDOBJECTTYPERow)Rows.Find(new object[] { @iD });
            }

            /// <summary>
            /// DataTable.Clone and Copy call this, so a copy is again an LDOBJECTTYPEDataTable with
            /// its typed rows rather than a plain DataTable.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new LDOBJECTTYPEDataTable();
            }

            /// <summary>
            /// Called whenever the table makes a row, including NewRow and loading. Returning the
            /// typed row is what makes the casts in the indexer, NewLDOBJECTTYPERow and FindByID
            /// valid.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LDOBJECTTYPERow(builder);
            }

            /// <summary>
            /// Tells the base table which row class it creates; it has to agree with
            /// NewRowFromBuilder.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(LDOBJECTTYPERow);
            }
        }

        public partial class LDOBJECTTYPERow : DataRow
        {
            /// <summary>
            /// Only the table builds rows, through NewRowFromBuilder. Code outside the assembly
            /// obtains them from NewLDOBJECTTYPERow.
            /// </summary>
            internal LDOBJECTTYPERow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// ID and Name are cast without a null check. This relies on AllowDBNull being false
            /// for these columns once the row is in the table.
            /// </summary>
            public int ID
            {
                get { return (int)this["ID"]; }
                set { this["ID"] = value; }
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }

            /// <summary>
            /// Reading ParentID when it is DBNull throws StrongTypingException, so call
            /// IsParentIDNull first. The setter takes only an int, so clearing the value means
            /// assigning DBNull.Value through the row indexer.
            /// </summary>
            public int ParentID
            {
                get
                {
                    if (IsNull("ParentID"))
                    {
                        throw new StrongTypingException("The value for column 'ParentID' in table 'LDOBJECTTYPE' is DBNull.", null);
                    }
                    return (int)this["ParentID"];
                }
                set { this["ParentID"] = value; }
            }

            public bool IsParentIDNull()
            {
                return IsNull("ParentID");
            }

            /// <summary>
            /// TableID and ObjTpCategoryID follow the same pattern as ParentID: for a type without
            /// a main table or category the getter throws unless the IsNull check is made first.
            /// </summary>
            public int TableID
            {
                get
                {
                    if (IsNull("TableID"))
                    {
                        throw new StrongTypingException("The value for column 'TableID' in table 'LDOBJECTTYPE' is DBNull.", null);
                    }
                    return (int)this["TableID"];
                }
                set { this["TableID"] = value; }
            }

            public bool IsTableIDNull()
            {
                return IsNull("TableID");
            }

            public int ObjTpCategoryID
            {
                get
                {
                    if (IsNull("ObjTpCategoryID"))
                    {
                        throw new StrongTypingException("The value for column 'ObjTpCategoryID' in table 'LDOBJECTTYPE' is DBNull.", null);
                    }
                    return (int)this["ObjTpCategoryID"];
                }
                set { this["ObjTpCategoryID"] = value; }
            }

            public bool IsObjTpCategoryIDNull()
            {
                return IsNull("ObjTpCategoryID");
            }
        }

        /// <summary>
        /// Tables and views of the cards; Type is T for a table, V for a view, Deleted is + for a deleted one.
        /// </summary>
        [Serializable]
        public partial class LDTABLEDataTable : TypedTableBase<LDTABLERow>
        {
            /// <summary>
            /// Only ID is a key. Two rows may share a Name, since no unique constraint is set on
            /// that column.
            /// </summary>
            public LDTABLEDataTable()
            {
                TableName = "LDTABLE";
                Columns.Add(new DataColumn("ID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("Name", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("Type", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("Deleted", typeof(string)) { AllowDBNull = true });
                PrimaryKey = new[] { IDColumn };
            }

            /// <summary>
            /// Counts rows the same way as the other typed tables, so rows marked with Deleted +
            /// are included; the Deleted column is a plain value, not a row state.
            /// </summary>
            public int Count
            {
                get { return Rows.Count; }
            }

            public LDTABLERow this[int index]
            {
                get { return (LDTABLERow)Rows[index]; }
            }

            public DataColumn IDColumn
            {
                get { return Columns["ID"]; }
            }

            public DataColumn NameColumn
            {
                get { return Columns["Name"]; }
            }

            public DataColumn TypeColumn
            {
                get { return Columns["Type"]; }
            }

            public DataColumn DeletedColumn
            {
                get { return Columns["Deleted"]; }
            }

            public LDTABLERow NewLDTABLERow()
            {
                return (LDTABLERow)NewRow();
            }

            public void AddLDTABLERow(LDTABLERow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Returns null when the ID is absent. Rows whose Deleted column is + are still found,
            /// so callers that skip deleted tables must test IsDeleted on the result.
            /// </summary>
            public LDTABLERow FindByID(int @iD)
            {
                return (LDTABLERow)Rows.Find(new object[] { @iD });
            }

            protected override DataTable CreateInstance()
            {
                return new LDTABLEDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LDTABLERow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LDTABLERow);
            }
        }

        public partial class LDTABLERow : DataRow
        {
            internal LDTABLERow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ID
            {
                get { return (int)this["ID"]; }
                set { this["ID"] = value; }
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }

            /// <summary>
            /// Returns the stored string as it is. No check limits it to the codes in the table
            /// summary, so any string set here is kept.
            /// </summary>
            public string Type
            {
                get { return (string)this["Type"]; }
                set { this["Type"] = value; }
            }

            /// <summary>
            /// Throws StrongTypingException for a row without the mark. IsDeleted avoids that by
            /// checking IsDeletedNull first.
            /// </summary>
            public string Deleted
            {
                get
                {
                    if (IsNull("Deleted"))
                    {
                        throw new StrongTypingException("The value for column 'Deleted' in table 'LDTABLE' is DBNull.", null);
                    }
                    return (string)this["Deleted"];
                }
                set { this["Deleted"] = value; }
            }

            public bool IsDeletedNull()
            {
                return IsNull("Deleted");
            }

            /// <summary>
            /// True when the row is marked deleted (Deleted is +).
            /// </summary>
            public bool IsDeleted
            {
                // The && short-circuits, so a DBNull Deleted yields false without reaching the
                // throwing getter. Deleted + yields true, and any other string, such as -, yields
                // false. This mark is unrelated to DataRow.Delete and RowState.
                get { return !IsDeletedNull() && Deleted == "+"; }
            }
        }

        /// <summary>
        /// Columns of the card tables; PKey and Deleted are + when set.
        /// </summary>
        [Serializable]
        public partial class LDCOLUMNDataTable : TypedTableBase<LDCOLUMNRow>
        {
            /// <summary>
            /// TableID and DataTypeID are required, while PKey, RefObjectTypeID and Deleted may be
            /// DBNull. No relation ties TableID to LDTABLE, so a column row is accepted even when
            /// no table with that ID is present.
            /// </summary>
            public LDCOLUMNDataTable()
            {
                TableName = "LDCOLUMN";
                Columns.Add(new DataColumn("ID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("TableID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("Name", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("DataTypeID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("PKey", typeof(string)) { AllowDBNull = true });
                Columns.Add(new DataColumn("RefObjectTypeID", typeof(int)) { AllowDBNull = true });
                Columns.Add(new DataColumn("Deleted", typeof(string)) { AllowDBNull = true });
                PrimaryKey = new[] { IDColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public LDCOLUMNRow this[int index]
            {
                get { return (LDCOLUMNRow)Rows[index]; }
            }

            public DataColumn IDColumn
            {
                get { return Columns["ID"]; }
            }

            public DataColumn TableIDColumn
            {
                get { return Columns["TableID"]; }
            }

            public DataColumn NameColumn
            {
                get { return Columns["Name"]; }
            }

            public DataColumn DataTypeIDColumn
            {
                get { return Columns["DataTypeID"]; }
            }

            public DataColumn PKeyColumn
            {
                get { return Columns["PKey"]; }
            }

            public DataColumn RefObjectTypeIDColumn
            {
                get { return Columns["RefObjectTypeID"]; }
            }

            public DataColumn DeletedColumn
            {
                get { return Columns["Deleted"]; }
            }

            public LDCOLUMNRow NewLDCOLUMNRow()
            {
                return (LDCOLUMNRow)NewRow();
            }

            public void AddLDCOLUMNRow(LDCOLUMNRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Finds a column by its own ID, not by TableID. Collecting all columns of one table
            /// means scanning Rows and comparing TableID.
            /// </summary>
            public LDCOLUMNRow FindByID(int @iD)
            {
                return (LDCOLUMNRow)Rows.Find(new object[] { @iD });
            }

            protected override DataTable CreateInstance()
            {
                return new LDCOLUMNDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LDCOLUMNRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LDCOLUMNRow);
            }
        }

        public partial class LDCOLUMNRow : DataRow
        {
            internal LDCOLUMNRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ID
            {
                get { return (int)this["ID"]; }
                set { this["ID"] = value; }
            }

            public int TableID
            {
                get { return (int)this["TableID"]; }
                set { this["TableID"] = value; }
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }

            public int DataTypeID
            {
                get { return (int)this["DataTypeID"]; }
                set { this["DataTypeID"] = value; }
            }

            public string PKey
            {
                get
                {
                    if (IsNull("PKey"))
                    {
                        throw new StrongTypingException("The value for column 'PKey' in table 'LDCOLUMN' is DBNull.", null);
                    }
                    return (string)this["PKey"];
                }
                set { this["PKey"] = value; }
            }

            public bool IsPKeyNull()
            {
                return IsNull("PKey");
            }

            /// <summary>
            /// DBNull for a column that refers to no object type. Check IsRefObjectTypeIDNull
            /// before reading, or the getter throws StrongTypingException.
            /// </summary>
            public int RefObjectTypeID
            {
                get
                {
                    if (IsNull("RefObjectTypeID"))
                    {
                        throw new StrongTypingException("The value for column 'RefObjectTypeID' in table 'LDCOLUMN' is DBNull.", null);
                    }
                    return (int)this["RefObjectTypeID"];
                }
                set { this["RefObjectTypeID"] = value; }
            }

            public bool IsRefObjectTypeIDNull()
            {
                return IsNull("RefObjectTypeID");
            }

            public string Deleted
            {
                get
                {
                    if (IsNull("Deleted"))
                    {
                        throw new StrongTypingException("The value for column 'Deleted' in table 'LDCOLUMN' is DBNull.", null);
                    }
                    return (string)this["Deleted"];
                }
                set { this["Deleted"] = value; }
            }

            public bool IsDeletedNull()
            {
                return IsNull("Deleted");
            }

            /// <summary>
            /// True when the row is marked deleted (Deleted is +).
            /// </summary>
            public bool IsDeleted
            {
                // Applies the same rule as LDTABLERow.IsDeleted, so a DBNull mark counts as not
                // deleted.
                get { return !IsDeletedNull() && Deleted == "+"; }
            }

            /// <summary>
            /// True when the column belongs to the primary key (PKey is +).
            /// </summary>
            public bool IsPrimaryKey
            {
                // For example, PKey + gives true, a DBNull PKey gives false through the null check
                // without throwing, and any other string gives false.
                get { return !IsPKeyNull() && PKey == "+"; }
            }
        }

        /// <summary>
        /// Links between tables.
        /// </summary>
        [Serializable]
        public partial class LDTABLELINKDataTable : TypedTableBase<LDTABLELINKRow>
        {
            /// <summary>
            /// All three columns are required. Only ID is unique, so nothing here stops a table
            /// from linking to itself or two links from joining the same pair of tables.
            /// </summary>
            public LDTABLELINKDataTable()
            {
                TableName = "LDTABLELINK";
                Columns.Add(new DataColumn("ID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("FromTableID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("ToTableID", typeof(int)) { AllowDBNull = false });
                PrimaryKey = new[] { IDColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public LDTABLELINKRow this[int index]
            {
                get { return (LDTABLELINKRow)Rows[index]; }
            }

            public DataColumn IDColumn
            {
                get { return Columns["ID"]; }
            }

            public DataColumn FromTableIDColumn
            {
                get { return Columns["FromTableID"]; }
            }

            public DataColumn ToTableIDColumn
            {
                get { return Columns["ToTableID"]; }
            }

            public LDTABLELINKRow NewLDTABLELINKRow()
            {
                return (LDTABLELINKRow)NewRow();
            }

            public void AddLDTABLELINKRow(LDTABLELINKRow row)
            {
                Rows.Add(row);
            }

            public LDTABLELINKRow FindByID(int @iD)
            {
                return (LDTABLELINKRow)Rows.Find(new object[] { @iD });
            }

            protected override DataTable CreateInstance()
            {
                return new LDTABLELINKDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LDTABLELINKRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LDTABLELINKRow);
            }
        }

        public partial class LDTABLELINKRow : DataRow
        {
            internal LDTABLELINKRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ID
            {
                get { return (int)this["ID"]; }
                set { this["ID"] = value; }
            }

            public int FromTableID
            {
                get { return (int)this["FromTableID"]; }
                set { this["FromTableID"] = value; }
            }

            public int ToTableID
            {
                get { return (int)this["ToTableID"]; }
                set { this["ToTableID"] = value; }
            }
        }

        /// <summary>
        /// Column pairs of a table link.
        /// </summary>
        [Serializable]
        public partial class LDCOLUMNLINKDataTable : TypedTableBase<LDCOLUMNLINKRow>
        {
            /// <summary>
            /// Each row ties one FromColumnID to a table link through TableLinkID. Only ID is
            /// unique, so several rows may carry the same TableLinkID.
            /// </summary>
            public LDCOLUMNLINKDataTable()
            {
                TableName = "LDCOLUMNLINK";
                Columns.Add(new DataColumn("ID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("TableLinkID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("FromColumnID", typeof(int)) { AllowDBNull = false });
                PrimaryKey = new[] { IDColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public LDCOLUMNLINKRow this[int index]
            {
                get { return (LDCOLUMNLINKRow)Rows[index]; }
            }

            public DataColumn IDColumn
            {
                get { return Columns["ID"]; }
            }

            public DataColumn TableLinkIDColumn
            {
                get { return Columns["TableLinkID"]; }
            }

            public DataColumn FromColumnIDColumn
            {
                get { return Columns["FromColumnID"]; }
            }

            public LDCOLUMNLINKRow NewLDCOLUMNLINKRow()
            {
                return (LDCOLUMNLINKRow)NewRow();
            }

            public void AddLDCOLUMNLINKRow(LDCOLUMNLINKRow row)
            {
                Rows.Add(row);
            }

            public LDCOLUMNLINKRow FindByID(int @iD)
            {
                return (LDCOLUMNLINKRow)Rows.Find(new object[] { @iD });
            }

            protected override DataTable CreateInstance()
            {
                return new LDCOLUMNLINKDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LDCOLUMNLINKRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LDCOLUMNLINKRow);
            }
        }

        public partial class LDCOLUMNLINKRow : DataRow
        {
            internal LDCOLUMNLINKRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ID
            {
                get { return (int)this["ID"]; }
                set { this["ID"] = value; }
            }

            public int TableLinkID
            {
                get { return (int)this["TableLinkID"]; }
                set { this["TableLinkID"] = value; }
            }

            public int FromColumnID
            {
                get { return (int)this["FromColumnID"]; }
                set { this["FromColumnID"] = value; }
            }
        }

        /// <summary>
        /// Additional tables of an object type; Type S marks a set.
        /// </summary>
        [Serializable]
        public partial class LDADDOBJECTREFTABLESDataTable : TypedTableBase<LDADDOBJECTREFTABLESRow>
        {
            public LDADDOBJECTREFTABLESDataTable()
            {
                TableName = "LDADDOBJECTREFTABLES";
                Columns.Add(new DataColumn("ObjectTypeID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("TableID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("ColumnID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("Type", typeof(string)) { AllowDBNull = true });
                Columns.Add(new DataColumn("XMLName", typeof(string)) { AllowDBNull = true });
                Columns.Add(new DataColumn("DisplayLabel", typeof(string)) { AllowDBNull = true });
                // The key spans three columns, which also makes all three non-null. Rows (5, 12,
                // 40) and (5, 12, 41) can coexist, while adding (5, 12, 40) a second time throws
                // ConstraintException.
                PrimaryKey = new[] { ObjectTypeIDColumn, TableIDColumn, ColumnIDColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public LDADDOBJECTREFTABLESRow this[int index]
            {
                get { return (LDADDOBJECTREFTABLESRow)Rows[index]; }
            }

            public DataColumn ObjectTypeIDColumn
            {
                get { return Columns["ObjectTypeID"]; }
            }

            public DataColumn TableIDColumn
            {
                get { return Columns["TableID"]; }
            }

            public DataColumn ColumnIDColumn
            {
                get { return Columns["ColumnID"]; }
            }

            public DataColumn TypeColumn
            {
                get { return Columns["Type"]; }
            }

            public DataColumn XMLNameColumn
            {
                get { return Columns["XMLName"]; }
            }

            public DataColumn DisplayLabelColumn
            {
                get { return Columns["DisplayLabel"]; }
            }

            public LDADDOBJECTREFTABLESRow NewLDADDOBJECTREFTABLESRow()
            {
                return (LDADDOBJECTREFTABLESRow)NewRow();
            }

            public void AddLDADDOBJECTREFTABLESRow(LDADDOBJECTREFTABLESRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// The arguments go into the key array in key order: ObjectTypeID, TableID, ColumnID.
            /// Passing them in another order searches for a different key. The method returns null
            /// when no row matches.
            /// </summary>
            public LDADDOBJECTREFTABLESRow FindByObjectTypeIDTableIDColumnID(int @objectTypeID, int @tableID, int @columnID)
            {
                return (LDADDOBJECTREFTABLESRow)Rows.Find(new object[] { @objectTypeID, @tableID, @columnID });
            }

            protected override DataTable CreateInstance()
            {
                return new LDADDOBJECTREFTABLESDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LDADDOBJECTREFTABLESRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LDADDOBJECTREFTABLESRow);
            }
        }

        public partial class LDADDOBJECTREFTABLESRow : DataRow
        {
            internal LDADDOBJECTREFTABLESRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ObjectTypeID
            {
                get { return (int)this["ObjectTypeID"]; }
                set { this["ObjectTypeID"] = value; }
            }

            public int TableID
            {
                get { return (int)this["TableID"]; }
                set { this["TableID"] = value; }
            }

            public int ColumnID
            {
                get { return (int)this["ColumnID"]; }
                set { this["ColumnID"] = value; }
            }

            /// <summary>
            /// Holds the type code as stored, with no check of its value. Read it only after
            /// IsTypeNull returns false.
            /// </summary>
            public string Type
            {
                get
                {
                    if (IsNull("Type"))
                    {
                        throw new StrongTypingException("The value for column 'Type' in table 'LDADDOBJECTREFTABLES' is DBNull.", null);
                    }
                    return (string)this["Type"];
                }
                set { this["Type"] = value; }
            }

            public bool IsTypeNull()
            {
                return IsNull("Type");
            }

            /// <summary>
            /// XMLName and DisplayLabel are optional texts. Both getters throw
            /// StrongTypingException on DBNull, so each has its own IsNull test.
            /// </summary>
            public string XMLName
            {
                get
                {
                    if (IsNull("XMLName"))
                    {
                        throw new StrongTypingException("The value for column 'XMLName' in table 'LDADDOBJECTREFTABLES' is DBNull.", null);
                    }
                    return (string)this["XMLName"];
                }
                set { this["XMLName"] = value; }
            }

            public bool IsXMLNameNull()
            {
                return IsNull("XMLName");
            }

            public string DisplayLabel
            {
                get
                {
                    if (IsNull("DisplayLabel"))
                    {
                        throw new StrongTypingException("The value for column 'DisplayLabel' in table 'LDADDOBJECTREFTABLES' is DBNull.", null);
                    }
                    return (string)this["DisplayLabel"];
                }
                set { this["DisplayLabel"] = value; }
            }

            public bool IsDisplayLabelNull()
            {
                return IsNull("DisplayLabel");
            }
        }

        /// <summary>
        /// Repository attributes bound to table columns; AttributeType R, D or L names the detail table that completes it.
        /// </summary>
        [Serializable]
        public partial class LD30AttributeDataTable : TypedTableBase<LD30AttributeRow>
        {
            /// <summary>
            /// AttributeID is the key, and TableID and AttributeName are required. The detail,
            /// linked and replaced-column tables use the same AttributeID values, but no relation
            /// joins them, so removing an attribute row leaves their rows in place.
            /// </summary>
            public LD30AttributeDataTable()
            {
                TableName = "LD30Attribute";
                Columns.Add(new DataColumn("AttributeID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("TableID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("AttributeName", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("AttributeType", typeof(string)) { AllowDBNull = true });
                Columns.Add(new DataColumn("Deleted", typeof(string)) { AllowDBNull = true });
                PrimaryKey = new[] { AttributeIDColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public LD30AttributeRow this[int index]
            {
                get { return (LD30AttributeRow)Rows[index]; }
            }

            public DataColumn AttributeIDColumn
            {
                get { return Columns["AttributeID"]; }
            }

            public DataColumn TableIDColumn
            {
                get { return Columns["TableID"]; }
            }

            public DataColumn AttributeNameColumn
            {
                get { return Columns["AttributeName"]; }
            }

            public DataColumn AttributeTypeColumn
            {
                get { return Columns["AttributeType"]; }
            }

            public DataColumn DeletedColumn
            {
                get { return Columns["Deleted"]; }
            }

            public LD30AttributeRow NewLD30AttributeRow()
            {
                return (LD30AttributeRow)NewRow();
            }

            public void AddLD30AttributeRow(LD30AttributeRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Returns null for an unknown AttributeID. The matching detail or linked row, if any,
            /// is found separately with the same ID in its own table.
            /// </summary>
            public LD30AttributeRow FindByAttributeID(int @attributeID)
            {
                return (LD30AttributeRow)Rows.Find(new object[] { @attributeID });
            }

            protected override DataTable CreateInstance()
            {
                return new LD30AttributeDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LD30AttributeRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LD30AttributeRow);
            }
        }

        public partial class LD30AttributeRow : DataRow
        {
            internal LD30AttributeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int AttributeID
            {
                get { return (int)this["AttributeID"]; }
                set { this["AttributeID"] = value; }
            }

            public int TableID
            {
                get { return (int)this["TableID"]; }
                set { this["TableID"] = value; }
            }

            public string AttributeName
            {
                get { return (string)this["AttributeName"]; }
                set { this["AttributeName"] = value; }
            }

            /// <summary>
            /// Returns the stored code unchecked. An attribute with DBNull here throws on read, so
            /// test IsAttributeTypeNull first.
            /// </summary>
            public string AttributeType
            {
                get
                {
                    if (IsNull("AttributeType"))
                    {
                        throw new StrongTypingException("The value for column 'AttributeType' in table 'LD30Attribute' is DBNull.", null);
                    }
                    return (string)this["AttributeType"];
                }
                set { this["AttributeType"] = value; }
            }

            public bool IsAttributeTypeNull()
            {
                return IsNull("AttributeType");
            }

            /// <summary>
            /// This row has no IsDeleted shortcut. Testing the + mark means calling IsDeletedNull
            /// and then comparing Deleted.
            /// </summary>
            public string Deleted
            {
                get
                {
                    if (IsNull("Deleted"))
                    {
                        throw new StrongTypingException("The value for column 'Deleted' in table 'LD30Attribute' is DBNull.", null);
                    }
                    return (string)this["Deleted"];
                }
                set { this["Deleted"] = value; }
            }

            public bool IsDeletedNull()
            {
                return IsNull("Deleted");
            }
        }

        /// <summary>
        /// Detail attributes: the additional table they read.
        /// </summary>
        [Serializable]
        public partial class LD30DetailAttributeDataTable : TypedTableBase<LD30DetailAttributeRow>
        {
            /// <summary>
            /// AttributeID alone is the key, so one attribute has at most one detail row here. All
            /// four columns are required.
            /// </summary>
            public LD30DetailAttributeDataTable()
            {
                TableName = "LD30DetailAttribute";
                Columns.Add(new DataColumn("AttributeID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("ObjectTypeID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("RefTableID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("RefColumnID", typeof(int)) { AllowDBNull = false });
                PrimaryKey = new[] { AttributeIDColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public LD30DetailAttributeRow this[int index]
            {
                get { return (LD30DetailAttributeRow)Rows[index]; }
            }

            public DataColumn AttributeIDColumn
            {
                get { return Columns["AttributeID"]; }
            }

            public DataColumn ObjectTypeIDColumn
            {
                get { return Columns["ObjectTypeID"]; }
            }

            public DataColumn RefTableIDColumn
            {
                get { return Columns["RefTableID"]; }
            }

            public DataColumn RefColumnIDColumn
            {
                get { return Columns["RefColumnID"]; }
            }

            public LD30DetailAttributeRow NewLD30DetailAttributeRow()
            {
                return (LD30DetailAttributeRow)NewRow();
            }

            public void AddLD30DetailAttributeRow(LD30DetailAttributeRow row)
            {
                Rows.Add(row);
            }

            public LD30DetailAttributeRow FindByAttributeID(int @attributeID)
            {
                return (LD30DetailAttributeRow)Rows.Find(new object[] { @attributeID });
            }

            protected override DataTable CreateInstance()
            {
                return new LD30DetailAttributeDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LD30DetailAttributeRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LD30DetailAttributeRow);
            }
        }

        public partial class LD30DetailAttributeRow : DataRow
        {
            internal LD30DetailAttributeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int AttributeID
            {
                get { return (int)this["AttributeID"]; }
                set { this["AttributeID"] = value; }
            }

            public int ObjectTypeID
            {
                get { return (int)this["ObjectTypeID"]; }
                set { this["ObjectTypeID"] = value; }
            }

            public int RefTableID
            {
                get { return (int)this["RefTableID"]; }
                set { this["RefTableID"] = value; }
            }

            public int RefColumnID
            {
                get { return (int)this["RefColumnID"]; }
                set { this["RefColumnID"] = value; }
            }
        }

        /// <summary>
        /// Linked attributes: the link and column they follow.
        /// </summary>
        [Serializable]
        public partial class LD30LinkedAttributeDataTable : TypedTableBase<LD30LinkedAttributeRow>
        {
            /// <summary>
            /// At most one row exists per attribute. TableLinkID and ColumnLinkID may be DBNull,
            /// while ToColumnID is always required.
            /// </summary>
            public LD30LinkedAttributeDataTable()
            {
                TableName = "LD30LinkedAttribute";
                Columns.Add(new DataColumn("AttributeID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("TableLinkID", typeof(int)) { AllowDBNull = true });
                Columns.Add(new DataColumn("ColumnLinkID", typeof(int)) { AllowDBNull = true });
                Columns.Add(new DataColumn("ToColumnID", typeof(int)) { AllowDBNull = false });
                PrimaryKey = new[] { AttributeIDColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public LD30LinkedAttributeRow this[int index]
            {
                get { return (LD30LinkedAttributeRow)Rows[index]; }
            }

            public DataColumn AttributeIDColumn
            {
                get { return Columns["AttributeID"]; }
            }

            public DataColumn TableLinkIDColumn
            {
                get { return Columns["TableLinkID"]; }
            }

            public DataColumn ColumnLinkIDColumn
            {
                get { return Columns["ColumnLinkID"]; }
            }

            public DataColumn ToColumnIDColumn
            {
                get { return Columns["ToColumnID"]; }
            }

            public LD30LinkedAttributeRow NewLD30LinkedAttributeRow()
            {
                return (LD30LinkedAttributeRow)NewRow();
            }

            public void AddLD30LinkedAttributeRow(LD30LinkedAttributeRow row)
            {
                Rows.Add(row);
            }

            public LD30LinkedAttributeRow FindByAttributeID(int @attributeID)
            {
                return (LD30LinkedAttributeRow)Rows.Find(new object[] { @attributeID });
            }

            protected override DataTable CreateInstance()
            {
                return new LD30LinkedAttributeDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LD30LinkedAttributeRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LD30LinkedAttributeRow);
            }
        }

        public partial class LD30LinkedAttributeRow : DataRow
        {
            internal LD30LinkedAttributeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int AttributeID
            {
                get { return (int)this["AttributeID"]; }
                set { this["AttributeID"] = value; }
            }

            /// <summary>
            /// Throws on DBNull. IsTableLinkIDNull tells whether this linked attribute names a
            /// table link at all.
            /// </summary>
            public int TableLinkID
            {
                get
                {
                    if (IsNull("TableLinkID"))
                    {
                        throw new StrongTypingException("The value for column 'TableLinkID' in table 'LD30LinkedAttribute' is DBNull.", null);
                    }
                    return (int)this["TableLinkID"];
                }
                set { this["TableLinkID"] = value; }
            }

            public bool IsTableLinkIDNull()
            {
                return IsNull("TableLinkID");
            }

            /// <summary>
            /// ColumnLinkID is independent of TableLinkID. Either may be DBNull while the other is
            /// set, so each needs its own null check.
            /// </summary>
            public int ColumnLinkID
            {
                get
                {
                    if (IsNull("ColumnLinkID"))
                    {
                        throw new StrongTypingException("The value for column 'ColumnLinkID' in table 'LD30LinkedAttribute' is DBNull.", null);
                    }
                    return (int)this["ColumnLinkID"];
                }
                set { this["ColumnLinkID"] = value; }
            }

            public bool IsColumnLinkIDNull()
            {
                return IsNull("ColumnLinkID");
            }

            public int ToColumnID
            {
                get { return (int)this["ToColumnID"]; }
                set { this["ToColumnID"] = value; }
            }
        }

        /// <summary>
        /// Columns replaced by an attribute.
        /// </summary>
        [Serializable]
        public partial class LD30ReplacedColumnDataTable : TypedTableBase<LD30ReplacedColumnRow>
        {
            public LD30ReplacedColumnDataTable()
            {
                TableName = "LD30ReplacedColumn";
                Columns.Add(new DataColumn("AttributeID", typeof(int)) { AllowDBNull = false });
                Columns.Add(new DataColumn("ColumnID", typeof(int)) { AllowDBNull = false });
                // The key pairs attribute and column. Attribute 9 replacing columns 40 and 41
                // gives two rows, and adding (9, 40) again throws ConstraintException.
                PrimaryKey = new[] { AttributeIDColumn, ColumnIDColumn };
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public LD30ReplacedColumnRow this[int index]
            {
                get { return (LD30ReplacedColumnRow)Rows[index]; }
            }

            public DataColumn AttributeIDColumn
            {
                get { return Columns["AttributeID"]; }
            }

            public DataColumn ColumnIDColumn
            {
                get { return Columns["ColumnID"]; }
            }

            public LD30ReplacedColumnRow NewLD30ReplacedColumnRow()
            {
                return (LD30ReplacedColumnRow)NewRow();
            }

            public void AddLD30ReplacedColumnRow(LD30ReplacedColumnRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Needs both parts of the key. It returns null when the pair is absent, for example
            /// (9, 42) when only 40 and 41 were added for attribute 9.
            /// </summary>
            public LD30ReplacedColumnRow FindByAttributeIDColumnID(int @attributeID, int @columnID)
            {
                return (LD30ReplacedColumnRow)Rows.Find(new object[] { @attributeID, @columnID });
            }

            protected override DataTable CreateInstance()
            {
                return new LD30ReplacedColumnDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LD30ReplacedColumnRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LD30ReplacedColumnRow);
            }
        }

        public partial class LD30ReplacedColumnRow : DataRow
        {
            internal LD30ReplacedColumnRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int AttributeID
            {
                get { return (int)this["AttributeID"]; }
                set { this["AttributeID"] = value; }
            }

            public int ColumnID
            {
                get { return (int)this["ColumnID"]; }
                set { this["ColumnID"] = value; }
            }
        }

        /// <summary>
        /// Named options of the metadata; the generator keeps its own ones under names starting with Repo30.
        /// </summary>
        [Serializable]
        public partial class LDOPTIONDataTable : TypedTableBase<LDOPTIONRow>
        {
            /// <summary>
            /// Name is the key, so option names are unique and are looked up with Rows.Find on the
            /// name, while Value may be DBNull. With the default DataSet.CaseSensitive of false,
            /// names differing only in case, such as Repo30Flag and REPO30FLAG, collide and the
            /// second Add throws ConstraintException.
            /// </summary>
            public LDOPTIONDataTable()
            {
                TableName = "LDOPTION";
                Columns.Add(new DataColumn("Name", typeof(string)) { AllowDBNull = false });
                Columns.Add(new DataColumn("Value", typeof(string)) { AllowDBNull = true });
                PrimaryKey = new[] { NameColumn };
            }

            /// <summary>
            /// Only the key column has an accessor. Value is reached through the row indexer, as
            /// row["Value"].
            /// </summary>
            public DataColumn NameColumn
            {
                get { return Columns["Name"]; }
            }

            protected override DataTable CreateInstance()
            {
                return new LDOPTIONDataTable();
            }

            /// <summary>
            /// Rows created here are LDOPTIONRow, so a row taken from Rows or Rows.Find can be cast
            /// to it to read Name.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LDOPTIONRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(LDOPTIONRow);
            }
        }

        public partial class LDOPTIONRow : DataRow
        {
            internal LDOPTIONRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Name is required and is the key, so the cast never sees DBNull on a row already in
            /// the table.
            /// </summary>
            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }
        }

        /// <summary>
        /// Objects of the metadata, keyed by their UID.
        /// </summary>
        [Serializable]
        public partial class LDOBJECTDataTable : TypedTableBase<DataRow>
        {
            /// <summary>
            /// The table is typed over plain DataRow and does not override NewRowFromBuilder, so
            /// its rows are ordinary DataRow objects read by column name. UID is a required, unique
            /// string, compared without case under the default CaseSensitive setting.
            /// </summary>
            public LDOBJECTDataTable()
            {
                TableName = "LDOBJECT";
                Columns.Add(new DataColumn("UID", typeof(string)) { AllowDBNull = false });
                PrimaryKey = new[] { UIDColumn };
            }

            public DataColumn UIDColumn
            {
                get { return Columns["UID"]; }
            }

            /// <summary>
            /// Keeps Clone and Copy returning an LDOBJECTDataTable with its UID column and key;
            /// there is no row class to create.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new LDOBJECTDataTable();
            }
        }
    }
}
