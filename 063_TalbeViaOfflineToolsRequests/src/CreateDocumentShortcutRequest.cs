/*
 * Stores a folder ID and a document ID and, when executed, asks
 * IDataManager.CreateDocumentShortcut to make the shortcut within the given session, returning its
 * result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class CreateDocumentShortcutRequest:IRequest
    {
        /// <summary>
        /// Both IDs are long, unlike the int IDs in most other requests here.
        /// </summary>
        private long _folderID;
        private long _documentID;

        public long FolderID
        {
            get { return _folderID; }
            set { _folderID = value; }
        }

        public long DocumentID
        {
            get { return _documentID; }
            set { _documentID = value; }
        }

        public CreateDocumentShortcutRequest(long folderID, long documentID)
        {
            _folderID = folderID;
            _documentID = documentID;
        }

        private CreateDocumentShortcutRequest()
        {
        }

        public RequestResult Execute(System.Guid sessionId, IDataManager dataManager)
        {
            // Folder comes before document in this call, matching the constructor's order.
            return dataManager.CreateDocumentShortcut(sessionId, _folderID, _documentID);
        }
    }
}
