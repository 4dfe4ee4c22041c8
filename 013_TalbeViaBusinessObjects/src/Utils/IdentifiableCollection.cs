using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using log4net;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Базовый класс для всех коллекций, представляет собой коллекцию идентифицируемых объектов.
	/// </summary>
	public class IdentifiableCollection : ICollection
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Objects are keyed by their UID, and every operation goes through InternalCollection,
		/// which logs each access.
		/// </summary>
		private readonly SyncDictionary<CompoundKey, IIdentifiable> internalColl;

		/// <summary>
		/// Доступ к коллекции объектов.
		/// </summary>
		protected IDictionary<CompoundKey, IIdentifiable> InternalCollection
		{
			get
			{
				log.Debug("Свойство InternalCollection, get");
				return internalColl;
			}
		}

		/// <summary>
		/// Конструктор класса <see cref="IdentifiableCollection"/>.
		/// </summary>
		protected IdentifiableCollection()
		{
			log.Debug("Конструктор, вход");
			internalColl = new SyncDictionary<CompoundKey, IIdentifiable>();
			log.Debug("Конструктор, выход");
		}

		#region Вспомогательные методы

		/// <summary>
		/// Добавить объект в коллекцию.
		/// </summary>
		/// <param name="objectRef">объект, для добавления.</param>
		protected virtual void Add(IIdentifiable objectRef)
		{
			log.Debug("Метод Add, вход");
			if (objectRef == null)
			{
				log.Warn("Метод Add, на вход функции передан пустой параметр");
				return;
			}
			// The object's UID becomes the key, so Contains and Remove by object look it up the
			// same way.
			InternalCollection.Add(objectRef.UID, objectRef);
		}

		/// <summary>
		/// Проверить наличие объекта в коллекции.
		/// </summary>
		/// <param name="objectRef">проверяемый объект.</param>
		/// <returns>true - объект присутствует в коллекции, false - отсутствует.</returns>
		public virtual bool Contains(IIdentifiable objectRef)
		{
			log.Debug("Метод Contains, вход");
			if (objectRef == null)
			{
				log.Warn("Метод Contains, на вход функции передан пустой параметр");
				return false;
			}
			return InternalCollection.ContainsKey(objectRef.UID);
		}

		/// <summary>
		/// Проверить наличие объекта в коллекции.
		/// </summary>
		/// <param name="objectID">ID объекта.</param>
		/// <returns>true - объект присутствует в коллекции, false - отсутствует.</returns>
		public bool Contains(CompoundKey objectID)
		{
			log.Debug("Метод Contains, вход");			

			// An empty key is reported as absent without a dictionary lookup.
			if (objectID.IsEmpty)
			{
				log.Warn("Пустой ID на входе функции");
				return false;
			}
			return InternalCollection.ContainsKey(objectID);
		}

		/// <summary>
		/// Удалить объект из коллекции.
		/// </summary>
		/// <param name="objectRef">объект для удаления.</param>
		protected virtual void Remove(IIdentifiable objectRef)
		{
			log.Debug("Метод Remove, вход");
			if (objectRef == null)
			{
				log.Warn("Метод Remove, на вход функции передан пустой параметр");
				return;
			}
			// Removal is tried only for a UID that is present, and any exception from it is logged
			// and not rethrown.
			if (Contains(objectRef))
			{
				try
				{
					InternalCollection.Remove(objectRef.UID);
				}
				catch (Exception exception)
				{
					log.Warn("Объект не удален - возникло исключение: ", exception);
				}
			}
		}

		/// <summary>
		/// Удалить объект из коллекции.
		/// </summary>
		/// <param name="objectID">UID объекта, который удаляется из коллекции.</param>
		public virtual void Remove(Guid objectID)
		{
			log.Debug("Метод Remove, вход");
			// The Guid converts implicitly to CompoundKey for both the check and the removal, so
			// an empty key removes nothing.
			if (Contains(objectID))
			{
				try
				{
					InternalCollection.Remove(objectID);
				}
				catch (Exception exception)
				{
					log.Warn("Метод Remove, объект не удален - возникло исключение: ", exception);
				}
			}
		}

		#endregion Вспомогательные методы

		#region ICollection Members

		/// <summary>
		/// Копирование внутренней коллекции в другую коллекцию с заданным индексом.
		/// </summary>
		/// <param name="array">коллекция, в которую будет осуществляться копирование коллекции объектов.</param>
		/// <param name="index">позиция, начиная с которой начнется копирование.</param>
		public virtual void CopyTo(Array array, int index)
		{
			log.Debug("Метод CopyTo, вход");
			try
			{
				// Only values are written, one per slot starting at index; on failure, earlier
				// writes stay and the exception is logged, not rethrown.
				foreach (var iden in InternalCollection.Values)
				{
					array.SetValue(iden, index++);
				}
			}
			catch (Exception exception)
			{
				log.Warn("Операция вызвыла исключение: ", exception);
			}
		}
		/// <summary>
		/// Количество объектов в коллекции.
		/// </summary>
		public virtual int Count
		{
			get
			{
				log.Debug("Свойство Count, get");
				return InternalCollection.Count;
			}
		}

		/// <summary>
		/// Состояние синхронизации.
		/// </summary>
		public virtual bool IsSynchronized
		{
			get
			{
				log.Debug("Свойство IsSynchronized, get");
				// This always reports true, and SyncRoot comes from the underlying SyncDictionary.
				return true;
			}
		}

		/// <summary>
		/// Объект для синхронизации.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				log.Debug("Свойство SyncRoot, get");
				return internalColl.SyncRoot;
			}
		}

		/// <summary>
		/// Получение энумератора коллекции.
		/// </summary>
		/// <returns>энумератор для коллекции.</returns>
		public virtual IEnumerator GetEnumerator()
		{
			log.Debug("Метод GetEnumerator, вход");
			// This enumerates the dictionary values, the same objects CopyTo writes.
			return InternalCollection.Values.GetEnumerator();
		}

		#endregion ICollection Members

		/// <summary>
		/// Получение объекта по ID.
		/// </summary>
		/// <param name="objectID">ID запрашиваемого объекта.</param>
		/// <returns>запрашиваемый объект.</returns>
		public IIdentifiable this[CompoundKey objectID]
		{
			get
			{
				log.Debug("Индексер , вход");
				// An empty key and a missing key both give null with a warning.
				if (Contains(objectID))
				{
					return InternalCollection[objectID];
				}
				log.Warn("Нет такого объекта в коллекции");
				return null;
			}
		}

		/// <summary>
		/// Получение объекта.
		/// </summary>
		/// <param name="objectID">ID запрошенного объекта.</param>
		/// <returns>запрошенный объект.</returns>
		protected IIdentifiable GetObject(CompoundKey objectID)
		{
			log.Debug("Метод GetObject , вход");
			// This returns null in the same cases as the indexer.
			return this[objectID];
		}
	}
}
