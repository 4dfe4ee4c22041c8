/*
 * Builds the Unity container lazily on first access, using double-checked locking so that
 * concurrent callers share a single container. The processor, the collection and the storage type
 * named in configuration are registered first, and ElbeRen last, with virtual-method interception
 * whose policy sends each intercepted call through FaultInterceptor.
 */
using System;
using System.Configuration;
using Microsoft.Practices.Unity;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;
using Microsoft.Practices.Unity.InterceptionExtension;
using TalbeVia.Reporting.Server.Storage;

namespace TalbeVia.Reporting.Server.Unity
{
    internal static class ContainerHelper
    {
        private const string PolicyName = "ContainerPolicy";
        private static readonly ILog log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly object _locker = new object();

        /// <summary>
        /// Volatile so that a thread skipping the lock sees the fully built container; the field is
        /// assigned only after all registrations succeed.
        /// </summary>
        private static volatile IUnityContainer _container;
        
        public static IUnityContainer Container
        {
            get
            {
                if (_container == null)
                {
                    lock (_locker)
                    {
                        if (_container == null)
                        {
                            IUnityContainer container = CreateContainer();

                            container.RegisterType<IReportsProcessor, ReportsProcessor>();

                            container.RegisterType<IReportsCollection, ReportsCollection>();

                            // Получаем имя типа в зависимости от выбранного провайдера и регестрируем его в контейнере
                            Type type = null;
                            // DataProviderType must name a type that Type.GetType can load,
                            // usually by its assembly-qualified name. The false argument makes an
                            // unknown name return null instead of throwing. A null result or an
                            // empty setting throws ConfigurationErrorsException and leaves
                            // _container null, so the next access tries again.
                            var dataProviderTypeName = AppSettingsHelper.GetAppSettingsString("DataProviderType", null);
                            if (!String.IsNullOrEmpty(dataProviderTypeName))
                            {
                                type = Type.GetType(dataProviderTypeName, false);
                            }
                            if (type == null)
                            {
                                log.Warn("Некорректно задан тип источника данных");
                                throw new ConfigurationErrorsException("Некорректно задан тип источника данных");
                            }
                            container.RegisterType(typeof(IDbStorage), type);
                            
                            // Этот метод должен выполняться в самом конце, когда все объекты уже зарегистрированы
                            DecorateServer(container);

                            _container = container;
                        }
                    }
                }
                return _container;
            }
        }

        private static void DecorateServer(IUnityContainer container)
        {
            // Transient lifetime gives a new ElbeRen for each Resolve. Virtual-method interception
            // works by subclassing, so it reaches only virtual members. InjectionConstructor
            // selects the three-argument constructor.
            container.RegisterType<ElbeRen>(
                new TransientLifetimeManager(),
                new Interceptor<VirtualMethodInterceptor>(),
                new InterceptionBehavior<PolicyInjectionBehavior>(PolicyName),
                new InjectionConstructor(
                    typeof(IReportsCollection),
                    typeof(IReportsProcessor),
                    typeof(IDbStorage)));
        }

        private static IUnityContainer CreateContainer()
        {
            IUnityContainer container = new UnityContainer();
            // The policy named ContainerPolicy pairs AlwaysMatchingRule with FaultInterceptor, so
            // each member the interceptor reaches gets that call handler.
            container.AddNewExtension<Interception>()
                     .Configure<Interception>().AddPolicy(PolicyName)
                     .AddMatchingRule<AlwaysMatchingRule>()
                     .AddCallHandler<FaultInterceptor>();

            return container;
        }

        /// <summary>
        /// Matches every member unconditionally.
        /// </summary>
        private class AlwaysMatchingRule : IMatchingRule
        {
            public bool Matches(System.Reflection.MethodBase member)
            {
                return true;
            }
        }
    }
}
