/*
 * Keeps business objects under BusinessObjectKey through weak references, so an entry whose object
 * has been garbage-collected reads as absent. A second map groups the same weak references by
 * CompoundKey for GetByID lookups. Add, the indexer setter and the explicit pair Add put one weak
 * reference into both maps through AddToList. Remove, the pair Remove, Clear and the setter take
 * entries out of both maps and dispose the removed objects when they are IDisposable. Count and
 * Keys report raw entries, including collected ones, while Values, enumeration and TryGetValue
 * skip them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using WeakReference = TalbeVia.CommonTypes.Utils.WeakReference<TalbeVia.BusinessObjects.Interfaces.IRuntimeBusinessObject>;

namespace TalbeVia.BusinessObjects.Utils
{
    public class WeakBusinessObjectCollection : IDictionary<BusinessObjectKey, IRuntimeBusinessObject>
    {
        #region Fields
        /// <summary>
        /// kulcs - [weak] business object 
        /// </summary>
        readonly IDictionary<BusinessObjectKey, WeakReference> _back = new Dictionary<BusinessObjectKey, WeakReference>();

        /// <summary>
        /// kulcs - lista a look-up tablahoz. (pl tetelhez tartoznak szabalyok, amik lekerhetok az id-javal)
        /// </summary>
        readonly IDictionary<CompoundKey, IList<WeakReference>> _listByID = new Dictionary<CompoundKey, IList<WeakReference>>();

        #endregion

        #region Logging

        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region IDictionary<BusinessObjectKey,IBusinessObject> Members

        /// <summary>
        /// A duplicate key makes Dictionary.Add throw before AddToList runs, so the lookup map is
        /// left unchanged.
        /// </summary>
        public void Add(BusinessObjectKey key, IRuntimeBusinessObject value)
        {
            var weakRef = new WeakReference(value);

            _back.Add(key, weakRef);

            this.AddToList(key.Key, weakRef);
        }

        public bool ContainsKey(BusinessObjectKey key)
        {
            WeakReference v;

            if (!_back.TryGetValue(key, out v))
            {
                return false;
            }

            // A collected object reports false here even though its key still counts in Keys and
            // Count.
            return v.IsAlive;
        }

        public ICollection<BusinessObjectKey> Keys
        {
            get { return _back.Keys; }
        }

        public virtual bool Remove(BusinessObjectKey key)
        {
            // Drops from the key.Key list the first live object whose ObjectType equals
            // key.ObjectType. This runs before the entry leaves _back.
            this.RemoveFromList(key.Key, key.ObjectType);

            WeakReference value;
            if (_back.TryGetValue(key, out value))
            {
                // A collected target is null, and TryToDispose ignores null because null is not
                // IDisposable.
                TryToDispose(value.Target);
            }

            return _back.Remove(key);
        }

        public bool TryGetValue(BusinessObjectKey key, out IRuntimeBusinessObject value)
        {
            WeakReference weak;
            if (!_back.TryGetValue(key, out weak))
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(
                        "TryGetValue. key={0} not found.",
                        key);
                }

                value = null;
                return false;
            }

            // Target is null once collected, so a present key can still yield false.
            value = (IRuntimeBusinessObject)weak.Target;

            if (log.IsDebugEnabled)
            {
                log.DebugFormat(
                    "TryGetValue. key={0} found. value is {1}",
                    key,
                    value == null
                        ? "null"
                        : "not null");
            }

            return value != null;
        }

        public ICollection<IRuntimeBusinessObject> Values
        {
            get
            {
                // Builds a snapshot list holding strong references, leaving out collected targets.
                return _back.Values.Select(w => w.Target).Where(w => w != null).ToList();
            }
        }

        public virtual IRuntimeBusinessObject this[BusinessObjectKey key]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown key, but returns null for a collected
                // target.
                var objRef = _back[key];

                return objRef.Target;
            }
            set
            {
                IRuntimeBusinessObject old;

                // old stays null when the key is absent or its object was collected.
                this.TryGetValue(key, out old);

                var valueRef = new WeakReference(value);

                // The entry is replaced before the same-object check. Reassigning the same object
                // therefore stores a new WeakReference in _back, while the list keeps the earlier
                // one.
                _back[key] = valueRef;

                if (Object.ReferenceEquals(value, old))
                {
                    // nem csinalunk semmit, mert ugyan azt ebben az esetben nem kell eltavolitani es visszatenni mert ugyan az
                    return;
                }

                if (old != null)
                {
                    // Removal uses old's own ModelKey and ObjectType, which needs old to implement
                    // IMultiKeyObject and IBusinessObject for the casts.
                    this.RemoveFromList(((IMultiKeyObject)old).ModelKey, ((IBusinessObject)old).ObjectType);
                    this.TryToDispose(old);
                }

                if (value != null)
                {
                    // A null value is stored in _back as a weak reference to null, but no list
                    // entry is added.
                    this.AddToList(key.Key, valueRef);
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<BusinessObjectKey,IBusinessObject>> Members

        void ICollection<KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject>>.Add(KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject> item)
        {
            var weakRef = new WeakReference(item.Value);

            ((ICollection<KeyValuePair<BusinessObjectKey, WeakReference>>)_back).Add(new KeyValuePair<BusinessObjectKey, WeakReference>(item.Key, weakRef));

            this.AddToList(item.Key.Key, weakRef);
        }

        public virtual void Clear()
        {
            // Live targets are gathered first, as strong references, so they can still be disposed
            // after both maps are emptied.
            var objectList = new List<IRuntimeBusinessObject>(_back.Count);

            objectList.AddRange(_back.Values.Select(v => v.Target).Where(v => v != null));

            _back.Clear();
            _listByID.Clear();

            foreach (var value in objectList)
            {
                TryToDispose(value);
            }
        }

        bool ICollection<KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject>>.Contains(KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject> item)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public void CopyTo(KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject>[] array, int arrayIndex)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public int Count
        {
            // Includes entries whose objects were already collected.
            get { return _back.Count; }
        }

        bool ICollection<KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject>>.IsReadOnly
        {
            get { return _back.IsReadOnly; }
        }

        bool ICollection<KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject>>.Remove(KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject> item)
        {
            // The lookup entry is found through the passed item.Value. The value stored under
            // item.Key is never compared with it.
            if (item.Value != null)
            {
                var bo = item.Value;

                RemoveFromList(((IMultiKeyObject)bo).ModelKey, ((IBusinessObject)bo).ObjectType);
            }

            if (_back.Remove(item.Key))
            {
                // The passed value is disposed, not the stored target.
                TryToDispose(item.Value);

                return true;
            }

            return false;
        }

        #endregion

        #region IEnumerable<KeyValuePair<BusinessObjectKey,IBusinessObject>> Members

        public IEnumerator<KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject>> GetEnumerator()
        {
            foreach (var kv in _back)
            {
                // Reading Target once into a local keeps the object alive while it is yielded.
                var strongRef = kv.Value.Target;
                if (strongRef != null)
                {
                    yield return new KeyValuePair<BusinessObjectKey, IRuntimeBusinessObject>(kv.Key, strongRef);
                }
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public IList<IRuntimeBusinessObject> GetByID(CompoundKey id)
        {
            IList<WeakReference> listByID;

            _listByID.TryGetValue(id, out listByID);

            // Returns null both for an unknown id and when every target is dead, never an empty
            // list. For example, a list of three references with two collected returns a
            // one-element array.
            if (listByID == null)
            {
                return null;
            }

            var lst = listByID.Select(i => i.Target).Where(w => w != null).ToList();
            if (lst.Count != 0)
            {
                return lst.ToArray();
            }

            return null;
        }

        private void TryToDispose(object value)
        {
            // Null and non-disposable values are skipped.
            if (value is IDisposable)
            {
                ((IDisposable)value).Dispose();
            }
        }

        private void RemoveFromList(CompoundKey id, string objectType)
        {
            if (_listByID.ContainsKey(id))
            {
                var list = _listByID[id];

                // Only live targets can match, so dead references in the list are never removed
                // here.
                var weakReference = list.FirstOrDefault(
                    x =>
                    {
                        var bo = x.Target;
                        return bo != null && ((IBusinessObject)bo).ObjectType == objectType;
                    });

                if (weakReference != null)
                {
                    list.Remove(weakReference);
                }
            }
        }

        private void AddToList(CompoundKey key, WeakReference weakRef)
        {
            // Creates the list on first use of a key.
            if (!_listByID.ContainsKey(key))
            {
                _listByID.Add(key, new List<WeakReference>());
            }

            var list = _listByID[key];

            var value = weakRef.Target;
            // Targets are compared by reference, so adding the same object twice under one key
            // keeps one entry. A null target is not added when the list already holds a dead
            // reference.
            if (list.All(a => a.Target != value))
            {
                list.Add(weakRef);
            }
        }
    }
}
