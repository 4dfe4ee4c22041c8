/*
 * Describes a document fetch by its type ID and document ID, a DocumentType value,
 * GroupAttributes, a list of member names and a flag to disable logging. The constructor sets all
 * six, and each property exposes one field for reading or replacement. Execute passes all six
 * after the session ID to IDataManager.GetDocument and returns its result unchanged.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class GetDocumentRequest : IRequest
    {
        private long _documentTypeID;
        private long _documentID;
        private DocumentType _documentType;
        private GroupAttributes _groupAttributes;
        /// <summary>
        /// The array reference is stored, not copied, so edits the caller makes to the same array
        /// before Execute change what is requested.
        /// </summary>
        private string[] _members;
        /// <summary>
        /// This flag is forwarded as is, and this class does nothing else with it.
        /// </summary>
        private bool _disableLogging;

        public long DocumentTypeID
        {
            get
            {
                return _documentTypeID;
            }
            set
            {
                _documentTypeID = value;
            }
        }

        public long DocumentID
        {
            get
            {
                return _documentID;
            }
            set
            {
                _documentID = value;
            }
        }

        public DocumentType DocumentType
        {
            get
            {
                return _documentType;
            }
            set
            {
                _documentType = value;
            }
        }

        public GroupAttributes GroupAttributes
        {
            get
            {
                return _groupAttributes;
            }
            set
            {
                _groupAttributes = value;
            }
        }

        public string[] Members
        {
            get
            {
                return _members;
            }
            set
            {
                _members = value;
            }
        }

        public bool DisableLogging
        {
            get
            {
                return _disableLogging;
            }
            set
            {
                _disableLogging = value;
            }
        }

        public GetDocumentRequest(long documentTypeID, long documentID, DocumentType documentType, 
            GroupAttributes groupAttributes, string[] members, bool disableLogging)
        {
            _documentTypeID = documentTypeID;
            _documentID = documentID;
            _documentType = documentType;
            _groupAttributes = groupAttributes;
            _members = members;
            _disableLogging = disableLogging;
        }

        /// <summary>
        /// Private and empty, so it is usable only through reflection and leaves both IDs at 0, the
        /// flag false and members null.
        /// </summary>
        private GetDocumentRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The order matches the constructor's, with the session ID first.
            return dataManager.GetDocument(sessionId, _documentTypeID, _documentID, _documentType, _groupAttributes, 
                _members, _disableLogging);
        }
    }
}
