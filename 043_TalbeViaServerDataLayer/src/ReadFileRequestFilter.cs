/*
 * Fills a "FileIsViewed" value into the rows a read request writes, as a receiver placed between
 * the request and its downstream receiver. Wrap puts the filter in only when the read query asks
 * for that attribute in its result, and otherwise hands back the original receiver. Every receiver
 * notification is passed straight to the wrapped receiver. GetDataWriter also registers this
 * object as a callback on the "VERSION" table. Once that table's header is known, the column
 * positions are cached, and each row then runs its own one-row lookup through the next filter.
 */
using log4net;
using TalbeVia.Common.Interfaces;
using TalbeVia.DataLayers;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Queries;
using TalbeVia.CommonTypes.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Repository;
using System.Data;
using TalbeVia.Server.DataLayer.Internal.Interfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server.DataLayer
{
    internal sealed class ReadFileRequestFilter : IServerDataReceiver, IDataWriterCallback
    {
        private IDataManagerEx _dataManager;

        private static readonly ILog log = LogManager.GetLogger
        (MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Stage that the per-row lookup queries are sent to, so those lookups go through the rest
        /// of the pipeline rather than back through this filter.
        /// </summary>
        private readonly IDataRequestFilter _nextFilter;

        private readonly DataRequest _request;
        /// <summary>
        /// Downstream receiver that gets every notification and that supplies the data writer.
        /// </summary>
        private readonly IServerDataReceiver _back;
        private IServerRepository repository;
        #region Обертка
        /// <summary>
        /// Casts request.Query to IReadQuery, so any other query type throws InvalidCastException.
        /// Attributes not included in the result are skipped, so "FileIsViewed" used only as a
        /// constraint does not activate the filter. The first match returns at once.
        /// </summary>
        internal static IServerDataReceiver Wrap(DataRequest request, TalbeVia.Server.DataLayer.Interfaces.IServerDataReceiver receiver, IDataRequestFilter nextFilter, IServerRepository repository, IDataManagerEx dataManager)
        {
            {
                var query = (IReadQuery)request.Query;
                foreach (var attribute in query.Attributes)
                {
                    if (attribute.IncludeInResult)
                    {
                            switch (attribute.Attribute.Name)
                            {
                                case "FileIsViewed":
                                log.Debug("задействован фильтр постобработки ReadFileRequestFilter");
                                 return new ReadFileRequestFilter(request, receiver, nextFilter, repository, dataManager);
                            }
                    }
                }
                return receiver;
            }
        }
        #endregion
        private ReadFileRequestFilter(DataRequest request, TalbeVia.Server.DataLayer.Interfaces.IServerDataReceiver back, IDataRequestFilter nextFilter, IServerRepository repository, IDataManagerEx dataManager)
        {
            this._request = request;
            this.repository = repository;
            this._back = back;
            this._nextFilter = nextFilter;
            this._dataManager = dataManager;
        }

        #region IServerDataReceiver
        #region Реализация
        public void Canceled(long requestID)
        {
            _back.Canceled(requestID);
        }

        public void Completed(long requestID)
        {
             _back.Completed(requestID);
        }

        public void RequestAccepted(System.Guid requestGuid, long requestID)
        {
            _back.RequestAccepted(requestGuid, requestID);
        }

        public int TakeCount(long requestID, string dataSetName, string tableName, int count)
        {
            log.Warn("проброс TakeCount");

            return _back.TakeCount(requestID, dataSetName, tableName, count);
        }
        /// <summary>
        /// The writer comes from downstream, and registering this object on it is what makes
        /// OnHeaderCompleted and OnRow run for the "VERSION" table.
        /// </summary>
        public IDataWriter GetDataWriter(long requestID)
        {
            var wr = _back.GetDataWriter(requestID);

            wr.RegisterCallback("VERSION", true, this);
            return wr;
        }

        public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
        {
			     log.Warn("проброс TakeDataLight");
            _back.TakeDataLight(requestID,data);
        }
        #endregion

        /// <summary>
        /// Returns true when an OPERATION row exists whose OBJECT equals fileID, whose MEMBER is in
        /// the user's ID array, whose OPERATIONSTATE equals 2 and whose OPERATIONTYPE is one of the
        /// three types below. It issues one query per call, and it is called once per written row.
        /// </summary>
        bool IsFileViewed(long fileID)
        {
          
            #region Логика
            var entity = "OPERATION";
            var entityRef = repository.GetEntity(entity);
            var docRef = entityRef.GetAttribute("OBJECT");
            var memberRef = entityRef.GetAttribute("MEMBER");
            var opStateRef = entityRef.GetAttribute("OPERATIONSTATE");
            var opTypeRef = entityRef.GetAttribute("OPERATIONTYPE");

            // The three operation type IDs are looked up again on every call.
            var operations = new[] { _dataManager
                            .OperationTypes.GetOperTypeID("GETVERSION")
                            , _dataManager
                            .OperationTypes.GetOperTypeID("NEWFILE")
                            , _dataManager
                            .OperationTypes.GetOperTypeID("NEWVERSION") };

            {
                var operationRow = GetOneObject(entityRef,
                                     null,
                                        new AttributeConstraint(ConstraintOperations.Equal, docRef, fileID, false, true),
                                        new AttributeConstraint(ConstraintOperations.ContainsInSet, memberRef,
                                            _request.userData.UserIDWithVersionArray, true, true),
                                        new AttributeConstraint(ConstraintOperations.Equal, opStateRef, 2, true, true),
                                        new AttributeConstraint(ConstraintOperations.ContainsInSet, opTypeRef, operations, false, true));

                // Only whether a row exists matters, and none of its values are read.
                return operationRow != null;
            }
            #endregion
        }

        /// <summary>
        /// Turns the constraints into one: with none the query is unfiltered, a single one is used
        /// directly, and several are joined with AND. For example, the four constraints from
        /// IsFileViewed become one And group with four sub-constraints.
        /// </summary>
        private DataRow GetOneObject(IServerEntity entity, IEnumerable<string> members, params IConstraint[] constraints)
        {
            IConstraint constraint = null;

            if (constraints.Length == 1)
            {
                constraint = constraints[0];
            }
            else
                if (constraints.Length > 1)
                {
                    var gc = new GroupConstraint(ConstraintGroups.And);

                    constraint = gc;
                    foreach (var c in constraints)
                    {
                        gc.AddSubConstraint(c);
                    }
                }

            var q = new ReadQuery(entity, constraint);
            // Model key attributes are always requested, and members is optional extra.
            foreach (var mod in entity.ModelKeys)
            {
                q.AddAttribute(mod);
            }

            if (members != null)
            {
                foreach (var member in members)
                {
                    q.AddAttribute(member);
                }
            }
            // Limits the result to the first matching row.
            q.StartFrom = 0;
            q.Count = 1;

            {
                // Carries over the caller's user data so the lookup runs under the same user.
                var req = new DataRequest("READ", q) { userData = _request.userData };

                {
                    var dc = new SyncDataCollector();
                    // The collector's DataSet is read as soon as ProcessRequest returns.
                    _nextFilter.ProcessRequest(req, dc, 0);

                    // A missing table or an empty one both give null.
                    var dt = dc.Data.Tables[entity.Name];

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return dt.Rows[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
        #endregion

        #region Расширенные данные (скорость)
        public bool IsRowWriter { get { return true; } }
        
        #endregion
        #region IDataWriterCallback
        /// <summary>
        /// -1 means the column was not found. These indexes are shared between the header callback
        /// and the row callback.
        /// </summary>
        private int idColumn = -1;
        private int isViewedColumn = -1;

        void IDataWriterCallback.OnCreatingHeader(IDataTableWriter table)
        {
        }

        void IDataWriterCallback.OnHeaderCompleted(IDataTableWriter table)
        {
            // Without a "FileIsViewed" column this returns early, so idColumn keeps its current
            // value and OnRow leaves rows untouched while it is still -1.
            isViewedColumn = table.GetColumnIndex("FileIsViewed");
            if (isViewedColumn < 0)
            {
                return;
            }

            idColumn = table.GetColumnIndex("ID");
        }

        bool IDataWriterCallback.OnRow(IDataTableWriter table, IList values)
        {
            // Both columns must be present, or else the row passes through unchanged.
            if (isViewedColumn>=0 && idColumn>=0)
            {
                var id=CommonUtils.ConvertToLong( values[idColumn]);
                  // Overwrites the value in the row list in place. For example, an ID value of 42
                  // triggers the lookup for file 42, and the column becomes 1 if a row is found or
                  // 0 if not.
                  values[isViewedColumn]= IsFileViewed(id)?1:0;
            }


            // Returns true for every row, whatever the lookup found.
            return true;
        }

        /// <summary>
        /// The flush callbacks do no work and report OK.
        /// </summary>
        public FlushResult OnFlushChunk(IDataTableWriter @this)
        {
            return FlushResult.OK;
        }


        FlushResult IDataWriterCallback.OnFlush(IDataTableWriter table)
        {
            return FlushResult.OK;
        }

        #endregion
    }
}
