/*
 * Maps four Oracle-backed entity sets onto an Entity Framework ObjectContext: report types,
 * reports, ready reports and options. LdReportsModelContext opens a connection from the
 * LD3ReportingEntitiesOracle configuration entry, from a given string or from a given connection.
 * It hands out one cached ObjectSet per set for queries and queues new rows through the AddTo
 * methods until SaveChanges runs. Each entity setter runs the same sequence: skip if unchanged,
 * call a partial Changing hook, report to the change tracker, validate and store, report
 * completion, then call a partial Changed hook. Reports link to their report type through one
 * foreign-key relationship declared at assembly level.
 */
using System;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

[assembly: EdmSchemaAttribute()]
[assembly: EdmRelationshipAttribute("TalbeVia.Reporting.Server.Storage.Oracle", "FK_LDREPORTNAMES_RPTTYPEID", "ReportType", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(TalbeVia.Reporting.Server.Storage.Oracle.LDReportType), "Reports", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(TalbeVia.Reporting.Server.Storage.Oracle.LDReport), true)]
namespace TalbeVia.Reporting.Server.Storage.Oracle
{
    #region Объекты
    
    /// <summary>
    /// ObjectContext для верхнего уровня модели
    /// </summary>
    public partial class LdReportsModelContext : ObjectContext
    {
        #region Конструкторы
    
        /// <summary>
        /// Инициализирует новый объект LdReportsModelContext, используя строку подключения из раздела "LD3ReportingEntitiesOracle" файла конфигурации приложения.
        /// </summary>
        public LdReportsModelContext() : 
                base("name=LD3ReportingEntitiesOracle", "LdReportsModelContext")
        {
            // With lazy loading on, reading a navigation property such as LDReport.ReportType or
            // LDReportType.Reports fetches the related rows on first access. That fetch needs this
            // context still undisposed and the entity attached to it.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Инициализирует новый объект LdReportsModelContext.
        /// </summary>
        public LdReportsModelContext(string connectionString) : 
                base(connectionString, "LdReportsModelContext")
        {
            // Uses the same container name and lazy loading as the parameterless constructor, but
            // the caller supplies either a full entity connection string or a name= reference to a
            // configuration entry.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Инициализирует новый объект LdReportsModelContext.
        /// </summary>
        public LdReportsModelContext(EntityConnection connection) : 
                base(connection, "LdReportsModelContext")
        {
            // Builds the context over an existing EntityConnection. The three constructors differ
            // only in where the connection comes from, so each one has to switch lazy loading on
            // itself.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        #endregion
        #region Свойства ObjectSet
    
        /// <summary>
        /// Доступный объект ObjectSet для типа LDReportType
        /// </summary>
        public ObjectSet<LDReportType> LDReportTypes
        {
            get
            {
                // The set is created on first read and cached, so repeated reads on one context
                // return the same ObjectSet. The string must match the entity set name in the
                // model, or creation fails at run time.
                if ((this._LDReportTypes == null))
                {
                    this._LDReportTypes = base.CreateObjectSet<LDReportType>("LDReportTypes");
                }
                return this._LDReportTypes;
            }
        }
        /// <summary>
        /// Cache for LDReportTypes, null until the getter first runs; a new context instance starts
        /// with all four caches empty.
        /// </summary>
        private ObjectSet<LDReportType> _LDReportTypes;
    
        /// <summary>
        /// Доступный объект ObjectSet для типа LDReport
        /// </summary>
        public ObjectSet<LDReport> LDReports
        {
            get
            {
                // Uses the same create-once pattern as LDReportTypes, keyed by the LDReports
                // entity set name.
                if ((this._LDReports == null))
                {
                    this._LDReports = base.CreateObjectSet<LDReport>("LDReports");
                }
                return this._LDReports;
            }
        }
        private ObjectSet<LDReport> _LDReports;
    
        /// <summary>
        /// Доступный объект ObjectSet для типа LDReadyReport
        /// </summary>
        public ObjectSet<LDReadyReport> LDReadyReports
        {
            get
            {
                // Ready reports, keyed by Guid, get their own cached set in the same way.
                if ((this._LDReadyReports == null))
                {
                    this._LDReadyReports = base.CreateObjectSet<LDReadyReport>("LDReadyReports");
                }
                return this._LDReadyReports;
            }
        }
        private ObjectSet<LDReadyReport> _LDReadyReports;
    
        /// <summary>
        /// Доступный объект ObjectSet для типа LDOption
        /// </summary>
        public ObjectSet<LDOption> LDOptions
        {
            get
            {
                // The options set is created once per context instance, like the other three.
                if ((this._LDOptions == null))
                {
                    this._LDOptions = base.CreateObjectSet<LDOption>("LDOptions");
                }
                return this._LDOptions;
            }
        }
        private ObjectSet<LDOption> _LDOptions;
        #endregion
        #region Методы ObjectSet
    
        /// <summary>
        /// Добавьте новый объект в EntitySet LDReportTypes.
        /// </summary>
        public void AddToLDReportTypes(LDReportType lDReportType)
        {
            // AddObject puts the entity in the Added state under this set, and nothing reaches the
            // database until SaveChanges runs on this context. An entity already tracked by
            // another context cannot be added here and the call throws.
            base.AddObject("LDReportTypes", lDReportType);
        }
    
        /// <summary>
        /// Добавьте новый объект в EntitySet LDReports.
        /// </summary>
        public void AddToLDReports(LDReport lDReport)
        {
            // ReportTypeID is non-nullable and the relationship requires exactly one report type
            // per report. A report added without setting it keeps ReportTypeID 0.
            base.AddObject("LDReports", lDReport);
        }
    
        /// <summary>
        /// Добавьте новый объект в EntitySet LDReadyReports.
        /// </summary>
        public void AddToLDReadyReports(LDReadyReport lDReadyReport)
        {
            // ReportData and CreationDate are non-nullable in the model, so build entities through
            // CreateLDReadyReport to have both set before adding.
            base.AddObject("LDReadyReports", lDReadyReport);
        }
    
        /// <summary>
        /// Добавьте новый объект в EntitySet LDOptions.
        /// </summary>
        public void AddToLDOptions(LDOption lDOption)
        {
            // Options are queued the same way. Only ID is required by the model; the other option
            // properties may stay null.
            base.AddObject("LDOptions", lDOption);
        }
        #endregion
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="TalbeVia.Reporting.Server.Storage.Oracle", Name="LDReportType")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class LDReportType : EntityObject
    {
        #region Фабричный метод
    
        /// <summary>
        /// Создание нового объекта LDReportType.
        /// </summary>
        /// <param name="iD">Исходное значение свойства ID.</param>
        public static LDReportType CreateLDReportType(decimal iD)
        {
            // Only the key is set here. Name and DLLName start null, which their setters allow.
            LDReportType lDReportType = new LDReportType();
            // The setter skips all work when the value equals the current one, so
            // CreateLDReportType(0) leaves ID at its default 0 without calling any hook.
            lDReportType.ID = iD;
            return lDReportType;
        }
        #endregion
        #region Свойства
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public decimal ID
        {
            get
            {
                return _ID;
            }
            // ID is a key property. For an entity already attached to a context, the tracker
            // rejects a key change and ReportPropertyChanging throws. On a detached entity the new
            // value is simply stored.
            set
            {
                // Decimal equality compares numeric value, so assigning 5.0m over 5m counts as
                // unchanged and raises nothing.
                if (_ID != value)
                {
                    // The Changing hook sees the new value before anything is stored. A body in
                    // another part of this partial class could throw here to reject the value
                    // before any change is reported.
                    OnIDChanging(value);
                    // ReportPropertyChanging and ReportPropertyChanged bracket the assignment with
                    // the same property name. This lets the state tracker record the original
                    // value and mark the entity Modified.
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                    OnIDChanged();
                }
            }
        }
        /// <summary>
        /// Backing field for the key, decimal default 0 until set.
        /// </summary>
        private decimal _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // String != compares content, not reference, so assigning an equal string built
                // elsewhere is ignored.
                if (_Name != value)
                {
                    OnNameChanging(value);
                    ReportPropertyChanging("Name");
                    // Passing true lets null through, since Name is declared without
                    // IsNullable=false.
                    _Name = StructuralObject.SetValidValue(value, true);
                    ReportPropertyChanged("Name");
                    OnNameChanged();
                }
            }
        }
        private string _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public string DLLName
        {
            get
            {
                return _DLLName;
            }
            set
            {
                if (_DLLName != value)
                {
                    OnDLLNameChanging(value);
                    ReportPropertyChanging("DLLName");
                    // DLLName follows the same nullable string pattern as Name.
                    _DLLName = StructuralObject.SetValidValue(value, true);
                    ReportPropertyChanged("DLLName");
                    OnDLLNameChanged();
                }
            }
        }
        private string _DLLName;
        #endregion
    
        #region Свойства навигации
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("TalbeVia.Reporting.Server.Storage.Oracle", "FK_LDREPORTNAMES_RPTTYPEID", "Reports")]
        public EntityCollection<LDReport> Reports
        {
            get
            {
                // Returns the tracked collection for the Reports end. With lazy loading on and
                // this entity attached, enumerating it the first time loads every report whose
                // foreign key points at this type.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<LDReport>("TalbeVia.Reporting.Server.Storage.Oracle.FK_LDREPORTNAMES_RPTTYPEID", "Reports");
            }
            set
            {
                // Null is ignored, so assigning null neither clears nor replaces the collection. A
                // non-null value is handed to InitializeRelatedCollection to become the collection
                // for this end.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<LDReport>("TalbeVia.Reporting.Server.Storage.Oracle.FK_LDREPORTNAMES_RPTTYPEID", "Reports", value);
                }
            }
        }
        #endregion
        #region Partial-методы
    
        /// <summary>
        /// Partial methods with no body in another part of this class have their calls removed, so
        /// each hook call in the setters costs nothing until one is implemented.
        /// </summary>
        partial void OnIDChanging(decimal value);
        partial void OnIDChanged();
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
        partial void OnDLLNameChanging(string value);
        partial void OnDLLNameChanged();
        #endregion
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="TalbeVia.Reporting.Server.Storage.Oracle", Name="LDReport")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class LDReport : EntityObject
    {
        #region Фабричный метод
    
        /// <summary>
        /// Создание нового объекта LDReport.
        /// </summary>
        /// <param name="iD">Исходное значение свойства ID.</param>
        /// <param name="reportTypeID">Исходное значение свойства ReportTypeID.</param>
        public static LDReport CreateLDReport(decimal iD, decimal reportTypeID)
        {
            // Sets both required decimals. Name, TemplateName, ResName and ParentID stay null, and
            // ReportType stays unloaded until it is set or read.
            LDReport lDReport = new LDReport();
            lDReport.ID = iD;
            // ReportTypeID is the foreign-key side of FK_LDREPORTNAMES_RPTTYPEID, so setting it
            // links the report to a type without loading the LDReportType entity.
            lDReport.ReportTypeID = reportTypeID;
            return lDReport;
        }
        #endregion
        #region Свойства
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public decimal ID
        {
            get
            {
                return _ID;
            }
            // The key-change rule of LDReportType.ID applies here as well: on an attached report,
            // changing ID throws from the tracker.
            set
            {
                if (_ID != value)
                {
                    OnIDChanging(value);
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                    OnIDChanged();
                }
            }
        }
        private decimal _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    OnNameChanging(value);
                    ReportPropertyChanging("Name");
                    _Name = StructuralObject.SetValidValue(value, true);
                    ReportPropertyChanged("Name");
                    OnNameChanged();
                }
            }
        }
        private string _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public string TemplateName
        {
            get
            {
                return _TemplateName;
            }
            set
            {
                if (_TemplateName != value)
                {
                    OnTemplateNameChanging(value);
                    ReportPropertyChanging("TemplateName");
                    _TemplateName = StructuralObject.SetValidValue(value, true);
                    ReportPropertyChanged("TemplateName");
                    OnTemplateNameChanged();
                }
            }
        }
        private string _TemplateName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public decimal ReportTypeID
        {
            get
            {
                return _ReportTypeID;
            }
            // Because the assembly attribute declares the relationship with foreign-key semantics
            // (its last argument is true), the relationship manager keeps this value and the
            // ReportType reference in step.
            set
            {
                // IsNullable=false on a decimal leaves no "no type" state: an unset value is 0,
                // not null.
                if (_ReportTypeID != value)
                {
                    OnReportTypeIDChanging(value);
                    ReportPropertyChanging("ReportTypeID");
                    _ReportTypeID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ReportTypeID");
                    OnReportTypeIDChanged();
                }
            }
        }
        private decimal _ReportTypeID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public string ResName
        {
            get
            {
                return _ResName;
            }
            set
            {
                if (_ResName != value)
                {
                    OnResNameChanging(value);
                    ReportPropertyChanging("ResName");
                    _ResName = StructuralObject.SetValidValue(value, true);
                    ReportPropertyChanged("ResName");
                    OnResNameChanged();
                }
            }
        }
        private string _ResName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public Nullable<decimal> ParentID
        {
            get
            {
                return _ParentID;
            }
            set
            {
                // Lifted != on Nullable<decimal> gives these results: null to null is no change;
                // null to 7, 7 to null and 7 to 8 are changes. Hooks and tracker calls run only
                // for changes.
                if (_ParentID != value)
                {
                    OnParentIDChanging(value);
                    ReportPropertyChanging("ParentID");
                    _ParentID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ParentID");
                    OnParentIDChanged();
                }
            }
        }
        /// <summary>
        /// Null is allowed. No relationship in this model uses ParentID, so here it is a plain
        /// column.
        /// </summary>
        private Nullable<decimal> _ParentID;
        #endregion
    
        #region Свойства навигации
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("TalbeVia.Reporting.Server.Storage.Oracle", "FK_LDREPORTNAMES_RPTTYPEID", "ReportType")]
        public LDReportType ReportType
        {
            get
            {
                // Reads Value from the single reference. With lazy loading on and the entity
                // attached, this triggers a load; otherwise null means either not loaded or no
                // related type.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LDReportType>("TalbeVia.Reporting.Server.Storage.Oracle.FK_LDREPORTNAMES_RPTTYPEID", "ReportType").Value;
            }
            // Assigning a type entity changes the relationship end, and the foreign-key
            // association carries the new type's ID into ReportTypeID.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LDReportType>("TalbeVia.Reporting.Server.Storage.Oracle.FK_LDREPORTNAMES_RPTTYPEID", "ReportType").Value = value;
            }
        }
        /// <summary>
        /// Обратите внимание: вы не рекомендуется использовать этот навигационный объект в форматах сериализации, так как он не может быть сериализирован.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<LDReportType> ReportTypeReference
        {
            get
            {
                // Exposes the EntityReference itself, so callers can check IsLoaded or call Load
                // explicitly instead of relying on lazy loading.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LDReportType>("TalbeVia.Reporting.Server.Storage.Oracle.FK_LDREPORTNAMES_RPTTYPEID", "ReportType");
            }
            set
            {
                // A non-null reference object is installed through InitializeRelatedReference.
                // Null instead clears the related type by setting Value to null, unlike the
                // Reports collection setter, which ignores null.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<LDReportType>("TalbeVia.Reporting.Server.Storage.Oracle.FK_LDREPORTNAMES_RPTTYPEID", "ReportType", value);
                }
                else
                {
                    ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LDReportType>("TalbeVia.Reporting.Server.Storage.Oracle.FK_LDREPORTNAMES_RPTTYPEID", "ReportType").Value = null;
                }
            }
        }
        #endregion
        #region Partial-методы
    
        /// <summary>
        /// Twelve hook declarations pair Changing and Changed for each of the six scalar
        /// properties; none has a body here.
        /// </summary>
        partial void OnIDChanging(decimal value);
        partial void OnIDChanged();
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
        partial void OnTemplateNameChanging(string value);
        partial void OnTemplateNameChanged();
        partial void OnReportTypeIDChanging(decimal value);
        partial void OnReportTypeIDChanged();
        partial void OnResNameChanging(string value);
        partial void OnResNameChanged();
        partial void OnParentIDChanging(Nullable<decimal> value);
        partial void OnParentIDChanged();
        #endregion
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="TalbeVia.Reporting.Server.Storage.Oracle", Name="LDReadyReport")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class LDReadyReport : EntityObject
    {
        #region Фабричный метод
    
        /// <summary>
        /// Создание нового объекта LDReadyReport.
        /// </summary>
        /// <param name="reportID">Исходное значение свойства ReportID.</param>
        /// <param name="userID">Исходное значение свойства UserID.</param>
        /// <param name="reportData">Исходное значение свойства ReportData.</param>
        /// <param name="creationDate">Исходное значение свойства CreationDate.</param>
        public static LDReadyReport CreateLDReadyReport(global::System.Guid reportID, decimal userID, byte[] reportData, global::System.DateTime creationDate)
        {
            // Each argument passes through its setter, and a setter does nothing when the value
            // equals the field's default. So a null reportData is never checked by SetValidValue,
            // and a zero userID or an empty reportID raises no hooks.
            LDReadyReport lDReadyReport = new LDReadyReport();
            lDReadyReport.ReportID = reportID;
            lDReadyReport.UserID = userID;
            lDReadyReport.ReportData = reportData;
            lDReadyReport.CreationDate = creationDate;
            return lDReadyReport;
        }
        #endregion
        #region Свойства
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid ReportID
        {
            get
            {
                return _ReportID;
            }
            // ReportID is the Guid key, so, as with the decimal keys, an attached entity cannot
            // change it.
            set
            {
                // Guid equality compares by value, so a new Guid parsed from the same text counts
                // as unchanged.
                if (_ReportID != value)
                {
                    OnReportIDChanging(value);
                    ReportPropertyChanging("ReportID");
                    _ReportID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ReportID");
                    OnReportIDChanged();
                }
            }
        }
        private global::System.Guid _ReportID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public decimal UserID
        {
            get
            {
                return _UserID;
            }
            set
            {
                // UserID is a required decimal, and as in every scalar setter here, only a changed
                // value reaches the tracker.
                if (_UserID != value)
                {
                    OnUserIDChanging(value);
                    ReportPropertyChanging("UserID");
                    _UserID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("UserID");
                    OnUserIDChanged();
                }
            }
        }
        private decimal _UserID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public byte[] ReportData
        {
            get
            {
                return _ReportData;
            }
            set
            {
                // Arrays compare by reference. A new array with identical bytes counts as a change
                // and marks the entity modified. Editing bytes inside the current array bypasses
                // this setter and is not reported to the tracker.
                if (_ReportData != value)
                {
                    OnReportDataChanging(value);
                    ReportPropertyChanging("ReportData");
                    // The false argument makes null invalid, so assigning null over an existing
                    // array throws and the field keeps its old array.
                    _ReportData = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("ReportData");
                    OnReportDataChanged();
                }
            }
        }
        private byte[] _ReportData;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime CreationDate
        {
            get
            {
                return _CreationDate;
            }
            set
            {
                // DateTime equality compares ticks only, so a value that differs just in Kind,
                // Local versus Utc with the same ticks, is treated as unchanged.
                if (_CreationDate != value)
                {
                    OnCreationDateChanging(value);
                    ReportPropertyChanging("CreationDate");
                    _CreationDate = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("CreationDate");
                    OnCreationDateChanged();
                }
            }
        }
        private global::System.DateTime _CreationDate;
        #endregion
    
        #region Partial-методы
    
        /// <summary>
        /// Eight hooks, a Changing and Changed pair for each of the four ready-report properties.
        /// </summary>
        partial void OnReportIDChanging(global::System.Guid value);
        partial void OnReportIDChanged();
        partial void OnUserIDChanging(decimal value);
        partial void OnUserIDChanged();
        partial void OnReportDataChanging(byte[] value);
        partial void OnReportDataChanged();
        partial void OnCreationDateChanging(global::System.DateTime value);
        partial void OnCreationDateChanged();
        #endregion
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="TalbeVia.Reporting.Server.Storage.Oracle", Name="LDOption")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class LDOption : EntityObject
    {
        #region Фабричный метод
    
        /// <summary>
        /// Создание нового объекта LDOption.
        /// </summary>
        /// <param name="iD">Исходное значение свойства ID.</param>
        public static LDOption CreateLDOption(decimal iD)
        {
            // Options require only ID; the seven other properties remain null until set.
            LDOption lDOption = new LDOption();
            lDOption.ID = iD;
            return lDOption;
        }
        #endregion
        #region Свойства
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public decimal ID
        {
            get
            {
                return _ID;
            }
            // ID is the option's key, with the same rule as the other keys: no change once the
            // entity is attached.
            set
            {
                if (_ID != value)
                {
                    OnIDChanging(value);
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                    OnIDChanged();
                }
            }
        }
        private decimal _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // String content comparison means re-assigning the same name text does not mark
                // the option modified.
                if (_Name != value)
                {
                    OnNameChanging(value);
                    ReportPropertyChanging("Name");
                    _Name = StructuralObject.SetValidValue(value, true);
                    ReportPropertyChanged("Name");
                    OnNameChanged();
                }
            }
        }
        private string _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public string DisplayLabel
        {
            get
            {
                return _DisplayLabel;
            }
            set
            {
                if (_DisplayLabel != value)
                {
                    OnDisplayLabelChanging(value);
                    ReportPropertyChanging("DisplayLabel");
                    _DisplayLabel = StructuralObject.SetValidValue(value, true);
                    ReportPropertyChanged("DisplayLabel");
                    OnDisplayLabelChanged();
                }
            }
        }
        private string _DisplayLabel;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public string Value
        {
            get
            {
                return _Value;
            }
            // The setter does no parsing: it stores the string or null as given.
            set
            {
                if (_Value != value)
                {
                    OnValueChanging(value);
                    ReportPropertyChanging("Value");
                    _Value = StructuralObject.SetValidValue(value, true);
                    ReportPropertyChanged("Value");
                    OnValueChanged();
                }
            }
        }
        private string _Value;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public Nullable<decimal> SystemID
        {
            get
            {
                return _SystemID;
            }
            set
            {
                // SystemID, Flags and OptionTreeID use the same lifted nullable comparison as
                // LDReport.ParentID, and none of them takes part in a relationship in this model.
                if (_SystemID != value)
                {
                    OnSystemIDChanging(value);
                    ReportPropertyChanging("SystemID");
                    _SystemID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("SystemID");
                    OnSystemIDChanged();
                }
            }
        }
        private Nullable<decimal> _SystemID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public Nullable<decimal> Flags
        {
            get
            {
                return _Flags;
            }
            set
            {
                if (_Flags != value)
                {
                    OnFlagsChanging(value);
                    ReportPropertyChanging("Flags");
                    _Flags = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Flags");
                    OnFlagsChanged();
                }
            }
        }
        private Nullable<decimal> _Flags;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public string GlobalOnly
        {
            get
            {
                return _GlobalOnly;
            }
            set
            {
                if (_GlobalOnly != value)
                {
                    OnGlobalOnlyChanging(value);
                    ReportPropertyChanging("GlobalOnly");
                    // GlobalOnly is a string, not a bool, and the true argument lets null through.
                    _GlobalOnly = StructuralObject.SetValidValue(value, true);
                    ReportPropertyChanged("GlobalOnly");
                    OnGlobalOnlyChanged();
                }
            }
        }
        private string _GlobalOnly;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public Nullable<decimal> OptionTreeID
        {
            get
            {
                return _OptionTreeID;
            }
            set
            {
                if (_OptionTreeID != value)
                {
                    OnOptionTreeIDChanging(value);
                    ReportPropertyChanging("OptionTreeID");
                    _OptionTreeID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("OptionTreeID");
                    OnOptionTreeIDChanged();
                }
            }
        }
        private Nullable<decimal> _OptionTreeID;
        #endregion
    
        #region Partial-методы
    
        /// <summary>
        /// Sixteen hooks, a Changing and Changed pair for each of the eight option properties.
        /// </summary>
        partial void OnIDChanging(decimal value);
        partial void OnIDChanged();
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
        partial void OnDisplayLabelChanging(string value);
        partial void OnDisplayLabelChanged();
        partial void OnValueChanging(string value);
        partial void OnValueChanged();
        partial void OnSystemIDChanging(Nullable<decimal> value);
        partial void OnSystemIDChanged();
        partial void OnFlagsChanging(Nullable<decimal> value);
        partial void OnFlagsChanged();
        partial void OnGlobalOnlyChanging(string value);
        partial void OnGlobalOnlyChanged();
        partial void OnOptionTreeIDChanging(Nullable<decimal> value);
        partial void OnOptionTreeIDChanged();
        #endregion
    }
    
    #endregion
    
}
