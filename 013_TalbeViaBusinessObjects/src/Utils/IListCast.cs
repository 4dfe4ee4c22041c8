/*
 * Wraps an IList<TSrc> so that it can be read and written as an IList<TDst> without copying. Every
 * member forwards to the wrapped list and casts each element through object on the way in or out.
 * Count, IsReadOnly and RemoveAt pass straight through, because they touch no element.
 */
using System.Collections;
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Представление списка элементов TSrc как списка элементов TDst: элементы приводятся
    /// при обращении, изменения передаются в исходный список.
    /// </summary>
    public class IListCast<TSrc, TDst> : IList<TDst>
    {
        private readonly IList<TSrc> _source;

        public IListCast(IList<TSrc> source)
        {
            _source = source;
        }

        public TDst this[int index]
        {
            // Casting through object lets the conversion compile between unrelated type
            // parameters. An element that is not a TDst throws InvalidCastException only when it
            // is read, not when the wrapper is built.
            get { return (TDst)(object)_source[index]; }
            set { _source[index] = (TSrc)(object)value; }
        }

        public int Count
        {
            get { return _source.Count; }
        }

        public bool IsReadOnly
        {
            get { return _source.IsReadOnly; }
        }

        public int IndexOf(TDst item)
        {
            return _source.IndexOf((TSrc)(object)item);
        }

        public void Insert(int index, TDst item)
        {
            _source.Insert(index, (TSrc)(object)item);
        }

        public void RemoveAt(int index)
        {
            _source.RemoveAt(index);
        }

        public void Add(TDst item)
        {
            _source.Add((TSrc)(object)item);
        }

        public void Clear()
        {
            _source.Clear();
        }

        public bool Contains(TDst item)
        {
            return _source.Contains((TSrc)(object)item);
        }

        public void CopyTo(TDst[] array, int arrayIndex)
        {
            // Fills the array from arrayIndex upward while enumerating. If the array is too short,
            // IndexOutOfRangeException is thrown after the earlier slots have already been
            // written.
            foreach (TSrc item in _source)
                array[arrayIndex++] = (TDst)(object)item;
        }

        public bool Remove(TDst item)
        {
            return _source.Remove((TSrc)(object)item);
        }

        public IEnumerator<TDst> GetEnumerator()
        {
            foreach (TSrc item in _source)
                yield return (TDst)(object)item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
