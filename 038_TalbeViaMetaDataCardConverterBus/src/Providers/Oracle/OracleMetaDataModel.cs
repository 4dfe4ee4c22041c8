/*
 * Adapts the provider-neutral metadata model to Oracle. The constructor adds a string UID column
 * to LDOBJECTTYPE. Read-only properties expose inherited tables under the upper-case names the
 * Oracle tables carry. A second namespace declares one table adapter per metadata table. Each
 * adapter is a thin subclass that passes its Oracle table name, together with ':', to the shared
 * generic adapter over Devart's OracleConnection and OracleTransaction.
 */
using System;
using System.Data;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.Oracle
{
    /// <summary>
    /// The metadata tables as Oracle holds them: the tables of the provider-neutral model under
    /// Oracle's upper-case names, with the objects' and object types' UID.
    /// </summary>
    [Serializable]
    public class OracleMetaDataModel : MetadataModel
    {
        public OracleMetaDataModel()
        {
            // Runs after the base constructor, so LDOBJECTTYPE is already available here.
            // DataColumnCollection.Add throws DuplicateNameException if that table already has a
            // column named UID. Existing and new rows hold DBNull in UID until a value is set.
            LDOBJECTTYPE.Columns.Add("UID", typeof(string));
        }

        /// <summary>
        /// These getters create no table of their own. Each returns whatever the inherited member
        /// of the mixed-case name returns, so the upper-case name and the inherited name reach the
        /// same data.
        /// </summary>
        public LD30AttributeDataTable LD30ATTRIBUTE
        {
            get { return LD30Attribute; }
        }

        public LD30DetailAttributeDataTable LD30DETAILATTRIBUTE
        {
            get { return LD30DetailAttribute; }
        }

        public LD30LinkedAttributeDataTable LD30LINKEDATTRIBUTE
        {
            get { return LD30LinkedAttribute; }
        }

        public LD30ReplacedColumnDataTable LD30REPLACEDCOLUMN
        {
            get { return LD30ReplacedColumn; }
        }

        /// <summary>
        /// The three LD3 tables come back as plain DataTable, so callers get no typed row accessors
        /// and must reach their columns by name.
        /// </summary>
        public DataTable LD3METHOD
        {
            get { return LD3Method; }
        }

        public DataTable LD3METHODPARAMETER
        {
            get { return LD3MethodParameter; }
        }

        public DataTable LD3OVERLAY
        {
            get { return LD3Overlay; }
        }
    }
}

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.Oracle.OracleMetaDataModelTableAdapters
{
    using Devart.Data.Oracle;

    /// <summary>
    /// A table adapter for one metadata table of Oracle.
    /// </summary>
    public abstract class OracleTableAdapter : MetaDataTableAdapter<OracleConnection, OracleTransaction>
    {
        /// <summary>
        /// ':' is the prefix Oracle SQL puts before named bind variables, as in :ID. The base class
        /// receives it next to the table name.
        /// </summary>
        protected OracleTableAdapter(string tableName) : base(tableName, ":")
        {
        }
    }

    /// <summary>
    /// There are fifteen adapters, one per metadata table, and each fixes only the Oracle table
    /// name it works on. Supporting one more table takes one more line of this form.
    /// </summary>
    public class LDOPTIONTableAdapter : OracleTableAdapter { public LDOPTIONTableAdapter() : base("LDOPTION") { } }
    public class LDOBJECTTableAdapter : OracleTableAdapter { public LDOBJECTTableAdapter() : base("LDOBJECT") { } }
    public class LDOBJECTTYPETableAdapter : OracleTableAdapter { public LDOBJECTTYPETableAdapter() : base("LDOBJECTTYPE") { } }
    public class LDTABLETableAdapter : OracleTableAdapter { public LDTABLETableAdapter() : base("LDTABLE") { } }
    public class LDCOLUMNTableAdapter : OracleTableAdapter { public LDCOLUMNTableAdapter() : base("LDCOLUMN") { } }
    public class LDTABLELINKTableAdapter : OracleTableAdapter { public LDTABLELINKTableAdapter() : base("LDTABLELINK") { } }
    public class LDCOLUMNLINKTableAdapter : OracleTableAdapter { public LDCOLUMNLINKTableAdapter() : base("LDCOLUMNLINK") { } }
    public class LDADDOBJECTREFTABLESTableAdapter : OracleTableAdapter { public LDADDOBJECTREFTABLESTableAdapter() : base("LDADDOBJECTREFTABLES") { } }
    public class LD30ATTRIBUTETableAdapter : OracleTableAdapter { public LD30ATTRIBUTETableAdapter() : base("LD30ATTRIBUTE") { } }
    public class LD30DETAILATTRIBUTETableAdapter : OracleTableAdapter { public LD30DETAILATTRIBUTETableAdapter() : base("LD30DETAILATTRIBUTE") { } }
    public class LD30LINKEDATTRIBUTETableAdapter : OracleTableAdapter { public LD30LINKEDATTRIBUTETableAdapter() : base("LD30LINKEDATTRIBUTE") { } }
    public class LD30REPLACEDCOLUMNTableAdapter : OracleTableAdapter { public LD30REPLACEDCOLUMNTableAdapter() : base("LD30REPLACEDCOLUMN") { } }
    public class LD3METHODTableAdapter : OracleTableAdapter { public LD3METHODTableAdapter() : base("LD3METHOD") { } }
    public class LD3METHODPARAMETERTableAdapter : OracleTableAdapter { public LD3METHODPARAMETERTableAdapter() : base("LD3METHODPARAMETER") { } }
    public class LD3OVERLAYTableAdapter : OracleTableAdapter { public LD3OVERLAYTableAdapter() : base("LD3OVERLAY") { } }
}
