/*
 * Collects what one server request's processing produces and lets the client pull it. Counts per
 * data set and table are kept until FreeData. Data sets come from the writers handed out by
 * GetDataWriter. Light data batches are removed as they are read, and data sets are removed as
 * they are read once their writer has one. All three stores are guarded by one lock, and each Get
 * method except GetRequestState raises DataExtracted before reading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Interfaces;

namespace TalbeVia.Server
{
    /// <summary>
    /// Holds what the processing of one request delivers (table counts, data sets, light data)
    /// until the client takes it; data sets and light data are handed out once.
    /// </summary>
    internal sealed class DataAccumulator : IDataExtractor
    {
        /// <summary>
        /// Guards _counts, _writers and _lightData, which the producing side and client calls reach
        /// from different threads.
        /// </summary>
        private readonly object _lock = new object();
        private readonly IServerRequest _owner;
        /// <summary>
        /// Keyed by data set and table name. A later TakeCount for the same pair overwrites the
        /// earlier count.
        /// </summary>
        private readonly Dictionary<TableID, int> _counts = new Dictionary<TableID, int>();
        /// <summary>
        /// Each writer's DefaultDataSet is read later. A writer whose data set is still null stays
        /// here until it has one.
        /// </summary>
        private readonly List<DataSetWriter> _writers = new List<DataSetWriter>();
        private readonly List<IDictionary<CompoundKey, ILightData>> _lightData = new List<IDictionary<CompoundKey, ILightData>>();

        /// <summary>
        /// Raised each time the client takes something from the accumulator.
        /// </summary>
        public event EventHandler DataExtracted;

        public DataAccumulator(IServerRequest owner)
        {
            _owner = owner;
        }

        public void TakeCount(long requestID, string dataSetName, string tableName, int count)
        {
            lock (_lock)
                _counts[new TableID(dataSetName, tableName)] = count;
        }

        public IDataWriter GetDataWriter(long requestID)
        {
            // The writer is created outside the lock and registered at once, so HasData and
            // GetAllData see whatever it holds later.
            var writer = new DataSetWriter();
            lock (_lock)
                _writers.Add(writer);
            return writer;
        }

        public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
        {
            lock (_lock)
                _lightData.Add(data);
        }

        /// <summary>
        /// Drops counts, pending writers and light data that were never taken. Their contents are
        /// not returned to anyone.
        /// </summary>
        public void FreeData()
        {
            lock (_lock)
            {
                _counts.Clear();
                _writers.Clear();
                _lightData.Clear();
            }
        }

        private void OnExtracted()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot make the call hit null.
            var handler = DataExtracted;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Must be called while holding _lock. A null name matches every data set; writers without
        /// a data set are skipped.
        /// </summary>
        private IEnumerable<DataSet> DataSets(string dataSetName)
        {
            return _writers.Select(w => w.DefaultDataSet)
                .Where(d => d != null && (dataSetName == null || d.DataSetName == dataSetName));
        }

        #region IDataExtractor

        public IDictionary<TableID, int> GetAllCounts(Guid sessionGuid, long requestID, out ErrorInfo error)
        {
            error = null;
            // The event is raised outside the lock, before reading. Counts are only copied here
            // and stay for later calls.
            OnExtracted();
            lock (_lock)
                return new Dictionary<TableID, int>(_counts);
        }

        public DataSet[] GetAllData(Guid sessionGuid, long requestID, out ErrorInfo error)
        {
            error = null;
            OnExtracted();
            lock (_lock)
            {
                // Only writers that already have a data set are handed out and removed. Writers
                // still filling stay for a later call.
                var taken = _writers.Where(w => w.DefaultDataSet != null).ToList();
                _writers.RemoveAll(taken.Contains);
                return taken.Select(w => w.DefaultDataSet).ToArray();
            }
        }

        public long GetCount(Guid sessionGuid, long requestID, string dataSetName, string tableName, out ErrorInfo error)
        {
            error = null;
            OnExtracted();
            int count;
            // An unknown table gives 0, the same as a real count of zero. HasCount tells the two
            // cases apart.
            lock (_lock)
                return _counts.TryGetValue(new TableID(dataSetName, tableName), out count) ? count : 0;
        }

        public IDictionary<CompoundKey, ILightData>[] GetLightData(Guid sessionGuid, long requestID, out ErrorInfo error)
        {
            error = null;
            OnExtracted();
            lock (_lock)
            {
                // Light data is returned as one array of every stored batch, and the store is
                // emptied, so each batch goes out once.
                var taken = _lightData.ToArray();
                _lightData.Clear();
                return taken;
            }
        }

        public RequestStates GetRequestState(Guid sessionGuid, long requestID, out ErrorInfo error)
        {
            error = null;
            // Reads the owner's state without taking the lock and without raising DataExtracted.
            return _owner.State;
        }

        public bool HasCount(Guid sessionGuid, long requestID, string dataSetName, string tableName, out ErrorInfo error)
        {
            error = null;
            // The Has methods only look at the data. They raise no event and remove nothing.
            lock (_lock)
                return _counts.ContainsKey(new TableID(dataSetName, tableName));
        }

        public bool HasData(Guid sessionGuid, long requestID, out ErrorInfo error)
        {
            return HasData(sessionGuid, requestID, null, out error);
        }

        public bool HasData(Guid sessionGuid, long requestID, string dataSetName, out ErrorInfo error)
        {
            error = null;
            lock (_lock)
                return DataSets(dataSetName).Any();
        }

        public bool HasData(Guid sessionGuid, long requestID, string dataSetName, string tableName, out ErrorInfo error)
        {
            error = null;
            lock (_lock)
                return DataSets(dataSetName).Any(d => d.Tables.Contains(tableName));
        }

        public bool HasLightData(Guid sessionGuid, long requestID, out ErrorInfo error)
        {
            error = null;
            lock (_lock)
                return _lightData.Count > 0;
        }

        #endregion
    }
}
