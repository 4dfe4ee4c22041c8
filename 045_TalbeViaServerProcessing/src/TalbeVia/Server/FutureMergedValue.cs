/*
 * Merges several deferred values into one that resolves to the first item, in insertion order,
 * whose value is already set. Items are kept in a linked list, and null items are ignored by both
 * Add and Remove. HasValue is true when any item is set. Get throws OperationDeniedException when
 * none is set, so callers should check HasValue first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Server
{
	public class FutureMergedValue<T> : IFutureValue<T>
	{
        private readonly LinkedList<IFutureValue<T>> _items = new LinkedList<IFutureValue<T>>();

        public FutureMergedValue()
        { }
        public FutureMergedValue(params IFutureValue<T>[] items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public T Get()
        {
            // The scan starts at the oldest item: if A then B were added and both are set, A's
            // value is returned.
            var setItem = _items.FirstOrDefault(i => i.HasValue);
            if (setItem == null)
            {
                throw new OperationDeniedException("Отложенное значение не установлено", log);
            }
            return setItem.Get();
        }

        public object GetValue()
        {
            return Get();
        }

        public bool HasValue
        {
            get { return _items.Any(item => item.HasValue); }
        }
        public void Add(IFutureValue<T> item)
        {
            if (item != null)
            {
                _items.AddLast(item);
            }
        }
        public void Remove(IFutureValue<T> item)
        {
            if (item != null)
            {
                // LinkedList.Remove drops only the first matching node, so an item added twice
                // still remains once after one removal.
                _items.Remove(item);
            }
        }


        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	}
}
