/*
 * Caches values per item type on top of an Enterprise Library cache reached through a wrapper, and
 * fronts a list cache that can be replaced. Each item type gets a Registration in a fixed 256-slot
 * array. The slot number starts every cache key, so keys of different types cannot collide.
 * GetItem reads the cache and, on a miss, calls the creator installed by RegisterCacheService and
 * stores the result; types with no creator get a bare registration on first use and are filled
 * only through SetItem. Registrations bound to an entity derived from "OBJECT" also index stored
 * keys by a numeric id, so InvalidateObject can drop every value tied to that object and make
 * dependent lists reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.DataLayer.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.Server.DataLayer.Caching
{
    public sealed class CacheManager: ICacheManager
    {
        private static readonly ILog log  = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Size of the registration array; the slot number is written as at least three hex digits
        /// in keys, so 256 slots give 000 to 0FF.
        /// </summary>
        private const int MAX_TYPES = 256;

        /// <summary>
        /// Sliding lifetimes read from app settings with defaults; every stored item also gets the
        /// matching absolute cap below and leaves the cache at whichever comes first.
        /// </summary>
        private static readonly TimeSpan shortTime = AppSettingsHelper.GetAppSettingsTimeSpan("ShortCacheTime", TimeSpan.FromMinutes(15));
        private static readonly TimeSpan longTime = AppSettingsHelper.GetAppSettingsTimeSpan("LongCacheTime", TimeSpan.FromHours(4));

        private static readonly TimeSpan shortAbsTime = AppSettingsHelper.GetAppSettingsTimeSpan("ShortCacheMaxTime", TimeSpan.FromMinutes(30));
        private static readonly TimeSpan longAbsTime = AppSettingsHelper.GetAppSettingsTimeSpan("LongCacheMaxTime", TimeSpan.FromHours(12));

        /// <summary>
        /// Indexed by RegNumber; slots 0..currentRegistration are claimed in order and read without
        /// a lock by SearchRegistration.
        /// </summary>
        private readonly Registration[] registrations = new Registration[MAX_TYPES];
        /// <summary>
        /// Index of the last claimed slot, -1 while empty; volatile so lock-free scans see
        /// increments made under the lock.
        /// </summary>
        private  volatile int currentRegistration = -1;
        
        /// <summary>
        /// Owned by this instance and disposed in Dispose.
        /// </summary>
        private readonly ICacheManager2 cache= new CacheManagerWrapper();
        private IServerRepositoryManager _repositoryManager;
        /// <summary>
        /// Stays null until SetListDataProvider runs, so every use checks for null first.
        /// </summary>
        private IListDataCache _listCache;
        private IPerformanceMonitor _montior;

        public CacheManager(IServerRepositoryManager repositoryManager, IPerformanceMonitor montior)
        {
            _repositoryManager = repositoryManager;
            _montior = montior;
            log.InfoFormat("Времена скользящего кэширования: короткое: {0}, длинное: {1}", shortTime, longTime);
        }

        internal IListDataCache ListCache { get { return _listCache; } }

        /// <summary>
        /// Returns true with item set on a hit (a cached null included) or when the creator
        /// succeeds; returns false when the type has no creator or the creator reports failure, and
        /// in that case nothing is stored, so the next call tries again.
        /// </summary>
        public bool GetItem<T, Tk>(Tk key, out T item) where T : class
        {
            Registration reg = GetRegistration<Tk>(typeof (T));
            string cacheKey = BuildCacheKey(reg, key);
            object value = cache.GetData(cacheKey);
            // NullValue marks a stored null: it is a hit that yields null, unlike a missing entry,
            // which comes back from the cache as plain null.
            if (value is NullValue)
            {
                item = null;
                _montior.CacheUse(true);
                return true;
            }
            if (value != null)
            {
                item = CommonUtils.Cast<T>(value);
                _montior.CacheUse(true);
                return true;
            }
            KeyValuePair<T,bool> pair;
            // A creator registered with the same key type is called directly; one registered with
            // another key type is reached through CreateItem, which converts the key first.
            Registration<T, Tk> genReg = reg as Registration<T, Tk>;
            if (genReg == null)
            {
                Registration<T> simpleReg = reg as Registration<T>;
                // A bare SimpleRegistration is not a Registration<T>, so a miss on such a type is
                // reported as not found.
                if (simpleReg == null)
                {
                    log.DebugFormat("Элемент типа {0} с ключем {1} не найден в кэше и тип не является сервисом", typeof(T).FullName, key);
                    item = null;
                    return false;
                }
                else
                {
                    pair = simpleReg.CreateItem(key);
                }
            }
            else
            {
                pair = genReg.Creator(key);
            }

            // A false Value in the pair means the creator could not produce the item.
            if (!pair.Value)
            {
                item = null;
                return false;
            }
            _montior.CacheUse(false);
            // A null created item is still stored, as NullValue, so later calls hit instead of
            // calling the creator again.
            StoreValue(reg, key, cacheKey, pair.Key);
            item = pair.Key;
            return true;
        }

        /// <summary>
        /// Same lookup as GetItem but never creates; a miss is counted as a cache miss and returns
        /// false.
        /// </summary>
        public bool FindCachedItem<T, Tk>(Tk key, out T item) where T : class
        {
            Registration registration = GetRegistration<Tk>(typeof(T));
            string cacheKey = BuildCacheKey(registration, key);
            object value = cache.GetData(cacheKey);
            if (value is NullValue)
            {
                item = null;
                _montior.CacheUse(true);
                return true;
            }
            if (value != null)
            {
                item = CommonUtils.Cast<T>(value);
                _montior.CacheUse(true);
                return true;
            }
            item = null;
            _montior.CacheUse(false);
            return false;
        }

        /// <summary>
        /// Stores with the expiration of the type's registration; the type gets a bare registration
        /// first if it has none yet.
        /// </summary>
        public void SetItem<T, Tk>(Tk key, bool longLiving, T value) where T : class
        {
            Registration reg = GetRegistration<Tk>(typeof(T));
            string cacheKey = BuildCacheKey(reg, key);
            StoreValue(reg, key, cacheKey, value);
        }

        public void RemoveItem<T, Tk>(Tk key) where T : class
        {
            Registration reg = GetRegistration<Tk>(typeof(T));
            long id = 0;
            // Only object-bound registrations pass an id, so the wrapper also drops the key from
            // that object's index; otherwise id 0 leaves the index untouched.
            if (reg.IsObject)
            {
                id = TryGetLong(key);
            }

            string cacheKey = BuildCacheKey(reg, key);
            cache.Remove(id, cacheKey);
        }

        /// <summary>
        /// Installs or replaces the creator for T. A type already registered, even by a bare
        /// first-use registration, keeps its slot number, so keys already stored for it stay valid
        /// under the new creator.
        /// </summary>
        public void RegisterCacheService<T, Tk>(Func<Tk, KeyValuePair<T, bool>> creator, bool longLiving, string boundEntityName) where T : class
        {
            log.InfoFormat("Создается регистрация сервиса для типа {0}", typeof(T).FullName);
            if (creator == null)
            {
                throw new CacheException(log, "Функция создания должна быть передана при регистрации сервиса для {0}", typeof(T).FullName);
            }
            var newItemObject = DetectObject (boundEntityName);
            Registration<T,Tk> newreg = new Registration<T, Tk>
                {
                    Creator = creator,
                    IsObject =newItemObject,
                    ItemType = typeof(T),
                    LongLiving = longLiving,
                };
            Registration reg = SearchRegistration(typeof(T));
            if (reg != null)
            {
                log.WarnFormat("Заменяется регистрация для типа {0}", typeof(T).FullName);
                newreg.RegNumber = reg.RegNumber;
                registrations[reg.RegNumber] = newreg;
                return;
            }
            // The search repeats inside the lock because another thread may have claimed a slot
            // for T between the first search and taking the lock.
            lock (registrations)
            {
                reg = SearchRegistration(typeof(T));
                if (reg != null)
                {
                    log.WarnFormat("Заменяется регистрация для типа {0}", typeof(T).FullName);
                    newreg.RegNumber = reg.RegNumber;
                    registrations[reg.RegNumber] = newreg;
                    return;
                }
                int regnumber = GetNextNumber();
                newreg.RegNumber = regnumber;
                registrations[regnumber] = newreg;
            }
        }

        /// <summary>
        /// The wrapper removes every key stored under this id (it ignores ids of zero or below),
        /// then the list cache asks lists depending on the id to reload.
        /// </summary>
        public void InvalidateObject(long id)
        {
            log.DebugFormat("InvalidateObject. Убираются данные по объекту id={0}", id);
            cache.Invalidate(id);
            if (ListCache != null)
                ListCache.Invalidate(id);
        }

        public bool IsRegistered<T>()
        {
            return (SearchRegistration(typeof(T)) != null);
        }

        /// <summary>
        /// Returns null while no list data provider has been set.
        /// </summary>
        public object GetListData(CachedListId list, ListResultType resultType)
        {
            if (ListCache == null)
                return null;
            return ListCache.GetListData(list, resultType);
        }

        /// <summary>
        /// Each call builds a new, empty list cache; Interlocked.Exchange swaps it in atomically
        /// and the replaced cache is disposed.
        /// </summary>
        public void SetListDataProvider(ICachedListDataProvider provider)
        {
            IListDataCache old = Interlocked.Exchange(ref _listCache, new ListCache(provider, _montior));
            if (old != null)
            {
                old.Dispose();
            }
        }

        private static string BuildCacheKey(Registration reg, object key)
        {
            return FormatKey(key, reg.RegNumber, reg.KeyType);
        }

        /// <summary>
        /// The slot number as uppercase hex padded to three digits, followed by the key converted
        /// to the registration's key type; slot 10 with an int key converting to 42 gives "00A42".
        /// </summary>
        private static string FormatKey(object key, int regNumber, Type keyType)
        {
            return string.Format("{0:X3}{1}", regNumber, CommonUtils.ConvertTo(key, keyType));
        }

        /// <summary>
        /// Per-type record; RegNumber is its slot in the array and its prefix in every cache key.
        /// </summary>
        private abstract class Registration
        {
            public int RegNumber { set; get; }
            public Type ItemType { get; set; }
            public bool IsObject { get; set; }
            public bool LongLiving { get; set; }

            public abstract Type KeyType { get; }
        }

        /// <summary>
        /// Made on first use of a type with no service; it carries only the key type of that first
        /// call and has no creator.
        /// </summary>
        private class SimpleRegistration<Tk>: Registration
        {
            public override Type KeyType { get { return typeof(Tk); } }
        }

        /// <summary>
        /// Lets GetItem create an item from an untyped key when the call's key type differs from
        /// the one registered.
        /// </summary>
        private abstract class Registration<T>: Registration
        {
            public abstract KeyValuePair<T, bool> CreateItem(object key);

            protected Registration()
            {
                ItemType = typeof(T);
            }
        }

        private class Registration<T, Tk>: Registration<T>
        {
            public Func<Tk, KeyValuePair<T, bool>> Creator;

            public override Type KeyType { get { return typeof(Tk); } }

            public override KeyValuePair<T, bool> CreateItem(object key)
            {
                var cast = CommonUtils.ConvertTo<Tk>(key);
                return Creator(cast);
            }
        }

        /// <summary>
        /// A new pair of expiration objects is built for every stored item, since a sliding
        /// expiration tracks the last use of its own item.
        /// </summary>
        private static Microsoft.Practices.EnterpriseLibrary.Caching.ICacheItemExpiration[] GetShortExpiration()
        {
            return new Microsoft.Practices.EnterpriseLibrary.Caching.ICacheItemExpiration[]
                {
                    new Microsoft.Practices.EnterpriseLibrary.Caching.Expirations.SlidingTime (shortTime),
                    new Microsoft.Practices.EnterpriseLibrary.Caching.Expirations.AbsoluteTime(shortAbsTime)
                };
        }

        private static Microsoft.Practices.EnterpriseLibrary.Caching.ICacheItemExpiration[] GetLongExpiration()
        {
            return new Microsoft.Practices.EnterpriseLibrary.Caching.ICacheItemExpiration[]
                {
                    new Microsoft.Practices.EnterpriseLibrary.Caching.Expirations.SlidingTime (longTime),
                    new Microsoft.Practices.EnterpriseLibrary.Caching.Expirations.AbsoluteTime(longAbsTime)
                };
        }

        /// <summary>
        /// Double-checked: a lock-free search first, then a second search under the lock before a
        /// new slot is claimed. Registrations are matched by item type alone, whatever Tk is.
        /// </summary>
        private Registration GetRegistration<Tk>(Type type)
        {
            Registration reg = SearchRegistration(type);
            if (reg != null)
            {
                return reg;
            }
            lock (registrations)
            {
                log.DebugFormat("Вошли в создание регистрации для типа {0}", type.FullName);
                reg = SearchRegistration(type);
                if (reg != null)
                {
                    log.DebugFormat("А тип {0} уже успели зарегистрировать", type.FullName);
                    return reg;
                }
                log.InfoFormat("Создаем простую регистрацию для типа {0}", type.FullName);
                int regnumber = GetNextNumber();
                log.DebugFormat("Для типа {0} получен номер {1}", type.FullName, regnumber);
                SimpleRegistration<Tk> simpleReg = new SimpleRegistration<Tk> { IsObject = false, ItemType = type, RegNumber = regnumber, LongLiving = false };
                registrations[regnumber] = simpleReg;
                return simpleReg;
            }
        }

        /// <summary>
        /// Linear scan of claimed slots. Math.Min bounds it because GetNextNumber can push the
        /// counter past 255 briefly before undoing it, and the null check covers a slot claimed but
        /// not yet filled.
        /// </summary>
        private Registration SearchRegistration(Type type)
        {
            int last = Math.Min (currentRegistration,MAX_TYPES-1);
            for (int i = 0; i <= last; ++i)
            {
                Registration reg = registrations[i];
                if (reg != null && reg.ItemType == type)
                {
                    return reg;
                }
            }
            return null;
        }

        /// <summary>
        /// Called only under the registrations lock. On overflow the increment is undone, so the
        /// counter stays at 255 and later calls fail the same way.
        /// </summary>
        private int GetNextNumber()
        {
            int newNumber = Interlocked.Increment(ref currentRegistration);
            if (newNumber >= MAX_TYPES)
            {
                Interlocked.Decrement(ref currentRegistration);
                throw new CacheException(log, "Превышено число типов кэшируемых элементов {0}", MAX_TYPES);
            }
            return newNumber;
        }
        

        /// <summary>
        /// The id is taken only for object-bound registrations; id 0 keeps the key out of the
        /// wrapper's object index.
        /// </summary>
        private void StoreValue(Registration reg, object orgKey, string cacheKey, object value)
        {
            long id = 0;
            if (reg.IsObject)
            {
                id = TryGetLong(orgKey);
            }
            
            object storedValue = value ?? NullValue.Single;
            
            cache.Add(id, cacheKey, storedValue, Microsoft.Practices.EnterpriseLibrary.Caching.CacheItemPriority.Normal, null,reg.LongLiving ? GetLongExpiration() : GetShortExpiration() );
        }

        /// <summary>
        /// Maps a key to an object id: long and int as they are, Long2 by its First part, decimal
        /// by a truncating cast (which throws when out of long range), Guid through GuidHelper;
        /// null and all other types give 0.
        /// </summary>
        internal static long TryGetLong(object value)
        {
            if (value == null)
            {
                return 0;
            }
            if (value is long)
            {
                return (long) value;
            }
            if (value is int)
            {
                return (int) value;
            }
            if (value is Long2)
            {
                return ((Long2) value).First;
            }

            if (value is decimal)
            {
                return (long)(decimal) value;
            }

            if (value is Guid)
            {
                return GuidHelper.ConvertToLong((Guid) value);
            }
            return 0;
        }

        /// <summary>
        /// True only when a name is given, the entity exists in the current repository and it
        /// derives from "OBJECT"; an unknown entity is logged and treated as not bound to objects.
        /// </summary>
        private bool DetectObject(string boundEntityName)
        {
            bool res = false;
            if (!string.IsNullOrEmpty(boundEntityName))
            {
                _repositoryManager.EnsureServerVersion();
                var entity = _repositoryManager.CurrentRepository.GetEntity(boundEntityName);
                if (entity == null)
                {
                    log.WarnFormat("Не найдена сущность {0}", boundEntityName);
                }
                else
                {
                    res = entity.IsSuccessorOf("OBJECT");
                }
            }
            return res;
        }

        [Serializable]
        private class NullValue
        {
            /// <summary>
            /// One shared instance; readers test for it by type.
            /// </summary>
            public static readonly NullValue Single = new NullValue();
        }

        /// <summary>
        /// Disposes the wrapper, which flushes the underlying cache, and then the list cache if one
        /// was set.
        /// </summary>
        public void Dispose()
        {
            cache.Dispose();
            if (ListCache != null)
            {
                ListCache.Dispose();
            }
        }
	}
}
