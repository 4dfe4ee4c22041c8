/*
 * Builds an XML request document whose REQUEST root carries a version attribute, then appends one
 * action element per Create*Action call, each tagged with objectType and objectID. Read, update
 * and delete actions pass their element to an ActionBuilder that also gets the repository manager
 * and this builder; lock, unlock and sign actions get an ActionBuilder holding only the element.
 * Attached streams are kept in a list and identified by their position. Prepare must come before
 * Execute: it flushes every registered ObjectBuilder, serialises the document with indentation,
 * sends it with the streams to the data manager, and keeps the result for Execute.
 */
using System;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.MuitiStream;
using TalbeVia.Repository;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;

namespace TalbeVia.DataLayer
{
	public class OfflineDBNotExistsException: Exception
	{
		public OfflineDBNotExistsException()
		{
			
		}
    }

  public class WrongOfflineDBException : Exception
  {
    public WrongOfflineDBException(string message):base(message)
    {
    }

    public WrongOfflineDBException(string message, string localDBServer, string localDBLogin)
      :base(message)
    {
      Server = localDBServer;
      Login = localDBLogin;
    }

    public string Login
    {
      get;
      private set;
    }

    public string Server
    {
      get;
      private set;
    }
  }

	public class RequestBuilder : IRequestBuilder
	{
    private readonly List<ObjectBuilder> objectBuiderCollection = new List<ObjectBuilder>();
		/// <summary>
		/// Exposed to the assembly through ProcessedObjects; this class only hands the set out and
		/// never adds to it itself.
		/// </summary>
		private HashSet<TalbeVia.BusinessObjects.Interfaces.BusinessObjectKey> _processedObjects = new HashSet<TalbeVia.BusinessObjects.Interfaces.BusinessObjectKey>();
		private IRepositoryManager RepositoryManager;

    #region .ctor
		/// <summary>
		/// The declaration and REQUEST root are created first so DocumentElement exists before any
		/// action is built; CreateAction depends on that to attach actions to the root.
		/// </summary>
		public RequestBuilder(int version, IDataManager dataManager, IRepositoryManager repositoryManager)
		{
			DataManager = dataManager;

			RequestDocument = new XmlDocument();
			var xmlDeclaration = RequestDocument.CreateXmlDeclaration("1.0", "UTF-8", string.Empty);
			RequestDocument.AppendChild(xmlDeclaration);
			XmlNode request = RequestDocument.CreateElement("REQUEST");
			RequestDocument.AppendChild(request);
			XmlAttribute versionAttr = RequestDocument.CreateAttribute("version");
			versionAttr.Value = version.ToString();
			request.Attributes.Append(versionAttr);
			RepositoryManager = repositoryManager;
		}
    #endregion


		internal HashSet<BusinessObjectKey> ProcessedObjects
		{
			get { return _processedObjects; }
		}

		#region IRequestBuilder Members
    public int Version
    {
      get 
      {
        // The version is read back from the document rather than stored, so it returns -1 if the
        // root or attribute is missing; built with version 3, the attribute holds "3" and this
        // returns 3.
        XmlAttribute versionNode = RequestDocument.DocumentElement == null ? null : RequestDocument.DocumentElement.Attributes["version"];
        return versionNode == null ? -1 : Convert.ToInt32(versionNode.Value);
      }
    }

    public RequestOptions Options
    {
      get;
      set;
    }

		protected IDataManager DataManager { get; private set; }

		internal XmlDocument RequestDocument { get; private set; }

		protected Talbevia.Client.CommonTypes.Connection.IRequestProcessing PreparedRequest { get; private set; }
    #endregion

		/// <summary>
		/// Builders registered here are flushed only inside Prepare, so one added after Prepare has
		/// no effect on the request already prepared.
		/// </summary>
		internal void AddObjectBuilder(ObjectBuilder objectBuider)
    {
      objectBuiderCollection.Add(objectBuider);
    }

		#region IRequestBuilder Members
		/// <summary>
		/// Выполняет запрос. Если запрос был подготовлен, то подготовленный запрос будет выполнен.
		/// </summary>
		public bool Execute()
		{
			// Without a prior Prepare this returns false and never calls the data manager; the
			// prepared request is kept, so Execute can run it again.
			return PreparedRequest != null ? DataManager.ExecuteRequest(PreparedRequest) : false;
		}

		/// <summary>
		/// Подготавливает запрос к отправке серверу.
		/// </summary>
		/// <returns>Подготовленный запрос.</returns>
		public IRequestProcessing Prepare()
		{
      // Constraints are flushed before serialisation so that anything they write into the document
      // is included in the prepared XML.
      foreach (var objectBuider in objectBuiderCollection)
      {
        objectBuider.FlushConstraints();
      }

      // _streams stays null when AttachStream was never called and is passed on as it is.
      PreparedRequest = DataManager.PrepareRequest(GetIndentedXml(RequestDocument), _streams);
      return PreparedRequest;
		}

		/// <summary>
		/// Добавляет в запрос действия, которые требуют прочитать данные с сервера.
		/// </summary>
		public IActionBuilder CreateReadAction(string objectType, CompoundKey objectID, bool setLock)
		{
			var xmlElement = CreateAction("READ", objectType, objectID);
			// The lock attribute has an empty value and works only as a flag on the READ element.
			if (setLock)
				xmlElement.SetAttribute("lock", string.Empty);

			return new ActionBuilder(RepositoryManager, this, xmlElement, objectType);
		}

		/// <summary>
		/// Добавляет в запрос действия, которые требуют обновить объекты в БД.
		/// </summary>
		public IActionBuilder CreateUpdateAction(string containerType, string list, string objectType, CompoundKey containerID, bool keepLock)
		{
			// The action gets a container element with a list element inside it, and the
			// ActionBuilder writes objects into the list, giving UPDATE/containerType/list.
			XmlNode action = CreateAction("UPDATE", containerType, containerID);
			if (keepLock)
        ((XmlElement)action).SetAttribute("keepLock", string.Empty);
	
			XmlElement containerElement = RequestDocument.CreateElement(containerType);
			XmlElement listElement = RequestDocument.CreateElement(list);

			action.AppendChild(containerElement);
			containerElement.AppendChild(listElement);

			return new ActionBuilder(RepositoryManager, this, listElement, objectType);
		}

    /// <summary>
    /// Добавляет в запрос действия вызова sp для блокирования/разблокировки объекта.
    /// </summary>
    public IActionBuilder CreateLockAction(string objectType, CompoundKey containerID)
    {
      var action = CreateAction("LOCK", objectType, containerID);
      // Lock, unlock and sign builders receive only the element, with no repository manager or
      // request builder.
      return new ActionBuilder(action);
    }

    public IActionBuilder CreateUnlockAction(string objectType, CompoundKey containerID)
    {
      var action = CreateAction("UNLOCK", objectType, containerID);
      return new ActionBuilder(action);
    }

    public IActionBuilder CreateSignAction(string objectType, CompoundKey objectID)
    {
      var action = CreateAction("SIGN", objectType, objectID);
      return new ActionBuilder(action);
    }

		/// <summary>
		/// Добавляет в запрос действия, которые требуют удалить объекты в БД. 
		/// </summary>
		public IActionBuilder CreateDeleteAction(string containerType, string list, string objectType, CompoundKey containerID, bool keepLock)
		{
			// Unlike UPDATE, the action element itself goes to the ActionBuilder, so objects are
			// written directly under DELETE, and its objectType attribute comes from objectType.
			var action = CreateAction("DELETE", objectType, containerID);

			return new ActionBuilder(RepositoryManager, this, action, objectType);
		}
		#endregion

		List<StreamSource> _streams;

		public string AttachStream(StreamSource stream)
		{
			if (_streams == null)
				_streams = new List<StreamSource>();
			_streams.Add(stream);
			// The id comes from the count after adding, so the first stream gets BuildStreamId(1)
			// and the second BuildStreamId(2), which is its list index plus one.
			return StreamSource.BuildStreamId(_streams.Count);
		}

		#region PrivateMethods
		private XmlElement CreateAction(string actionName, string objectType, CompoundKey objectID)
		{
			var action = RequestDocument.CreateElement(actionName);
			// Only a trailing underscore followed by digits is removed: "Order_2" becomes "Order",
			// while "Order_2_x" stays unchanged.
			string type = System.Text.RegularExpressions.Regex.Replace(objectType,"_\\d+$",string.Empty);
			XmlAttribute objTypeAttr = RequestDocument.CreateAttribute("objectType");
			objTypeAttr.Value = type;
			action.Attributes.Append(objTypeAttr);
			XmlAttribute objID = RequestDocument.CreateAttribute("objectID");
			objID.Value = objectID.ToString();
			action.Attributes.Append(objID);

			// Each action is appended to the root as soon as it is created, so actions appear in
			// the document in the order they were requested.
			if (RequestDocument.DocumentElement != null)
				RequestDocument.DocumentElement.AppendChild(action);

			return action;
		}

		private static string GetIndentedXml(XmlNode xmlDoc)
		{
			var stringBuilder = new StringBuilder();
			var xmlWriterSettings = new XmlWriterSettings { Indent = true };

			// The writer is disposed before the builder is read, which makes sure all buffered
			// output reaches the StringBuilder.
			using (var textWriter = XmlWriter.Create(stringBuilder, xmlWriterSettings))
			{
				xmlDoc.WriteTo(textWriter);
			}

			return stringBuilder.ToString();
		}
		#endregion
	}
}
