/*
 * Gives an IList of Ti a read-only IList view typed by its base type Tc, sharing the wrapped list
 * rather than copying it. Enumeration, counting, lookups and indexing go to that list and upcast
 * elements on the way out. Every mutating member, including Clear and the indexer setter, throws
 * NotSupportedException, and IsReadOnly is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    /// <summary>
    /// Список только для чтения.Преобразует список типа Ti в Tc 
    /// </summary>
    /// <typeparam name="Tc">Тип коллекции</typeparam>
    /// <typeparam name="Ti">Тип исходных элементов</typeparam>
    public sealed class ReadOnlyListCast<Tc, Ti> : IList<Tc> where Ti : Tc
    {
        private IList<Ti> _items;

        public ReadOnlyListCast(IList<Ti> items)
        {
            _items = items;
        }

        #region IEnumerable<Tc> Members

        public IEnumerator<Tc> GetEnumerator()
        {
            return Source.Cast<Tc>().GetEnumerator();
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection<T> Members

        public void Add(Tc item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(Tc item)
        {
            // Null, or any item that is not a Ti, yields false without searching.
            return item is Ti && Source.Contains((Ti)item);
        }

        public void CopyTo(Tc[] array, int arrayIndex)
        {
            // Copies Count elements in list order beginning at arrayIndex, so element 0 of the
            // list lands at arrayIndex.
            foreach (var item in Source)
            {
                array[arrayIndex++] = item;
            }
        }

        public bool Remove(Tc item)
        {
            throw new NotSupportedException();
        }

        public int Count
        {
            get { return Source.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Typed as ICollection even though it returns the IList that was passed to the
        /// constructor.
        /// </summary>
        public ICollection<Ti> Source
        {
            get { return _items; }
        }

        #region IList<T> Members

        public int IndexOf(Tc item)
        {
            // Anything that is not a Ti, null included, gets -1, the same result as an item that
            // is not found.
            if (item is Ti)
                return _items.IndexOf((Ti)item);
            else
                return -1;
        }

        public void Insert(int index, Tc item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public Tc this[int index]
        {
            get
            {
                // Returns the wrapped list's element at the same index, upcast to Tc.
                return _items[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion

    }

}
