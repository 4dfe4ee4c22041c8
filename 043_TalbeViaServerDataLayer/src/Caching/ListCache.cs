/*
 * Caches list query results by ListKey, filling each entry through ListCacheItem.EnsureInit with
 * the data provider and a callback that records which object ids the list depends on. Entries live
 * for a fixed time from creation (CachedListLifeTime, one minute by default) and are replaced once
 * expired or disposed. Invalidate(id) removes nothing; it asks each item depending on the id to
 * reload. One lock guards the entry and dependency maps, while item initialisation and result
 * reads run outside it, and after Dispose every read throws AlreadyDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Exceptions;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.DataLayer.Caching
{
	internal sealed class ListCache: IListDataCache
	{
		private static readonly ILog _log  = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static TimeSpan _listCacheLifeTime = AppSettingsHelper.GetAppSettingsTimeSpan("CachedListLifeTime", TimeSpan.FromMinutes(1)).Max(TimeSpan.Zero);

        /// <summary>
        /// Pairs an item with its end time, fixed at creation and not extended on use, and with the
        /// nodes it holds in dependency lists so RemoveNode can unlink them directly.
        /// </summary>
        private class ListNode
        {
            private readonly ListCacheItem _item;
            private List<LinkedListNode<ListCacheItem>> _depNodes = new List<LinkedListNode<ListCacheItem>>();
            private DateTime _utcEndTime;

            public ListNode(ListCacheItem item, TimeSpan expireTimeout)
            {
                _utcEndTime = DateTime.UtcNow.Add(expireTimeout);
                _item = item;
            }

            public ListCacheItem Item { get { return _item; } }

            public List<LinkedListNode<ListCacheItem>> DepNodes { get { return _depNodes; } }

            public DateTime UtcEndTime { get { return _utcEndTime; } }
        }

        public ListCache(ICachedListDataProvider provider, IPerformanceMonitor monitor): this(provider, _listCacheLifeTime, monitor)
        {
        }
        
        #region Конструктор и хранимые данные

        /// <summary>
        /// Lets the lifetime be given directly instead of read from settings.
        /// </summary>
        internal ListCache(ICachedListDataProvider provider, TimeSpan expireTime, IPerformanceMonitor monitor)
		{
			_provider = provider;
            _expireTimeout = expireTime;
		    _monitor = monitor;
		}

		private ICachedListDataProvider _provider;
	    private Dictionary<ListKey, ListNode> _lists = new Dictionary<ListKey, ListNode>();
	    /// <summary>
	    /// Object id to the items that depend on it; an item appears once in the list of each id it
	    /// registered.
	    /// </summary>
	    private Dictionary<long, LinkedList<ListCacheItem>> _dependency = new Dictionary<long, LinkedList<ListCacheItem>>();
	    private readonly object _lockObj = new object();
	    private readonly TimeSpan _expireTimeout;
		/// <summary>
		/// Set by Dispose and checked both before and inside the lock, so calls in progress stop at
		/// their next check.
		/// </summary>
		private bool _disposing = false;

        #endregion


        #region IDisposable

        public void Dispose()
	    {
	        _disposing = true;
            Clear();
        }
        #endregion

        #region Очистка кэша
        
        /// <summary>
        /// Items are gathered under the lock but handed to a DisposableList whose disposal, at the
        /// end of the using block, runs after the lock is released.
        /// </summary>
        public void Clear()
        {
            using (DisposableList disps = new DisposableList())
            {
                lock (_lockObj)
                {
                    disps.AddRange(_lists.Values.Select(s => s.Item));

                    _lists.Clear();
                    _dependency.Clear();
                }
            }
        }

        #endregion

        #region Работа с элементами
        private IPerformanceMonitor _monitor;

        /// <summary>
        /// Gets a valid node; if its init fails, or the wanted result type cannot be read, one
        /// fresh node is tried before a CacheException. NotSupported lists yield null. Every
        /// failure is logged with the key and rethrown.
        /// </summary>
        public object GetListData(CachedListId list, ListResultType resultType)
        {
            ListKey key = null;
            try
            {
                if (_disposing)
                {
                    throw new AlreadyDisposedException("ListCache disposed", _log);
                }
                key = new ListKey(list);
                _log.InfoFormat("GetListData. list={0}", key);
                ListNode node = GetValidKeyNode(list, key, false);
                if (!node.Item.EnsureInit(list, _provider, key, RegisterDependency, _monitor))
                {
                    node = GetValidKeyNode(list, key, true);
                }
                if (node.Item.NotSupported)
                {
                    return null;
                }
                object res;
                if (!node.Item.TryGetResult(resultType, out res))
                {
                    node = GetValidKeyNode(list, key, true);
                    if (node.Item.NotSupported)
                    {
                        return null;
                    }
                    if (!node.Item.TryGetResult(resultType, out res))
                    {
                        throw new CacheException(_log,"GetListData. Second failure to get cached list: {0}", key);
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                _log.InfoFormat("GetListData failed. list={0}: {1}", key, ex);
                throw;
            }
        }

        /// <summary>
        /// A stale node is removed and replaced under the lock, while EnsureInit runs outside it. A
        /// failed init retries once through a recursive call with second set to true, and a failure
        /// on that call throws.
        /// </summary>
        private ListNode GetValidKeyNode(CachedListId list, ListKey key, bool second)
        {
            ListNode node;
            ListCacheItem item;
            lock (_lockObj)
            {
                if (_disposing)
                {
                    throw new AlreadyDisposedException("ListCache disposed", _log);
                }
                if (_lists.TryGetValue(key, out node))
                {
                    // A node counts as stale once its item is disposed or its end time has passed.
                    if (node.Item.Disposed || node.UtcEndTime < DateTime.UtcNow)
                    {
                        RemoveNode(key, node);
                        node = null;
                    }
                }
                if (node == null)
                {
                    item = new ListCacheItem();
                    node = new ListNode(item, _expireTimeout);
                    _lists.Add(key, node);
                }
            }
            if (!node.Item.EnsureInit(list, _provider, key, RegisterDependency, _monitor))
            {
                if (second)
                {
                    throw new CacheException(_log, "GetListData. Second failure to init cache item: {0}", key);
                }
                return GetValidKeyNode(list, key, true);
            }
            return node;
        }

	    /// <summary>
	    /// Caller holds _lockObj. Unlinks the item from every dependency list it was added to, then
	    /// disposes it.
	    /// </summary>
	    private void RemoveNode(ListKey key, ListNode node)
	    {
            _lists.Remove(key);
	        foreach (LinkedListNode<ListCacheItem> lnode in node.DepNodes)
	        {
	            lnode.List.Remove(lnode);
	        }
	        node.Item.Dispose();
        }

        /// <summary>
        /// Passed to EnsureInit as a callback. Dependencies are recorded only if the key still maps
        /// to this same item, so an item already replaced or removed is not registered.
        /// </summary>
        private void RegisterDependency(ListKey key, ListCacheItem item, ICollection<long> dependencyObjects)
        {
            if (dependencyObjects == null || dependencyObjects.Count == 0 || _disposing)
            {
                return;
            }
            lock (_lockObj)
            {
                if (_disposing)
                {
                    return;
                }
                ListNode node;
                if (!_lists.TryGetValue(key, out node))
                {
                    return;
                }
                if (node.Item != item)
                {
                    return;
                }
                foreach (long obj in dependencyObjects)
                {
                    LinkedList<ListCacheItem> cach;
                    if (!_dependency.TryGetValue(obj,out cach))
                    {
                        cach = new LinkedList<ListCacheItem> ();
                        _dependency.Add(obj, cach);
                    }
                    // The list node returned by AddLast is kept on the ListNode so RemoveNode can
                    // unlink it later.
                    node.DepNodes.Add(cach.AddLast(item));
                }
            }
        }

        #endregion

        #region IListDataCache Members


        /// <summary>
        /// Calls RequestReload on every item depending on the id; the entries stay in the map.
        /// </summary>
        public void Invalidate(long id)
        {
            lock(_lockObj)
            {
                LinkedList<ListCacheItem> cachItems;
                if (_dependency.TryGetValue (id,out cachItems))
                {
                    foreach (ListCacheItem cacheItem in cachItems)
                    {
                        cacheItem.RequestReload();
                    }
                }
            }
        }
       
        #endregion

        public bool IsEmpty
        {
            get
            {
                lock(_lockObj)
                {
                    return _lists.Count == 0;
                }
            }
        }
    }
}
