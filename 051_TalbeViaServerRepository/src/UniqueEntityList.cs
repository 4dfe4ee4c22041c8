/*
 * Keeps server entities in insertion order while also indexing them by name, so that no two
 * entities share a name when names are compared in the current culture, ignoring case. Every list
 * member is implemented explicitly and passes straight to a nested keyed collection. Only Add
 * quietly skips a duplicate name. Insert and the indexer setter leave duplicates to the keyed
 * collection, which rejects them by throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Linq;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Repository
{
    [Serializable()]
    internal class UniqueEntityList : IList<IServerEntity>
    {
        [Serializable()]
        private class List : KeyedCollection<string, IServerEntity>
        {
            /// <summary>
            /// Under this comparer, "Order" and "ORDER" are the same key, so only one of them can
            /// be stored.
            /// </summary>
            public List() : base(StringComparer.CurrentCultureIgnoreCase) { }

            protected override string GetKeyForItem(IServerEntity item)
            {
                // The key is read when the item goes into the collection, and a null item fails
                // here on the Name access.
                return item.Name;
            }
        }
        readonly List list = new List();

        /// <summary>
        /// This interface view is needed because Collection&lt;T&gt; implements IsReadOnly only
        /// explicitly, so it can't be reached through the concrete type.
        /// </summary>
        private ICollection<IServerEntity> coll
        {
            get { return list; }
        }
        #region IList<IServerEntity> Members

        int IList<IServerEntity>.IndexOf(IServerEntity item)
        {
            return list.IndexOf(item);
        }

        /// <summary>
        /// An entity whose name is already present throws here, unlike with Add, because the keyed
        /// collection rejects duplicate keys.
        /// </summary>
        void IList<IServerEntity>.Insert(int index, IServerEntity item)
        {
            list.Insert(index, item);
        }

        void IList<IServerEntity>.RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        IServerEntity IList<IServerEntity>.this[int index]
        {
            get { return list[index]; }
            set { list[index] = value; }
        }

        #endregion

        #region ICollection<IServerEntity> Members

        void ICollection<IServerEntity>.Add(IServerEntity item)
        {
            // An entity whose name is already present is skipped instead of throwing.
            if (!list.Contains(item.Name)) list.Add(item);
        }

        void ICollection<IServerEntity>.Clear()
        {
            list.Clear();
        }

        bool ICollection<IServerEntity>.Contains(IServerEntity item)
        {
            return list.Contains(item);
        }

        void ICollection<IServerEntity>.CopyTo(IServerEntity[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        int ICollection<IServerEntity>.Count
        {
            get { return list.Count; }
        }

        bool ICollection<IServerEntity>.IsReadOnly
        {
            get { return coll.IsReadOnly; }
        }

        bool ICollection<IServerEntity>.Remove(IServerEntity item)
        {
            return list.Remove(item);
        }

        #endregion

        #region IEnumerable<IServerEntity> Members

        IEnumerator<IServerEntity> IEnumerable<IServerEntity>.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return coll.GetEnumerator();
        }

        #endregion
    }
}
