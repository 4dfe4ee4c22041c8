/*
 * Exposes the 32-bit subsystem services (licensing, reports, export and import, signatures) behind
 * IExternalDataService, forwarding every call to one Accessor shared by all instances through a
 * static value holder. Create resolves the service from a static Unity container that wraps it in
 * an interface proxy. On that proxy, attribute-matched policies turn WCF FaultException<AnyError>
 * results into subsystem-specific exceptions, and a catch-all policy adds performance logging.
 * Type initialization takes a named mutex derived from this process's id and keeps it held on a
 * dedicated thread. Dispose swaps the shared Accessor factory for one that throws, and the
 * constructor installs the normal factory again.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using log4net;
using TalbeVia.CommonTypes;
using static TalbeVia.CommonTypes.Utils.Delayed;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Exceptions;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using TalbeVia.Server.DataLayer.Interfaces.x86;
using System.Diagnostics;
using TalbeVia.Server.DataLayer.PerfCounters;
using TalbeVia.Common.Interfaces.Exceptions;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Diagnostics.CodeAnalysis;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Documents;
using TalbeVia.Common.Interfaces.CommonTypes.Documents;

namespace TalbeVia.Server.DataLayer.x86
{
    using Connection = TalbeVia.Server.DataLayer.Interfaces.x86.Connection;

    public class ExternalDataProvider : IExternalDataService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared by every instance. Each service member reads accessor.Object, and the constructor
        /// and Dispose replace the factory used to create it.
        /// </summary>
        private static Value<Accessor> accessor = new Value<Accessor>(ThreadSafety.Interlocked, () => new Accessor());
        /// <summary>
        /// Built during static field initialization, which runs before the static constructor body;
        /// see BuildContainer for the policies it holds.
        /// </summary>
        private static IUnityContainer container = BuildContainer();
        /// <summary>
        /// Named from the current process id through Connection.GetEventName; ProcessHolder passes
        /// this same id as the argument of the 32-bit executable it launches. It is created unowned
        /// and acquired in the static constructor.
        /// </summary>
        private static readonly Mutex processSignal =
            new Mutex(false, Connection.GetEventName(Process.GetCurrentProcess().Id));

        /// <summary>
        /// Blocks type initialization until the holder thread owns processSignal, allowing 60
        /// seconds; on timeout the process ends with FailFast instead of continuing without the
        /// mutex. The holder thread's own wait is 30 seconds, so its FailFast normally fires first.
        /// </summary>
        static ExternalDataProvider()
        {
            using (var e = new ManualResetEvent(false))
            {
                MutexHolder.TakeMutex(processSignal, e);
                if (!e.WaitOne(TimeSpan.FromSeconds(60)))
                {
                    log.FatalFormat("cctor. Fail to access mutex for id={0}", Process.GetCurrentProcess().Id);
                    Environment.FailFast(string.Format("Fail to access mutex for id={0}", Process.GetCurrentProcess().Id));
                }
                log.InfoFormat("cctor. Successfully got mutex. Process id={0}", Process.GetCurrentProcess().Id);
            }
        }

        /// <summary>
        /// Acquires the mutex on a thread that never returns, because a mutex belongs to the thread
        /// that waited on it and ownership ends when that thread ends.
        /// </summary>
        static class MutexHolder
        {
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            /// <summary>
            /// Starts the holder thread and returns at once; callback is set once the mutex is
            /// owned, and the caller waits on it.
            /// </summary>
            public static void TakeMutex(Mutex mutex, ManualResetEvent callback)
            {
                var t = new Thread(() => _Take(mutex, callback)) { Name = "Process mutex holder" };
                t.Start();
            }

            private static void _Take(Mutex mutex, ManualResetEvent callback)
            {
                try
                {
                    // A timeout here ends the process, so callback is set only after the mutex is
                    // actually owned.
                    if (!mutex.WaitOne(TimeSpan.FromSeconds(30)))
                    {
                        log.FatalFormat("cctor. Fail to access mutex for id={0}", Process.GetCurrentProcess().Id);
                        Environment.FailFast(string.Format("Fail to access mutex for id={0}", Process.GetCurrentProcess().Id));
                    }
                }
                catch (AbandonedMutexException)
                {
                    // With an abandoned mutex the waiting thread still becomes its owner, so this
                    // is logged and treated as success.
                    log.InfoFormat("cctor. Got abandoned mutex. Process id={0}", Process.GetCurrentProcess().Id);
                }
                callback.Set();
                // Becomes a background thread only after signalling, so the endless sleep below
                // does not keep the process alive at shutdown.
                Thread.CurrentThread.IsBackground = true;
                try
                {
                    Thread.Sleep(Timeout.Infinite);
                    log.Error("TakeMutex. Unexpected exit");
                }
                catch (ThreadAbortException)
                {
                    // The mutex is released only when this thread is aborted, and the abort is
                    // rethrown.
                    mutex.ReleaseMutex();
                    throw;
                }
            }
        }

        /// <summary>
        /// Every construction reinstalls the factory that builds a new Accessor, replacing the
        /// throwing factory that Dispose installs; since accessor is static, this affects all
        /// instances.
        /// </summary>
        public ExternalDataProvider()
        {
            accessor.SetCreatingMethod(() => new Accessor(), false);
        }

        /// <summary>
        /// Returns the container-built proxy, so the interception policies apply to calls made
        /// through this result but not to an instance created with new; the logged type name shows
        /// the proxy type.
        /// </summary>
        public static IExternalDataService Create()
        {
            var service = container.Resolve<IExternalDataService>();
            log.DebugFormat("External data service type: {0}", service.GetType().FullName);
            return service;
        }

        /// <summary>
        /// Passes the data manager to the shared Accessor; failures are mapped by the Common
        /// policy.
        /// </summary>
        [CommonMethod]
        public void Init(IDataManagerEx dataManager)
        {
            accessor.Object.Init(dataManager);
        }

        /// <summary>
        /// The LicenseManager attribute sits on the get accessor, so the policy matches the getter
        /// method that the proxy calls.
        /// </summary>
        public DateTime? LicenseDate
        {
            [LicenseManagerMethod]
            get
            {
                return accessor.Object.LicenseDate;
            }
        }

        public bool IsLicencedUsersLimitExceeded
        {
            [LicenseManagerMethod]
            get { return accessor.Object.IsLicencedUsersLimitExceeded; }
        }

        public bool IsServerLicenceValid
        {
            [LicenseManagerMethod]
            get { return accessor.Object.IsServerLicenceValid; }
        }

        /// <summary>
        /// This and the report, export, import and security members below forward their arguments
        /// unchanged to the shared Accessor; the attribute on each selects which exception a
        /// contract fault becomes.
        /// </summary>
        [ReportMethod]
        public string GetReportParameters(int id, string languagePrefix, string login, string password, string sqlType, string database)
        {
            return accessor.Object.GetReportParameters(id, languagePrefix, login, password, sqlType, database);
        }

        [ReportMethod]
        public string CheckReportParameters(int id, string login, string password, string sqlType, string database, string parametersXml)
        {
            return accessor.Object.CheckReportParameters(id, login, password, sqlType, database, parametersXml);
        }

        [ReportMethod]
        public string CreateReport(int id, string login, string password, string sqlType, string database, string parametersXml)
        {
            return accessor.Object.CreateReport(id, login, password, sqlType, database, parametersXml);
        }

        [ExportMethod]
        public string ExportObject(int exportOption, int objectID, out string description)
        {
            return accessor.Object.ExportObject(exportOption, objectID, out description);
        }

        [ExportMethod]
        public string ExportManuals(int exportOption, string objectTypeID)
        {
            return accessor.Object.ExportManuals(exportOption, objectTypeID);
        }

        [ExportMethod]
        public string ExportObjects(int exportOption, string vocabularyObjectIDs)
        {
            return accessor.Object.ExportObjects(exportOption, vocabularyObjectIDs);
        }

        [ExportMethod]
        public string ExportDocument(int exportOption, int docID, out string description, out string fieldNames)
        {
            return accessor.Object.ExportDocument(exportOption, docID, out description, out fieldNames);
        }

        [ImportMethod]
        public int ImportDocument(string xml, int journalId, ImportDocumentOptions options)
        {
            return accessor.Object.ImportDocument(xml, journalId, options);
        }

        [SecurityMethod]
        public SignInfo GetSignInfo(byte[] signature)
        {
            return accessor.Object.GetSignInfo(signature);
        }

        [SecurityMethod]
        public int VerifyFileSign(string filePath, byte[] signature)
        {
            return accessor.Object.VerifyFileSign(filePath, signature);
        }

        [SecurityMethod]
        public byte[] CertifySignature(byte[] clientSignature)
        {
            return accessor.Object.CertifySignature(clientSignature);
        }

        /// <summary>
        /// Installs a factory that throws ObjectDisposedException, so creating an Accessor
        /// afterwards fails for every instance; an Accessor handed back by SetCreatingMethod, if
        /// any, is disposed here.
        /// </summary>
        public void Dispose()
        {
            var acc = accessor.SetCreatingMethod(() =>
            {
                throw new ObjectDisposedException("32-битная подситема закрыта");
            }, true);
            if (acc != null)
            {
                acc.Dispose();
            }
        }

        /// <summary>
        /// Unity call handler used by each attribute policy; Te is the attribute type, which also
        /// acts as the exception factory.
        /// </summary>
        sealed class CallHandler<Te> : ICallHandler
            where Te : IExceptionBuilder, new()
        {
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            /// <summary>
            /// Context text put into this handler's error log lines; it comes from the
            /// InjectionConstructor argument in AddCallHandler.
            /// </summary>
            private string _errorText;
            /// <summary>
            /// Created from Te on the first contract fault and reused by this handler afterwards.
            /// </summary>
            private IExceptionBuilder builder;

            public CallHandler(string errorText)
            {
                _errorText = errorText;
            }

            /// <summary>
            /// Runs the rest of the pipeline, then inspects the result. A
            /// FaultException&lt;AnyError&gt; is logged with its detail message and replaced by the
            /// exception Te builds from that message, with the fault kept as inner exception. Any
            /// other exception is logged and passed through unchanged, and a successful result is
            /// returned as is.
            /// </summary>
            public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
            {
                log.DebugFormat("{0}. Вызов", input.MethodBase.Name);
                var r = getNext()(input, getNext);
                log.DebugFormat("{0}. Завершен.", input.MethodBase.Name);
                var excp = r.Exception;
                if (excp != null)
                {
                    var fe = excp as FaultException<AnyError>;
                    if (fe != null)
                    {
                        log.ErrorFormat("{0}. {1}. Contract Fault. Сообщение: {2}",
                            input.MethodBase.Name, _errorText, fe.Detail.ErrorMessage);
                        if (builder == null)
                        {
                            builder = new Te();
                        }
                        // CreateExceptionMethodReturn makes the proxy throw the built exception to
                        // the caller in place of the fault.
                        r = input.CreateExceptionMethodReturn(builder.Create(fe.Detail.ErrorMessage, excp));

                        return r;
                    }
                    log.ErrorFormat("{0}. {1}: {2}", input.MethodBase.Name, _errorText, excp);
                    return r;
                }
                log.DebugFormat("{0}. Выход", input.MethodBase.Name);
                return r;
            }


            /// <summary>
            /// Required by ICallHandler, which uses it to order handlers; this file never assigns
            /// it.
            /// </summary>
            public int Order
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Matches every method, so the Logging policy applies to every call made through the
        /// proxy.
        /// </summary>
        class AlwaysMatchingRule : IMatchingRule
        {
            public bool Matches(MethodBase member)
            {
                return true;
            }
        }

        /// <summary>
        /// Adds the Interception extension, one policy per subsystem attribute, and a Logging
        /// policy that attaches a PerformanceInterceptor, backed by an ExternalMethodLogger over
        /// the shared PerformanceMonitor, to every method. IExternalDataService is then registered
        /// with an InterfaceInterceptor and PolicyInjectionBehavior, so resolved instances run
        /// through these policies. A method carrying a subsystem attribute matches both its
        /// attribute policy and Logging.
        /// </summary>
        static IUnityContainer BuildContainer()
        {
            IUnityContainer container = new UnityContainer();
            var interception = container.AddNewExtension<Interception>().Configure<Interception>();

            AddCallHandler<CommonMethodAttribute>(interception, "Common", "Ошибка при доступе к 32-битной подсистеме");
            AddCallHandler<LicenseManagerMethodAttribute>(interception, "LicenseManager", "Ошибка при работе с менедром лицензий");
            AddCallHandler<DocumentServerMethodAttribute>(interception, "DocumentServer", "Ошибка при работе с сервером документов");
            AddCallHandler<ReportMethodAttribute>(interception, "Report", "Ошибка при работе с подсистемой отчетов");
            AddCallHandler<ExportMethodAttribute>(interception, "Export", "Ошибка при работе с подсистемой экспорта-импорта");
            AddCallHandler<ImportMethodAttribute>(interception, "Import", "Ошибка при работе с подсистемой экспорта-импорта");
            AddCallHandler<SecurityMethodAttribute>(interception, "Security", "Ошибка при работе с подсистемой безопасности");

            var loggingPolicy = interception.AddPolicy("Logging");
            loggingPolicy.AddMatchingRule(new AlwaysMatchingRule());
            loggingPolicy.AddCallHandler<PerformanceInterceptor>(new InjectionConstructor(
                new InjectionParameter<ICallLogger>(new ExternalMethodLogger(TalbeVia.Server.DataLayer.PerformanceMonitor.Instance))
                ));
            
            container.RegisterType<IExternalDataService, ExternalDataProvider>(new Interceptor<InterfaceInterceptor>(), 
                new InterceptionBehavior<PolicyInjectionBehavior>());

            return container;
        }

        /// <summary>
        /// Creates a named policy that matches methods carrying TA and adds a CallHandler&lt;TA&gt;
        /// constructed with Text. TA must be both the attribute and its own exception builder,
        /// which is why each attribute class below implements IExceptionBuilder. The true argument
        /// of CustomAttributeMatchingRule lets inherited attributes match as well.
        /// </summary>
        static void AddCallHandler<TA>(Interception interception, string policyName, string Text) where TA : Attribute, IExceptionBuilder, new()
        {
            var policy = interception.AddPolicy(policyName);
            policy.AddMatchingRule(new CustomAttributeMatchingRule(typeof(TA), true));
            policy.AddCallHandler<CallHandler<TA>>(new InjectionConstructor(Text));
        }
#pragma warning disable 169, 414, 219, 67
        /// <summary>
        /// Each attribute below maps a contract fault to one subsystem exception and passes the
        /// outer class's log; export and import both produce ExchangeLibraryException.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method)]
        sealed class CommonMethodAttribute : Attribute, IExceptionBuilder
        {
            public Exception Create(string text, Exception inner)
            {
                return new System32Exception(text, inner, log);
            }
        }

        [AttributeUsage(AttributeTargets.Method)]
        sealed class DocumentServerMethodAttribute : Attribute, IExceptionBuilder
        {
            public Exception Create(string text, Exception inner)
            {
                return new DocServerException(text, inner, log);
            }
        }

        [AttributeUsage(AttributeTargets.Method)]
        sealed class LicenseManagerMethodAttribute : Attribute, IExceptionBuilder
        {
            public Exception Create(string text, Exception inner)
            {
                return new LicenseManagerException(text, inner, log);
            }
        }

        [AttributeUsage(AttributeTargets.Method)]
        sealed class ExportMethodAttribute : Attribute, IExceptionBuilder
        {
            public Exception Create(string text, Exception inner)
            {
                return new ExchangeLibraryException(text, inner, log);
            }
        }

        [AttributeUsage(AttributeTargets.Method)]
        sealed class ImportMethodAttribute : Attribute, IExceptionBuilder
        {
            public Exception Create(string text, Exception inner)
            {
                return new ExchangeLibraryException(text, inner, log);
            }
        }

        [AttributeUsage(AttributeTargets.Method)]
        sealed class ReportMethodAttribute : Attribute, IExceptionBuilder
        {
            public Exception Create(string text, Exception inner)
            {
                return new ReportManagerException(text, inner, log);
            }
        }

        [AttributeUsage(AttributeTargets.Method)]
        sealed class SecurityMethodAttribute : Attribute, IExceptionBuilder
        {
            public Exception Create(string text, Exception inner)
            {
                return new SecuritySubsystemException(text, inner, log);
            }
        }

        /// <summary>
        /// Lets CallHandler build an exception from a fault message, keeping the original fault as
        /// inner exception.
        /// </summary>
        internal interface IExceptionBuilder
        {
            Exception Create(string text, Exception inner);
        }
#pragma warning restore 169, 414, 219, 67
    }
}
