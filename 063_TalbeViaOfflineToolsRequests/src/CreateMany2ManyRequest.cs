/*
 * Records an object type and a member map keyed by name and, in Execute, passes them with the
 * session ID to IDataManager.CreateMany2Many, returning its result. The constructor turns the
 * incoming IDictionary into a SerializableDictionary. That converted map is what Members exposes
 * and what Execute sends.
 */
using System;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Requests;

namespace TalbeVia.Offline.Tools.Requests
{
    public class CreateMany2ManyRequest:IRequest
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

        public CreateMany2ManyRequest(string objectType, IDictionary<string,object> members)
        {
            _objectType = objectType;
            // Any IDictionary implementation is accepted here, but later reads and the Execute
            // call see only the converted SerializableDictionary.
            _members = SerializableDictionary<string, object>.FromDictionary(members);
        }

        private CreateMany2ManyRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.CreateMany2Many(sessionId, _objectType, _members);
        }
    }
}
