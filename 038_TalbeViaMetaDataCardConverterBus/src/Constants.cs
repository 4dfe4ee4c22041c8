/*
 * Holds the program's fixed values: the Command flags, parameter names and command-line keys, the
 * help text, SQL text for reading the metadata tables, default entity, group and file names,
 * formula macros and TestCategory sets. Each Command value is a single bit, so the commands chosen
 * on a command line fold into one Command value, and DefaultCommands is one such combination.
 * Several queries come in two forms. The Oracle form uses quoted identifiers, (+) outer joins and
 * conversions. The MSSQL form uses ANSI joins. Both forms of each pair select the same result
 * column names.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    using System;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;

    /// <summary>
    /// Commands that can be used in processing
    /// </summary>
    [Flags]
    public enum Command
    {
        /// <summary>
        /// Each value is a distinct power of two, so commands combine with |; for example Analyze |
        /// ParseViews is 1 + 4 = 5, and &amp; or HasFlag tests each one separately.
        /// </summary>
        Analyze = 1,

        Generate = 2,

        ParseViews = 4,

        ParseTables = 8,

        ImportMetaData = 16,

        /// <summary>
        /// A new command needs the next unused bit, 64, to stay combinable with the others.
        /// </summary>
        ExportMetaData = 32,
    }

    /// <summary>
    /// The global constanrs
    /// </summary>
    public static class Constants
    {
        // Параметры, задаваемые в строке приложения
        public const string DataProvider = "DataProvider";
        /// <summary>
        /// Accepted values of the DataProvider parameter; the help text lists them as MSSQL|Oracle
        /// after -provider.
        /// </summary>
        public const string DataProviderOracle = "Oracle";
        public const string DataProviderMSSQL = "MSSQL";
        /// <summary>
        /// Parameter names are matched by these string values, not by the constant names.
        /// </summary>
        public const string DatabaseParameter = "Database";
        public const string ServerWindowsAuthenticationParameter = "ServerWindowsAuthentication";
        public const string ServerLoginParameter = "ServerLogin";
        public const string ServerPasswordParameter = "ServerPassword";
        public const string RepositoryPatcherType = "RepositoryPatcherType";
        /// <summary>
        /// The key text is SuppressValidationError, which differs from this constant's name; any
        /// lookup matches the string.
        /// </summary>
        public const string IgnoreErrorsParameter = "SuppressValidationError";
        public const string EnableMethodCompatibilityCheck = "EnableMethodCompatibilityCheck";
        /// <summary>
        /// The help text gives -connection-timeout in SECONDS.
        /// </summary>
        public const string ConnectionTimeoutParameter = "ConnectionTimeout";
        public const string CommandTimeoutParameter = "CommandTimeout";
        public const string CustomizeCoreObjectsParameter = "CustomizeCoreObjects";

        /// <summary>
        /// Key and name differ here as well: GenerationMethodParameter holds GenerationRepository.
        /// </summary>
        public const string GenerationMethodParameter = "GenerationRepository";
        public const string StrictInheritanceParameter = "StrictInheritance";

        // Параметры - ключи, задаваемые в строке приложения
        public const string ServerNameOption = "-s";
        /// <summary>
        /// Alternate spellings of one option share a base name with a numeric suffix: -s and
        /// -server give the server, -u, -user and -login the user name, and -p, -pwd and -password
        /// the password.
        /// </summary>
        public const string ServerNameOption1 = "-server";
        public const string DatabaseNameOption = "-db";
        public const string UserNameOption = "-u";
        public const string UserNameOption1 = "-user";
        public const string UserNameOption2 = "-login";
        public const string PasswordOption = "-p";
        public const string PasswordOption1 = "-pwd";
        public const string PasswordOption2 = "-password";
        /// <summary>
        /// Takes MSSQL or Oracle, the same strings as DataProviderMSSQL and DataProviderOracle.
        /// </summary>
        public const string ProviderTypeOption = "-provider";

        /// <summary>
        /// Each command has a short and a long key, and each pair shares its name with one Command
        /// flag, e.g. -a and -analyze with Command.Analyze.
        /// </summary>
        public const string AnalyzeCommand = "-a";
        public const string AnalyzeCommand1 = "-analyze";
        public const string GenerateCommand = "-g";
        public const string GenerateCommand1 = "-generate";
        public const string ParseViewsCommand = "-v";
        public const string ParseViewsCommand1 = "-parse-views";
        public const string ParseTablesCommand = "-t";
        public const string ParseTablesCommand1 = "-parse-tables";
        /// <summary>
        /// Per the help text, the import and export commands may be followed by an optional FILE
        /// argument.
        /// </summary>
        public const string ImportMetadataCommand = "-i";
        public const string ImportMetadataCommand1 = "-import-metadata";
        public const string ExportMetadataCommand = "-e";
        public const string ExportMetadataCommand1 = "-export-metadata";

        /// <summary>
        /// Generate | ParseTables, that is 2 | 8 = 10.
        /// </summary>
        public const Command DefaultCommands = Command.Generate | Command.ParseTables;

        /// <summary>
        /// Both filters take a regular expression argument, per the help text.
        /// </summary>
        public const string ViewFilterOption = "-view-filter";
        public const string TableFilterOption = "-table-filter";
        /// <summary>
        /// From here options come in on/off pairs, and the -no- form of each names the opposite
        /// setting.
        /// </summary>
        public const string FixMetaDataOption = "-fix-metadata";
        public const string NoFixMetaDataOption = "-no-fix-metadata";
        public const string IgnoreWrongDBOption = "-ignore-wrong-db";
        public const string NoIgnoreWrongDBOption = "-no-ignore-wrong-db";
        public const string IgnoreSchemaErrorsOption = "-ignore-schema-errors";
        public const string NoIgnoreSchemaErrorsOption = "-no-ignore-schema-errors";
        public const string IntegratedSecurityOption = "-integrated-security";
        public const string NoIntegratedSecurityOption = "-no-integrated-security";
        public const string ConnectionTimeoutOption = "-connection-timeout";
        /// <summary>
        /// -np is the short form of -no-patches.
        /// </summary>
        public const string NoPatchesOption = "-np";
        public const string NoPatchesOption1 = "-no-patches";
        /// <summary>
        /// -h, -help and -? are three keys for the same help option.
        /// </summary>
        public const string HelpOption = "-h";
        public const string HelpOption1 = "-help";
        public const string HelpOption2 = "-?";

        /// <summary>
        /// Written by hand rather than built from the constants above, so a key that is added or
        /// renamed there must also be changed here.
        /// </summary>
        public const string HelpMessage =
          "Commands: -a -analyze -g -generate -v -parse-views -t -parse-tables\n" +
          "  -i -import-metadata [FILE] -e -export-metadata [FILE]\n" +
          "Options: -s -server SERVER -db DBNAME -u -user -login USERNAME\n" +
          "  -p -pwd -password PWD -provider MSSQL|Oracle -view-filter REGEXP\n" +
          "  -table-filter REGEXP -fix-metadata -no-fix-metadata -ignore-wrong-db\n" +
          "  -no-ignore-wrong-db -ignore-schema-errors -no-ignore-schema-errors\n" +
          "  -integrated-security -no-integrated-security -connection-timeout SECONDS\n" +
          "  -no-patches -np\n" +
          "  -h -? -help\n";

        public const string LD30AttributeTable = "LD30Attribute";
        public const string LD30LinkedAttributeTable = "LD30LinkedAttribute";
        public const string LD30ReplacedColumnTable = "LD30ReplacedColumn";
        public const string LD30DetailAttributeTable = "LD30DetailAttribute";
        public const string LD3MethodTable = "LD3Method";
        public const string LD3MethodParameterTable = "LD3MethodParameter";

        // тексты запросов к метаданным, используемые в классе DBMetadataProvider
        public const string CardsQuery =
            @"SELECT ""ID"", TO_CHAR (t.""Name"") AS Name, ""DisplayLabel"", ""ParentID"", ""TableID"", RAWTOHEX(""UID"") AS ""Guid"", ""ViewTableID"" FROM LDObjectType t WHERE ""ObjTpCategoryID"" = 3";

        /// <summary>
        /// Returns the same rows as CardsQuery. That query needs TO_CHAR for Name and RAWTOHEX to
        /// turn the raw UID into a hex string. Here UID is returned as stored, still aliased Guid.
        /// Both keep only object types whose ObjTpCategoryID is 3, the same number as
        /// DocumentTypeCategory.
        /// </summary>
        public const string CardsQueryMSSQL =
            @"SELECT ""ID"", t.""Name"" AS Name, ""DisplayLabel"", ""ParentID"", ""TableID"", ""UID"" AS ""Guid"", ""ViewTableID"" FROM LDObjectType t WHERE ""ObjTpCategoryID"" = 3";

        /// <summary>
        /// The complement of CardsQuery: ObjTpCategoryID other than 3 or NULL. Under SQL's NULL
        /// rules, every LDObjectType row falls into exactly one of the two queries.
        /// </summary>
        public const string ObjectsQuery =
            @"SELECT ""ID"", TO_CHAR (t.""Name"") AS Name, t.""DisplayLabel"" FROM LDObjectType t WHERE ""ObjTpCategoryID"" <> 3 or ""ObjTpCategoryID"" is NULL";

        /// <summary>
        /// MSSQL form with unquoted identifiers; Name and DisplayLabel keep their own column names
        /// as result names.
        /// </summary>
        public const string ObjectsQueryMSSQL =
            @"SELECT ID, t.Name, DisplayLabel FROM LDObjectType t WHERE ObjTpCategoryID <> 3 or ObjTpCategoryID is NULL";

        /// <summary>
        /// The (+) marks an Oracle outer join, so a column with no referenced object type is still
        /// returned, with a NULL RefTableID. Rows are ordered by TableID so each table's columns
        /// come back together.
        /// </summary>
        public const string ColumnsQuery =
            @"SELECT c.""ID"", c.""Name"", c.""DisplayLabel"", c.""TableID"", c.""Length"", c.""PKey"", t.""Name"" as ""DataType"", ot.""TableID"" as ""RefTableID"" FROM LDColumn c, LDDataType t, LDObjectType ot WHERE c.""DataTypeID"" = t.""ID"" AND c.""RefObjectTypeID"" = ot.""ID""(+) ORDER BY c.""TableID""";

        /// <summary>
        /// The LEFT OUTER JOIN takes the place of Oracle's (+); Length and PKey stay quoted, and
        /// the ordering by TableID is the same.
        /// </summary>
        public const string ColumnsQueryMSSQL =
            @"SELECT c.ID, c.Name, c.DisplayLabel, c.TableID, c.""Length"", c.""PKey"", t.Name as DataType, ot.TableID as RefTableID FROM LDColumn c INNER JOIN LDDataType t ON (c.DataTypeID = t.ID) LEFT OUTER JOIN LDObjectType ot ON (c.RefObjectTypeID = ot.ID) ORDER BY c.TableID";

        /// <summary>
        /// Joins view rows of LDTable (Type 'V', Deleted '-') to USER_VIEWS by upper-cased name to
        /// fetch each view's SQL text as Body. It keeps only views named as ViewTableID by an
        /// object type of category 3.
        /// </summary>
        public const string ViewsQuery =
            @"SELECT ldv.""ID"", ldv.""Name"", uv.""TEXT"" AS ""Body"" FROM LDTable ldv, USER_VIEWS uv WHERE UPPER(ldv.""Name"") = uv.""VIEW_NAME"" AND ldv.""Type"" = 'V' AND ldv.""Deleted"" = '-' AND EXISTS(SELECT * FROM  LDObjectType t WHERE t.""ViewTableID"" = ldv.""ID"" AND ""ObjTpCategoryID"" = 3)";

        /// <summary>
        /// Reads the view text from syscomments, which stores long definitions in several rows, so
        /// one view can come back as more than one row. Names are compared upper-cased on both
        /// sides.
        /// </summary>
        public const string ViewsQueryMSSQL =
            @"SELECT ldv.ID, ldv.Name, comm.Text AS Body FROM LDTable ldv, sysobjects uv, syscomments comm WHERE UPPER(ldv.Name) = UPPER(uv.Name) AND uv.id=comm.id AND ldv.Type = 'V' AND ldv.Deleted = '-' AND EXISTS(SELECT * FROM  LDObjectType t WHERE t.ViewTableID = ldv.ID AND ObjTpCategoryID = 3)";

        /// <summary>
        /// Both joins are outer, so every undeleted LDTable row is returned. TableName is NULL when
        /// USER_TABLES has no table of that upper-cased name, and DefaultFields is NULL when
        /// LDDefaultFields has no row for it.
        /// </summary>
        public const string TablesQuery =
            @"SELECT ldt.""ID"", ut.TABLE_NAME as TableName, ldt.""Name"", ""DefaultFields"", ldt.""DisplayLabel"" FROM LDTable ldt, USER_TABLES ut, LDDefaultFields df WHERE UPPER(ldt.""Name"") = ut.""TABLE_NAME""(+) AND ldt.""ID"" = df.""TableID""(+) AND ldt.""Deleted"" = '-'";

        /// <summary>
        /// As in the Oracle query, Deleted is tested in the WHERE clause, so deleted
        /// tables are not returned.
        /// </summary>
        public const string TablesQueryMSSQL =
            @"SELECT ldt.ID, ut.TABLE_NAME as TableName, ldt.Name, DefaultFields, ldt.DisplayLabel FROM LDTable ldt LEFT OUTER JOIN INFORMATION_SCHEMA.TABLES ut ON (UPPER(ldt.Name) = ut.TABLE_NAME) LEFT OUTER JOIN LDDefaultFields df ON (ldt.ID = df.TableID) WHERE ldt.Deleted = '-' ";

        /// <summary>
        /// Selects object types with ParentID 4 and a positive TableID; its six result columns are
        /// exactly the ones the Vocabulary constructor reads. No MSSQL form is defined.
        /// </summary>
        public const string VocabulariesQuery =
            @"SELECT v.""ID"", v.""System"", v.""Name"", v.""DisplayLabel"", v.""TableID"", v.""ObjTpCategoryID"" FROM LDObjectType v WHERE v.""ParentID"" = 4 AND v.""TableID"" > 0";

        /// <summary>
        /// Lists foreign keys: for each column of a constraint of type 'R', it returns the table
        /// that owns the referenced constraint as REF_TABLE_NAME.
        /// </summary>
        public const string ConstraintsQuery =
            @"SELECT cs.TABLE_NAME, cc.COLUMN_NAME, rc.TABLE_NAME as REF_TABLE_NAME FROM USER_CONS_COLUMNS cc, USER_CONSTRAINTS cs, USER_CONSTRAINTS rc WHERE cs.CONSTRAINT_NAME = cc.CONSTRAINT_NAME AND cs.CONSTRAINT_TYPE = 'R' AND cs.R_CONSTRAINT_NAME = rc.CONSTRAINT_NAME";

        /// <summary>
        /// The referenced table is found through UNIQUE_CONSTRAINT_NAME in CONSTRAINT_COLUMN_USAGE;
        /// unlike the Oracle form, rows are ordered by TABLE_NAME.
        /// </summary>
        public const string ConstraintsQueryMSSQL =
            @"select b.TABLE_NAME, b.COLUMN_NAME, c.TABLE_NAME as REF_TABLE_NAME from INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS a INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE b on(a.CONSTRAINT_NAME=b.CONSTRAINT_NAME) INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE c ON (a.UNIQUE_CONSTRAINT_NAME=c.CONSTRAINT_NAME) ORDER BY b.TABLE_NAME";

        /// <summary>
        /// Rows of LDADDOBJECTREFTABLES with Type 'S'; no MSSQL variant is defined.
        /// </summary>
        public const string CommonTablesQuery =
            @"select ""ObjectTypeID"", ""TableID"" from LDADDOBJECTREFTABLES where ""Type"" = 'S'";

        /// <summary>
        /// Type 'M' rows, limited like the card queries to object types of category 3.
        /// </summary>
        public const string Many2ManyTablesQuery =
            @"select a.""ObjectTypeID"", a.""TableID"", a.""ColumnID"", a.""XMLName"", a.""DisplayLabel"" from LDADDOBJECTREFTABLES a, LDOBJECTTYPE o where a.""Type"" = 'M' and o.""ID"" = a.""ObjectTypeID"" and o.""ObjTpCategoryID"" = 3";

        // ReSharper disable StringLiteralTypos
        // Занчения по умолчанию для параметров таблицы LDColumn
        public const int DefaultCardTableID = 38;
        public const int DefaultCardViewTableID = 108;

        // ReSharper restore StringLiteralTypos
        // Default Names
        public const string ObjectEntityName = "OBJECT";
        public const string CurrentUserEntityName = "CURRENTUSER";
        /// <summary>
        /// Vocabulary passes the literals VOCABULARY, VOCABULARIESLIST and GRKVOC instead of these
        /// constants, so changing a value here does not change what it writes.
        /// </summary>
        public const string VocabularyEntityName = "VOCABULARY";
        public const string OpenVocabularyEntityName = "OPENVOCABULARY";
        public const string SystemVocabularyEntityName = "SYSTEMVOCABULARY";
        public const string DocumentEntityName = "REGISTEREDDOCUMENT";
        public const string ArchiveDocumentEntityName = "REGISTEREDARCHIVEDOCUMENT";
        public const string CardEntityName = "DOCUMENT";
        public const string ProjecctDocumentEntityName = "DOCUMENTPROJECT";
        public const string VocabulariesListEntityName = "VOCABULARIESLIST";
        public const string VocabulariesListGroupName = "GRKVOC";
        public const string ModuleName = "FlexCards";

        public const int DocumentEntityID = 100;
        /// <summary>
        /// Same number as the literal 3 tested on ObjTpCategoryID in the card, view and
        /// many-to-many queries; changing one does not change the other.
        /// </summary>
        public const int DocumentTypeCategory = 3;

        // Имена групп атрибутов
        public const string MinimalAttributeGroup = "Minimal";
        public const string DocumentAttributeGroup = "ListItem";
        /// <summary>
        /// DocumentAttributeGroup and ListItemGroup hold the same text, so both name one attribute
        /// group; Vocabulary adds its attributes to ListItem by literal.
        /// </summary>
        public const string ListItemGroup = "ListItem";
        public const string DocumentReferenceGroup = "LinkedFields";
        public const string DocumentDefaultAttributeGroup = "DefaultAttributes";
        public const string AllAttributeGroup = "AllAttributes";

        // Имена сущностей, создаваемых в генерируемом репозитории
        public const string DocumentTypeNamePrefix = "REGISTEREDDOCUMENT";

        // Строковые константы
        public const string splitForParents = "%";
        public const string DatabaseIDAttr = "DatabaseID";
        public const string ObjectTypeAttr = "ObjectType";
        public const string IDAttr = "ID";
        public const string RoootDocumentTable = "LDERC";
        /// <summary>
        /// The same text that ViewColumn.ParseFormula substitutes for the single column a formula
        /// uses, written there as a literal.
        /// </summary>
        public const string ColumnInFormulaMacro = "%Column%";
        public const string UserIDMacro = "%UserID%";
        public const string SessionIDMacro = "%SessionID%";
        public const string NowMacro = "%DATANOW%";
        /// <summary>
        /// Composite format string with one placeholder, {0}.
        /// </summary>
        public const string ChildCaptionTemplate = "Связи: {0}";
        public const string RepositorySuffix = "NewRepository.xml";

        // Наборы тестов
        public const TestCategory DefaultTests = TestCategory.DatabaseBasic | TestCategory.MetadataBasic | TestCategory.RepositoryBasic;

        /// <summary>
        /// All six categories; BasicTests and AdvancedTests split them into the three basic and the
        /// three advanced ones.
        /// </summary>
        public const TestCategory AllTests = TestCategory.DatabaseBasic | TestCategory.DatabaseAdvanced |
            TestCategory.MetadataBasic | TestCategory.MetadataAdvanced | TestCategory.RepositoryBasic | TestCategory.RepositoryAdvanced;

        /// <summary>
        /// Holds the same three flags as DefaultTests.
        /// </summary>
        public const TestCategory BasicTests = TestCategory.DatabaseBasic | TestCategory.MetadataBasic | TestCategory.RepositoryBasic;

        public const TestCategory AdvancedTests = TestCategory.DatabaseAdvanced | TestCategory.MetadataAdvanced
                                                           | TestCategory.RepositoryAdvanced;

        // Значения параметров по умолчанию
        public const string DefaultReportFile = "RGenReport.txt";
        /// <summary>
        /// The import and export defaults share one file name, metadata.xml.
        /// </summary>
        public const string DefaultImportFile = "metadata.xml";
        public const string DefaultExportFile = "metadata.xml";
        public const string Schema = "dbo";

        // Значения опций, сохраняющиеся в репозитории
        public const string Repo30OptionPrefix = "Repo30";
        /// <summary>
        /// Option values stored in the repository; Vocabulary writes Unused by literal for its
        /// attributes.
        /// </summary>
        public const string ServerOnly = "ServerOnly";
        public const string ClientOnly = "ClientOnly";
        public const string Optional = "Optional";
        public const string Unused = "Unused";

        public const string ParentID = "%ParentID%";

        // переводы ролей атрибутов
        public const string RoleAutoIncrement = @"I";
        public const string RoleRestricted = @"R";
        public const string RoleCreate = @"C";
        public const string RoleOptional = @"O";
        public const string RoleField = @"F";

        // ReSharper disable StringLiteralTypos
        public const string ExpressionUserID = @"U";
        public const string ExpressionNow = @"D";
        public const string ExpressionSessionID = @"S";

        // ReSharper restore StringLiteralTypos
    }
}
