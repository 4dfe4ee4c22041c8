using System;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using log4net;
using System.Reflection;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
	/// <summary>
	/// Пул объектов для одновременного выполнения задач
	/// </summary>
	public sealed class ObjectPool<T> : IObjectPool<T>
		where T : class
	{
		#region Поля и константы

		/// <summary>
		/// Логгер (NullObject при отсутствии)
		/// </summary>
		/// <remarks>Т.к. пул потокобезопасен, логгер является общим для проекта</remarks>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		//
		private readonly int maxSize;							// размер коллекции
		/// <summary>
		/// Counts objects handed out or sitting in the bag; the count is bumped before the factory
		/// runs, so a slot is reserved while creation is in progress.
		/// </summary>
		private volatile int createdObjects;					// количество созданных объектов (0 <= createdObjects <= maxSize)
		/// <summary>
		/// Read by Return and SafeDestroy: a replacement object is created only when some thread is
		/// waiting in Get.
		/// </summary>
		private volatile int waiters;							// количество ожидающих объекты потоков

		/// <summary>
		/// An int rather than a bool so that Dispose can use Interlocked.Exchange, which lets only
		/// the first caller proceed.
		/// </summary>
		private volatile int disposed;							// 1 - если был вызван Dispose

		private TimeSpan shortTimeout;							// максимальное время ожидания для проверки состояния при вызове get
		private TimeSpan waitTimeout;							// максимальное время ожидания при вызове get
		private TimeSpan disposeTimeout;						// максимальное время ожидания при уничтожении объекта

		/// <summary>
		/// Upper bound for shortTimeout and for each bag poll in the Get loop and in Dispose, so
		/// disposal and freed slots are noticed within 100 ms.
		/// </summary>
		private static readonly TimeSpan safetyTimeout = TimeSpan.FromMilliseconds(100);

		/// <summary>
		/// Фабрика объектов
		/// </summary>
		private readonly IPoolableObjectFactory<T> factory;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Создание нового объекта
		/// </summary>
		/// <param name="maxSize">Максимальный размер пула</param>
		/// <param name="factory">Фабрика объектов</param>
		/// <param name="objectsToPool">Объекты, которые нужно положить в новый пул</param>
		public ObjectPool(int maxSize, IPoolableObjectFactory<T> factory, params T[] objectsToPool)
			: this(
				maxSize, factory,
				safetyTimeout,
				TimeSpan.FromMinutes(5),
				TimeSpan.FromMinutes(30),
				TimeSpan.FromMinutes(30),
				objectsToPool)
		{
		}

		#region Коллекция объектов

		/// <summary>
		/// Коллекция объектов
		/// </summary>
		private readonly BlockingCollection<ItemHolder> bag = new BlockingCollection<ItemHolder>(new ConcurrentBag<ItemHolder>());
		/// <summary>
		/// Each new ItemHolder is stamped with this lifetime, counted from the moment it enters the
		/// bag, not from when the object was created.
		/// </summary>
		private TimeSpan expirationTimeout = TimeSpan.FromMinutes(30);

		private sealed class ItemHolder
		{
			/// <summary>
			/// Время истечения срока для объекта
			/// </summary>
			public DateTime EndTime { get; private set; }

			/// <summary>
			/// Сам объект для пула
			/// </summary>
			public T Item { get; private set; }

			/// <summary>
			/// Признак того, что объект новый
			/// </summary>
			public bool IsNew { get; private set; }

			/// <summary>
			/// EndTime is set from the local clock at construction; each return to the pool
			/// restarts an object's lifetime.
			/// </summary>
			public ItemHolder(T item, TimeSpan expired, bool isNew)
			{
				EndTime = DateTime.Now.Add(expired);
				Item = item;
				IsNew = isNew;
			}
		}

		#endregion

		/// <summary>
		/// Создание нового объекта
		/// </summary>
		/// <param name="maxSize">Максимальный размер пула</param>
		/// <param name="factory">Фабрика объектов</param>
		/// <param name="shortTimeout">Максимальное время ожидания для проверки состояния при вызове get</param>
		/// <param name="waitTimeout">Максимальное время ожидания при вызове get</param>
		/// <param name="disposeTimeout">Максимальное время ожидания при уничтожении объекта</param>
		/// <param name="expirationTimeout">Время жизни объекта с момента создания</param>
		/// <param name="objectsToPool">Объекты, которые нужно положить в пул первоначально</param>
		public ObjectPool(int maxSize,
						  IPoolableObjectFactory<T> factory,
						  TimeSpan shortTimeout,
						  TimeSpan waitTimeout,
						  TimeSpan disposeTimeout,
						  TimeSpan expirationTimeout,
						  params T[] objectsToPool)
		{
			this.maxSize = maxSize;
			if (factory == null)
				throw new LoggedArgumentException("ctor. factory is null", log);
			this.factory = factory;
			// Negative values become zero and larger values are capped (shortTimeout at 100 ms,
			// the others at one day).
			this.shortTimeout = AdjustTimeout(shortTimeout, safetyTimeout, TimeSpan.Zero);
			this.waitTimeout = AdjustTimeout(waitTimeout, TimeSpan.FromDays(1), TimeSpan.Zero);
			this.disposeTimeout = AdjustTimeout(disposeTimeout, TimeSpan.FromDays(1), TimeSpan.Zero);
			this.expirationTimeout = AdjustTimeout(expirationTimeout, TimeSpan.FromDays(1), TimeSpan.Zero);
			// Runs after the timeouts are set, because the initial holders take their EndTime from
			// expirationTimeout.
			FillInitialPool(objectsToPool);
			log.DebugFormat("Создан пул size={0}, shortTimeout={1}, waitTimeout={2}, disposeTimeout={3}, expirationTimeout={4}, initialSize={5}",
							this.maxSize,
							this.shortTimeout,
							this.waitTimeout,
							this.disposeTimeout,
							this.expirationTimeout,
							bag.Count);
		}

		/// <summary>
		/// Создание пула объектов
		/// </summary>
		/// <typeparam name="T">Тип объекта</typeparam>
		/// <param name="maxSize">Максимальный размер пула</param>
		/// <param name="create">Делегат создания объекта</param>
		/// <param name="validate">Делегат проверки объекта (null = проверка всегда успешная)</param>
		/// <param name="destroy">Делегат удаления объекта (null = без удаления)</param>
		/// <param name="objectsToPool">Объекты, которые нужно положить в новый пул</param>
		public static IObjectPool<T> CreatePool(
			int maxSize,
			Func<T> create,
			Predicate<T> validate = null,
			Action<T> destroy = null,
			params T[] objectsToPool)
		{
			if (create == null)
				throw new LoggedArgumentException("CreatePool. create is null", log);
			// A null params array becomes empty so that FillInitialPool can enumerate it.
			return new ObjectPool<T>(
				maxSize,
				new DelegateWrapper(create, validate, destroy),
				objectsToPool ?? new T[0]);
		}

		#region --> PoolableObjectFactory <--

		private sealed class DelegateWrapper : IPoolableObjectFactory<T>
		{
			private readonly Func<T> _create;
			private readonly Predicate<T> _validate;
			private readonly Action<T> _destroy;
			
			public DelegateWrapper(Func<T> create, Predicate<T> validate, Action<T> destroy)
			{
				_create = create;
				// A missing validator accepts every object, and a missing destroy action does
				// nothing.
				if (validate == null)
					validate = x => true;
				_validate = validate;
				if (destroy == null)
					destroy = x => { };
				_destroy = destroy;
			}

			public T Create()
			{
				return _create();
			}

			public bool Valid(T obj)
			{
				return _validate(obj);
			}

			public void Destroy(T obj)
			{
				_destroy(obj);
			}
		}

		#endregion

		#endregion

		#region Методы - IObjectPool<T> members

		#region --> Get <--

		/// <summary>
		/// Получить объект из пула
		/// </summary>
		public T Get()
		{
			CheckDisposed();

			// Marks this thread as waiting while it is inside Get, so that objects destroyed in
			// the meantime are replaced through CreateNew.
			Interlocked.Increment(ref waiters);
			try
			{
				//берем из очереди
				T obj = GetFromQueue(TimeSpan.Zero);
				if (obj != null)
					return obj;
				//если ничего нет в очереди и нет созданных экземпляров, то сразу идем создавать объект
				if (createdObjects == 0)//NOTE: здесь проверка не совсем верная, т.к. не блокируется доступ - может вернуться false уже в тот момент,
										//когда кто-то создал объект (равно как не совсем верно проверяется createdObjects в TryCreate)
				{
					obj = TryCreate();
					if (obj != null)
						return obj;
				}
				//если есть какие-то объекты в пуле или создается, то ждем
				DateTime endTime = DateTime.Now.Add(waitTimeout);
				while (DateTime.Now < endTime)
				{
					CheckDisposed();

					//ждем появления объекта в очереди
					obj = GetFromQueue(shortTimeout);
					if (obj != null)
						return obj;

					CheckDisposed();

					//пробум создать новый (например, мог обломиться закрывшийся объект)
					obj = TryCreate();
					if (obj != null)
						return obj;

					TimeSpan delta = endTime.Subtract(DateTime.Now);
					if (delta <= TimeSpan.Zero)
					{
						log.Error("Время ожидания объекта из пула истекло");
						throw new TimeoutException();
					}
					// Each wait is kept short so that each pass rechecks disposal and tries
					// TryCreate again.
					if (delta > safetyTimeout)
						delta = safetyTimeout;

					CheckDisposed();

					obj = GetFromQueue(delta);
					if (obj != null)
						return obj;
				}
			}
			finally
			{
				Interlocked.Decrement(ref waiters);
			}
			log.Error("Время ожидания объекта из пула истекло");
			throw new TimeoutException("Время ожидания завершено");
		}

		private void CheckDisposed()
		{
			if (disposed > 0)
			{
				log.Error("Get запрещен. Пул уже освобожден");
				throw new ObjectDisposedException("ObjectPool<T>");
			}
		}

		private T GetFromQueue(TimeSpan timeout)
		{
			while (true)
			{
				ItemHolder holder;
				//пробуем взять из очереди объект
				if (!bag.TryTake(out holder, timeout))
					return null;
				log.DebugFormat("Получен из пула объект hash={0}, new={1}", holder.Item.GetHashCode(), holder.IsNew);
				//проверяем к завершению ли идет срок жизни объекта (новые объекты проверять не нужно)
				if (!holder.IsNew)
				{
					if (holder.EndTime <= DateTime.Now)
					{
						log.DebugFormat("Объект устарел hash={0}", holder.Item.GetHashCode());
						//объект устарел - закрываем его и берем новый из очереди
						SafeDestroy(holder.Item, true);
						continue;
					}
				}
				else
					return holder.Item;
				//проверяем объект на возможность использования
				if (SafeIsValid(holder.Item))
					return holder.Item;
				//объект невалиден - удаляем его и в любом случае пробуем взять новый
				SafeDestroy(holder.Item, true);
			}
		}

		private T TryCreate()
		{
			// A quick unlocked check; the real limit is enforced by the increment below.
			if (createdObjects >= maxSize || disposed > 0)
				return null;
			bool overlimit = false;
			//критический регион, необходимо, чтобы не прервать (маловероятный) поток в момент инкремента переменной
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				//потокобезопасное увеличение количества
			}
			finally
			{
				// Increments first, then rolls back if over the limit. With maxSize 3 and two
				// racers at 2, one gets 3 and the other gets 4 and backs out.
				int n = Interlocked.Increment(ref createdObjects);
				if (n > maxSize)//сразу же проверяем
				{
					Interlocked.Decrement(ref createdObjects);
					overlimit = true;
				}
			}
			if (overlimit)
				return null;
			return SafeCreate();
		}

		private void CreateNew()
		{
			T obj = null;
			//критический регион, необходимо, чтобы не умер поток перед помещением объекта в пул, иначе "потеряется" его пространство
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				//Создание нового объекта
			}
			finally
			{
				// The object goes into the bag flagged new, so whichever waiter takes it gets it
				// without validation.
				obj = TryCreate();
				if (obj != null)
				{
					bag.Add(new ItemHolder(obj, expirationTimeout, true));
				}
			}
		}

		private T SafeCreate()
		{
			try
			{
				T obj = factory.Create();
				if (obj != null)
				{
					log.DebugFormat("Создан объект hash={0}", obj.GetHashCode());
					return obj;
				}
				log.Warn("Метод создания вернул null");
				// Gives back the slot reserved by TryCreate; null means no object was made.
				Interlocked.Decrement(ref createdObjects);
				return null;
			}
			catch (Exception e)
			{
				// Releases the slot before the exception reaches the caller of Get.
				Interlocked.Decrement(ref createdObjects);
				log.Error("Ошибка создания объекта в пуле", e);
				throw;
			}
		}

		#endregion

		#region --> Return <--

		/// <summary>
		/// Вернуть объект в пул
		/// </summary>
		public void Return(T obj)
		{
			log.DebugFormat("Возвращен объект hash={0}", obj.GetHashCode());
			//проверяем, что объект не занят для завершения (асинхронная операция)
			IPoolableAsyncObject asyncObject = obj as IPoolableAsyncObject;
			// A busy async object is not returned now; it comes back later through the ReturnAsync
			// callback.
			if (asyncObject != null && asyncObject.IsBusy(ReturnAsync))
			{
				log.Debug("Dispose. Async operation pending");
				return;
			}

			ReturnInternal(obj);
		}

		/// <summary>
		/// Вернуть в пул объект, который был занят для завершения операций
		/// </summary>
		/// <param name="obj"></param>
		private void ReturnAsync(object obj)
		{
			ReturnInternal(CommonTools.Cast<T>(obj));
		}

		private void ReturnInternal(T obj)
		{
			if (SafeIsValid(obj))
			{
				//объект валиден - кладем его в пул
				bag.Add(new ItemHolder(obj, expirationTimeout, false));
			}
			else
			{
				SafeDestroy(obj, true);
				// Nobody is waiting, so the freed slot stays empty until the next Get creates an
				// object.
				if (waiters == 0)
					return;
				//есть ожидающие потоки - кладем в пул новый объект
				CreateNew();
			}
		}

		#endregion

		#region --> Dispose <--

		/// <summary>
		/// Освобождает все ресурсы, занимаемые пулом. 
		/// Методы Get и PutInPool более не будут работать.
		/// </summary>
		public void Dispose()
		{
			int oldValue = Interlocked.Exchange(ref disposed, 1);
			if (oldValue != 0)
			{
				log.Error("Попытка освободить пул объектов дважды");
				throw new ObjectDisposedException("ObjectPool<T>");
			}
			// Raises the count by maxSize so that TryCreate always refuses from now on. The loop
			// runs until every live object is destroyed (count falls back to maxSize) or
			// disposeTimeout passes.
			Interlocked.Add(ref createdObjects, maxSize);
			DateTime endTime = DateTime.Now.Add(disposeTimeout);
			while (createdObjects > maxSize && endTime > DateTime.Now)
			{
				T obj;
				if ((obj = GetFromQueue(safetyTimeout)) != null)
				{
					// Passes false so that no replacement object is created while the pool shuts
					// down.
					SafeDestroy(obj, false);
				}
			}
			// Disposing the bag makes later bag calls in other threads throw; objects still handed
			// out are not destroyed here.
			CloseAllResources();
			if (endTime < DateTime.Now)
				log.Warn("Время освобождения объектов в пуле истекло");
		}

		private static TimeSpan AdjustTimeout(TimeSpan timeout, TimeSpan maxValue, TimeSpan minValue)
		{
			if (timeout > maxValue)
			{
				log.DebugFormat("Значение {0} ограничено до {1}", timeout, maxValue);
				timeout = maxValue;
			}
			if (timeout < minValue)
			{
				log.DebugFormat("Значение {0} увеличено до {1}", timeout, minValue);
				timeout = minValue;
			}
			return timeout;
		}

		private void FillInitialPool(IEnumerable<T> objectsToPool)
		{
			foreach (T obj in objectsToPool)
			{
				// Null objects are skipped; objects beyond maxSize are dropped and not destroyed.
				if (obj != null && createdObjects < maxSize)
				{
					++createdObjects;
					bag.Add(new ItemHolder(obj, expirationTimeout, true));
				}
			}
		}

		private void CloseAllResources()
		{
			try
			{
				bag.Dispose();
			}
			catch (Exception e)
			{
				log.Warn("Ошибка при освобождении сигнала про Dispose", e);
			}
		}

		#endregion

		#region --> IsValid <--

		private bool SafeIsValid(T obj)
		{
			try
			{
				bool res = factory.Valid(obj);
				log.DebugFormat("Проверен объект hash={0}, результат: {1}", obj.GetHashCode(), res);
				return res;
			}
			catch (Exception e)
			{
				log.Warn("Ошибка при проверке объекта", e);
				// A validator that throws counts as a failed check, so the object is destroyed.
				return false;
			}
		}

		#endregion

		#region --> Destroy <--

		private void SafeDestroy(T obj, bool setAvailableEvent)
		{
			try
			{
				log.DebugFormat("Удаляется объект hash={0}", obj.GetHashCode());
				factory.Destroy(obj);
			}
			catch (Exception e)
			{
				log.Warn("Ошибка при освобождении объекта", e);
			}
			finally
			{
				// The slot is always released, even when Destroy throws.
				Interlocked.Decrement(ref createdObjects);
				if (setAvailableEvent && waiters > 0)
					CreateNew();
			}
		}

		#endregion

		#endregion
	}
}
