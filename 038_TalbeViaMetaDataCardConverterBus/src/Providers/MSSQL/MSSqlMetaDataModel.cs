/*
 * Binds the metadata model and its table adapters to SQL Server. The model class adds nothing to
 * MetadataModel. Each adapter only fixes its table name, and the shared base turns that into a
 * dbo-qualified name with "@"-marked parameters. All query building is therefore done by
 * MetaDataTableAdapter over SqlConnection and SqlTransaction.
 */
using System;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.MSSQL
{
    /// <summary>
    /// The metadata tables as SQL Server holds them: the same tables as the provider-neutral model.
    /// </summary>
    [Serializable]
    public class MSSqlMetaDataModel : MetadataModel
    {
    }
}

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.MSSQL.MSSqlMetaDataModelTableAdapters
{
    using System.Data.SqlClient;

    /// <summary>
    /// A table adapter for one metadata table of SQL Server.
    /// </summary>
    public abstract class MSSqlTableAdapter : MetaDataTableAdapter<SqlConnection, SqlTransaction>
    {
        protected MSSqlTableAdapter(string tableName) : base("dbo." + tableName, "@")
        {
        }
    }

    /// <summary>
    /// Seventeen adapters follow, one per metadata table, differing only in the table name. Each
    /// needs Connection set, and Transaction if one is used, before Fill or Update. Adding a table
    /// takes one more line of this form.
    /// </summary>
    public class LDOPTIONTableAdapter : MSSqlTableAdapter { public LDOPTIONTableAdapter() : base("LDOPTION") { } }
    public class LDOBJECTTableAdapter : MSSqlTableAdapter { public LDOBJECTTableAdapter() : base("LDOBJECT") { } }
    public class LDOBJECTTYPETableAdapter : MSSqlTableAdapter { public LDOBJECTTYPETableAdapter() : base("LDOBJECTTYPE") { } }
    public class LDTABLETableAdapter : MSSqlTableAdapter { public LDTABLETableAdapter() : base("LDTABLE") { } }
    public class LDCOLUMNTableAdapter : MSSqlTableAdapter { public LDCOLUMNTableAdapter() : base("LDCOLUMN") { } }
    public class LDTABLELINKTableAdapter : MSSqlTableAdapter { public LDTABLELINKTableAdapter() : base("LDTABLELINK") { } }
    public class LDCOLUMNLINKTableAdapter : MSSqlTableAdapter { public LDCOLUMNLINKTableAdapter() : base("LDCOLUMNLINK") { } }
    public class LDADDOBJECTREFTABLESTableAdapter : MSSqlTableAdapter { public LDADDOBJECTREFTABLESTableAdapter() : base("LDADDOBJECTREFTABLES") { } }
    public class LD30AttributeTableAdapter : MSSqlTableAdapter { public LD30AttributeTableAdapter() : base("LD30Attribute") { } }
    public class LD30DetailAttributeTableAdapter : MSSqlTableAdapter { public LD30DetailAttributeTableAdapter() : base("LD30DetailAttribute") { } }
    public class LD30LinkedAttributeTableAdapter : MSSqlTableAdapter { public LD30LinkedAttributeTableAdapter() : base("LD30LinkedAttribute") { } }
    public class LD30ReplacedColumnTableAdapter : MSSqlTableAdapter { public LD30ReplacedColumnTableAdapter() : base("LD30ReplacedColumn") { } }
    public class LD3MethodTableAdapter : MSSqlTableAdapter { public LD3MethodTableAdapter() : base("LD3Method") { } }
    public class LD3MethodParameterTableAdapter : MSSqlTableAdapter { public LD3MethodParameterTableAdapter() : base("LD3MethodParameter") { } }
    public class LD3OverlayTableAdapter : MSSqlTableAdapter { public LD3OverlayTableAdapter() : base("LD3Overlay") { } }
    public class LDOPERTYPETableAdapter : MSSqlTableAdapter { public LDOPERTYPETableAdapter() : base("LDOPERTYPE") { } }
    public class LDRIGHTTableAdapter : MSSqlTableAdapter { public LDRIGHTTableAdapter() : base("LDRIGHT") { } }
}
