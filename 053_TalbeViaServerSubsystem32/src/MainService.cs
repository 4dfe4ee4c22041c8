/*
 * Hosts the 32-bit subsystem as one WCF service instance serving concurrent calls. It is built
 * through a Unity container whose policy wraps virtual members in the watchdog (when enabled) and
 * in FaultInterceptor. Init must run before the licence members, since they read the LicenseServer
 * it creates; Init also starts the report wrapper when report settings are given. A timer polls
 * registered ITimerCallback objects every 10 seconds. Dispose stops that timer and releases the
 * reports.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.x86;
using TalbeVia.Server.Subsystem32.Unity;

namespace TalbeVia.Server.Subsystem32
{
    /// <summary>
    /// The 32-bit subsystem service: reports through MakeReport and the licence server, for the
    /// application server that started this process. Every call goes through the watchdog and the
    /// fault handler (see GetServiceInstance).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MainService : ILocalService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// How often the registered timers (the watchdog's deadlines) are checked.
        /// </summary>
        private static readonly TimeSpan TimerPeriod = TimeSpan.FromSeconds(10);

        private readonly ApplicationContext _context = new ApplicationContext();
        /// <summary>
        /// Guarded by locking on the dictionary itself; ids come from _nextTimerID, incremented
        /// under the same lock.
        /// </summary>
        private readonly Dictionary<long, ITimerCallback> _timers = new Dictionary<long, ITimerCallback>();
        private readonly System.Threading.Timer _timer;
        private long _nextTimerID;
        /// <summary>
        /// Written from call threads and read through IsAccessed; volatile makes each write visible
        /// without a lock, and nothing here clears it.
        /// </summary>
        private volatile bool _accessed;
        private volatile bool _shutdownRequested;
        private LicenseServer _licenseServer;

        public MainService()
        {
            // The first tick comes one period after construction. Ticks run on thread-pool threads
            // alongside service calls, and a tick slower than 10 seconds can overlap the next.
            _timer = new System.Threading.Timer(OnTimer, null, TimerPeriod, TimerPeriod);
        }

        /// <summary>
        /// The service behind the watchdog and fault handlers.
        /// </summary>
        public static ILocalService GetServiceInstance()
        {
            // Each call builds a new container and, since the registration is transient by
            // default, a new MainService with its own timer.
            var container = new UnityContainer();
            var policy = container.AddNewExtension<Interception>()
                .Configure<Interception>()
                .AddPolicy("Subsystem32");
            // With a rule that matches every member, the handlers apply to all intercepted calls;
            // their Order values decide which handler runs outermost.
            policy.AddMatchingRule(new AlwaysMatchingRule());
            if (WatchDogInterceptor.Enabled)
                policy.AddCallHandler<WatchDogInterceptor>(new InjectionConstructor());
            policy.AddCallHandler<FaultInterceptor>(new InjectionConstructor());

            // VirtualMethodInterceptor derives a subclass, so only virtual members are
            // intercepted; Context, IsAccessed, ShutdownRequested and the timer methods bypass the
            // handlers.
            container.RegisterType<MainService>(
                new Interceptor<VirtualMethodInterceptor>(),
                new InterceptionBehavior<PolicyInjectionBehavior>());
            return container.Resolve<MainService>();
        }

        private class AlwaysMatchingRule : IMatchingRule
        {
            public bool Matches(MethodBase member)
            {
                return true;
            }
        }

        #region ILocalService

        public ApplicationContext Context
        {
            get { return _context; }
        }

        public bool IsAccessed
        {
            get { return _accessed; }
        }

        public bool ShutdownRequested
        {
            get { return _shutdownRequested; }
            set { _shutdownRequested = value; }
        }

        public long RegisterTimer(ITimerCallback target)
        {
            lock (_timers)
            {
                // Example: the first registration returns 1 and the next returns 2; an id removed
                // later is not handed out again.
                var id = ++_nextTimerID;
                _timers.Add(id, target);
                return id;
            }
        }

        public void UnregisterTimer(long id)
        {
            lock (_timers)
                _timers.Remove(id);
        }

        private void OnTimer(object state)
        {
            List<KeyValuePair<long, ITimerCallback>> timers;
            // Callbacks run on a copy taken under the lock, so they may register or unregister
            // timers without deadlock and without changing the collection being enumerated.
            lock (_timers)
                timers = new List<KeyValuePair<long, ITimerCallback>>(_timers);
            // All callbacks of one tick get the same time. A callback returning true is removed,
            // and an exception from a callback is not caught here and skips the rest of that tick.
            var now = DateTime.Now;
            foreach (var timer in timers)
            {
                if (timer.Value.OnTimer(now))
                    UnregisterTimer(timer.Key);
            }
        }

        public virtual void Dispose()
        {
            // Stops the ticks before releasing the reports.
            _timer.Dispose();
            MakeReportWrapper.ReleaseReports();
        }

        #endregion ILocalService

        #region IDorvaDor32

        public virtual void Ping()
        {
            _accessed = true;
        }

        public virtual Version GetSubsystemVersion()
        {
            _accessed = true;
            return typeof(MainService).Assembly.GetName().Version;
        }

        /// <summary>
        /// Init may be called again and then replaces the licence server; with no ReportInfo, the
        /// report wrapper is left as it was. info must not be null, since it is read before any
        /// check.
        /// </summary>
        public virtual void Init(InitInfo info)
        {
            _accessed = true;
            log.InfoFormat("Init. LicenseManagerServer=[{0}]", info.LicenseManagerServer);
            _licenseServer = new LicenseServer(info.LicenseManagerServer);
            if (info.ReportInfo != null)
                MakeReportWrapper.Init(info.ReportInfo);
        }

        public virtual void Exit()
        {
            log.Info("Exit");
            _context.ExitThread();
        }

        private LicenseServer License
        {
            get
            {
                // The flag is set even when the call fails. Before Init, the
                // InvalidOperationException reaches the server as an AnyError fault through
                // FaultInterceptor.
                _accessed = true;
                if (_licenseServer == null)
                    throw new InvalidOperationException("Подсистема не инициализирована: сервер лицензий не задан");
                return _licenseServer;
            }
        }

        public virtual DateTime? LicenseDate
        {
            get { return License.LicenseDate; }
        }

        public virtual bool IsLicencedUsersLimitExceeded
        {
            get { return License.IsLicencedUsersLimitExceeded; }
        }

        public virtual bool IsServerLicenceValid
        {
            get { return License.IsServerLicenceValid; }
        }

        /// <summary>
        /// Arguments go to MakeReportWrapper unchanged, and its result is returned as is.
        /// </summary>
        public virtual string GetReportParameters(int id, string languagePrefix, string login, string password, string sqlType, string database)
        {
            _accessed = true;
            return MakeReportWrapper.GetReportParameters(id, languagePrefix, login, password, sqlType, database);
        }

        public virtual string CheckReportParameters(int id, string login, string password, string sqlType, string database, string parametersXml)
        {
            _accessed = true;
            return MakeReportWrapper.CheckReportParameters(id, login, password, sqlType, database, parametersXml);
        }

        public virtual string CreateReport(int id, string login, string password, string sqlType, string database, string parametersXml)
        {
            _accessed = true;
            return MakeReportWrapper.CreateReport(id, login, password, sqlType, database, parametersXml);
        }

        /// <summary>
        /// Returns the exception rather than throwing it, so each caller can write throw and needs
        /// no return value or out assignment.
        /// </summary>
        private static NotSupportedException NoComponent(string operation)
        {
            return new NotSupportedException(operation + ": в исходном коде подсистемы нет компонента для этой операции");
        }

        /// <summary>
        /// Throws before assigning description, which the language allows; the server receives the
        /// NotSupportedException as an AnyError fault whose message names the operation.
        /// </summary>
        public virtual string ExportObject(int exportOption, int objectID, out string description)
        {
            throw NoComponent("ExportObject");
        }

        public virtual string ExportManuals(int exportOption, string objectTypeID)
        {
            throw NoComponent("ExportManuals");
        }

        public virtual string ExportObjects(int exportOption, string vocabularyObjectIDs)
        {
            throw NoComponent("ExportObjects");
        }

        public virtual string ExportDocument(int exportOption, int docID, out string description, out string fieldNames)
        {
            throw NoComponent("ExportDocument");
        }

        public virtual int ImportDocument(string xml, int journalId, ImportDocumentOptions options)
        {
            throw NoComponent("ImportDocument");
        }

        public virtual SignInfo GetSignInfo(byte[] signature)
        {
            throw NoComponent("GetSignInfo");
        }

        public virtual int VerifyFileSign(string filePath, byte[] signature)
        {
            throw NoComponent("VerifyFileSign");
        }

        public virtual byte[] CertifySignature(byte[] clientSignature)
        {
            throw NoComponent("CertifySignature");
        }

        #endregion IDorvaDor32
    }
}
