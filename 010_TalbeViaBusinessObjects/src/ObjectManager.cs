/*
 * Keeps one identity map of business objects per session context, keyed first by entity name
 * (ignoring case) and then by model key, so asking again for the same row or key returns the same
 * instance. GetBusinessObject checks the map first, merges fresh rows into an object it finds when
 * asked to, and otherwise builds the object through the entity's factory and registers it.
 * Building a key needs the repository entity, so an unknown entity name throws. The vocabularies,
 * object types, calendar, instruction cache and background loader are created on first use under
 * the same lock that guards the map.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using log4net;
using Talbevia.Client.CommonTypes;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.BackgroundTasks;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.Core.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Менеджер объектов контекста: создает бизнес-объекты по имени сущности через фабрики,
	/// хранит созданные объекты по типу и ключу и дает доступ к общим спискам сессии.
	/// </summary>
	public partial class ObjectManager : IObjectManagerEx
	{
		/// <summary>
		/// Static logger shared by every part of this partial class, including the login methods.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly IClientRepositoryManager _repository;
		/// <summary>
		/// One lock guards the map, the current user and the lazily created services.
		/// ReregisterObject and ReplaceObject hold it while calling Register and Unregister, which
		/// lock it again; this works because C# Monitor locks are re-entrant for the same thread.
		/// </summary>
		private readonly object _sync = new object();
		/// <summary>
		/// Зарегистрированные объекты: имя сущности -> ключ модели -> объект.
		/// </summary>
		private readonly Dictionary<string, Dictionary<CompoundKey, IBusinessObject>> _objects =
			new Dictionary<string, Dictionary<CompoundKey, IBusinessObject>>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<long, ReplacementData> _replacers = new Dictionary<long, ReplacementData>();
		/// <summary>
		/// Set by ImportEntityTypes; the login code checks it so entity types are imported once per
		/// manager.
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// LoadCurrentUser replaces this only after the new user has fully loaded, so CurrentUser
		/// returns either the previous user or the complete new one.
		/// </summary>
		private ICurrentUser _currentUser;
		private VocabulariesLists _vocabularies;
		private ISpecialLists _specialLists;
		private IObjectTypeCollection _objectTypes;
		private CalendarHelper _calendar;
		private IInstructionCache _instructionCache;
		private IBackgroundLoader _backgroundLoader;

		public ObjectManager(IClientRepositoryManager repositoryManager, ISynchronizationContext syncContext)
		{
			_repository = repositoryManager;
		}

		/// <summary>
		/// Менеджер объектов текущего контекста.
		/// </summary>
		public static IObjectManagerEx Instance
		{
			// Read on every call from the current session context, so each context has its own
			// manager.
			get { return CommonUtils.Cast<IObjectManagerEx>(SessionContext.CurrentContext.ObjectManager); }
		}

		#region IObjectManager

		public ICurrentUser CurrentUser
		{
			get { lock (_sync) return _currentUser; }
		}

		public IVocabularyList Vocabularies
		{
			get { lock (_sync) return _vocabularies ?? (_vocabularies = new VocabulariesLists()); }
		}

		public IObjectTypeCollection ObjectTypes
		{
			// Reads Vocabularies while holding the same lock, which the re-entrant lock allows.
			get { lock (_sync) return _objectTypes ?? (_objectTypes = new ObjectTypeCollection(Vocabularies)); }
		}

		public ISpecialLists SpecialLists
		{
			get { lock (_sync) return _specialLists ?? (_specialLists = new SpecialLists()); }
		}

		#endregion

		#region IRuntimeObjectManager

		public bool Initialized
		{
			get { return _initialized; }
		}

		public void ImportEntityTypes()
		{
			// Registers the entity-to-factory mappings from this assembly; CreateObject looks up
			// its factories there.
			BusinessObjectMapping.ImportEntityTypes(typeof(ObjectManager).Assembly);
			_initialized = true;
		}

		public CalendarHelper Calendar
		{
			get { lock (_sync) return _calendar ?? (_calendar = BusinessObjects.Calendar.InitializeCalendarHelper(Vocabularies)); }
		}

		public IInstructionCache InstructionCache
		{
			get
			{
				lock (_sync)
					return _instructionCache ?? (_instructionCache =
						new Instructions.InstructionCache(1000, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(10)));
			}
		}

		public IDictionary<long, ReplacementData> Replacers
		{
			get { return _replacers; }
		}

		public IBatchResult BatchLoad(Batch batch)
		{
			lock (_sync)
			{
				// Only creating the loader is done under the lock; StartBatch runs after the lock
				// is released, so other manager calls are not held up while the batch starts.
				if (_backgroundLoader == null)
					_backgroundLoader = new BackgroundLoader(CommonUtils.Cast<IBusinessLayerContext>(SessionContext.CurrentContext));
			}
			return _backgroundLoader.StartBatch(batch);
		}

		#endregion

		#region IBusinessObjectFactory

		public IBusinessObject GetBusinessObject(DataRow objectData, string objectType)
		{
			return GetBusinessObject(objectData, objectType, false);
		}

		/// <summary>
		/// Возвращает зарегистрированный объект с ключом строки или создает и регистрирует новый.
		/// Свежие данные (isLatestData) вливаются в уже существующий объект.
		/// </summary>
		public IBusinessObject GetBusinessObject(DataRow objectData, string objectType, bool isLatestData)
		{
			if (objectData == null)
				return null;
			// The lookup uses the model key taken from the row. A found object is returned
			// unchanged unless isLatestData is set, so an older row does not overwrite what is
			// cached.
			IBusinessObject obj = FindBusinessObject(objectData, objectType);
			if (obj != null)
			{
				if (isLatestData)
				{
					var runtime = obj as IRuntimeBusinessObject;
					if (runtime != null)
						runtime.ParseData(objectData, ParseDataOptions.Merge);
				}
				return obj;
			}
			// CreateObject gives null when the entity has no factory; nothing is registered and
			// the caller gets null.
			obj = CreateObject(objectData, objectType);
			if (obj != null)
				RegisterObject(obj);
			return obj;
		}

		public IBusinessObject GetBusinessObject(CompoundKey objectID, string objectType)
		{
			IBusinessObject obj = FindBusinessObject(objectID, objectType);
			if (obj != null)
				return obj;
			// Builds a row from the entity and the key, then goes through the row overload, so the
			// new object is registered under that same key.
			return GetBusinessObject(BusinessObject.BuildDataRow(GetEntity(objectType), objectID), objectType);
		}

		public IBusinessObject FindBusinessObject(DataRow objectData, string objectType)
		{
			if (objectData == null)
				return null;
			// GetEntity throws for an unknown entity name, so this overload throws instead of
			// returning null in that case.
			return FindBusinessObject(GetKey(objectData, GetEntity(objectType)), objectType);
		}

		public IBusinessObject FindBusinessObject(CompoundKey objectID, string objectType)
		{
			lock (_sync)
			{
				Dictionary<CompoundKey, IBusinessObject> byKey;
				IBusinessObject obj;
				// A null key or an entity name with no registered objects gives null. The outer
				// lookup ignores case, so "document" and "DOCUMENT" reach the same inner map.
				if (objectID != null && _objects.TryGetValue(objectType, out byKey) && byKey.TryGetValue(objectID, out obj))
					return obj;
				return null;
			}
		}

		public void RegisterObject(IBusinessObject obj)
		{
			Register(obj, ((IMultiKeyObject)obj).ModelKey);
		}

		public void UnregisterObject(IBusinessObject obj)
		{
			Unregister(obj, ((IMultiKeyObject)obj).ModelKey);
		}

		public void ReregisterObject(IBusinessObject obj, CompoundKey oldId)
		{
			lock (_sync)
			{
				// Both steps run under one lock, so no lookup can see the object missing between
				// removal under the old key and registration under the new one.
				Unregister(obj, oldId);
				RegisterObject(obj);
			}
		}

		public IProject<IInstruction> CreateInstructionProject(IBusinessObject instructionType)
		{
			// Проекты поручений создаются самим поручением (Redirect, Repeat), не менеджером.
			throw new NotSupportedException("Проект поручения создается через поручение");
		}

		public IProject<INotification> CreateNotificationProject(IBusinessObject notificationType)
		{
			throw new NotSupportedException("Проект уведомления создается через поручение");
		}

		/// <summary>
		/// Создает незарегистрированную копию объекта с тем же ключом (данные загружаются заново).
		/// </summary>
		public IBusinessObject GetStandaloneObject(IBusinessObject prototype)
		{
			string objectType = prototype.ObjectType;
			// The copy is not registered, so later GetBusinessObject calls still return the
			// instance already in the map.
			return CreateObject(BusinessObject.BuildDataRow(GetEntity(objectType), ((IMultiKeyObject)prototype).ModelKey), objectType);
		}

		public bool ReplaceObject(IBusinessObject old, IBusinessObject current)
		{
			lock (_sync)
			{
				// The swap happens only if old is the very instance registered under its key;
				// otherwise the map is left unchanged and the result is false.
				if (FindBusinessObject(((IMultiKeyObject)old).ModelKey, old.ObjectType) != old)
					return false;
				UnregisterObject(old);
				RegisterObject(current);
				return true;
			}
		}

		#endregion

		public void Dispose()
		{
			lock (_sync)
			{
				// Only the registrations are dropped; the objects themselves are not disposed
				// here.
				_objects.Clear();
				if (_backgroundLoader != null)
					_backgroundLoader.Dispose();
				_backgroundLoader = null;
			}
		}

		private IBusinessObject CreateObject(DataRow objectData, string objectType)
		{
			IBusinessObjectBuilder factory = BusinessObjectMapping.GetFactoryForEntity(objectType, this);
			if (factory == null)
			{
				log.WarnFormat("CreateObject. Нет фабрики для сущности {0}", objectType);
				return null;
			}
			return factory.Create(objectData);
		}

		private IEntity GetEntity(string objectType)
		{
			IEntity entity = _repository.GetEntity(objectType);
			if (entity == null)
				throw new BusinessLayerException(log, "Сущность {0} не найдена", objectType);
			return entity;
		}

		/// <summary>
		/// Ключ модели по строке данных; у сущности без ключей модели ключом служит ID.
		/// </summary>
		private static CompoundKey GetKey(DataRow row, IEntity entity)
		{
			// Example: an entity with no model keys and a row with ID 42 gives the key (42); an
			// entity with model keys A and B gives (row[A], row[B]) in the order the keys are
			// declared.
			if (entity.ModelKeys.Count == 0)
				return new CompoundKey(row["ID"]);
			var values = new object[entity.ModelKeys.Count];
			for (int i = 0; i < values.Length; i++)
				values[i] = row[entity.ModelKeys[i].Name];
			return new CompoundKey(values);
		}

		private void Register(IBusinessObject obj, CompoundKey key)
		{
			lock (_sync)
			{
				Dictionary<CompoundKey, IBusinessObject> byKey;
				if (!_objects.TryGetValue(obj.ObjectType, out byKey))
					_objects[obj.ObjectType] = byKey = new Dictionary<CompoundKey, IBusinessObject>();
				// Any object already registered under the same key is replaced.
				byKey[key] = obj;
			}
		}

		private void Unregister(IBusinessObject obj, CompoundKey key)
		{
			lock (_sync)
			{
				Dictionary<CompoundKey, IBusinessObject> byKey;
				IBusinessObject registered;
				// An entry is removed only if it holds this exact instance, so unregistering an
				// outdated copy leaves a newer registration in place.
				if (_objects.TryGetValue(obj.ObjectType, out byKey) && byKey.TryGetValue(key, out registered) && registered == obj)
					byKey.Remove(key);
			}
		}
	}
}
