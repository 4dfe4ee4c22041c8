/*
 * Carries an XML string and a journal id, and on Execute asks the data manager to register a
 * document from that XML in that journal, returning the result unchanged.
 */
using System;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;

namespace TalbeVia.Offline.Tools.Requests
{
    public class RegisterDocumentFromXmlRequest : IRequest
    {
        private string _xml;
        private long _journalId;

        public string XML
        {
            get { return _xml; }
            set { _xml = value; }
        }

        public long JournalId
        {
            get { return _journalId; }
            set { _journalId = value; }
        }

        public RegisterDocumentFromXmlRequest(string xml, long journalId)
        {
            _xml = xml;
            _journalId = journalId;
        }

        private RegisterDocumentFromXmlRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The XML is forwarded as a plain string and is not parsed here.
            return dataManager.RegisterDocumentFromXml(sessionId, _xml, _journalId);
        }

        #endregion
    }
}
