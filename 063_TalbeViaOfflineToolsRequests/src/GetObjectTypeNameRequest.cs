/*
 * Carries one object id and, on Execute, asks the data manager for that object's type name under
 * the given session, returning the result unchanged.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;
using log4net;


namespace TalbeVia.Offline.Tools.Requests
{
    public class GetObjectTypeNameRequest : IRequest
    {
        private int _objectID;

        public int ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public GetObjectTypeNameRequest(int objectID)
        {
            _objectID = objectID;
        }

        private GetObjectTypeNameRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.GetObjectTypeName(sessionId, _objectID);
        }
    }
}
