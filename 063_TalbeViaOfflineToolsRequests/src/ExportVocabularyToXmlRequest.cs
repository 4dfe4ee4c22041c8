/*
 * Holds an object type, a list of object IDs and XmlExportOptions and, in Execute, passes them
 * with the session ID to IDataManager.ExportVocabularyToXml, returning that result.
 */
using System;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class ExportVocabularyToXmlRequest : IRequest
    {
        private string _objectType;

        private List<Guid> _objectIDs;

        private XmlExportOptions _options;

        public XmlExportOptions Options
        {
            get { return _options; }
            set { _options = value; }
        }

        public List<Guid> ObjectIDs
        {
            get { return _objectIDs; }
            set { _objectIDs = value; }
        }

        public string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public ExportVocabularyToXmlRequest(string objectType, IEnumerable<Guid> objectIDs, XmlExportOptions options)
        {
            _objectType = objectType;
            // The sequence is copied into a new list, so later changes to the caller's collection
            // do not reach the request. A lazy query is enumerated once, here, and a null argument
            // stays null rather than becoming an empty list.
            _objectIDs = objectIDs != null ? new List<Guid>(objectIDs) : null;
            _options = options;
        }

        private ExportVocabularyToXmlRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.ExportVocabularyToXml(sessionId, _objectType, _objectIDs, _options);
        }
    }
}
