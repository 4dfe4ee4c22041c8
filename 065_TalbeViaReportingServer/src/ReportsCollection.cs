/*
 * Keeps reports by Id in memory, backed by database storage. Add persists Ready reports before
 * caching them. Retrieve falls back to storage on a cache miss and caches what it loads. Remove
 * drops the report from both places.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;
using TalbeVia.Reporting.Common;
using log4net;

namespace TalbeVia.Reporting.Server
{
    class ReportsCollection : IReportsCollection
    {
        #region Fields

        private readonly TalbeVia.Reporting.Server.Storage.IDbStorage _storage;

        /// <summary>
        /// Keyed by report Id; Add rejects an Id that is already present.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IReport> _readyReports = new ConcurrentDictionary<Guid, IReport>();

        #endregion

        public ReportsCollection(Storage.IDbStorage storage)
        {
            if (storage == null) throw new ArgumentNullException("storage");

            _storage = storage;
        }

        /// <summary>
        /// Only Ready reports are saved, and the save runs before the key check. A storage
        /// exception propagates and the report is not cached.
        /// </summary>
        public void Add(IReport report)
        {
            log.DebugFormat("Add вход. Report id = {0}, Ures id = {1}", report.Id, report.UserId);

            if (report == null) throw new ArgumentNullException("report");

            if (report.State == ReportState.Ready)
                _storage.Save(report);

            if (!_readyReports.TryAdd(report.Id, report))
                throw new ArgumentException("Аргумент с таким ключём уже существует.");

            log.Debug("Add выход");
        }

        /// <summary>
        /// Returns null when the Id is neither cached nor found by storage.Load.
        /// </summary>
        public IReport Retrieve(Guid id)
        {
            log.DebugFormat("Retrieve. Id = {0}", id);

            IReport report;
            var success = _readyReports.TryGetValue(id, out report);

            if (!success)
            {
                log.DebugFormat("Retrieve. Отчет {0} не найден в хранилище. Пытаемся загрузить из базы.", id);

                //ищем в базе.
                var dbReport = _storage.Load(id);

                if (null == dbReport)
                {
                    log.DebugFormat("Retrieve. Отчет {0} не найден в БД.", id);
                    return null;
                }

                // The TryAdd result is ignored: if another thread cached this Id meanwhile, that
                // entry stays, while this call returns its own loaded instance.
                _readyReports.TryAdd(id, dbReport);

                return dbReport;
            }

            return report;
        }


        /// <summary>
        /// Removes from both cache and storage whether or not either holds the Id.
        /// </summary>
        public void Remove(Guid id)
        {
            log.DebugFormat("Remove. Id = {0}", id);

            IReport report;
            _readyReports.TryRemove(id, out report);
            _storage.Remove(id);
        }

        /// <summary>
        /// ToArray takes a snapshot, so callers enumerate a fixed set even while reports are added
        /// or removed.
        /// </summary>
        public IEnumerable<IReport> Reports()
        {
            return _readyReports.ToArray().Select(p => p.Value);
        }

        public IEnumerable<IReport> ReportsByUser(long userId)
        {
            return Reports().Where(r => r.UserId == userId);
        }

        internal int Count { get { return _readyReports.Count; } }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
