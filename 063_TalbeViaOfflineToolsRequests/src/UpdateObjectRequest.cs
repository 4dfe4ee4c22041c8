/*
 * Describes an update of one object: an operation type name, the object id, its type name, a
 * string-keyed map of member values, the caller's last update time and optional objects to return.
 * Execute passes all of them with the session id to the data manager's UpdateObject and returns
 * its result. ObjectType and ObjectsToReturn are also exposed through IReturnedObjectsRequest.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Offline.Requests;
using TalbeVia.Offline.Common;
using ObdeRa.Requests;

namespace TalbeVia.Offline.Tools.Requests {
    public class UpdateObjectRequest : IRequest, IReturnedObjectsRequest {
        private string _operationTypeName;
        private int _objectID;
        private string _objectType;

        private SerializableDictionary<string, object> _members;

        private ObjectDataRequest[] _objectsToReturn;
        private DateTime _lastUpdateTime;

        #region IReturnedObjectsRequest Members

        public string ObjectType {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public ObjectDataRequest[] ObjectsToReturn {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        #endregion

        public SerializableDictionary<string, object> Members {
            get { return _members; }
            set { _members = value; }
        }

        public int ObjectID {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public string OperationTypeName {
            get { return _operationTypeName; }
            set { _operationTypeName = value; }
        }

        #region ICheckedRequest Members

        /// <summary>
        /// Despite the region name, the class does not implement ICheckedRequest, so this time is
        /// reached only through the UpdateObjectRequest type itself.
        /// </summary>
        public DateTime LastUpdateTime {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        #endregion

        /// <summary>
        /// Members is converted to a SerializableDictionary here, and ObjectsToReturn stays null
        /// with this constructor.
        /// </summary>
        public UpdateObjectRequest(string operationTypeName, int objectID, IDictionary<string, object> members, DateTime lastUpdateTime, string objectType) {
            _operationTypeName = operationTypeName;
            _objectID = objectID;
            _members = SerializableDictionary<string, object>.FromDictionary(members);
            _lastUpdateTime = lastUpdateTime;
            _objectType = objectType;
        }

        /// <summary>
        /// Chains to the five-argument constructor and then sets the objects to return. objectType
        /// stays the last parameter in this signature too.
        /// </summary>
        public UpdateObjectRequest(string operationTypeName, int objectID, IDictionary<string, object> members, 
            DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn, string objectType)
            : this(operationTypeName, objectID, members, lastUpdateTime, objectType) {
            _objectsToReturn = objectsToReturn;
        }

        private UpdateObjectRequest() { }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager) {
            return dataManager.UpdateObject(sessionId, _operationTypeName, _objectID, _members, _lastUpdateTime, _objectsToReturn, _objectType);
        }
        #endregion
    }
}
