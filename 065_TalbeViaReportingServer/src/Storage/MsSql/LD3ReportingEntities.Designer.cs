using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;

namespace TalbeVia.Reporting.Server.Storage.MsSql
{
    public class LD3ReportingEntities : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new LD3ReportingEntities object using the connection string found in the 'LD3ReportingEntities' section of the application configuration file.
        /// </summary>
        public LD3ReportingEntities() : base("name=LD3ReportingEntities", "LD3ReportingEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new LD3ReportingEntities object.
        /// </summary>
        public LD3ReportingEntities(string connectionString) : base(connectionString, "LD3ReportingEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new LD3ReportingEntities object.
        /// </summary>
        public LD3ReportingEntities(EntityConnection connection) : base(connection, "LD3ReportingEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        #endregion

        #region ObjectSet Properties
    
        public ObjectSet<LDOption> LDOptions
        {
            get
            {
                if ((_LDOptions == null))
                {
                    _LDOptions = base.CreateObjectSet<LDOption>("LDOptions");
                }
                return _LDOptions;
            }
        }
        private ObjectSet<LDOption> _LDOptions;
    
        public ObjectSet<LDReadyReport> LDReadyReports
        {
            get
            {
                if ((_LDReadyReports == null))
                {
                    _LDReadyReports = base.CreateObjectSet<LDReadyReport>("LDReadyReports");
                }
                return _LDReadyReports;
            }
        }
        private ObjectSet<LDReadyReport> _LDReadyReports;
    
        public ObjectSet<LDReport> LDReports
        {
            get
            {
                if ((_LDReports == null))
                {
                    _LDReports = base.CreateObjectSet<LDReport>("LDReports");
                }
                return _LDReports;
            }
        }
        private ObjectSet<LDReport> _LDReports;
    
        public ObjectSet<LDReportType> LDReportTypes
        {
            get
            {
                if ((_LDReportTypes == null))
                {
                    _LDReportTypes = base.CreateObjectSet<LDReportType>("LDReportTypes");
                }
                return _LDReportTypes;
            }
        }
        private ObjectSet<LDReportType> _LDReportTypes;

        #endregion

        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the LDOptions EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToLDOptions(LDOption lDOption)
        {
            base.AddObject("LDOptions", lDOption);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the LDReadyReports EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToLDReadyReports(LDReadyReport lDReadyReport)
        {
            base.AddObject("LDReadyReports", lDReadyReport);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the LDReports EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToLDReports(LDReport lDReport)
        {
            base.AddObject("LDReports", lDReport);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the LDReportTypes EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToLDReportTypes(LDReportType lDReportType)
        {
            base.AddObject("LDReportTypes", lDReportType);
        }

        #endregion

    }
}
