/*
 * Catches CREATE and UPDATE write requests on entities derived from "OBJECT" whose query tree sets
 * a "Viewers" attribute. It strips that attribute from every query in the tree and passes the
 * request down the filter chain. Afterwards it records the requesting session as a viewer of the
 * affected object through the data manager. AcceptRequest makes the decision and, for updates,
 * also finds the object key in the query attributes. For creation, the key is taken from what the
 * wrapped receiver collected during processing. Requests that are not accepted go through
 * unchanged with the original receiver.
 */
namespace TalbeVia.Server.DataLayer
{
    using System;
    using System.Linq;
    using System.Reflection;

    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Server.Repository.Interfaces;
    using TalbeVia.Server.Repository.Interfaces.Extensions;
    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer.Interfaces;

    using log4net;

    /// <summary>
    /// Добавляет данные в БД. Думается, имя класса AddViewersRequestFilter неудачное <see cref="AddViewersRequestFilter"/>
    /// </summary>
    /// <remarks>
    /// DataRequestFilter-ы - правильный путь для усложнения запросов
    /// </remarks>
    internal sealed class AddViewersRequestFilter : EmptyDataRequestFilter
    {
        /// <summary>
        /// Logger shared by every instance of this filter; it writes the debug trace of accept and
        /// skip decisions.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // ReSharper disable once IdentifierTypo
        private IDataManagerEx _dataManager;

        // ReSharper disable once IdentifierTypo
        public AddViewersRequestFilter(IDataManagerEx dataManager)
        {
            // Used only after the base chain has processed the request, to register the session as
            // a viewer of the object.
            _dataManager = dataManager;
        }

        // ReSharper disable once IdentifierTypo
        public override void ProcessRequest(DataRequest request, Interfaces.IServerDataReceiver receiver, long requestID)
        {
            bool isCreateMode;
            long objectId;
            // AcceptRequest both decides whether to handle the request and reports the mode;
            // objectId is filled only for updates and stays 0 for creation.
            if (!AcceptRequest(request, out isCreateMode, out objectId))
            {
                log.Debug("Метод ProcessRequest(), выход");
                // A rejected request goes to the next filter exactly as received, with no
                // stripping and no viewer registration.
                base.ProcessRequest(request, receiver, requestID);
                return;
            }

            // Viewers is removed from the whole query tree before forwarding, so downstream
            // filters never write it; the viewer is added separately afterwards.
            RemoveViewersRecursive(request.Query.Cast<IModifyingQuery2>());
            // The wrapper stands in for the caller's receiver so that the keys of a newly created
            // row can be read from it once processing returns.
            var wrapper = new DataReceiverWrapper(receiver);
            base.ProcessRequest(request, wrapper, requestID);
            if (isCreateMode)
            {
                // No transaction exists in this overload, so the viewer is added with a null
                // transaction.
                PostProcessCreation(request, wrapper, null);
            }
            else
            {
                // objectId is the key that ExtractKey found in the update query.
                PostProcessUpdate(request, wrapper, null, objectId);
            }

            log.Debug("Метод ProcessRequest(), выход");
        }

        // ReSharper disable once IdentifierTypo
        public override void ProcessRequest(ITransactionEntry transaction, DataRequest request, Interfaces.IServerDataReceiver receiver, long requestID)
        {
            // Same sequence as the overload without a transaction, except that the transaction is
            // passed down the chain and into AddViewer.
            log.DebugFormat("Метод ProcessRequest {0}, вход", request);
            bool isCreateMode;
            long objectId;
            if (!AcceptRequest(request, out isCreateMode, out objectId))
            {
                // A rejected request is forwarded with its transaction and original receiver,
                // untouched.
                base.ProcessRequest(transaction, request, receiver, requestID);
                log.Debug("Метод ProcessRequest(), выход");
                return;
            }

            RemoveViewersRecursive(request.Query.Cast<IModifyingQuery2>());
            var wrapper = new DataReceiverWrapper(receiver);
            base.ProcessRequest(transaction, request, wrapper, requestID);
            if (isCreateMode)
            {
                // Passing the transaction lets the viewer record join the same unit of work as the
                // created object.
                PostProcessCreation(request, wrapper, transaction);
            }
            else
            {
                PostProcessUpdate(request, wrapper, transaction, objectId);
            }

            log.Debug("Метод ProcessRequest(), выход");
        }

        // ReSharper disable once IdentifierTypo
        private void PostProcessUpdate(DataRequest request, DataReceiverWrapper wrapper, ITransactionEntry transaction, long objectId)
        {
            // A key parsed from a string can still be zero or negative, because ExtractKey accepts
            // any value that converts; such keys are skipped with a warning.
            if (objectId <= 0)
            {
                log.WarnFormat("PostProcessUpdate. Keys not detected in {0}", request);
                return;
            }

            // ReSharper disable once IdentifierTypo
            _dataManager.AddViewer(objectId, request.userData.SessionID, transaction);
        }

        private void PostProcessCreation(DataRequest request, DataReceiverWrapper wrapper, ITransactionEntry transaction)
        {
            // If the base chain reported no keys, for example because the creation produced no
            // row, there is no object to attach a viewer to.
            if (wrapper.LightData.Keys.Count == 0)
            {
                log.WarnFormat("PostProcessCreation. Keys not found in {0}", request);
                return;
            }

            // Only the first collected key is used, converted to decimal for AddViewer; any
            // further keys are ignored.
            _dataManager.AddViewer(wrapper.LightData.Keys.First().ConvertTo<decimal>(), request.userData.SessionID, transaction);
        }

        private bool AcceptRequest(DataRequest request, out bool isCreateMode, out long objectID)
        {
            isCreateMode = false;
            objectID = 0;
            // Missing request, query or user data means the filter has nothing to act on.
            if (request == null || request.Query == null || request.userData == null)
            {
                return false;
            }

            // Requests from the system account never get a viewer entry.
            if (request.userData.IsSystem())
            {
                log.DebugFormat("AcceptRequest. {0} Server account. Skipped", request);
                return false;
            }

            // ReSharper disable once IdentifierTypo
            if (!request.Query.Entity.IsSuccessorOf("OBJECT"))
            {
                // Only entities in the "OBJECT" hierarchy carry viewers.
                return false;
            }

            // The action is matched with exact, case-sensitive string equality, and the query must
            // also be a write query.
            if (request.Action == "CREATE" && request.Query is IWriteQuery)
            {
                // isCreateMode is set before the creation check; if that check fails, the caller
                // ignores the mode.
                isCreateMode = true;
                return AcceptCreateRequest(request);
            }

            if (request.Action == "UPDATE" && request.Query is IWriteQuery)
            {
                return AcceptUpdateRequest(request, out objectID);
            }

            // Any other action, or a CREATE or UPDATE whose query is not a write query, passes
            // through.
            log.DebugFormat("AcceptRequest. Skipped {0}", request);
            return false;
        }

        // ReSharper disable once IdentifierTypo
        private bool AcceptUpdateRequest(DataRequest request, out long objectId)
        {
            objectId = 0;
            var entity = request.Query.Entity;
            // The entity itself must define a Viewers attribute; the request must also set it
            // somewhere in its query tree.
            var attribute = entity.GetAttribute("Viewers");
            if (attribute == null)
            {
                log.DebugFormat("AcceptUpdateRequest. No Viewers attrbute. Skipped {0}", request);
                return false;
            }

            var rwq = request.Query.Cast<IWriteQuery>();
            // The update is accepted only when Viewers appears in the tree and a usable object key
            // can also be read.
            if (FindViewersRecursive(request, rwq))
            {
                if (ExtractKey(request, ref objectId, rwq, entity))
                {
                    return true;
                }

                return false;
            }

            log.DebugFormat("AcceptUpdateRequest. No Viewers attribute. Skipped {0}", request);
            return false;
        }

        private bool AcceptCreateRequest(DataRequest request)
        {
            // Creation needs no key check here, because the key comes from the receiver after the
            // row is written.
            var attribute = request.Query.Entity.GetAttribute("Viewers");
            if (attribute == null)
            {
                log.DebugFormat("AcceptCreateRequest. No Viewers attrbute in the Entity. Skipped {0}", request);
                return false;
            }

            var wq = request.Query.Cast<IModifyingQuery2>();
            // Acceptance depends only on whether any query in the tree sets Viewers.
            return FindViewersRecursive(request, wq);
        }

        /// <summary>
        /// Depth-first search that checks the current query first, then its parent chain, then each
        /// sequenced parent query, and stops at the first match.
        /// </summary>
        private static bool FindViewersRecursive(DataRequest request, IModifyingQuery2 wq)
        {
            if (wq.Attributes.Contains("Viewers"))
            {
                log.DebugFormat("AcceptCreateRequest. Viewers entry found. Accepted {0}", request);
                return true;
            }

            if (wq.ParentQuery != null)
            {
                if (FindViewersRecursive(request, wq.ParentQuery))
                {
                    return true;
                }
            }

            // ReSharper disable once LoopCanBeConvertedToQuery - too deep logic
            foreach (var child in wq.ParentSeqQueries)
            {
                if (FindViewersRecursive(request, child))
                {
                    return true;
                }
            }

            // The skip is logged at every visited node without a match, so a deep tree writes
            // several such lines for one request.
            log.DebugFormat("AcceptCreateRequest. No Viewers attribute in the Request. Skipped {0}", request);
            return false;
        }

        // ReSharper disable once InconsistentNaming
        private static void RemoveViewersRecursive(IModifyingQuery2 wq)
        {
            // The Contains check avoids calling Remove when the attribute is absent.
            if (wq.Attributes.Contains("Viewers"))
            {
                wq.Attributes.Remove("Viewers");
            }

            // The walk covers the same nodes as FindViewersRecursive, so every place that was
            // accepted is also stripped.
            if (wq.ParentQuery != null)
            {
                RemoveViewersRecursive(wq.ParentQuery);
            }

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var child in wq.ParentSeqQueries)
            {
                RemoveViewersRecursive(child);
            }

            // Write queries also keep an attribute order list; Viewers is removed there too, so
            // the list names no attribute that is no longer set.
            var rwq = wq as IWriteQuery;
            if (rwq != null)
            {
                rwq.OrderAttributes.Remove("Viewers");
            }
        }

        /// <summary>
        /// The model key name is looked up first, then the database key name, both on the top-level
        /// entity even when recursing into parent queries.
        /// </summary>
        private static bool ExtractKey(DataRequest request, ref long objectId, IModifyingQuery2 wq, IEntity entity)
        {
            IAttributeEntry tag = null;
            if (wq.Attributes.Contains(entity.SingleModelKey.Name))
            {
                tag = wq.Attributes[entity.SingleModelKey.Name];
            }
            else if (wq.Attributes.Contains(entity.SingleDatabaseKey.Name))
            {
                tag = wq.Attributes[entity.SingleDatabaseKey.Name];
            }
            else
            {
                log.DebugFormat("AcceptUpdateRequest. No key attribute found. Skipped {0}", request);
                return false;
            }

            var value = tag.Value;
            // A string value is either the placeholder that points to the parent query or a
            // literal key to parse.
            if (value is string)
            {
                var str = (string)value;
                // The placeholder is compared ignoring case. The key is then taken from
                // ParentQuery if there is one, otherwise from the first sequenced parent query.
                if (string.Compare(str, "%ParentID%", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (wq.ParentQuery != null)
                    {
                        return ExtractKey(request, ref objectId, wq.ParentQuery, entity);
                    }

                    if (wq.ParentSeqQueries.Count > 0)
                    {
                        return ExtractKey(request, ref objectId, wq.ParentSeqQueries[0], entity);
                    }

                    log.DebugFormat("AcceptUpdateRequest. Parent key value is not found. Skipped {0}", request);
                    return false;
                }

                // A literal such as "123" becomes objectId 123; text that does not convert rejects
                // the request.
                if (!CommonUtils.TryConvertTo(str, out objectId))
                {
                    log.DebugFormat("AcceptUpdateRequest. Bad key value [{1}]. Skipped {0}", request, value);
                    return false;
                }

                log.DebugFormat("AcceptUpdateRequest. Key value = [{1}] = {2}. Accepted {0}", request, value, objectId);
                return true;
            }

            // A non-string value such as a decimal 42 becomes 42; a value that converts to 0 is
            // treated as no key.
            objectId = value.ConvertToLong();
            if (objectId == 0)
            {
                log.DebugFormat("AcceptUpdateRequest. Key value is ZERO. Skipped {0}", request);
                return false;
            }

            log.DebugFormat("AcceptUpdateRequest. Key value = [{1}] = {2}. Accepted {0}", request, value, objectId);
            return true;
        }
    }
}
