// Stand-in for Microsoft.Practices.Unity: the old namespace over the served Unity container (namespace Unity).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace Microsoft.Practices.Unity
{
	/// <summary>
	/// The container the code registers with and resolves from.
	/// </summary>
	public interface IUnityContainer
	{
		IUnityContainer RegisterType<T>(params InjectionMember[] injectionMembers);
		IUnityContainer RegisterType<T>(LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers);
		IUnityContainer RegisterType<TFrom, TTo>(params InjectionMember[] injectionMembers) where TTo : TFrom;
		IUnityContainer RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom;
		IUnityContainer RegisterType(Type from, Type to, params InjectionMember[] injectionMembers);
		IUnityContainer RegisterInstance<T>(T instance);
		T Resolve<T>(params ResolverOverride[] overrides);
		object Resolve(Type type, params ResolverOverride[] overrides);
		T BuildUp<T>(T existing);
		IUnityContainer AddNewExtension<T>() where T : UnityContainerExtension, new();
		T Configure<T>() where T : UnityContainerExtension;
	}

	/// <summary>
	/// Hands registration and resolution to the served Unity container; registrations with an
	/// interceptor are resolved here and wrapped in a proxy that runs the interception policies.
	/// </summary>
	public class UnityContainer : IUnityContainer
	{
		private readonly global::Unity.IUnityContainer _inner = new global::Unity.UnityContainer();
		private readonly List<UnityContainerExtension> _extensions = new List<UnityContainerExtension>();
		private readonly Dictionary<Type, InterceptedRegistration> _intercepted = new Dictionary<Type, InterceptedRegistration>();

		/// <summary>
		/// The container resolves itself for constructors that take an IUnityContainer.
		/// </summary>
		public UnityContainer()
		{
			global::Unity.UnityContainerExtensions.RegisterInstance<IUnityContainer>(_inner, this, new global::Unity.Lifetime.ExternallyControlledLifetimeManager());
		}

		public IUnityContainer RegisterType<T>(params InjectionMember[] injectionMembers)
		{
			return Register(typeof(T), typeof(T), null, injectionMembers);
		}

		public IUnityContainer RegisterType<T>(LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
		{
			return Register(typeof(T), typeof(T), lifetimeManager, injectionMembers);
		}

		public IUnityContainer RegisterType<TFrom, TTo>(params InjectionMember[] injectionMembers) where TTo : TFrom
		{
			return Register(typeof(TFrom), typeof(TTo), null, injectionMembers);
		}

		public IUnityContainer RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
		{
			return Register(typeof(TFrom), typeof(TTo), lifetimeManager, injectionMembers);
		}

		public IUnityContainer RegisterType(Type from, Type to, params InjectionMember[] injectionMembers)
		{
			return Register(from, to, null, injectionMembers);
		}

		public IUnityContainer RegisterInstance<T>(T instance)
		{
			global::Unity.UnityContainerExtensions.RegisterInstance<T>(_inner, instance);
			return this;
		}

		public T Resolve<T>(params ResolverOverride[] overrides)
		{
			return (T)Resolve(typeof(T), overrides);
		}

		public object Resolve(Type type, params ResolverOverride[] overrides)
		{
			InterceptedRegistration registration;
			lock (_intercepted)
			{
				_intercepted.TryGetValue(type, out registration);
			}
			if (registration != null && registration.Interceptor is VirtualMethodInterceptor)
			{
				return registration.CreateClassProxy(this, overrides);
			}
			object resolved = _inner.Resolve(type, null, overrides.Select(o => o.ToUnity()).ToArray());
			return registration != null ? registration.Wrap(this, type, resolved) : resolved;
		}

		public T BuildUp<T>(T existing)
		{
			InterceptedRegistration registration;
			lock (_intercepted)
			{
				_intercepted.TryGetValue(typeof(T), out registration);
			}
			if (registration != null)
			{
				return (T)registration.Wrap(this, typeof(T), existing);
			}
			return (T)_inner.BuildUp(typeof(T), existing, null);
		}

		public IUnityContainer AddNewExtension<T>() where T : UnityContainerExtension, new()
		{
			T extension = new T();
			extension.Container = this;
			_extensions.Add(extension);
			return this;
		}

		public T Configure<T>() where T : UnityContainerExtension
		{
			return _extensions.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Registers a type with the served container under a name (the call handlers of a policy).
		/// </summary>
		internal void RegisterNamed(Type type, string name, InjectionMember[] injectionMembers)
		{
			_inner.RegisterType(type, type, name, null, ToUnity(injectionMembers));
		}

		internal object ResolveNamed(Type type, string name)
		{
			return _inner.Resolve(type, name);
		}

		private IUnityContainer Register(Type from, Type to, LifetimeManager lifetimeManager, InjectionMember[] injectionMembers)
		{
			InterceptorMember interceptor = injectionMembers.OfType<InterceptorMember>().FirstOrDefault();
			if (interceptor == null)
			{
				lock (_intercepted)
				{
					_intercepted.Remove(from);
				}
			}
			else
			{
				var registration = new InterceptedRegistration(to, interceptor.Create(),
					injectionMembers.OfType<InterceptionBehaviorMember>().Any(), injectionMembers);
				lock (_intercepted)
				{
					_intercepted[from] = registration;
				}
				// Virtual method interception builds the object itself; an interface with no
				// mapping is only wrapped by BuildUp.
				if (registration.Interceptor is VirtualMethodInterceptor || to.IsInterface)
				{
					return this;
				}
			}
			_inner.RegisterType(from, to, null, lifetimeManager != null ? lifetimeManager.Create() : null, ToUnity(injectionMembers));
			return this;
		}

		private static global::Unity.Injection.InjectionMember[] ToUnity(InjectionMember[] injectionMembers)
		{
			return injectionMembers.Select(m => m.ToUnity()).Where(m => m != null).ToArray();
		}
	}

	/// <summary>
	/// Base of the container extensions added with AddNewExtension.
	/// </summary>
	public abstract class UnityContainerExtension
	{
		public UnityContainer Container { get; internal set; }
	}

	/// <summary>
	/// How long a resolved object lives.
	/// </summary>
	public abstract class LifetimeManager
	{
		internal abstract global::Unity.Lifetime.ITypeLifetimeManager Create();
	}

	/// <summary>
	/// A new object on each resolve.
	/// </summary>
	public class TransientLifetimeManager : LifetimeManager
	{
		internal override global::Unity.Lifetime.ITypeLifetimeManager Create()
		{
			return new global::Unity.Lifetime.TransientLifetimeManager();
		}
	}

	/// <summary>
	/// One object per container.
	/// </summary>
	public class ContainerControlledLifetimeManager : LifetimeManager
	{
		internal override global::Unity.Lifetime.ITypeLifetimeManager Create()
		{
			return new global::Unity.Lifetime.ContainerControlledLifetimeManager();
		}
	}

	/// <summary>
	/// Part of a registration: how to build or set up the object.
	/// </summary>
	public abstract class InjectionMember
	{
		internal virtual global::Unity.Injection.InjectionMember ToUnity()
		{
			return null;
		}
	}

	/// <summary>
	/// Chooses the constructor by its arguments: a Type is resolved, an InjectionParameter or any
	/// other object is passed as it is.
	/// </summary>
	public class InjectionConstructor : InjectionMember
	{
		private readonly object[] _arguments;

		public InjectionConstructor(params object[] arguments)
		{
			_arguments = arguments ?? new object[0];
		}

		internal override global::Unity.Injection.InjectionMember ToUnity()
		{
			return new global::Unity.Injection.InjectionConstructor(_arguments.Select(a =>
			{
				var parameter = a as InjectionParameter;
				return parameter != null ? new global::Unity.Injection.InjectionParameter(parameter.ParameterType, parameter.Value) : a;
			}).ToArray());
		}

		/// <summary>
		/// The public constructor of the type whose parameters take these arguments.
		/// </summary>
		internal ConstructorInfo Select(Type type)
		{
			foreach (ConstructorInfo constructor in type.GetConstructors())
			{
				ParameterInfo[] parameters = constructor.GetParameters();
				if (parameters.Length == _arguments.Length
					&& parameters.Select((p, i) => Accepts(p.ParameterType, _arguments[i])).All(b => b))
				{
					return constructor;
				}
			}
			throw new InvalidOperationException(string.Format("Type {0} has no constructor taking the given {1} arguments", type, _arguments.Length));
		}

		internal object GetValue(int index, UnityContainer container)
		{
			object argument = _arguments[index];
			var type = argument as Type;
			if (type != null)
			{
				return container.Resolve(type);
			}
			var parameter = argument as InjectionParameter;
			return parameter != null ? parameter.Value : argument;
		}

		private static bool Accepts(Type parameterType, object argument)
		{
			var type = argument as Type;
			if (type != null)
			{
				return parameterType.IsAssignableFrom(type);
			}
			var parameter = argument as InjectionParameter;
			if (parameter != null)
			{
				return parameterType.IsAssignableFrom(parameter.ParameterType);
			}
			return argument == null ? !parameterType.IsValueType : parameterType.IsInstanceOfType(argument);
		}
	}

	/// <summary>
	/// A value passed to a constructor as it is.
	/// </summary>
	public class InjectionParameter
	{
		public InjectionParameter(object value) : this(value.GetType(), value)
		{
		}

		protected InjectionParameter(Type parameterType, object value)
		{
			ParameterType = parameterType;
			Value = value;
		}

		public Type ParameterType { get; private set; }

		public object Value { get; private set; }
	}

	/// <summary>
	/// A value of type T passed to a constructor (it may be null).
	/// </summary>
	public class InjectionParameter<T> : InjectionParameter
	{
		public InjectionParameter(T value) : base(typeof(T), value)
		{
		}
	}

	/// <summary>
	/// Sets a property of the built object to a value.
	/// </summary>
	public class InjectionProperty : InjectionMember
	{
		private readonly string _name;
		private readonly object _value;

		public InjectionProperty(string propertyName, object propertyValue)
		{
			_name = propertyName;
			_value = propertyValue;
		}

		internal override global::Unity.Injection.InjectionMember ToUnity()
		{
			return new global::Unity.Injection.InjectionProperty(_name, _value);
		}
	}

	/// <summary>
	/// Replaces a value while one object is being resolved.
	/// </summary>
	public abstract class ResolverOverride
	{
		internal abstract global::Unity.Resolution.ResolverOverride ToUnity();
	}

	/// <summary>
	/// Passes a value to every constructor parameter of this name.
	/// </summary>
	public class ParameterOverride : ResolverOverride
	{
		public ParameterOverride(string parameterName, object parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		internal string Name { get; private set; }

		internal object Value { get; private set; }

		internal override global::Unity.Resolution.ResolverOverride ToUnity()
		{
			return new global::Unity.Resolution.ParameterOverride(Name, Value);
		}
	}
}
