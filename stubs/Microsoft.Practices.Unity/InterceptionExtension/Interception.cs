// Stand-in for Microsoft.Practices.Unity.InterceptionExtension: policies of call handlers run around intercepted calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
	/// <summary>
	/// A handler in the chain around an intercepted call.
	/// </summary>
	public interface ICallHandler
	{
		IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext);

		int Order { get; set; }
	}

	/// <summary>
	/// The call being intercepted.
	/// </summary>
	public interface IMethodInvocation
	{
		MethodBase MethodBase { get; }

		object Target { get; }

		IMethodReturn CreateMethodReturn(object returnValue);

		IMethodReturn CreateExceptionMethodReturn(Exception ex);
	}

	/// <summary>
	/// The outcome of a call: its return value or the exception it ended with.
	/// </summary>
	public interface IMethodReturn
	{
		object ReturnValue { get; set; }

		Exception Exception { get; set; }
	}

	public delegate IMethodReturn InvokeHandlerDelegate(IMethodInvocation input, GetNextHandlerDelegate getNext);

	public delegate InvokeHandlerDelegate GetNextHandlerDelegate();

	/// <summary>
	/// Decides whether a policy applies to a member.
	/// </summary>
	public interface IMatchingRule
	{
		bool Matches(MethodBase member);
	}

	/// <summary>
	/// Matches members that carry the given attribute.
	/// </summary>
	public class CustomAttributeMatchingRule : IMatchingRule
	{
		private readonly Type _attributeType;
		private readonly bool _inherited;

		public CustomAttributeMatchingRule(Type attributeType, bool inherited)
		{
			_attributeType = attributeType;
			_inherited = inherited;
		}

		public bool Matches(MethodBase member)
		{
			return member.IsDefined(_attributeType, _inherited);
		}
	}

	/// <summary>
	/// The container extension that holds the interception policies.
	/// </summary>
	public class Interception : UnityContainerExtension
	{
		private readonly List<PolicyDefinition> _policies = new List<PolicyDefinition>();

		public PolicyDefinition AddPolicy(string policyName)
		{
			var policy = new PolicyDefinition(policyName, Container);
			lock (_policies)
			{
				_policies.Add(policy);
			}
			return policy;
		}

		/// <summary>
		/// The handlers of every policy whose rules all match the interface or the implementing
		/// method, ordered by Order; handlers with Order 0 follow the ordered ones as added.
		/// </summary>
		internal ICallHandler[] GetHandlers(MethodInfo interfaceMethod, MethodInfo implementationMethod)
		{
			List<PolicyDefinition> policies;
			lock (_policies)
			{
				policies = _policies.ToList();
			}
			return policies
				.Where(p => p.Matches(interfaceMethod) || p.Matches(implementationMethod))
				.SelectMany(p => p.CreateHandlers())
				.Select((h, i) => new { Handler = h, Index = i })
				.OrderBy(x => x.Handler.Order == 0 ? int.MaxValue : x.Handler.Order)
				.ThenBy(x => x.Index)
				.Select(x => x.Handler)
				.ToArray();
		}
	}

	/// <summary>
	/// A named policy: matching rules and the call handlers they switch on.
	/// </summary>
	public class PolicyDefinition
	{
		private readonly string _name;
		private readonly UnityContainer _container;
		private readonly List<IMatchingRule> _rules = new List<IMatchingRule>();
		private readonly List<KeyValuePair<Type, string>> _handlers = new List<KeyValuePair<Type, string>>();

		internal PolicyDefinition(string name, UnityContainer container)
		{
			_name = name;
			_container = container;
		}

		public PolicyDefinition AddMatchingRule(IMatchingRule rule)
		{
			_rules.Add(rule);
			return this;
		}

		public PolicyDefinition AddMatchingRule<T>() where T : IMatchingRule, new()
		{
			return AddMatchingRule(new T());
		}

		/// <summary>
		/// The handler is built by the container, with these members, for each intercepted method.
		/// </summary>
		public PolicyDefinition AddCallHandler<T>(params InjectionMember[] injectionMembers) where T : ICallHandler
		{
			string name = _name + "-" + typeof(T).FullName + "-" + _handlers.Count;
			_container.RegisterNamed(typeof(T), name, injectionMembers);
			_handlers.Add(new KeyValuePair<Type, string>(typeof(T), name));
			return this;
		}

		internal bool Matches(MethodInfo member)
		{
			return member != null && _rules.Count > 0 && _rules.All(r => r.Matches(member));
		}

		internal IEnumerable<ICallHandler> CreateHandlers()
		{
			return _handlers.Select(h => (ICallHandler)_container.ResolveNamed(h.Key, h.Value)).ToList();
		}
	}

	/// <summary>
	/// Registration member naming the kind of interceptor.
	/// </summary>
	public abstract class InterceptorMember : InjectionMember
	{
		internal abstract object Create();
	}

	public class Interceptor<T> : InterceptorMember where T : new()
	{
		internal override object Create()
		{
			return new T();
		}
	}

	/// <summary>
	/// Registration member that applies the container's policies to intercepted calls.
	/// </summary>
	public abstract class InterceptionBehaviorMember : InjectionMember
	{
	}

	public class InterceptionBehavior<T> : InterceptionBehaviorMember where T : new()
	{
		public InterceptionBehavior()
		{
		}

		public InterceptionBehavior(string name)
		{
		}
	}

	/// <summary>
	/// Intercepts the virtual members of a class through a derived proxy class.
	/// </summary>
	public class VirtualMethodInterceptor
	{
	}

	/// <summary>
	/// Intercepts calls made through an interface with a proxy around the object.
	/// </summary>
	public class InterfaceInterceptor
	{
	}

	/// <summary>
	/// Runs the handlers of the matching policies.
	/// </summary>
	public class PolicyInjectionBehavior
	{
	}
}
