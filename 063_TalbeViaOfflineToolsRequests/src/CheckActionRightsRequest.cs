/*
 * Captures the seven arguments of an action-rights check so the check can be stored and run later
 * as an IRequest. The constructor copies each argument into its field, and the properties let any
 * of them be read or replaced afterwards. Execute forwards all seven plus the session ID to
 * IDataManager.CheckActionRights and returns its RequestResult as is.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class CheckActionRightsRequest:IRequest
    {
        private string _mainAction;
        private string _subAction;
        /// <summary>
        /// Parent and object are CompoundKey values, not plain IDs, and whatever these fields hold
        /// when Execute runs is what the data manager receives.
        /// </summary>
        private CompoundKey _parentGuid;
        private CompoundKey _objectGuid;
        private string _parentEntityName;
        private string _childEntityName;
        private string _childName;

        public string MainAction
        {
            get { return _mainAction; }
            set { _mainAction = value; }
        }

        public string SubAction
        {
            get { return _subAction; }
            set { _subAction = value; }
        }

        public CompoundKey ParentGuid
        {
            get { return _parentGuid; }
            set { _parentGuid = value; }
        }

        public CompoundKey ObjectGuid
        {
            get { return _objectGuid; }
            set { _objectGuid = value; }
        }

        public string ParentEntityName
        {
            get { return _parentEntityName; }
            set { _parentEntityName = value; }
        }

        public string ChildEntityName
        {
            get { return _childEntityName; }
            set { _childEntityName = value; }
        }

        public string ChildName
        {
            get { return _childName; }
            set { _childName = value; }
        }

        public CheckActionRightsRequest(string mainAction, string subAction, CompoundKey parentGuid, CompoundKey objectGuid,
            string parentEntityName, string childEntityName, string childName)
        {
            _mainAction = mainAction;
            _subAction = subAction;
            _parentGuid = parentGuid;
            _objectGuid = objectGuid;
            _parentEntityName = parentEntityName;
            _childEntityName = childEntityName;
            _childName = childName;
        }

        /// <summary>
        /// Private and empty, so only reflection can create an instance this way, and every string
        /// and key keeps its default.
        /// </summary>
        private CheckActionRightsRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // Unlike most requests here, the session ID is passed last, after the seven check
            // arguments, so keep this order if the signature changes.
            return dataManager.CheckActionRights(_mainAction, _subAction, _parentGuid, _objectGuid, _parentEntityName, _childEntityName,
                                          _childName, sessionId);
        }
    }
}
