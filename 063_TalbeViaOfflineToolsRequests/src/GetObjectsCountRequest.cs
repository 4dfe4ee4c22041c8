/*
 * Pairs an object type name with a constraint string and, on Execute, asks the data manager for a
 * count of matching objects under the session, returning the result unchanged.
 */
using System;
using TalbeVia.CommonTypes.Client;
using TalbeVia.Offline.Common;


namespace TalbeVia.Offline.Tools.Requests
{
    public class GetObjectsCountRequest : IRequest
    {
        private string _objectType;
        private string _constraint;

        public string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public string Constraint
        {
            get { return _constraint; }
            set { _constraint = value; }
        }

        public GetObjectsCountRequest(string objectType, string constraint)
        {
            _objectType = objectType;
            _constraint = constraint;
        }

        private GetObjectsCountRequest()
        {
        }

        #region IRequest Members

        /// <summary>
        /// Both strings are forwarded exactly as stored, so a null or empty constraint reaches the
        /// data manager as is.
        /// </summary>
        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.GetObjectsCount(sessionId, _objectType, _constraint);
        }

        #endregion
    }
}
