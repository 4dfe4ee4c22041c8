using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

[assembly: EdmRelationshipAttribute("LD3ReportingModel", "FK_LDREPORTNAMES_RPTTYPEID", "LDREPORTTYPE", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(TalbeVia.Reporting.Server.Storage.MsSql.LDReportType), "LDREPORTNAMES", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(TalbeVia.Reporting.Server.Storage.MsSql.LDReport), true)]
namespace TalbeVia.Reporting.Server.Storage.MsSql
{
    #region Entities
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="LD3ReportingModel", Name="LDOption")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class LDOption : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new LDOption object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        public static LDOption CreateLDOption(global::System.Int32 id)
        {
            LDOption lDOption = new LDOption();
            lDOption.ID = id;
            return lDOption;
        }

        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value, "ID");
                    ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Int32 _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true, "Name");
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String DisplayLabel
        {
            get
            {
                return _DisplayLabel;
            }
            set
            {
                ReportPropertyChanging("DisplayLabel");
                _DisplayLabel = StructuralObject.SetValidValue(value, true, "DisplayLabel");
                ReportPropertyChanged("DisplayLabel");
            }
        }
        private global::System.String _DisplayLabel;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Value
        {
            get
            {
                return _Value;
            }
            set
            {
                ReportPropertyChanging("Value");
                _Value = StructuralObject.SetValidValue(value, true, "Value");
                ReportPropertyChanged("Value");
            }
        }
        private global::System.String _Value;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> SystemID
        {
            get
            {
                return _SystemID;
            }
            set
            {
                ReportPropertyChanging("SystemID");
                _SystemID = StructuralObject.SetValidValue(value, "SystemID");
                ReportPropertyChanged("SystemID");
            }
        }
        private Nullable<global::System.Int32> _SystemID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> Flags
        {
            get
            {
                return _Flags;
            }
            set
            {
                ReportPropertyChanging("Flags");
                _Flags = StructuralObject.SetValidValue(value, "Flags");
                ReportPropertyChanged("Flags");
            }
        }
        private Nullable<global::System.Int32> _Flags;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String GlobalOnly
        {
            get
            {
                return _GlobalOnly;
            }
            set
            {
                ReportPropertyChanging("GlobalOnly");
                _GlobalOnly = StructuralObject.SetValidValue(value, true, "GlobalOnly");
                ReportPropertyChanged("GlobalOnly");
            }
        }
        private global::System.String _GlobalOnly;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> OptionTreeID
        {
            get
            {
                return _OptionTreeID;
            }
            set
            {
                ReportPropertyChanging("OptionTreeID");
                _OptionTreeID = StructuralObject.SetValidValue(value, "OptionTreeID");
                ReportPropertyChanged("OptionTreeID");
            }
        }
        private Nullable<global::System.Int32> _OptionTreeID;

        #endregion

    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="LD3ReportingModel", Name="LDReadyReport")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class LDReadyReport : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new LDReadyReport object.
        /// </summary>
        /// <param name="reportId">Initial value of the ReportId property.</param>
        /// <param name="userId">Initial value of the UserId property.</param>
        /// <param name="reportData">Initial value of the ReportData property.</param>
        /// <param name="creationDate">Initial value of the CreationDate property.</param>
        public static LDReadyReport CreateLDReadyReport(global::System.Guid reportId, global::System.Int32 userId, global::System.Byte[] reportData, global::System.DateTime creationDate)
        {
            LDReadyReport lDReadyReport = new LDReadyReport();
            lDReadyReport.ReportId = reportId;
            lDReadyReport.UserId = userId;
            lDReadyReport.ReportData = reportData;
            lDReadyReport.CreationDate = creationDate;
            return lDReadyReport;
        }

        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid ReportId
        {
            get
            {
                return _ReportId;
            }
            set
            {
                if (_ReportId != value)
                {
                    ReportPropertyChanging("ReportId");
                    _ReportId = StructuralObject.SetValidValue(value, "ReportId");
                    ReportPropertyChanged("ReportId");
                }
            }
        }
        private global::System.Guid _ReportId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 UserId
        {
            get
            {
                return _UserId;
            }
            set
            {
                ReportPropertyChanging("UserId");
                _UserId = StructuralObject.SetValidValue(value, "UserId");
                ReportPropertyChanged("UserId");
            }
        }
        private global::System.Int32 _UserId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Byte[] ReportData
        {
            get
            {
                return StructuralObject.GetValidValue(_ReportData);
            }
            set
            {
                ReportPropertyChanging("ReportData");
                _ReportData = StructuralObject.SetValidValue(value, false, "ReportData");
                ReportPropertyChanged("ReportData");
            }
        }
        private global::System.Byte[] _ReportData;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime CreationDate
        {
            get
            {
                return _CreationDate;
            }
            set
            {
                ReportPropertyChanging("CreationDate");
                _CreationDate = StructuralObject.SetValidValue(value, "CreationDate");
                ReportPropertyChanged("CreationDate");
            }
        }
        private global::System.DateTime _CreationDate;

        #endregion

    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="LD3ReportingModel", Name="LDReport")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class LDReport : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new LDReport object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="reportTypeID">Initial value of the ReportTypeID property.</param>
        public static LDReport CreateLDReport(global::System.Int32 id, global::System.Int32 reportTypeID)
        {
            LDReport lDReport = new LDReport();
            lDReport.ID = id;
            lDReport.ReportTypeID = reportTypeID;
            return lDReport;
        }

        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value, "ID");
                    ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Int32 _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true, "Name");
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String TemplateName
        {
            get
            {
                return _TemplateName;
            }
            set
            {
                ReportPropertyChanging("TemplateName");
                _TemplateName = StructuralObject.SetValidValue(value, true, "TemplateName");
                ReportPropertyChanged("TemplateName");
            }
        }
        private global::System.String _TemplateName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ReportTypeID
        {
            get
            {
                return _ReportTypeID;
            }
            set
            {
                ReportPropertyChanging("ReportTypeID");
                _ReportTypeID = StructuralObject.SetValidValue(value, "ReportTypeID");
                ReportPropertyChanged("ReportTypeID");
            }
        }
        private global::System.Int32 _ReportTypeID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String ResName
        {
            get
            {
                return _ResName;
            }
            set
            {
                ReportPropertyChanging("ResName");
                _ResName = StructuralObject.SetValidValue(value, true, "ResName");
                ReportPropertyChanged("ResName");
            }
        }
        private global::System.String _ResName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> ParentID
        {
            get
            {
                return _ParentID;
            }
            set
            {
                ReportPropertyChanging("ParentID");
                _ParentID = StructuralObject.SetValidValue(value, "ParentID");
                ReportPropertyChanged("ParentID");
            }
        }
        private Nullable<global::System.Int32> _ParentID;

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("LD3ReportingModel", "FK_LDREPORTNAMES_RPTTYPEID", "LDREPORTTYPE")]
        public LDReportType LDREPORTTYPE
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LDReportType>("LD3ReportingModel.FK_LDREPORTNAMES_RPTTYPEID", "LDREPORTTYPE").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LDReportType>("LD3ReportingModel.FK_LDREPORTNAMES_RPTTYPEID", "LDREPORTTYPE").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<LDReportType> LDREPORTTYPEReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LDReportType>("LD3ReportingModel.FK_LDREPORTNAMES_RPTTYPEID", "LDREPORTTYPE");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<LDReportType>("LD3ReportingModel.FK_LDREPORTNAMES_RPTTYPEID", "LDREPORTTYPE", value);
                }
            }
        }

        #endregion

    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="LD3ReportingModel", Name="LDReportType")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class LDReportType : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new LDReportType object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        public static LDReportType CreateLDReportType(global::System.Int32 id)
        {
            LDReportType lDReportType = new LDReportType();
            lDReportType.ID = id;
            return lDReportType;
        }

        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value, "ID");
                    ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Int32 _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true, "Name");
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String DLLName
        {
            get
            {
                return _DLLName;
            }
            set
            {
                ReportPropertyChanging("DLLName");
                _DLLName = StructuralObject.SetValidValue(value, true, "DLLName");
                ReportPropertyChanged("DLLName");
            }
        }
        private global::System.String _DLLName;

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("LD3ReportingModel", "FK_LDREPORTNAMES_RPTTYPEID", "LDREPORTNAMES")]
        public EntityCollection<LDReport> LDREPORTNAMES
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<LDReport>("LD3ReportingModel.FK_LDREPORTNAMES_RPTTYPEID", "LDREPORTNAMES");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<LDReport>("LD3ReportingModel.FK_LDREPORTNAMES_RPTTYPEID", "LDREPORTNAMES", value);
                }
            }
        }

        #endregion

    
    }

    #endregion

    
}
