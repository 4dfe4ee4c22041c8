/*
 * Carries a set of version ids and, on Execute, asks the data manager to lock the files of those
 * versions under the session, returning its result.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;


namespace TalbeVia.Offline.Tools.Requests
{
    public class LockFilesForVersionsRequest : IRequest
    {
        private long[] _versionIDs;

        public long[] VersionIDs
        {
            get { return _versionIDs; }
            set { _versionIDs = value; }
        }

        public LockFilesForVersionsRequest(long[] versionIDs)
        {
            // The array is kept by reference rather than copied, so changes the caller makes to it
            // before Execute runs are what gets sent.
            _versionIDs = versionIDs;
        }

        private LockFilesForVersionsRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.LockFilesForVersions(sessionId, _versionIDs);
        }

        #endregion
    }
}
