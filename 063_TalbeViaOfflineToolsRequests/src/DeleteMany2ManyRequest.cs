/*
 * Records an object type and a member map and, in Execute, passes them with the session ID to
 * IDataManager.DeleteMany2Many, returning its result. It takes the same constructor arguments as
 * CreateMany2ManyRequest. The map is likewise converted to a SerializableDictionary up front.
 */
using System;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Requests;

namespace TalbeVia.Offline.Tools.Requests
{
    public class DeleteMany2ManyRequest : IRequest
    {
        private string _objectType;

        private SerializableDictionary<string,object> _members;

        public SerializableDictionary<string, object> Members
        {
            get { return _members; }
            set { _members = value; }
        }

        public string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public DeleteMany2ManyRequest(string objectType, IDictionary<string,object> members)
        {
            _objectType = objectType;
            // Execute and Members both see this converted map, not the caller's dictionary.
            _members = SerializableDictionary<string, object>.FromDictionary(members);
        }

        private DeleteMany2ManyRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.DeleteMany2Many(sessionId, _objectType, _members);
        }
    }
}
