using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Represents a collection of <see cref="IAsyncResultEx{TResult,TState}" /> objects
    /// </summary>
    public sealed class AsyncResultExCollection : IdentifiableCollection
    {
        /// <summary>
        /// Keys combine action, load mode and list name; each value is the UID of a request also
        /// held in the base collection. Equal keys map to a single request.
        /// </summary>
        private readonly IDictionary<RequestInfo, Guid> _requestInfoToIDMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncResultExCollection"/> class.
        /// </summary>
        public AsyncResultExCollection()
        {
            _requestInfoToIDMap = new Dictionary<RequestInfo, Guid>();
        }

        /// <summary>
        /// Gets the <see cref="IAsyncResultEx"/> with the specified id in the collection.
        /// </summary>
        public IAsyncResultEx this[Guid asyncID]
        {
            get { return base[(CompoundKey)asyncID] as IAsyncResultEx; }
        }

        /// <summary>
        /// Adds the specified <see cref="IAsyncResultEx"/> to collection.
        /// </summary>
        /// <param name="asyncResult">The <see cref="IAsyncResultEx"/> to add.</param>
        public void Add(IAsyncResultEx asyncResult)
        {
            base.Add(asyncResult);
            // Every call uses the same key, an action of string.Empty with no mode or list, so a
            // later Add of this overload replaces the earlier request's map entry.
            _requestInfoToIDMap[new RequestInfo(string.Empty)] = asyncResult.UID;
        }

        /// <summary>
        /// Adds the specified <see cref="IAsyncResultEx"/> to collection.
        /// </summary>
        /// <param name="asyncResult">The <see cref="IAsyncResultEx"/> to add.</param>
        /// <param name="loadMode">LoadMode value</param>
        public void Add(IAsyncResultEx asyncResult, string loadMode)
        {
            base.Add(asyncResult);
            RequestInfo requestInfo = new RequestInfo("READ", loadMode);
            // When a request for this load mode is already registered, the new one is still stored
            // in the base collection but GetRequestForMode keeps returning the first.
            if (!_requestInfoToIDMap.ContainsKey(requestInfo))
            {
                _requestInfoToIDMap.Add(requestInfo, asyncResult.UID);
            }
        }

        /// <summary>
        /// Adds the specified <see cref="IAsyncResultEx"/> to collection.
        /// </summary>
        public void Add(IAsyncResultEx asyncResult, string loadMode, string listName)
        {
            base.Add(asyncResult);
            // Unlike the two-argument Add, a duplicate action, mode and list combination throws
            // here, after base.Add has already run.
            _requestInfoToIDMap.Add(new RequestInfo("READ", loadMode, listName), asyncResult.UID);
        }

        /// <summary>
        /// Registers <see cref="IAsyncResultEx"/> for specified action.
        /// </summary>
        /// <param name="action">Type of request.</param>
        /// <param name="request">The <see cref="IAsyncResultEx"/> to make.</param>
        public void AddRequestForAction(string action, IAsyncResultEx request)
        {
            base.Add(request);
            _requestInfoToIDMap.Add(new RequestInfo(action), request.UID);
        }

        /// <summary>
        /// Gets the request for specified <paramref name="loadMode"/> or <code>null</code>.
        /// </summary>
        /// <param name="loadMode">Mode the request was created with.</param>
        /// <returns>
        /// Request for specified <paramref name="loadMode"/> or <code>null</code>.
        /// </returns>
        public IAsyncResultEx GetRequestForMode(string loadMode)
        {
            // Passing a null list name matches only entries added without a list, such as those
            // from Add(asyncResult, loadMode).
            return GetRequestForMode(loadMode, null);
        }

        /// <summary>
        /// Gets the request for specified <paramref name="loadMode"/> or <code>null</code>.
        /// </summary>
        /// <param name="loadMode">Mode the request was created with.</param>
        /// <returns>
        /// Request for specified <paramref name="loadMode"/> or <code>null</code>.
        /// </returns>
        public IAsyncResultEx GetRequestForMode(string loadMode, string listName)
        {
            // Lookups are by value equality of all three fields, so "READ" must match the action
            // used by the Add overloads.
            RequestInfo requestInfo = new RequestInfo("READ", loadMode, listName);

            // retreive request
            Guid requestId;
            if (!_requestInfoToIDMap.TryGetValue(requestInfo, out requestId))
            {
                // such mode doesn't exists
                return null;
            }

            return RefineRequest(requestId);
        }

        /// <summary>
        /// Gets the requests for specified <paramref name="listName"/> or <code>null</code>.
        /// </summary>
        /// <param name="listName">List name the requests was created with.</param>
        /// <returns>
        /// Request for specified <paramref name="listName"/> or <code>null</code>.
        /// </returns>
        public IEnumerable<IAsyncResultEx> GetRequestsForList(string listName)
        {
            List<IAsyncResultEx> requests = new List<IAsyncResultEx>();
            Guid requestID;
            IAsyncResultEx refinedRequest;
            // The keys are copied first because RefineRequest may remove an entry from the map
            // during the loop, which would break enumeration of the live key collection.
            foreach (RequestInfo requestInfo in new List<RequestInfo>(_requestInfoToIDMap.Keys))
            {
                if (requestInfo.ListName == listName)
                {
                    requestID = _requestInfoToIDMap[requestInfo];
                    refinedRequest = RefineRequest(requestID);
                    if (refinedRequest != null)
                    {
                        requests.Add(refinedRequest);
                    }
                }
            }

            return requests;
        }

        /// <summary>
        /// Gets the request action of request with the specified identifier.
        /// </summary>
        /// <param name="requestID">The request identifier.</param>
        /// <returns>
        /// current request action
        /// </returns>
        public string GetRequestAction(Guid requestID)
        {
            // Linear scan: the map is keyed by RequestInfo, not by UID. When several keys point at
            // the same UID, whichever the dictionary yields first wins.
            foreach (RequestInfo requestInfo in _requestInfoToIDMap.Keys)
            {
                if (_requestInfoToIDMap[requestInfo] == requestID)
                {
                    // Null is returned both when the UID is unknown and when the matching entry
                    // was stored with a null action.
                    return requestInfo.ActionName;
                }
            }

            return null;
        }

        public string GetRequestListName(Guid requestID)
        {
            foreach (KeyValuePair<RequestInfo, Guid> requestInfoAndID in _requestInfoToIDMap)
            {
                if (requestInfoAndID.Value == requestID)
                {
                    // Null is returned both for an unknown UID and for requests registered without
                    // a list name.
                    return requestInfoAndID.Key.ListName;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the request for specified <paramref name="action"/> or <code>null</code>.
        /// </summary>
        /// <param name="action">Action the request was created with.</param>
        /// <returns>
        /// Request for specified <paramref name="action"/> or <code>null</code>.
        /// </returns>
        public IAsyncResultEx GetRequestForAction(string action)
        {
            var requestInfo = new RequestInfo(action);
            if (_requestInfoToIDMap.ContainsKey(requestInfo))
            {
                Guid requestId = _requestInfoToIDMap[requestInfo];
                return RefineRequest(requestId);
            }

            return null;
        }

        /// <summary>
        /// Removes the specified <see cref="IAsyncResultEx"/> from collection.
        /// </summary>
        /// <param name="asyncResult">The <see cref="IAsyncResultEx"/> to remove.</param>
        public void Remove(IAsyncResultEx asyncResult)
        {
            // If the UID is not found in the map, no map entry is removed.
            RequestInfo requestInfoKey = null;
            foreach (KeyValuePair<RequestInfo, Guid> keyValuePair in _requestInfoToIDMap)
            {
                if (keyValuePair.Value == asyncResult.UID)
                {
                    requestInfoKey = keyValuePair.Key;
                    // Only the first key with this UID is removed; any other keys mapped to the
                    // same UID stay behind.
                    break;
                }
            }

            if (requestInfoKey != null)
            {
                _requestInfoToIDMap.Remove(requestInfoKey);
            }

            base.Remove(asyncResult);
        }

        private IAsyncResultEx RefineRequest(Guid requestID)
        {
            // Returns null when the base collection no longer holds the UID, for example when the
            // request was removed there directly.
            IAsyncResultEx asyncResult = this[requestID];

            if (asyncResult == null)
            {
                return null;
            }

            // Failed requests are evicted when they are looked up, so callers never receive them
            // and a new request can take their key. Requests that completed without errors stay
            // and are still returned.
            if (asyncResult.IsCompleted && asyncResult.HasErrors)
            {
                Remove(asyncResult);
                return null;
            }

            return asyncResult;
        }

        /// <summary>
        /// Holds information about request
        /// </summary>
        public sealed class RequestInfo : IEquatable<RequestInfo>
        {
            private readonly string _actionName;
            private readonly string _listName;
            private readonly string _loadMode;

            /// <summary>
            /// Initializes a new instance of the <see cref="RequestInfo"/> class.
            /// </summary>
            /// <param name="actionName">Name of the action.</param>
            public RequestInfo(string actionName)
                : this(actionName, null, null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RequestInfo" /> class.
            /// </summary>
            /// <param name="actionName">Name of the action.</param>
            /// <param name="loadModeName">Name of the load mode.</param>
            public RequestInfo(string actionName, string loadModeName)
                : this(actionName, loadModeName, null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RequestInfo"/> class.
            /// </summary>
            /// <param name="actionName">Name of the action.</param>
            /// <param name="loadModeName">Name of the load mode.</param>
            public RequestInfo(string actionName, string loadModeName, string list)
            {
                _actionName = actionName;
                _loadMode = loadModeName;
                _listName = list;
            }

            /// <summary>
            /// Gets the name of the action.
            /// </summary>
            /// <value>The name of the action.</value>
            public string ActionName
            {
                get { return _actionName; }
            }

            /// <summary>
            /// Gets the name of the list.
            /// </summary>
            public string ListName
            {
                get { return _listName; }
            }

            /// <summary>
            /// Gets the name of the load mode.
            /// </summary>
            /// <value>The name of the load mode.</value>
            public string LoadMode
            {
                get { return _loadMode; }
            }

            #region IEquatable<AsyncResultExCollection.RequestInfo> Members

            /// <summary>
            /// Determines whether the specified other is equal to this instance.
            /// </summary>
            /// <param name="other">The other.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="AsyncResultExCollection.RequestInfo" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public bool Equals(RequestInfo other)
            {
                if (other == null)
                {
                    return false;
                }

                // All three fields must match with ordinal string equality; null matches only
                // null, so ("READ", mode) and ("READ", mode, null) are the same key.
                return ActionName == other.ActionName &&
                       ListName == other.ListName &&
                       LoadMode == other.LoadMode;
            }

            #endregion

            /// <summary>
            /// Serves as a hash function for a particular type.
            /// </summary>
            /// <returns>
            /// A hash code for the current <see cref="T:System.Object"/>.
            /// </returns>
            public override int GetHashCode()
            {
                // XOR of the field hashes with null fields skipped, so equal instances hash alike.
                // Order does not matter, and two equal non-null fields cancel each other out:
                // ("A", "A", null) hashes the same as (null, null, null), which is 0.
                var result = 0;
                if (ActionName != null)
                {
                    result = result ^ ActionName.GetHashCode();
                }

                if (ListName != null)
                {
                    result = result ^ ListName.GetHashCode();
                }

                if (LoadMode != null)
                {
                    result = result ^ LoadMode.GetHashCode();
                }

                return result;
            }

            /// <summary>
            /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
            /// </summary>
            /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
            /// <returns>
            /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
            /// </returns>
            public override bool Equals(object obj)
            {
                return Equals(obj as RequestInfo);
            }
        }
    }
}
