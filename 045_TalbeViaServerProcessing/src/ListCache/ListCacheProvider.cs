/*
 * Supplies data for cacheable named child lists by running GetNamedListRequest under the server
 * account. The set of children that may be cached is built from the current repository at
 * construction and rebuilt whenever the repository manager raises Changed. IsStreamEnabled and
 * FillListData consult that set; GetListStream does not. Both loading methods report the model-key
 * values found in the returned rows as DependentObjects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataProvider.ListCache;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Processing.BusinessRequest;
using log4net;

namespace TalbeVia.Server.Processing.ListCache
{
    public class ListCacheProvider : ICachedListDataProvider
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private IObjectContainer _container;
        /// <summary>
        /// Each rebuild replaces the set with a new instance rather than modifying it in place.
        /// </summary>
        private HashSet<IChild> _enabledLists;

        public ListCacheProvider (IObjectContainer container)
        {
            _container = container;

            var manager = container.DataManager.RepositoryManager;

            UpdateLists(manager);
            // The set is built before the handler is attached, so it is already assigned when any
            // method runs.
            manager.Changed += manager_Changed;
        }

        void manager_Changed(object sender, EventArgs e)
        {
            // The sender is cast to the server repository manager, and its current repository is
            // read again on each change.
            var manager = sender.Cast<IServerRepositoryManager>();
            UpdateLists(manager);
        }
        private void UpdateLists(IRepositoryManager manager)
        {
            _enabledLists = new HashSet<IChild>(ListCacheUtils.BuildAllowedChildList(manager.CurrentRepository));
        }

        public bool IsStreamEnabled(CachedListId listId, out bool supported)
        {
            log.InfoFormat("IsStreamEnabled. listId={0}", listId);
            // supported and the return value always match: both false for a child outside the
            // enabled set, both true otherwise.
            if (!_enabledLists.Contains(listId.Child))
            {
                log.DebugFormat("IsStreamEnabled. child={0} can not be cached at all", listId);
                supported = false;
                return false;
            }
            supported = true;
            return true;
        }
        public Stream GetListStream(CachedListId listId, DoubleStream streamHolder, CachedStreamListData outputData)
        {
            log.InfoFormat("FillListData. listId={0}", listId);
            // The extractor is passed to the request as a stream filter on the child's table; the
            // key values below are read from the first table of its DataSet after the request
            // runs.
            var extractor = new DataFieldExtractor(listId.Child.Entity, new string[0]);

            // Формируем запрос к серверу на получение списка.
            GetNamedListRequest request = new GetNamedListRequest(_container, UserData.ServerAccountWithVersion, (CompoundKey)listId.SupplierId,
                listId.Child.Owner.Name, listId.Child.Name, -1, -1, listId.ListLoadMode);
            request.ResultSerialization = SerializationMode.STREAM;
            request.Container = _container;
            //process supplement filters
            request.AddStreamFilter(listId.Child.Name, true, extractor);
            request.SetStreamHolder(streamHolder); //чтоб не создавался в реквесте - и эта штука наружу торчала для устранения блокировки ресуров
            request.Execute();
            // From here the stream is owned by this method; any failure while collecting keys
            // disposes it and rethrows, and on success the caller must dispose it.
            Stream resultStream = null; //передача владения стримом
            try
            {
                resultStream = request.Response.Cast<Stream>();
                var dependendObjects = new HashSet<long>();
                // The set is attached before it is filled, so outputData sees the values added
                // below through the same instance.
                outputData.DependentObjects = dependendObjects;
                var dataTable = extractor.DataSet.Tables[0];
                // Every row's value is added for each model key present as a column, while absent
                // columns are only logged; two key columns over three rows add up to six values,
                // with repeats collapsing in the HashSet.
                foreach (var attr in listId.Child.Entity.ModelKeys)
                {
                    if (!dataTable.Columns.Contains(attr.Name))
                    {
                        log.WarnFormat("Table [{0}] doesn't contain [{1}]", listId.Child.Name, attr.Name);
                        continue;
                    }
                    for (var idx = 0; idx != dataTable.Rows.Count; ++idx)
                    {
                        dependendObjects.Add(dataTable.Rows[idx].AsLong(attr.Name));
                    }
                }
            }
            catch (Exception)
            {
                if (resultStream != null)
                    resultStream.Dispose();
                throw;
            }
            return resultStream;
        }
        public bool FillListData(CachedListId listId, CachedListData outputData)
        {
            log.InfoFormat("FillListData. listId={0}", listId);
            // A child outside the enabled set returns false without running any request.
            if (!_enabledLists.Contains(listId.Child))
            {
                log.DebugFormat("FillListData. child={0} can not be cached. Skipped", listId);
                return false;
            }

            // Формируем запрос к серверу на получение списка.
            GetNamedListRequest request = new GetNamedListRequest(_container, UserData.ServerAccountWithVersion,
                (CompoundKey)listId.SupplierId, listId.Child.Owner.Name, listId.Child.Name, -1, -1, listId.ListLoadMode);
            request.ResultSerialization = SerializationMode.DATASET;
            request.Container = _container;
            request.Execute();
            var dataset = request.Response.Cast<System.Data.DataSet>();
            // The result is false when no dataset comes back or it lacks a table named after the
            // child; Data is assigned before the keys are collected, and DependentObjects after.
            if (dataset == null)
                return false;

            if (!dataset.Tables.Contains(listId.Child.Name))
            {
                log.WarnFormat("FillListData. child={0}, table is not found", listId);
                return false;
            }
            outputData.Data = dataset;
            var resultTable = dataset.Tables[listId.Child.Name];
            //get id matching
            var dependendObjects = new HashSet<long>();
            foreach (var attr in listId.Child.Entity.ModelKeys)
            {
                if (!resultTable.Columns.Contains(attr.Name))
                {
                    log.WarnFormat("Table [{0}] doesn't contain [{1}]", listId.Child.Name, attr.Name);
                    continue;
                }
                for (var idx = 0; idx != resultTable.Rows.Count; ++idx)
                {
                    dependendObjects.Add(resultTable.Rows[idx].AsLong(attr.Name));
                }
            }
            outputData.DependentObjects = dependendObjects;
            return true;
        }
    }
}
