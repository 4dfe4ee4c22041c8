/*
 * Holds a document ID and XmlExportOptions and, in Execute, passes both with the session ID to
 * IDataManager.ExportDocumentToXml, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class ExportDocumentToXmlRequest : IRequest
    {
        /// <summary>
        /// This is a Guid, whereas the document deletion and fetch requests use numeric IDs.
        /// </summary>
        private Guid _documentID;

        private XmlExportOptions _options;

        public Guid DocumentID
        {
            get { return _documentID; }
            set { _documentID = value; }
        }

        public XmlExportOptions Options
        {
            get { return _options; }
            set { _options = value; }
        }

        public ExportDocumentToXmlRequest(Guid documentID, XmlExportOptions options)
        {
            _documentID = documentID;
            _options = options;
        }

        /// <summary>
        /// Private and empty, so only reflection can call it.
        /// </summary>
        private ExportDocumentToXmlRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.ExportDocumentToXml(sessionId, _documentID, _options);
        }
    }
}
