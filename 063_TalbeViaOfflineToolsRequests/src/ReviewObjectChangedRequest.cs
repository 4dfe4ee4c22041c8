/*
 * Packages a check on one object for changes. It carries the object's id and key name, the time of
 * the last check, an entity name, group attributes, a members list, and a flag for loading changed
 * data. Execute passes all seven, unchanged, to the data manager's ReviewObjectChanged with the
 * session id and returns its result.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;
using TalbeVia.CommonTypes.ServerTypes;


namespace TalbeVia.Offline.Tools.Requests
{
    public class ReviewObjectChangedRequest : IRequest
    {
        private int _objectID;
        private string _objectKeyName;
        /// <summary>
        /// The reference time for the check. It is stored as given, and a default DateTime is
        /// forwarded as is.
        /// </summary>
        private DateTime _lastCheck;
        private string _entityName;
        private GroupAttributes _groupAttributes;
        private string[] _members;
        /// <summary>
        /// Forwarded as the last argument; this request does not read it itself.
        /// </summary>
        private bool _isLoadChangedData;

        public int ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public string ObjectKeyName
        {
            get { return _objectKeyName; }
            set { _objectKeyName = value; }
        }

        public DateTime LastCheck
        {
            get { return _lastCheck; }
            set { _lastCheck = value; }
        }

        public string EntityName
        {
            get { return _entityName; }
            set { _entityName = value; }
        }

        public GroupAttributes GroupAttributes
        {
            get { return _groupAttributes; }
            set { _groupAttributes = value; }
        }

        public string[] Members
        {
            get { return _members; }
            set { _members = value; }
        }

        public bool IsLoadChangedData
        {
            get { return _isLoadChangedData; }
            set { _isLoadChangedData = value; }
        }

        /// <summary>
        /// Stores the seven values in the order Execute forwards them. The members array is kept by
        /// reference, not copied.
        /// </summary>
        public ReviewObjectChangedRequest(int objectID, string objectKeyName, DateTime lastCheck,
            string entityName, GroupAttributes groupAttributes, string[] members, bool isLoadChangedData)
        {
            _objectID = objectID;
            _objectKeyName = objectKeyName;
            _lastCheck = lastCheck;
            _entityName = entityName;
            _groupAttributes = groupAttributes;
            _members = members;
            _isLoadChangedData = isLoadChangedData;
        }

        private ReviewObjectChangedRequest()
        {
        }
        #region IRequest Members

        /// <summary>
        /// Returns whatever the data manager produces, without looking at it.
        /// </summary>
        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.ReviewObjectChanged(sessionId, _objectID, _objectKeyName,
                _lastCheck, _entityName, _groupAttributes, _members, _isLoadChangedData);
        }

        #endregion
    }
}
