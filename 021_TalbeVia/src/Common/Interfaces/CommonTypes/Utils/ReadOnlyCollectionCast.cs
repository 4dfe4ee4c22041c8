/*
 * Presents an ICollection of Ti as a read-only ICollection of its base type Tc without copying it.
 * Reads go straight to the wrapped collection, so later changes to that collection show through,
 * and each element is upcast as it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    /// <summary>
    /// Коллекция только для чтения.Преобразует коллекцию типа Ti в Tc 
    /// </summary>
    /// <typeparam name="Tc">Тип коллекции</typeparam>
    /// <typeparam name="Ti">Тип исходных элементов</typeparam>
    public sealed class ReadOnlyCollectionCast<Tc, Ti> : ICollection<Tc> where Ti : Tc
    {
        private ICollection<Ti> _items;

        public ReadOnlyCollectionCast(ICollection<Ti> items)
        {
            _items = items;
        }

        #region IEnumerable<Tc> Members

        public IEnumerator<Tc> GetEnumerator()
        {
            // Because Ti derives from Tc, Cast only performs upcasts here.
            return Source.Cast<Tc>().GetEnumerator();
        }
        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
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
        }

        public bool Contains(Tc item)
        {
            // An item that is not a Ti, including null, cannot be in the source, so the method
            // returns false without searching.
            return item is Ti && Source.Contains((Ti)item);
        }

        public void CopyTo(Tc[] array, int arrayIndex)
        {
            // Writes Count elements starting at arrayIndex; with a source of 3 items and
            // arrayIndex 2, it fills slots 2 to 4.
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

        public ICollection<Ti> Source
        {
            get { return _items; }
        }
    }
}
