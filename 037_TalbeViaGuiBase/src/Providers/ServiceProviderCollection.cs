#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions;
using TalbeVia.GuiBase.Interfaces;
using log4net;

#endregion

namespace TalbeVia.GuiBase.Providers
{
	/// <summary>
	/// Сслыка на коллекцию провайдеров. 
	/// Нужна для вложенных контролов.
	/// Существует один и тот же провайдер для всех форм. 
	/// Создаётся только на основной форме.
	/// </summary>
	[Serializable]
	public class ServiceProviderCollection : IServiceProviderManagement, IDisposable
	{
		// Тип, порядок иницициализации
		private readonly Dictionary<Type, TypeInfo> typeInitOrder = new Dictionary<Type, TypeInfo>();

		// Тип, провайдер
		private readonly Dictionary<Type, object> providers = new Dictionary<Type, object>();

		// Инициализированные провайдеры
		private readonly Dictionary<object, object> initialized = new Dictionary<object, object>();

		/// <summary>
		/// Counts first registrations of types. A type keeps its value as the tie-breaker when init
		/// orders are equal, and it is never reassigned to a type already seen.
		/// </summary>
		private int addedCounter;

		/// <summary>
		/// Добавить провайдер.
		/// </summary>
		/// <typeparam name="T">Тип провайдера.</typeparam>
		/// <param name="provider">Провайдер.</param>
		public void Add<T>(T provider)
			where T : class
		{
			// По умолчанию добавляем с порядком 5000
			Add(5000, provider);
		}

		/// <summary>
		/// Добавить провайдер.
		/// </summary>
		/// <typeparam name="T">Тип провайдера.</typeparam>
		/// <param name="order">Приоритет инициализации ниже 5000 выполняется раньше, выше - позже.</param>
		/// <param name="provider">Провайдер.</param>
		public void Add<T>(int order, T provider)
			where T : class
		{
			AddProvider(provider, order, typeof (T));
		}

		/// <summary>
		/// Добавить провайдер.
		/// </summary>
		/// <typeparam name="T1">Тип провайдера.</typeparam>
		/// <typeparam name="T2">Тип провайдера 2.</typeparam>
		/// <param name="order">Приоритет инициализации ниже 5000 выполняется раньше, выше - позже.</param>
		/// <param name="provider">Провайдер.</param>
		public void Add<T1, T2>(int order, T1 provider)
			where T1 : class
			where T2 : class
		{
			// T1 is enforced at compile time, so only the extra type needs a runtime check. Null
			// passes so that it can unregister all the types.
			if (provider != null && provider as T2 == null)
			{
				throw new GuiException(log, "Провайдер {0} должен поддерживать {1}", provider.GetType().FullName, typeof (T2).FullName);
			}

			AddProvider(provider, order, typeof (T1), typeof (T2));
		}

		/// <summary>
		/// Добавить провайдер.
		/// </summary>
		/// <typeparam name="T1">Тип провайдера.</typeparam>
		/// <typeparam name="T2">Тип провайдера 2.</typeparam>
		/// <param name="provider">Провайдер.</param>
		public void Add<T1, T2>(T1 provider)
			where T1 : class
			where T2 : class
		{
			// По умолчанию добавляем с порядком 5000
			Add<T1, T2>(5000, provider);
		}

		/// <summary>
		/// Добавить провайдер.
		/// </summary>
		/// <typeparam name="T1">Тип провайдера.</typeparam>
		/// <typeparam name="T2">Тип провайдера 2.</typeparam>
		/// <typeparam name="T3">Тип провайдера 3.</typeparam>
		/// <param name="order">Приоритет инициализации ниже 5000 выполняется раньше, выше - позже.</param>
		/// <param name="provider">Провайдер.</param>
		public void Add<T1, T2, T3>(int order, T1 provider)
			where T1 : class
			where T2 : class
			where T3 : class
		{
			// Only T3 is checked here; T2 is not checked at runtime.
			if (provider != null && provider as T3 == null)
			{
				throw new GuiException(log, "Провайдер {0} должен поддерживать {1}", provider.GetType().FullName,
				                       typeof (T3).FullName);
			}

			AddProvider(provider, order, typeof (T1), typeof (T2), typeof (T3));
		}

		/// <summary>
		/// Добавить провайдер.
		/// </summary>
		/// <typeparam name="T1">Тип провайдера.</typeparam>
		/// <typeparam name="T2">Тип провайдера 2.</typeparam>
		/// <typeparam name="T3">Тип провайдера 3.</typeparam>
		/// <param name="provider">Провайдер.</param>
		public void Add<T1, T2, T3>(T1 provider)
			where T1 : class
			where T2 : class
			where T3 : class
		{
			// По умолчанию добавляем с порядком 5000
			Add<T1, T2, T3>(5000, provider);
		}

		/// <summary>
		/// Добавить провайдер.
		/// </summary>
		/// <param name="provider">Провайдер.</param>
		/// <param name="order">Приоритет инициализации ниже 5000 выполняется раньше, выше - позже.</param>
		/// <param name="types">Типы провайдера.</param>
		private void AddProvider(object provider, int order, params Type[] types)
		{
			// Освобождаем
			InvokeOnRemove(types, provider);

			// Остальные провайдеры, которые нужно оповестить
			IDictionary<object, object> changedProviders = GetProviderList(types);

			// Добавляем
			if (provider == null)
			{
				// A null provider unregisters every listed type. Their init-order entries stay,
				// and OnFormInitialized skips types that have no provider.
				for (int i = 0; i < types.Length; i++)
				{
					providers.Remove(types[i]);
				}
			}
			else
			{
				// Every listed type maps to the same instance, so one provider can answer for
				// several service types.
				for (int i = 0; i < types.Length; i++)
				{
					Type type = types[i];
					providers[type] = provider;
					RegisterTypeOrder(type, order);
				}
			}

			// Оповещаем остальные
			InvokeOnChange(changedProviders);
		}

		/// <summary>
		/// This runs after the registry has been updated, so handlers see the new state. Providers
		/// under the changed types are not in the list unless they are also registered under
		/// another type.
		/// </summary>
		private void InvokeOnChange(IDictionary<object, object> changedProviders)
		{
			IInitializableProvider provider;
			foreach (object p in changedProviders.Keys)
			{
				provider = p as IInitializableProvider;
				if (provider != null)
				{
					provider.OnCollectionChanged();
				}
			}
		}

		/// <summary>
		/// The result is keyed by provider instance, so a provider registered under several types
		/// appears once and is notified once.
		/// </summary>
		private IDictionary<object, object> GetProviderList(params Type[] excludeTypes)
		{
			var exclude = new Dictionary<Type, object>();
			foreach (Type type in excludeTypes)
			{
				exclude[type] = null;
			}

			var clone = new Dictionary<object, object>();
			foreach (var providerInfo in providers)
			{
				if (!exclude.ContainsKey(providerInfo.Key))
				{
					clone[providerInfo.Value] = null;
				}
			}

			return clone;
		}

		private void InvokeOnRemove(Type[] types, object provider)
		{
			for (int i = 0; i < types.Length; i++)
			{
				object oldProvider;
				providers.TryGetValue(types[i], out oldProvider);
				// Re-adding the same instance under a type does not call OnRemove. Only a
				// different provider that is being replaced, or a provider removed by null, gets
				// it.
				if (oldProvider != null && !ReferenceEquals(provider, oldProvider))
				{
					IInitializableProvider init = oldProvider as IInitializableProvider;
					if (init != null)
					{
						init.OnRemove();
					}
				}
			}
		}

		private void RegisterTypeOrder(Type addedType, int order)
		{
			TypeInfo info;
			if (typeInitOrder.TryGetValue(addedType, out info))
			{
				info.InitOrder = order;
				return;
			}

			// Re-registering a type only updates InitOrder and keeps the first AddedOrder. For
			// example, if A and B are added at 5000 (AddedOrder 1 and 2) and then C at 100 (3),
			// initialization runs C, A, B.
			info = new TypeInfo {AddedOrder = ++addedCounter, InitOrder = order, Type = addedType};

			typeInitOrder.Add(addedType, info);
		}

		#region IServiceProviderManagement members

		/// <summary>
		/// Получить сервис.
		/// </summary>
		/// <param name="serviceType">Тип сервиса.</param>
		/// <returns>Сервис.</returns>
		public object GetService(Type serviceType)
		{
			object service;
			if (!providers.TryGetValue(serviceType, out service))
			{
				return null;
			}

			// Проверяем проинициализирован ли провайдер
			if (!IsInitialized(service))
			{
				// Инициализируем провайдер если еще не инициализирован
				IInitializableProvider init = service as IInitializableProvider;
				// A provider requested before OnFormInitialized is initialized here on first use
				// and marked. With InitializeOnce set, the later pass then skips it.
				if (init != null)
				{
					InitializeProvider(init);
				}
			}
			return service;
		}

		/// <summary>
		/// Получить сервис.
		/// </summary>
		/// <typeparam name="T">Тип сервиса.</typeparam>
		/// <returns>Сервис.</returns>
		public T GetService<T>() where T : class
		{
			return GetService(typeof(T)) as T;
		}

		/// <summary>
		/// Вызывается после того, как форма проинициализирована.
		/// </summary>
		public void OnFormInitialized()
		{
			log.Debug("Вход в метод OnFormInitialized");
			List<TypeInfo> sortedByType = new List<TypeInfo>();
			sortedByType.AddRange(typeInitOrder.Values);
			// The sort puts lower InitOrder first and breaks ties by order of first registration.
			sortedByType.Sort();

			for (int i = 0; i < sortedByType.Count; i++)
			{
				object provider;
				if (providers.TryGetValue(sortedByType[i].Type, out provider))
				{
					IInitializableProvider initializable = provider as IInitializableProvider;
					if (initializable != null)
					{
						// With InitializeOnce false, the provider is initialized on every pass,
						// even if GetService already initialized it.
						if (!initializable.InitializeOnce || !IsInitialized(initializable))
						{
							// Инициализируем провайдер если еще не инициализирован
							InitializeProvider(initializable);
						}
					}
				}
			}
			log.Debug("Выход из метода OnFormInitialized");
		}

		#endregion

		private bool IsInitialized(object provider)
		{
			return initialized.ContainsKey(provider);
		}

		private void InitializeProvider(IInitializableProvider init)
		{
			// Запоминаем что провайдер проинициализирован
			initialized[init] = null;

			// The provider is marked before OnFormInitialized is called, so a GetService for the
			// same provider made during its own initialization returns it without starting
			// initialization again.
			init.OnFormInitialized();
		}

		/// <summary>
		/// Вызывает метод OnFormInitialized на все провайдеры, игнорируя то, что они уже могут быть проинициализированны.
		/// </summary>
		public void OnFormInitializedForced()
		{
			log.Debug("Форсирование метода OnFormInitialized");
			// Clearing the marks makes every provider initialize again, including those with
			// InitializeOnce set.
			initialized.Clear();
			OnFormInitialized();
		}

		/// <summary>
		/// Информация для инициализации.
		/// </summary>
		[Serializable]
		private sealed class TypeInfo : IComparable<TypeInfo>
		{
			/// <summary>
			/// Тип провайдера.
			/// </summary>
			public Type Type { get; set; }

			/// <summary>
			/// Порядок добавления.
			/// </summary>
			public int AddedOrder { get; set; }

			/// <summary>
			/// Порядок инициализации.
			/// </summary>
			public int InitOrder { get; set; }

			/// <summary>
			/// Метод сравнения (используется при сортировке).
			/// </summary>
			/// <param name="other">Объект для сравнения.</param>
			/// <returns>Результат сравнения.</returns>
			public int CompareTo(TypeInfo other)
			{
				// Сначала сравниваем по порядку инициализации
				int result = InitOrder.CompareTo(other.InitOrder);
				if (result != 0)
				{
					return result;
				}

				// Если приоритеты инициализации совпадают, то проинициализируем первыми добавленные сервисы.
				return AddedOrder.CompareTo(other.AddedOrder);
			}
		}

		#region Implementation of IServiceProviderChecker

		/// <summary>
		/// Лог для записи в файл журнала.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Метод проверяет существует ли сервис требуемого типа.
		/// </summary>
		/// <param name="type">Тип требуемого сервиса.</param>
		/// <returns>True - если существует, иначе - false.</returns>
		public bool ExistsService(Type type)
		{
			// Dictionary lookups throw on a null key, so null is answered here as absent.
			if (type == null)
			{
				return false;
			}
			return providers.ContainsKey(type);
		}

		/// <summary>
		/// Метод возвращает ссылку на сервис требуемого типа без его инициализации.
		/// </summary>
		/// <typeparam name="T">Тип требуемого сервиса.</typeparam>
		/// <returns>Сервис или null, если его нет.</returns>
		public T GetServiceReference<T>()
			where T : class
		{
			object service;
			if (!providers.TryGetValue(typeof(T), out service))
			{
				return default(T);
			}

			return (T)service;
		}

		#endregion

		#region Implementation of IDisposable

		/// <summary>
		/// Освобождает объект. 
		/// </summary>
		public void Dispose()
		{
			log.Debug("Очистка коллекции провайдеров в Dispose");
			foreach (object provider in providers.Values)
			{
				// Failures are caught per provider, so the remaining providers are still disposed.
				try
				{
					IDisposable disposable = provider as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				catch (Exception exc)
				{
					log.WarnFormat(
							"Ошибка при освобождении (Dispose) провайдера {0} из коллекции: {1}",
							provider.GetType().FullName, exc);
				}
			}
		}

		#endregion
	}
}
