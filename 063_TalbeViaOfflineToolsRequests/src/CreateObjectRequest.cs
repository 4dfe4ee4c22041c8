/*
 * Describes an object creation: an operation type name, an object type, a parent ID and a member
 * map, plus optional ObjectDataRequest entries passed along to the data manager. Execute forwards
 * all of these with the session ID to IDataManager.CreateObject and returns its result. The second
 * constructor chains to the first and then stores the return list, so both constructors share one
 * setup path.
 */
using System;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Requests;
using ObdeRa.Requests;

namespace TalbeVia.Offline.Tools.Requests
{
    public class CreateObjectRequest : IRequest,IReturnedObjectsRequest
    {
        private SerializableDictionary<string, object> _members;
        private string _objectType;
        private string _operationTypeName;
        private int _parentID;
        /// <summary>
        /// This stays null unless the second constructor or the setter supplies it, and it goes to
        /// the data manager unchanged either way.
        /// </summary>
        private ObjectDataRequest[] _objectsToReturn;

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public int ParentID
        {
            get { return _parentID; }
            set { _parentID = value; }
        }

        public string OperationTypeName
        {
            get { return _operationTypeName; }
            set { _operationTypeName = value; }
        }

        public string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public SerializableDictionary<string, object> Members
        {
            get { return _members; }
            set { _members = value; }
        }

        public CreateObjectRequest(string operationTypeName, string objectType, int parentID, 
            IDictionary<string,object> members)
        {
            _operationTypeName = operationTypeName;
            _objectType = objectType;
            _parentID = parentID;
            // Members are stored as the SerializableDictionary that FromDictionary produces, not
            // as the caller's IDictionary.
            _members = SerializableDictionary<string, object>.FromDictionary(members);
        }

        public CreateObjectRequest(string operationTypeName, string objectType, int parentID,
            IDictionary<string, object> members, ObjectDataRequest[] objectsToReturn)
            : this(operationTypeName, objectType, parentID, members)
        {
            _objectsToReturn = objectsToReturn;
        }
        
        private CreateObjectRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The argument order is session, operation, type, parent, members, return list, which
            // differs from the constructor's order only by the leading session ID.
            return dataManager.CreateObject(sessionId, _operationTypeName, _objectType, _parentID, _members, _objectsToReturn);
        }
    }
}
