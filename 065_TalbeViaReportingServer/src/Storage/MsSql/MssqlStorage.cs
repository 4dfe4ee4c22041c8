/*
 * Stores prepared reports as byte rows in LDReadyReports and reads options and report titles,
 * opening a new LD3ReportingEntities context on every call. Initialize must run first: it builds
 * the SQL connection string, which BuildEFConnectionString puts into the entity connection string
 * from configuration. Save writes the bytes from GetReportStream, Load rebuilds a Ready
 * ReportProxy from them, and Remove deletes the row. ReportProxy takes its connection string and
 * FastReport connection strategy from here.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Data.SqlClient;
using System.Reflection;
using TalbeVia.Reporting.Common;
using TalbeVia.Reporting.Common.Exceptions;
using log4net;

namespace TalbeVia.Reporting.Server.Storage.MsSql
{
    class MssqlStorage : IDbStorage
    {
        #region Fields

        /// <summary>
        /// Set only by Initialize; before that, ConnectionString yields an empty string.
        /// </summary>
        private string _connectionString;

        private readonly IFastReportConnectionStringStrategy _fastReportConnectionStringStrategy;

        #endregion

        public MssqlStorage()
        {
            _fastReportConnectionStringStrategy = new MsSqlConnectionStringStrategy();
        }


        /// <summary>
        /// Needs a Ready report, since GetReportStream throws otherwise. UserId is cast to int, and
        /// CreationDate uses local time. Exceptions are logged and rethrown, which stops
        /// ReportsCollection.Add before it caches the report.
        /// </summary>
        public void Save(IReport report)
        {
            if (report == null) throw new ArgumentNullException("report");

            log.DebugFormat("Save вход. Report id = {0}, userId = {1}", report.Id, report.UserId);

            using (var context = new LD3ReportingEntities(BuildEFConnectionString()))
            {
                try
                {
                    var entity = context.LDReadyReports.CreateObject();
                    entity.ReportId = report.Id;
                    entity.UserId = (int)report.UserId;
                    entity.CreationDate = DateTime.Now;

                    using (var reportStream = report.GetReportStream())
                    {
                        // The buffer is sized from the stream length and filled by a single Read
                        // call.
                        var data = new byte[reportStream.Length];
                        reportStream.Read(data, 0, data.Length);

                        entity.ReportData = data;
                    }

                    context.LDReadyReports.AddObject(entity);
                    context.SaveChanges();
                }
                catch (Exception exc)
                {
                    log.Warn("Произошла ошибка по время сохранения готового отчета в БД", exc);
                    throw;
                }
            }
            log.Debug("Save выход");
        }

        /// <summary>
        /// Returns null both when no row matches and when rebuilding the report fails; the failure
        /// is logged.
        /// </summary>
        public IReport Load(Guid id)
        {
            log.DebugFormat("Load. Id = {0}", id);

            using (var context = new LD3ReportingEntities(BuildEFConnectionString()))
            {
                var dbEntity = context.LDReadyReports.FirstOrDefault(r => r.ReportId == id);
                if (dbEntity == null)
                    return null;

                try
                {
                    // The ReportProxy constructor loads the prepared data while the MemoryStream
                    // is still open; it is disposed right after.
                    using (var report = new MemoryStream(dbEntity.ReportData))
                    {
                        var result = new ReportProxy(dbEntity.ReportId ,dbEntity.UserId, report);
                        log.Debug("Load выход");
                        return result;
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Произошла ошибка во время загрузки готового отчета.", e);
                }
                return null;
            }
        }

        /// <summary>
        /// A missing row is a no-op; delete failures are logged, not thrown.
        /// </summary>
        public void Remove(Guid id)
        {
            log.DebugFormat("Remove. Id = {0}", id);

            using (var context = new LD3ReportingEntities(BuildEFConnectionString()))
            {
                var entry = context.LDReadyReports.FirstOrDefault(r => r.ReportId == id);
                if (entry == null) 
                    return;

                try
                {
                    context.LDReadyReports.DeleteObject(entry);
                    context.SaveChanges();
                }
                catch (Exception expc)
                {
                    log.Warn("Произошла ошибка во время загрузки готового отчета.", expc);
                }
            }
        }

        /// <summary>
        /// Never null: empty until Initialize runs.
        /// </summary>
        public string ConnectionString { get { return _connectionString ?? string.Empty; } }

        /// <summary>
        /// Database must be "catalog:server" with exactly one colon. For example, "Reports:dbhost"
        /// gives InitialCatalog Reports and DataSource dbhost. ConnectTimeout takes the whole
        /// seconds of WaitingTimeout, so 15.9 s becomes 15.
        /// </summary>
        public void Initialize(InitInfo initInfo)
        {
            var strings = initInfo.Database.Split(':');
            if (strings.Length != 2)
                throw new ArgumentException("В конфигурационном файле неправильно указана база данных");
            var isWindowsAuth = initInfo.WindowsAuthentication;
            var connectionStringBuilder = new SqlConnectionStringBuilder
                {
                    ConnectTimeout
                        =
                        (int)initInfo.WaitingTimeout.TotalSeconds,
                    DataSource
                        = strings[1],
                    InitialCatalog
                        = strings[0],
                    IntegratedSecurity
                        = isWindowsAuth
                };

            // A login and password are added only for SQL Server authentication.
            if (!isWindowsAuth)
            {
                connectionStringBuilder.UserID = initInfo.ServerLogin;
                connectionStringBuilder.Password = initInfo.ServerPassword;
            };

            _connectionString = connectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Reads the TemplateDir option and throws ReportingTemplateNotFoundException if it is
        /// missing or empty.
        /// </summary>
        public string LoadTemplatePath()
        {
            log.Debug("LoadTemplatePath вход");

            using (var context = new LD3ReportingEntities(BuildEFConnectionString()))
            {
                var option =
                    context.LDOptions.FirstOrDefault(o => o.Name == "TemplateDir");

                if (option == null || string.IsNullOrEmpty(option.Value))
                {
                    throw new ReportingTemplateNotFoundException("Параметр TemplateDir не найден.", log);
                }

                log.Debug("LoadTemplatePath выход");
                return option.Value;
            }
        }

        /// <summary>
        /// Maps each report's ID to its TemplateName for reports whose type ID is 6; a repeated ID
        /// keeps the last TemplateName.
        /// </summary>
        public Dictionary<int, string> LoadReportTitles()
        {
            log.Debug("LoadReportTitles вход");

            var res = new Dictionary<int, string>();

            using (var context = new LD3ReportingEntities(BuildEFConnectionString()))
            {
                var reportTitles = from report in context.LDReports where report.LDREPORTTYPE.ID == 6 select report;

                foreach (var committee in reportTitles)
                {
                    var item = committee.TemplateName;
                    var id = committee.ID;
                    res[id] = item;
                }
            }

            log.Debug("LoadReportTitles выход");
            return res;
        }


        /// <summary>
        /// Keeps the metadata and provider from the configured LD3ReportingEntities entry, which
        /// must exist, and swaps in only the provider connection string built by Initialize.
        /// </summary>
        private string BuildEFConnectionString()
        {
            log.Debug("GetConnectionString вход");

            var connStr = ConfigurationManager.ConnectionStrings["LD3ReportingEntities"].ConnectionString;
            var efConnectionStringBuilder = new System.Data.EntityClient.EntityConnectionStringBuilder(connStr);

            efConnectionStringBuilder.ProviderConnectionString = _connectionString;

            log.Debug("GetConnectionString выход");
            return efConnectionStringBuilder.ConnectionString;
        }

        public IFastReportConnectionStringStrategy FastReportConnectionStringStrategy
        {
            get { return _fastReportConnectionStringStrategy; } 
        }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
