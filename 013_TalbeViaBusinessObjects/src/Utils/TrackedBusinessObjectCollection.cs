using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.Client;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Класс коллекции бизнес-объектов.
	/// Следит, чтобы на объекты в коллекции всегда оставалась ссылка из кода клиента.
	/// </summary>
	public class TrackedBusinessObjectCollection : IBusinessObjectCollection, IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private AccessCache cache;
		private WeakBusinessObjectCollection collection = new WeakBusinessObjectCollection();

		/// <summary>
		/// The two spans go to the access cache as the lifetimes of its short-lived and long-lived
		/// layers.
		/// </summary>
		public TrackedBusinessObjectCollection(TimeSpan shorTime, TimeSpan longTime, ISynchronizationContext context)
		{
			log.InfoFormat("ctor,  short time: {0}, long time: {1}", shorTime, longTime);
			cache = new AccessCache(shorTime, longTime, context);
			log.Debug("Конструктор, выход");
		}

		/// <summary>
		/// Добавляет объект в коллекцию.
		/// В отличие от метода collection[.] = value, этот метод является потокобезопасным
		/// и не перетирает значения, заданные в других потоках.
		/// </summary>
		/// <param name="objectId">id объекта.</param>
		/// <param name="objectRef">Ссылка на объект</param>
		public void Register(BusinessObjectKey objectId, IRuntimeBusinessObject objectRef)
		{
			log.Debug("Метод Register, вход");

			// A null key or null object is dropped with a warning instead of an exception, and the
			// collection is left unchanged.
			if (null == objectId)
			{
				log.Warn("Register. На вход передан пустой идентфикатор");
				return;
			}
			if (null == objectRef)
			{
				log.Warn("Register. На вход передан пустой объект");
				return;
			}
			log.DebugFormat("Register. key={0}", objectId);
			collection[objectId] = objectRef;
			// Every write and every successful read touches the cache, which places the object in
			// the long-lived or short-lived layer according to IsLongLiving.
			ObjectUsed(objectRef);
		}

		#region Реализация IBusinessObjectCollection

		public IRuntimeBusinessObject this[BusinessObjectKey objectID]
		{
			get
			{
				log.DebugFormat("[key] get. вход ID: {0}", objectID);
				IRuntimeBusinessObject result;
				if (collection.TryGetValue(objectID, out result))
				{
					ObjectUsed(result);
					return result;
				}
				else
				{
					log.DebugFormat("[key]. Нет такого объекта в коллекции: {0}", objectID);
					return null;
				}
			}
			set
			{
				log.DebugFormat("[key] set. вход ID: {0}", objectID);
				// Unlike Register, the setter stores a null value without checks; ObjectUsed then
				// skips the cache.
				collection[objectID] = value;
				ObjectUsed(value);
			}
		}

		public IList<IRuntimeBusinessObject> GetByID(CompoundKey id)
		{
			IList<IRuntimeBusinessObject> result = collection.GetByID(id);
			// A null result is passed back as is; otherwise every returned object is touched.
			if (null == result)
			{
				return result;
			}
			foreach (IRuntimeBusinessObject businessObject in result)
			{
				ObjectUsed(businessObject);
			}
			return result;
		}

		public bool Remove(BusinessObjectKey key)
		{
			// Only the collection entry goes; the cache is left as is.
			return collection.Remove(key);
		}

		#endregion

		#region Реализация IDisposable

		/// <summary>
		/// Освобождает используемые ресурсы.
		/// </summary>
		public void Dispose()
		{
			collection.Clear();
			cache.Dispose();
		}

		#endregion

		/// <summary>
		/// Добавляет элемент в коллекцию.
		/// </summary>
		/// <param name="key">Ключ элемента.</param>
		/// <param name="value">Значение элемента.</param>
		internal void Add(BusinessObjectKey key, IRuntimeBusinessObject value)
		{
			collection.Add(key, value);
			ObjectUsed(value);
		}

		/// <summary>
		/// Ищет, содержит ли коллекция модели как элемент с заданным ключом.
		/// </summary>
		/// <param name="key">Ключ для поиска.</param>
		/// <returns>true, если коллекция содержит модель как элемент с заданным ключом, в противном случае — false.</returns>
		internal bool ContainsKey(BusinessObjectKey key)
		{
			return collection.ContainsKey(key);
		}

		/// <summary>
		/// Возвращает ключи из всех слоёв коллекции.
		/// </summary>
		internal ICollection<BusinessObjectKey> Keys
		{
			get { return this.collection.Keys; }
		}

		internal ICollection<IRuntimeBusinessObject> Values
		{
			get { return this.collection.Values; }
		}

		/// <summary>
		/// Возвращает количество элементов во всех слоях.
		/// </summary>
		internal int Count
		{
			get { return this.collection.Count; }
		}

		/// <summary>
		/// Возвращает количество элементов в слоя кеша.
		/// </summary>
		/// <param name="longLiving">Тип слоя кеша</param>
		internal int CacheCount(bool longLiving)
		{
			return cache.Count(longLiving);
		}
		/// <summary>
		/// Unlike Dispose, the cache is cleared here rather than disposed.
		/// </summary>
		internal void Clear()
		{
			log.Debug("Метод Clear, вход");
			cache.Clear();
			collection.Clear();
			log.Debug("Метод Clear, выход");
		}

		private void ObjectUsed(IRuntimeBusinessObject businessObject)
		{
			// Guards the setter path, which can pass null, before IsLongLiving is read.
			if (null == businessObject)
			{
				return;
			}
			cache.Touch(businessObject, businessObject.IsLongLiving);
		}
	}
}
