/*
 * Hosts the reporting service as one WCF object that serves all client calls concurrently. A
 * client first calls Initialize to store the connection settings and set up storage; the six
 * report methods check the initialized flag and throw if it is not set. BeginPrepareReport finds
 * the template file through storage, wraps it in a ReportProxy and hands it to the processor,
 * whose ReportReady event adds finished reports to the report collection. Clients then either wait
 * through EndPrepareReport or poll with GetReportsState, GetCompletedReports and
 * CheckReportCompletion; CheckReportCompletion and EndPrepareReport take completed reports out of
 * the collection. CreateInstance builds the server through the Unity container so that the
 * collection and the server receive the same storage object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using log4net;
using Microsoft.Practices.Unity;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Reporting.Common;
using TalbeVia.Reporting.Common.Exceptions;
using TalbeVia.Reporting.Server.Storage;
using TalbeVia.Reporting.Server.Unity;


namespace TalbeVia.Reporting.Server
{
    /// <summary>
    /// Event data that carries one report; because the constructor is internal, only this assembly
    /// can create it.
    /// </summary>
    public class ReportEventArg : EventArgs
    {
        internal ReportEventArg(IReport report)
        {
            Report = report;
        }

        public IReport Report { get; private set; }
    }

    /// <summary>
    /// Single instance with multiple concurrency means one ElbeRen object handles every client call
    /// in parallel, so the initialization flag is volatile and is changed only through Interlocked.
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        ConfigurationName = "TalbeVia.Reporting.Server.ElbeRen")]
    public class ElbeRen : ILocalReportingServer, IElbeRen, IElbeRenInit
    {
        private static readonly ILog log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Настройки полученные с go-процесса при инициализации сервера
        /// </summary>
        private InitInfo _initInfo;

        private readonly IReportsCollection _reportCollection;
        private readonly IReportsProcessor _processor;
        private readonly IDbStorage _storage;

        /// <summary>
        /// 1 after Initialize has stored its settings and storage setup succeeded, 0 otherwise;
        /// Initialize sets it to 1 before storage setup and back to 0 if setup fails.
        /// </summary>
        private volatile int _initialized;
        private string _templatesPath;
        /// <summary>
        /// LoadTemplates refills this map and _templatesPath from storage on every GetTemplate
        /// call; the map goes from template id to a file name without the .frx extension.
        /// </summary>
        private Dictionary<int, string> _reportMakets = new Dictionary<int, string>();
        private readonly ApplicationContext _context = new ApplicationContext();

        /// <summary>
        /// Создает экземпляр сервера
        /// </summary>
        public static ElbeRen CreateInstance()
        {
            log.Debug("CreateInstance вход");
            // One storage instance is resolved and passed to both the collection and the server,
            // so Initialize on the server configures the storage that the collection uses as well.
            var storage = ContainerHelper.Container.Resolve<IDbStorage>();
            var collection = ContainerHelper.Container.Resolve<IReportsCollection>(new ParameterOverride("storage",storage));
            var processor = ContainerHelper.Container.Resolve<IReportsProcessor>();
            // The override names must match ElbeRen's constructor parameter names; resolving
            // through the container also applies the interception that ContainerHelper registers
            // for ElbeRen.
            var reportingServer = ContainerHelper.Container.Resolve<ElbeRen>(new ParameterOverride("reportCollection", collection),
                                                                     new ParameterOverride("processor", processor),
                                                                     new ParameterOverride("storage", storage));

            log.Debug("CreateInstance выход");

            return reportingServer;
        }

        #region CTORs

        public ElbeRen(IReportsCollection reportCollection, IReportsProcessor processor, IDbStorage storage)
        {
            log.Debug("ElbeRen ctr вход");

            _reportCollection = reportCollection;
            _processor = processor;
            _storage = storage;
            // Each report the processor signals as ready goes into the collection, where the
            // polling methods and EndPrepareReport look it up; a null report is ignored.
            _processor.ReportReady += (sender, arg) =>
            {
                if (arg.Report != null)
                {
                    _reportCollection.Add(arg.Report);
                }
            };

            log.Debug("ElbeRen ctr выход");
        }

        #endregion

        public ApplicationContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Set to true by GetServerVersion, Initialize and Ping, and never reset in this class.
        /// </summary>
        public bool IsAccessed { get; private set; }

        public virtual Version GetServerVersion()
        {
            log.Debug("GetServerVersion вход");

            IsAccessed = true;

            var version = new Version(CommonUtils.ApplicationVersion);

            log.Debug("GetServerVersion выход");

            return version;
        }

        public virtual void Exit()
        {
            log.Info("Exit. Подан сигнал о завершении выполнения.");
            // ExitThread ends the message loop that runs with this ApplicationContext.
            Context.ExitThread();
        }

        public virtual void Initialize(InitInfo info)
        {
            log.WarnFormat("Initialize server: WaitingTimeout = {0} , ServerLogin = {1}, Database = {2}, WindowsAuthentication = {3} ",
                           info.WaitingTimeout, info.ServerLogin, info.Database, info.WindowsAuthentication);

            _initInfo = info;
            IsAccessed = true;
            // The flag is raised before storage setup and lowered again in the catch block, so a
            // failed setup leaves the server uninitialized while the settings stay in _initInfo.
            Interlocked.Exchange(ref _initialized, 1);

            // Runs outside the try block; it handles its own failures and only logs them.
            SetupTempDirectory();

            try
            {
                // An error from either step is logged as a warning and swallowed, so the caller
                // gets no exception and must call IsInitialized to learn the outcome.
                _processor.WaitingTimeout = info.WaitingTimeout;
                _storage.Initialize(info);
            }
            catch (Exception e)
            {
                log.Warn("Попытка инициализировать сервер отчетов закончилась неудачей.", e);
                Interlocked.Exchange(ref _initialized, 0);
            }

            log.Debug("Initialize выход");
        }

        public virtual void Ping()
        {
            IsAccessed = true;
        }

        public bool IsInitialized()
        {
            // A plain read is enough here because the field is volatile.
            return _initialized == 1;
        }

        public virtual ReportCompletionResponse CheckReportCompletion(ReportCompletionRequest request)
        {
            log.InfoFormat("CheckReportCompletion. ReportId = {0}, UserId = {1}", request.Id, request.UserId);
            CheckServerInitialized();

            IReport report = _reportCollection.Retrieve(request.Id);

            // A missing report gives NOT_FOUND. A canceled or failed report gets its status from
            // GetReportCompletionStatus, and a report still being prepared gives NOT_FOUND, both
            // with an empty stream.
            if (report == null || report.State != ReportState.COMPLETED)
            {
                log.DebugFormat("CheckReportCompletion. Выход. Отчет {0} не найден или не готов.", request.Id);

                // Если состояния нет в кеше, то возвращаем ошибку 
                CompletionStatus status = report == null || (report.State != ReportState.CANCELED && report.State != ReportState.ERROR)
                    ? CompletionStatus.NOT_FOUND
                    : GetReportCompletionStatus(report);

                return new ReportCompletionResponse
                {
                    Status = status,
                    Id = request.Id,
                    Report = Stream.Null
                };
            }

            // A completed report is delivered once: it is removed from the collection before its
            // stream is returned, and ReportToResponse disposes it.
            _reportCollection.Remove(request.Id);
            log.DebugFormat("CheckReportCompletion. Выход. Отчет {0} найден.", request.Id);
            return ReportToResponse(report);
        }

        public virtual List<ReportInfo> GetReportsState(long userId)
        {
            log.InfoFormat("GetReportsState. UserId = {0}", userId);
            CheckServerInitialized();

            // Lists every report the collection holds for the user, each with its current state,
            // whatever that state is.
            var list = _reportCollection.ReportsByUser(userId)
                .Select(r => new ReportInfo
                                 {
                                     ReportId = r.Id, 
                                     State = r.State
                                 }).ToList();

            return list;
        }

        public virtual List<Guid> GetCompletedReports(long userId)
        {
            log.InfoFormat("GetCompletedReport. UserId = {0}", userId);
            CheckServerInitialized();

            // Any finished report counts here, whether completed, canceled or failed; reports
            // still being prepared are left out.
            var list = _reportCollection.ReportsByUser(userId).Where(r => r.State == ReportState.COMPLETED || r.State == ReportState.CANCELED || r.State == ReportState.ERROR)
                .Select(r => r.Id).ToList();

            log.Debug("GetCompletedReport exit");

            return list;
        }

        public virtual IAsyncResult BeginPrepareReport(ReportRequest request, AsyncCallback callback, object state)
        {
            log.InfoFormat("BeginPrepareReport");

            // Этот метод нужен для правильного приведения PARAMETER_ARRAY в случае если он трансфериться при помощи StreamMessage.
            request.RestoreAfterTransferFromStream();
            
            log.InfoFormat("Report Parameters {0} ", request); // WATCH OUT see ToString method of request
         
            // CheckServerInitialized runs after the parameters are restored and logged, so a call
            // made before Initialize still does those two steps before it throws.
            CheckServerInitialized();

            // This disables FastReport's progress display globally, for every report in the
            // process.
            FastReport.Utils.Config.ReportSettings.ShowProgress = false;

            IReport report;

            // Получаем путь к макету отчета
            string reportPath = GetTemplate(request.TemplateId);

            // Если файл макета не найден - выводим ошибку
            if (!File.Exists(reportPath))
            {
                // Thrown when the template id is known but its .frx file is not on disk; an
                // unknown id already throws inside GetTemplate.
                throw new ReportingTemplateNotFoundException("Не удалось найти указаный макет отчета.", log);
            }

            // Создаем репорт
            using (var reportStream = File.OpenRead(reportPath))
            {
                // The template file is open only while ReportProxy is built; the waiting timeout
                // goes in as whole seconds, so a TimeSpan of 90.5 seconds becomes 90.
                report = new ReportProxy(request.ReportSessionId, reportStream, request.Parameters, request.UserId, _storage, (int)_initInfo.WaitingTimeout.TotalSeconds);
            }

            log.InfoFormat("BeginPrepareReport. New report proxy created: id = {0}, userId = {1}", report.Id, request.UserId);

            // The processor starts preparing the report, and ToAsync turns its response into the
            // IAsyncResult; EndPrepareReport expects that result to be a
            // Task<ReportCompletionResponse>.
            var reportResponse = _processor.Process(report);

            log.Debug("BeginPrepareReport выход");

            return reportResponse.ToAsync(callback, state);
        }

        public virtual ReportCompletionResponse EndPrepareReport(IAsyncResult result)
        {
            log.Debug("EndPrepareReport вход");

            CheckServerInitialized();

            // Only the object returned by BeginPrepareReport is valid here; anything that is not a
            // Task<ReportCompletionResponse> is rejected.
            var task = result as Task<ReportCompletionResponse>;

            if (task == null)
            {
                log.Warn("Перенаддый экземпляр IAsyncResult не является Task.");
                throw new ArgumentException("IAsyncResult is not Task<ReportResponse>");
            }

            // Reading Result blocks until the task finishes; if the task failed, its exception
            // comes out here wrapped in an AggregateException.
            ReportCompletionResponse reportCompletionResponse = task.Result;

            // Проверяем если отчет завершен - отчистка
            if (reportCompletionResponse.Status == CompletionStatus.COMPLETED)
            {
                // A completed report is disposed and dropped from the collection because the
                // caller receives the result directly; canceled or failed reports stay in the
                // collection.
                IReport report = _reportCollection.Retrieve(reportCompletionResponse.Id);

                if (report != null)
                {
                    report.Dispose();
                }
                
                _reportCollection.Remove(reportCompletionResponse.Id);
            }

            log.Debug("EndPrepareReport выход");

            return task.Result;
        }

        public virtual void CancelPrepareReport( long userId, Guid reportId)
        {
            log.InfoFormat("CancelPrepareReport. UserId = {0}, ReportId = {1}", userId, reportId);
            CheckServerInitialized();

            // Cancellation goes to the processor by report id alone; the user id is logged but not
            // checked against the report.
            _processor.Cancel(reportId);

            log.Debug("CancelPrepareReport выход");
        }


        private void SetupTempDirectory()
        {
            // FastReport's temp folder is set only when this call creates the directory; if the
            // directory already exists, or creating it fails, the setting stays unchanged and a
            // failure is only logged.
            string tempLocation = Path.Combine(FileUtils.TempPath, "Reports");
            if (!Directory.Exists(tempLocation))
            {
                try
                {
                    Directory.CreateDirectory(tempLocation);
                    FastReport.Utils.Config.TempFolder = tempLocation;
                    log.InfoFormat("SetupTempDirectory. Временная директория FastReport: {0}", tempLocation);
                }
                catch (Exception e)
                {
                    log.WarnFormat(String.Format("SetupTempDirectory. Не удалось создать временную директорию: {0}", tempLocation), e);
                }

            }
        }

        private void LoadTemplates()
        {
            log.Debug("LoadTemplates вход");

            try
            {
                // Both values are read fresh on every call, so template changes in the database
                // apply to the next report request; any storage error is rethrown as
                // ReportingStoreException with the original error as its inner exception.
                _templatesPath = _storage.LoadTemplatePath();
                _reportMakets = _storage.LoadReportTitles();

                log.WarnFormat("Путь хранения макетов отчетов {0}",_templatesPath );
            }
            catch (Exception e)
            {
                throw new ReportingStoreException("Возникло исключение при работе с внешним хранилищем.", e, log);
            }

            log.Debug("LoadTemplates выход");
        }

        private ReportCompletionResponse ReportToResponse(IReport report)
        {
            try
            {
                // The report is disposed in the finally block whether or not the response gets
                // built, so callers must not use it afterwards.
                Stream stream = report.GetReportStream();

                log.DebugFormat("ReportToResponse report: {0}", report.Id);

                return new ReportCompletionResponse
                        {
                            Status = GetReportCompletionStatus(report),
                            Id = report.Id,
                            Report = stream
                }; 
            }
            finally
            {
                report.Dispose(); 
            }
        }

        /// <summary>
        /// CANCELED and ERROR map to the matching completion status; any other state, including
        /// COMPLETED, gives COMPLETED.
        /// </summary>
        private CompletionStatus GetReportCompletionStatus(IReport report)
        {
            // если репорт отменен, страховка вдруг buffer не пуст
            if (report.State == ReportState.CANCELED)
                return CompletionStatus.CANCELED;
            if (report.State == ReportState.ERROR)
                return CompletionStatus.ERROR;

            return CompletionStatus.COMPLETED;
        }

        /// <summary>
        /// Get the template path.
        /// </summary>
        /// <param name="maketId">The template id.</param>
        /// <returns>The template path.</returns>
        private string GetTemplate(int maketId)
        {
            // Template data is reloaded from storage on every lookup, and a failure there comes
            // out as ReportingStoreException.
            LoadTemplates();
            string fileName;

            if (!_reportMakets.TryGetValue(maketId, out fileName))
            {
                string message = string.Format("Шаблон отчета {0} не найден.", maketId);
                throw new ReportingTemplateNotFoundException(message, log);
            }
            // Example: a templates path of Templates and a file name of Sales for the requested id
            // give Templates\Sales.frx; the extension is always added here.
            return Path.Combine(_templatesPath, fileName+".frx");
        }

        private void CheckServerInitialized()
        {
            // CompareExchange with 1 as both the new value and the comparand never changes the
            // field, so it works as an atomic read of the current value.
            int initialized = Interlocked.CompareExchange(ref _initialized, 1, 1);
            if (initialized != 1)
            {
                // Thrown for any of the six report methods called before a successful Initialize
                // or after a failed one.
                throw new OperationDeniedException("Сервер отчетов не иниициализирован", log);
            }
        }
    }
}
