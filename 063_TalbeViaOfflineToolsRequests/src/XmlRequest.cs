/*
 * Wraps an operation given as XML text, with an optional map from long keys to ExtractedFileData,
 * optional objects to return and a request guid. Execute forwards them to the data manager's
 * ProcessXmlRequest together with the session id. The three constructors add these parts step by
 * step.
 */
using TalbeVia.Offline.Common;
using ObdeRa.Requests;
using System;
using System.Collections.Generic;

namespace TalbeVia.Offline.Tools.Requests
{
	/// <summary>Запрос выполнения операции из XML</summary>
	public class XmlRequest : IRequest, IReturnedObjectsRequest
	{

		private string _requestXml;
		private Dictionary<long, ExtractedFileData> _tempFileIdsMap;

        private ObjectDataRequest[] _objectsToReturn;
        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

		public Guid RequestGuid
		{
			get { return _requestGuid; }
			set { _requestGuid = value; }
		}
		public Dictionary<long, ExtractedFileData> TempFileIdsMap
		{
			get { return _tempFileIdsMap; }
			set { _tempFileIdsMap = value; }
		}

		public string RequestXml
		{
			get { return _requestXml; }
			set { _requestXml = value; }
		}

		/// <summary>
		/// No constructor sets the guid, so it stays Guid.Empty unless RequestGuid is assigned
		/// before Execute.
		/// </summary>
		private Guid _requestGuid = Guid.Empty;

		public XmlRequest(string requestXml)
		{
			_requestXml = requestXml;
		}

		public XmlRequest(string requestXml, Dictionary<long, ExtractedFileData> tempFileIdsMap)
		{
			_requestXml = requestXml;
			_tempFileIdsMap = tempFileIdsMap;
		}

		public XmlRequest(string requestXml, Dictionary<long, ExtractedFileData> tempFileIdsMap, ObjectDataRequest[] objectsToReturn)
		{
			_requestXml = requestXml;
			_tempFileIdsMap = tempFileIdsMap;
            _objectsToReturn = objectsToReturn;
		}

		private XmlRequest() { }

		#region IRequest Members

		public RequestResult Execute(Guid sessionId, IDataManager dataManager)
		{
            // The request guid goes first and the session id second, whereas in the other requests
            // the session id leads.
            return dataManager.ProcessXmlRequest(_requestGuid, sessionId, _requestXml, _tempFileIdsMap, _objectsToReturn);
        }
		#endregion
	}
}
