/*
 * Sets up two Unity interception containers and exposes them through two static entry points. The
 * server container wraps DorvaDor through virtual-method interception: every member gets
 * performance, fault and logging handlers, plus a stream handler when the TraceStreams setting is
 * on, and members marked PerfMethodAttribute also get a per-method handler. The data container
 * wraps IDataManagerEx through interface interception and applies a performance handler to its
 * ordinary methods. Both containers are built once, in static field initializers, and are then
 * shared by every call. CreateServer resolves a new DorvaDor around a given data manager, and
 * DecorateDataManager passes an existing data manager through the data container's BuildUp.
 */
using System;
using System.Reflection;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.PerfCounters;
using TalbeVia.Common.Services;

namespace TalbeVia.Server
{
	class ServerInterceptor
	{
		/// <summary>
		/// Returns true for every member, so the ServerDefault handlers apply to every call the
		/// interceptor reaches.
		/// </summary>
		internal class AlwaysMatchingRule : IMatchingRule
		{
			public bool Matches(MethodBase member)
			{
				return true;
			}
		}

		/// <summary>
		/// Rejects special-name members, such as property accessors and event accessors, so only
		/// ordinary methods are timed.
		/// </summary>
		internal class MethodMatchingRule : IMatchingRule
		{
			public bool Matches(MethodBase member)
			{
				return !member.IsSpecialName;
			}
		}

		static IUnityContainer BuildContainer()
		{
			IUnityContainer container = new UnityContainer();
			PolicyDefinition defaultPolicy = container
				.AddNewExtension<Interception>()
				.Configure<Interception>()
				.AddPolicy("ServerDefault");

			// The data-layer performance handler receives a logger built over the shared
			// PerformanceMonitor singleton, and its counters are set through the
			// PerformanceCounters property.
			defaultPolicy
				.AddMatchingRule(new AlwaysMatchingRule())
				.AddCallHandler<PerformanceInterceptor>(
					new InjectionConstructor(
						new InjectionParameter<TalbeVia.Server.DataLayer.Interfaces.ICallLogger>(new ServerMethodLogger(DataLayer.PerformanceMonitor.Instance))),
					new InjectionProperty("PerformanceCounters", PerformanceMonitor.Instance.GetPerfCounterManager()))
				.AddCallHandler<TalbeVia.Common.Services.Unity.FaultInterceptor>(
					new InjectionConstructor(new InjectionParameter<Type>(typeof(DorvaDor))))
				.AddCallHandler<TalbeVia.Common.Services.Unity.LoggingInterceptor>(
					new InjectionConstructor(new InjectionParameter<Type>(typeof(DorvaDor))));

			// The setting is read only once, when the container is built, so changing it later has
			// no effect until the process restarts.
			bool useStreamInterceptor = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsBool("TraceStreams", true);
			if (useStreamInterceptor)
				defaultPolicy.AddCallHandler<TalbeVia.Common.Services.Unity.StreamInterceptor>(new InjectionConstructor());
			
			// The true argument makes the rule also match PerfMethodAttribute when it is inherited
			// from a base member.
			container.Configure<Interception>()
				.AddPolicy("ServerMethods")
				.AddMatchingRule(new CustomAttributeMatchingRule(typeof(PerfMethodAttribute), true))
				.AddCallHandler<MethodInstanceInterceptor>(new InjectionConstructor(new InjectionParameter(PerformanceMonitor.Instance)));

			// The null dataManager only fills the constructor slot at registration; CreateServer
			// overrides it by parameter name, so the constructor parameter must stay named
			// "dataManager". VirtualMethodInterceptor only reaches virtual members of DorvaDor.
			container.RegisterType<DorvaDor>(
				new Interceptor<VirtualMethodInterceptor>(),
				new InterceptionBehavior<PolicyInjectionBehavior>(),
				new InjectionConstructor(new InjectionParameter<IDataManagerEx>(null)));

			return container;
		}

		static IUnityContainer container = BuildContainer();

		internal static IUnityContainer BuildDataContainer(DataLayer.IPerformanceMonitor performanceMonitor)
		{
			IUnityContainer container = new UnityContainer();
			PolicyDefinition policy = container
				.AddNewExtension<Interception>()
				.Configure<Interception>()
				.AddPolicy("DataLayerDefault");

			policy
				.AddMatchingRule(new MethodMatchingRule())
				.AddCallHandler<PerformanceInterceptor>(
					new InjectionConstructor(
						new InjectionParameter<TalbeVia.Server.DataLayer.Interfaces.ICallLogger>(new DataMethodLogger(performanceMonitor))));

			// Interface interception exposes only members declared on IDataManagerEx, so only
			// those members reach the handlers.
			container.RegisterType<IDataManagerEx>(new Interceptor<InterfaceInterceptor>(), new InterceptionBehavior<PolicyInjectionBehavior>());

			return container;
		}

		static IUnityContainer dataContainer = BuildDataContainer(PerformanceMonitor.Instance);

		public static DorvaDor CreateServer(IDataManagerEx dataManager)
		{
			return container.Resolve<DorvaDor>(new ParameterOverride("dataManager", dataManager));
		}

		public static IDataManagerEx DecorateDataManager(IDataManagerEx dataManager)
		{
			IDataManagerEx ret = dataContainer.BuildUp<IDataManagerEx>(dataManager);
			return ret;
		}
	}
}
