/*
 * Holds a folder ID and a constraint string and, in Execute, passes them with the session ID to
 * IDataManager.GetFolderInstructionsCount, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class GetFolderInstructionsCountRequest:IRequest
    {
        private int _folderID;
        /// <summary>
        /// The constraint is stored and forwarded as given, so null or empty reaches the data
        /// manager unchanged.
        /// </summary>
        private string _constraint;

        public int FolderID
        {
            get { return _folderID; }
            set { _folderID = value; }
        }

        public string Constraint
        {
            get { return _constraint; }
            set { _constraint = value; }
        }

        public GetFolderInstructionsCountRequest(int folderID, string constraint)
        {
            _folderID = folderID;
            _constraint = constraint;
        }

        /// <summary>
        /// Private and empty, so only reflection can call it.
        /// </summary>
        private GetFolderInstructionsCountRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.GetFolderInstructionsCount(sessionId, _folderID, _constraint);
        }
    }
}
