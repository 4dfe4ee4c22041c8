/*
 * Implements IDbStorage for an Oracle database through the Devart provider and Entity Framework.
 * Initialize must run first: it builds the provider connection string from the InitInfo login,
 * password and database. Each data method wraps that string into an EF connection string taken
 * from the application configuration and opens a new context for each call. The data methods read
 * the template directory option and the template names, and they save, load and delete finished
 * reports as binary data keyed by report id. The constructor also registers the Devart connection
 * type with FastReport and supplies the Oracle connection string strategy.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.EntityClient;
using System.IO;
using System.Linq;
using Devart.Data.Oracle;
using FastReport.Data;
using FastReport.Utils;
using log4net;
using TalbeVia.Reporting;
using TalbeVia.Reporting.Common;
using TalbeVia.Reporting.Common.Exceptions;
using TalbeVia.Reporting.Server.Storage;
using TalbeVia.Reporting.Server.Storage.Oracle;

namespace TalbeVia.Reporting.Server.Storage.Oracle
{
    /// <summary>
    /// Storage provider to work with Oracle data provider
    /// </summary>
    public class OracleStorage : IDbStorage
    {
        private static readonly ILog log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string _connectionString;
        private readonly IFastReportConnectionStringStrategy _fastReportConnectionStringStrategy;

        public OracleStorage()
        {
            // Registers the Devart Oracle connection class with FastReport so report templates can
            // use it as a data connection; this runs for each new OracleStorage.
            RegisteredObjects.AddConnection(typeof(OracleDevartDataConnection));
            _fastReportConnectionStringStrategy = new OracleConnectionStringStrategy();
        }
        
        public void Initialize(InitInfo initInfo)
        {
            // Unicode is always on, and the login and password come straight from InitInfo.
            OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder()
           {
               Unicode = true,
               UserId = initInfo.ServerLogin,
               Password = initInfo.ServerPassword
           };
           
            // A null or empty Database leaves Server, ServiceName and Port unset.
            if (!string.IsNullOrEmpty(initInfo.Database))
            {
                // Database is either a plain server name or service:server[:port] for a direct
                // connection. For example, ORCL:dbhost:1522 gives ServiceName ORCL, Server dbhost
                // and Port 1522, while ORCL:dbhost gives Port 1521. Parts after the third are
                // ignored, and a non-numeric port makes int.Parse throw FormatException.
                string[] parts = initInfo.Database.Split(':');
                if (parts.Length == 1)
                {
                    builder.Server = parts[0];
                }
                else
                {
                    builder.Direct = true;
                    builder.ServiceName = parts[0];
                    builder.Server = parts[1];
                    builder.Port = parts.Length > 2 ? int.Parse(parts[2]) : 1521;
                }
            }

            // Kept for BuildEFConnectionString and ConnectionString; calling Initialize again
            // replaces it.
            _connectionString = builder.ConnectionString;
        }

        /// <summary>
        /// Грузит путь к макетам из базы
        /// </summary>
        public string LoadTemplatePath()
        {
            log.Debug("LoadTemplatePath вход");

            using (var context = new LdReportsModelContext(BuildEFConnectionString()))
            {
                // Reads the option row named TemplateDir; a missing row or an empty value throws
                // ReportingTemplateNotFoundException, which ElbeRen.LoadTemplates wraps as
                // ReportingStoreException.
                var templateDir = context.LDOptions.FirstOrDefault(option => option.Name == "TemplateDir");

                if (templateDir == null || String.IsNullOrEmpty(templateDir.Value))
                {
                    throw new ReportingTemplateNotFoundException("Параметр TemplateDir не найден.", log);
                }

                log.Debug("LoadTemplatePath выход");

                return templateDir.Value;
            }
        }

        /// <summary>
        /// Грузит названия репортов
        /// </summary>
        public Dictionary<int,string> LoadReportTitles()
        {
            log.Debug("LoadReportTitles вход");

            var result = new Dictionary<int,string>();

            using (var context = new LdReportsModelContext(BuildEFConnectionString()))
            {
                // Only reports whose type ID equals 6 are included; the query runs when the loop
                // enumerates it, while the context is still open.
                var reports = context.LDReports.Where(report => report.ReportType.ID == 6);

                foreach (var report in reports)
                {
                    var title = report.TemplateName;
                    var id = Convert.ToInt32(report.ID);
                    // Because the indexer assigns, a repeated id keeps the last name read;
                    // Convert.ToInt32 throws OverflowException for an id outside the int range.
                    result[id] = title;
                }

                log.Debug("LoadReportTitles выход");
                
                return result;
            }
        }

        /// <summary>
        /// Сохраняет репорт в БД
        /// </summary>
        public void Save(IReport report)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            log.DebugFormat("Save вход. Report id = {0}, userId = {1}", report.Id, report.UserId);

            using (var context = new LdReportsModelContext(BuildEFConnectionString()))
            {
                try
                {
                    // Создаем обЪект готового отчета
                    var readyReport = context.LDReadyReports.CreateObject();
                    readyReport.ReportID = report.Id;
                    // UserId is a long on the report but is stored as an int here.
                    readyReport.UserID = (int)report.UserId;
                    // CreationDate is taken in local time.
                    readyReport.CreationDate = DateTime.Now;

                    using (var stream = report.GetReportStream())
                    {
                        // The whole report is read into one byte array sized by stream.Length, so
                        // the stream must support Length.
                        var data = new byte[stream.Length];
                        stream.Read(data, 0, data.Length);
                        readyReport.ReportData = data;
                    }
                    // Добавляем ГО в БД
                    context.LDReadyReports.AddObject(readyReport);
                    context.SaveChanges();
                }
            
                catch (Exception e)
                {
                    // Errors are logged and rethrown unchanged, so the caller sees the original
                    // exception.
                    log.Warn("Произошла ошибка по время сохранения готового отчета в БД", e);
                    throw;
                }
            }

            log.Debug("Save выход");
        }

        /// <summary>
        /// Загружает репорт из БД по его id
        /// </summary>
        public IReport Load(Guid id)
        {
            log.DebugFormat("Load. Id = {0}", id);

            using (var context = new LdReportsModelContext(BuildEFConnectionString()))
            {
                // Returns null both when no row has this id and when building the report from the
                // stored bytes fails.
                var readyReport = context.LDReadyReports.FirstOrDefault(r => r.ReportID == id);

                if (readyReport == null)
                {
                    return null;
                }
               
                // загружаем из базы бинарные данные
                try
                {
                    using (var stream = new MemoryStream(readyReport.ReportData))
                    {
                        // The ReportProxy is built while the memory stream over the stored bytes
                        // is still open; the stream is disposed when this block exits.
                        IReport report = new ReportProxy(readyReport.ReportID, Convert.ToInt64(readyReport.UserID),
                                                                 stream);
                        log.Debug("Load выход");

                        return report;
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Произошла ошибка во время загрузки готового отчета.", e);
                    return null;
                }
            }
        }

        /// <summary>
        /// Удаляет репорт из БД по его id
        /// </summary>
        public void Remove(Guid id)
        {
            log.DebugFormat("Remove. Id = {0}", id); 

            using (var context = new LdReportsModelContext(BuildEFConnectionString()))
            {
                // A missing id does nothing; a failure while deleting is logged and not rethrown,
                // so callers cannot tell it apart from success.
                var report = context.LDReadyReports.FirstOrDefault(r => r.ReportID == id);

                if (report == null)
                {
                    return;
                }

                // Удаляем ГО из БД по id
                try
                {
                    context.LDReadyReports.DeleteObject(report);
                    context.SaveChanges();
                }
                catch (Exception e)
                {
                    log.Warn("Произошла ошибка во время загрузки готового отчета.", e);
                }
            }

        }

        /// <summary>
        /// Returns an empty string until Initialize has run.
        /// </summary>
        public string ConnectionString { get { return _connectionString ?? string.Empty; } }

        /// <summary>
        /// Вспомогательный метод для построения строки подключения к базе
        /// </summary>
        private string BuildEFConnectionString()
        {
            log.Debug("GetConnectionString вход");
            
            // Takes the EF metadata and provider from the LD3ReportingEntitiesOracle configuration
            // entry and replaces only its provider connection string with the one built in
            // Initialize; before Initialize that field is null.
            var connectionString = ConfigurationManager.ConnectionStrings["LD3ReportingEntitiesOracle"].ConnectionString;
            var builder = new EntityConnectionStringBuilder(connectionString);
            builder.ProviderConnectionString = _connectionString;

            log.Debug("GetConnectionString выход");

            return builder.ConnectionString;
        }

        public IFastReportConnectionStringStrategy FastReportConnectionStringStrategy
        {
            get { return _fastReportConnectionStringStrategy; }
        }
    }
}
