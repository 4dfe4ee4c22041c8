/*
 * Keeps one cached list result as serialized data in an unmanaged multi-read stream, which is
 * filled once and then read many times. EnsureInit fills the stream under a lock, either by
 * letting the provider write to it directly or by filling a DataSet and serializing that. If the
 * provider cannot supply data, the item is marked not supported instead. After a fill, the
 * dependent object IDs are passed to the registration callback. TryGetResult returns a read
 * stream, or a DataSet or string built from the stream once and reused. State checks are done once
 * without the lock and repeated inside it, and Dispose releases the stream under the same lock.
 */
namespace TalbeVia.Server.DataLayer.Caching
{
    using System;
    using System.Data;
    using System.Linq;

    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Streaming;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.DataLayer.Interfaces.Exceptions;

    using log4net;

    public class ListCacheItem : LocalCacheItem, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Guards filling, reading and releasing of _stream, and the lazy values derived from it.
        /// </summary>
        private readonly object _lockObj = new object();

        private bool _disposed;

        /// <summary>
        /// Set when the provider offers no usable data; callers then get true with a null result
        /// and must obtain the list another way.
        /// </summary>
        private bool _notSupported;

        private DoubleStream _stream;

        /// <summary>
        /// LazyThreadSafetyMode.None gives no locking of its own; the value is read only inside the
        /// _lockObj section of TryGetResult.
        /// </summary>
        private readonly Lazy<string> _stringValue;

        private readonly Lazy<DataSet> _datasetValue;

        public ListCacheItem()
        {
            _stringValue = new Lazy<string>(CreateString, System.Threading.LazyThreadSafetyMode.None);
            _datasetValue = new Lazy<DataSet>(CreateDataSet, System.Threading.LazyThreadSafetyMode.None);
        }

        public bool NotSupported
        {
            get
            {
                return _notSupported;
            }
        }

        public bool Disposed
        {
            get
            {
                // An item also counts as disposed once the base class reports it invalid, even if
                // Dispose was never called.
                return _disposed || !IsValid;
            }
        }

        public bool EnsureInit(CachedListId id, ICachedListDataProvider provider, ListKey key, Action<ListKey, ListCacheItem, System.Collections.Generic.ICollection<long>> registerDependencyCallback, IPerformanceMonitor monitor)
        {
            // Fast path without the lock for an item that is already filled; it counts as a cache
            // hit.
            if (_stream != null)
            {
                monitor.CacheUse(true);
                return true;
            }
            if (NotSupported)
            {
                return true;
            }

            // Created before the lock so that it can still be read after the lock is released; the
            // provider fills DependentObjects into it.
            var cachedItem = new CachedListData();
            lock (_lockObj)
            {
                // Checks are repeated under the lock, because another thread may have filled,
                // disposed or rejected the item in the meantime.
                if (Disposed)
                {
                    return false;
                }
                if (_stream != null)
                {
                    monitor.CacheUse(true);
                    return true;
                }
                if (NotSupported)
                {
                    return true;
                }

                bool streamAccepted;
                // A true result means the provider writes straight into the stream. Otherwise
                // streamAccepted says whether the DataSet fallback is allowed.
                if (provider.IsStreamEnabled(id, out streamAccepted))
                {
                    UnmanagedMultiReadStream stream = null;
                    try
                    {
                        stream = new UnmanagedMultiReadStream(monitor);
                        // The object returned by GetListStream is disposed at once; the empty
                        // block exists only to trigger that disposal.
                        using (provider.GetListStream(id, stream, new CachedStreamListData(cachedItem)))
                        {
                        }
                    }
                    catch (Exception)
                    {
                        // On failure the partly written stream is released and the exception
                        // rethrown; _stream stays null, so a later call tries again.
                        if (stream != null)
                        {
                            stream.Dispose();
                        }
                        throw;
                    }

                    _stream = stream;
                }
                else
                {
                    if (!streamAccepted)
                    {
                        _notSupported = true;
                        return true;
                    }

                    var success = provider.FillListData(id, cachedItem);
                    // A failed fill or a null DataSet marks the item as not supported rather than
                    // throwing.
                    if (!success || cachedItem.Data == null)
                    {
                        _notSupported = true;

                        return true;
                    }

                    UnmanagedMultiReadStream stream = null;
                    try
                    {
                        stream = new UnmanagedMultiReadStream(monitor);

                        // The writer is disposed straight away; serialization happens inside
                        // CreateStream into the unmanaged stream.
                        using (var sw = DataSetStreaming.CreateStream(cachedItem.Data, StreamOptions.None, stream))
                        {
                        }
                    }
                    catch (Exception)
                    {
                        if (stream != null)
                        {
                            stream.Dispose();
                        }

                        throw;
                    }

                    _stream = stream;
                }
            }

            // Runs outside the lock and only after a new fill, not on cache hits or when the item
            // is marked not supported.
            registerDependencyCallback(key, this, cachedItem.DependentObjects);

            // Reaching here means the data had to be produced, so the monitor records a cache
            // miss.
            monitor.CacheUse(false);
            return true;
        }

        public bool TryGetResult(ListResultType desiredType, out object stream)
        {
            stream = null;

            // Not supported returns true with a null result, which differs from a disposed item
            // returning false.
            if (NotSupported)
            {
                return true;
            }
            if (Disposed)
            {
                return false;
            }

            lock (_lockObj)
            {
                if (NotSupported)
                {
                    return true;
                }
                if (Disposed)
                {
                    return false;
                }

                switch (desiredType)
                {
                    case ListResultType.Stream:
                        if (_stream == null)
                        {
                            throw new CacheException(log, "Unexpected null stream: notSupported={0}, disposed={1}", NotSupported, Disposed);
                        }

                        // Each call gets its own read stream from GetReadStream over the shared
                        // buffer.
                        stream = _stream.GetReadStream();
                        return true;
                    case ListResultType.DataSet:
                        // The DataSet and string are built on first request and reused for later
                        // calls.
                        stream = _datasetValue.Value;
                        return true;
                    case ListResultType.String:
                        stream = _stringValue.Value;
                        return true;
                    default:
                        throw new CacheException(log, "Unexpected result type: {0}", desiredType);
                }
            }
        }

        public void Dispose()
        {
            // The flag is set before taking the lock, so fast-path checks on other threads see the
            // disposal as early as possible.
            _disposed = true;
            lock (_lockObj)
            {
                if (_stream != null)
                {
                    _stream.Dispose();
                    _stream = null;
                }
            }
        }

        private DataSet CreateDataSet()
        {
            // Returns null when the item was never filled or was disposed.
            if (_stream == null)
            {
                return null;
            }

            using (var stream = _stream.GetReadStream())
            using (var reader = new DataStreamReader(stream))
            {
                var table = reader.ReadDataSets();
                // Only the first DataSet in the stream is returned; null if the stream holds none.
                return table.FirstOrDefault();
            }
        }

        private string CreateString()
        {
            if (_stream == null)
            {
                return null;
            }

            using (var stream = _stream.GetReadStream())
            using (var reader = new DataStreamReader(stream))
            {
                // The string form is the first DataSet serialized; an empty stream yields null.
                var dataset = reader.ReadDataSets().FirstOrDefault();
                if (dataset != null)
                {
                    return DataSerializer.SerializeDataSet(dataset, true);
                }
            }

            return null;
        }
    }
}
