// Stand-in for Microsoft.Practices.Unity.InterceptionExtension: proxies (Castle.Core) that run the call handler chain.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
	/// <summary>
	/// A registration with an interceptor: builds or wraps the object in a proxy.
	/// </summary>
	internal class InterceptedRegistration
	{
		private static readonly ProxyGenerator Generator = new ProxyGenerator();
		private readonly Type _type;
		private readonly bool _withPolicies;
		private readonly InjectionMember[] _members;

		public InterceptedRegistration(Type type, object interceptor, bool withPolicies, InjectionMember[] members)
		{
			_type = type;
			Interceptor = interceptor;
			_withPolicies = withPolicies;
			_members = members;
		}

		public object Interceptor { get; private set; }

		/// <summary>
		/// Builds a derived proxy of the class: constructor arguments come from the overrides by
		/// parameter name, else from the registered InjectionConstructor, else from the container.
		/// </summary>
		public object CreateClassProxy(UnityContainer container, ResolverOverride[] overrides)
		{
			InjectionConstructor injection = _members.OfType<InjectionConstructor>().FirstOrDefault();
			ConstructorInfo constructor = injection != null
				? injection.Select(_type)
				: _type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
			ParameterInfo[] parameters = constructor.GetParameters();
			var arguments = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				ParameterOverride parameterOverride = overrides.OfType<ParameterOverride>().FirstOrDefault(o => o.Name == parameters[i].Name);
				if (parameterOverride != null)
					arguments[i] = parameterOverride.Value;
				else if (injection != null)
					arguments[i] = injection.GetValue(i, container);
				else
					arguments[i] = container.Resolve(parameters[i].ParameterType);
			}
			// Each call builds a new proxy and takes only the InjectionConstructor from the
			// registration's members. No lifetime is kept, and InjectionProperty values are never
			// set on the proxy. This differs from Unity, where a class registered with a
			// VirtualMethodInterceptor still follows its lifetime manager and gets its injected
			// properties.
			return Generator.CreateClassProxy(_type, arguments, new PolicyInterceptor(this, container));
		}

		/// <summary>
		/// Wraps an object in a proxy of the interface.
		/// </summary>
		public object Wrap(UnityContainer container, Type interfaceType, object target)
		{
			return Generator.CreateInterfaceProxyWithTarget(interfaceType, target, new PolicyInterceptor(this, container));
		}

		/// <summary>
		/// Runs the handler chain of the policies matching each called method.
		/// </summary>
		private sealed class PolicyInterceptor : IInterceptor
		{
			private readonly InterceptedRegistration _registration;
			private readonly UnityContainer _container;
			private readonly Dictionary<MethodInfo, ICallHandler[]> _pipelines = new Dictionary<MethodInfo, ICallHandler[]>();

			public PolicyInterceptor(InterceptedRegistration registration, UnityContainer container)
			{
				_registration = registration;
				_container = container;
			}

			public void Intercept(IInvocation invocation)
			{
				ICallHandler[] handlers = GetHandlers(invocation);
				if (handlers.Length == 0)
				{
					invocation.Proceed();
					return;
				}
				var input = new MethodInvocation(invocation);
				int next = 0;
				GetNextHandlerDelegate getNext = null;
				getNext = () =>
				{
					if (next < handlers.Length)
						return handlers[next++].Invoke;
					return (i, g) =>
					{
						try
						{
							invocation.Proceed();
							return i.CreateMethodReturn(invocation.ReturnValue);
						}
						catch (Exception ex)
						{
							return i.CreateExceptionMethodReturn(ex);
						}
					};
				};
				IMethodReturn result = getNext()(input, getNext);
				if (result.Exception != null)
					throw result.Exception;
				invocation.ReturnValue = result.ReturnValue;
			}

			private ICallHandler[] GetHandlers(IInvocation invocation)
			{
				lock (_pipelines)
				{
					ICallHandler[] handlers;
					if (!_pipelines.TryGetValue(invocation.Method, out handlers))
					{
						Interception interception = _container.Configure<Interception>();
						handlers = _registration._withPolicies && interception != null
							? interception.GetHandlers(invocation.Method, invocation.MethodInvocationTarget)
							: new ICallHandler[0];
						_pipelines.Add(invocation.Method, handlers);
					}
					return handlers;
				}
			}
		}

		private sealed class MethodInvocation : IMethodInvocation
		{
			private readonly IInvocation _invocation;

			public MethodInvocation(IInvocation invocation)
			{
				_invocation = invocation;
			}

			public MethodBase MethodBase
			{
				get { return _invocation.Method; }
			}

			public object Target
			{
				get { return _invocation.InvocationTarget; }
			}

			public IMethodReturn CreateMethodReturn(object returnValue)
			{
				return new MethodReturn { ReturnValue = returnValue };
			}

			public IMethodReturn CreateExceptionMethodReturn(Exception ex)
			{
				return new MethodReturn { Exception = ex };
			}
		}

		private sealed class MethodReturn : IMethodReturn
		{
			public object ReturnValue { get; set; }

			public Exception Exception { get; set; }
		}
	}
}
