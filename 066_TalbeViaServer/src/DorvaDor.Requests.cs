/*
 * Runs XML requests for a session and turns their accumulated output into results, and also serves
 * repository lookups and a few one-off operations. Each of the three entry points decodes the
 * request XML, puts any extra input into a RequestContext and calls RunXmlRequest, which blocks
 * until the request leaves InProgress. The counts, light data and data sets are then read from the
 * request's accumulator by session and request ID. ProcessRequest returns the data sets directly,
 * while the streamed variants write them into one output stream through StreamedResult. The
 * context is disposed once the result is built, so processors must be finished with it by then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.MuitiStream;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.Interfaces;

namespace TalbeVia.Server
{
	/// <summary>
	/// XML requests (run by the processors through the session's request queue), the repository
	/// and the operations the source has no request for.
	/// </summary>
	public partial class DorvaDor
	{
		#region XML requests

		public virtual ProcessRequestResult ProcessRequest(string requestXml, Guid sessionGuid, Guid requestGuid)
		{
			using (var context = new RequestContext())
			{
				// The result is built inside the using block, so the context stays alive while the
				// accumulator is read.
				var request = RunXmlRequest(sessionGuid, requestXml, requestGuid, context);
				var extractor = request.Accumulator;
				BusinessObjects.Interfaces.Data.ErrorInfo error;
				return new ProcessRequestResult
				{
					State = request.State,
					Counts = extractor.GetAllCounts(sessionGuid, request.ID, out error),
					LightData = extractor.GetLightData(sessionGuid, request.ID, out error),
					AllData = extractor.GetAllData(sessionGuid, request.ID, out error)
				};
			}
		}

		/// <summary>
		/// The request XML comes first in the stream: XmlLength bytes of UTF-16 text (the whole
		/// stream when XmlLength is negative); what follows stays in the request context.
		/// </summary>
		public virtual ProcessRequestResultStreamed ProcessRequestStreamed(ProcessRequestStreamed request)
		{
			string requestXml;
			if (request.XmlLength < 0)
			{
				// With a negative XmlLength, the reader consumes the stream to its end as UTF-16.
				requestXml = new StreamReader(request.RequestXmlStream, Encoding.Unicode).ReadToEnd();
			}
			else
			{
				// XmlLength counts bytes, not characters. For example, 200 bytes hold 100 UTF-16
				// characters, and an XmlLength of 0 gives an empty string.
				var bytes = new byte[request.XmlLength];
				int read = 0;
				// Stream.Read may return fewer bytes than asked for, so the loop keeps reading
				// until the buffer is full. It stops early when Read returns 0 at the end of the
				// stream.
				while (read < bytes.Length)
				{
					int n = request.RequestXmlStream.Read(bytes, read, bytes.Length - read);
					if (n == 0)
						break;
					read += n;
				}
				// Only the bytes actually read are decoded. If the stream ends after 120 of 200
				// bytes, 60 characters are decoded.
				requestXml = Encoding.Unicode.GetString(bytes, 0, read);
			}
			using (var context = new RequestContext())
			{
				// The stream is stored after the XML has been read from it, so its position is
				// past the XML when processors take it from the context.
				context.SetData<Stream>(request.RequestXmlStream);
				return StreamedResult(request.SessionID, RunXmlRequest(request.SessionID, requestXml, request.RequestID, context));
			}
		}

		/// <summary>
		/// The stream holds several parts: the request XML (UTF-8) first, then the attached streams,
		/// which the processors take from the request context.
		/// </summary>
		public virtual ProcessRequestResultStreamed ProcesMultiStreamedRequest(ProcessRequestStreamed request)
		{
			using (var streams = new MultiStreamInput<HybridDoubleStream>(request.RequestXmlStream))
			using (var context = new RequestContext())
			{
				// Part 0 holds the request XML and is decoded as UTF-8, unlike the single-stream
				// form.
				string requestXml = new StreamReader(streams.OpenStream(0), Encoding.UTF8).ReadToEnd();
				// The whole stream list, including part 0, is stored in the context. It is
				// disposed after the context, when the outer using ends.
				context.SetData<IStreamList>(streams);
				return StreamedResult(request.SessionID, RunXmlRequest(request.SessionID, requestXml, request.RequestID, context));
			}
		}

		/// <summary>
		/// Runs the XML request in the session and waits until the processors have completed or
		/// cancelled it.
		/// </summary>
		private IServerRequest RunXmlRequest(Guid sessionGuid, string requestXml, Guid requestGuid, RequestContext context)
		{
			var session = GetSession(sessionGuid);
			var request = session.ExecuteRequest(XmlReader.Create(new StringReader(requestXml)), true, requestGuid, context);
			if (request == null)
				throw new Common.Interfaces.Exceptions.InvalidSessionException("Время жизни сессии " + sessionGuid + " истекло", log);
			// The calling thread is held for the whole run and polls the state every 10 ms.
			// Nothing here bounds the wait.
			while (request.State == RequestStates.InProgress)
				Thread.Sleep(10);
			return request;
		}

		private ProcessRequestResultStreamed StreamedResult(Guid sessionGuid, IServerRequest request)
		{
			var extractor = request.Accumulator;
			BusinessObjects.Interfaces.Data.ErrorInfo error;
			var result = new ProcessRequestResultStreamed
			{
				State = request.State,
				Counts = extractor.GetAllCounts(sessionGuid, request.ID, out error),
				LightData = extractor.GetLightData(sessionGuid, request.ID, out error)
			};
			// The data sets are written into a HybridDoubleStream configured with
			// _memoryStreamLimit and the data manager's performance monitor.
			var stream = new HybridDoubleStream(_memoryStreamLimit, _dataManager.PerformanceMonitor);
			using (var writer = new StreamDataWriter(stream, "output"))
			{
				foreach (var dataSet in extractor.GetAllData(sessionGuid, request.ID, out error))
					writer.Append(dataSet);
				// The stream is taken from the writer before the writer is disposed at the end of
				// the using block.
				result.AllDataStream = writer.GetStream();
			}
			return result;
		}

		public virtual ServerResult CancelRequest(long requestID, Guid sessionGuid)
		{
			// Reads from the session manager directly, so an unknown or invalid session yields
			// WrongSessionID instead of an exception. An unknown request ID yields WrongRequestID.
			var session = _sessionManager.GetSession(sessionGuid);
			if (session == null || !session.IsValid())
				return ServerResult.WrongSessionID;
			var request = session.GetRequestByID(requestID);
			if (request == null)
				return ServerResult.WrongRequestID;
			request.Cancel();
			return ServerResult.NoError;
		}

		#endregion XML requests

		#region Repository

		public virtual IDictionary<string, Guid> GetRepositoryVersion(Guid sessionGuid)
		{
			GetSession(sessionGuid).UpdateAccessTime();
			// Maps each module name to its VersionID. ToDictionary throws ArgumentException if two
			// modules share a name.
			return _dataManager.RepositoryManager.CurrentRepository.Modules.ToDictionary(m => m.Name, m => m.VersionID);
		}

		public virtual string GetRepositoryModule(string name, Guid sessionGuid)
		{
			GetSession(sessionGuid).UpdateAccessTime();
			return _dataManager.RepositoryManager.GetClientModule(name);
		}

		#endregion Repository

		/// <summary>
		/// The instruction count request under the unread filter the client builds
		/// (InstructionUtils.BuildUnreadObjectsConstraint): no USERVIEWEDOBJECT row refers to the
		/// instruction.
		/// </summary>
		public virtual long GetUnreadInstructionsCount(Guid sessionGuid, InstructionType instructionType, long folderID)
		{
			var repository = _dataManager.RepositoryManager.CurrentRepository;
			var viewed = repository.GetEntity("USERVIEWEDOBJECT");
			var unread = new Repository.Constraints.NotConstraint(new Repository.Constraints.InQueryConstraint(
				repository.GetEntity("INSTRUCTION").GetAttribute("ID"), viewed, viewed.GetReference("Object")));
			// The count request takes its constraint as text, so the constraint tree is saved to a
			// string first.
			var constraint = TalbeVia.Repository.ConstraintSaver.ConstraintSave(unread);
			// The request gets instructionType, folderID and a 0, the same arrangement as
			// GetFolderInstructionsCount, but with the caller's type kept.
			return Execute<long>(sessionGuid, user => new Processing.BusinessRequest.GetInstructionsCountRequest(this, user, instructionType, folderID, 0, constraint));
		}

		/// <summary>
		/// The type of the object's entity, as the offline client answers it.
		/// </summary>
		public virtual string GetObjectTypeName(Guid sessionGuid, long objectID)
		{
			GetSession(sessionGuid).UpdateAccessTime();
			// The session is touched only to refresh its access time. The type comes from the
			// object's entity through a static Request helper.
			return Processing.Request.GetObjectEntity(_dataManager, objectID).Type;
		}

		#region Operations without a request in the source

		/// <summary>
		/// Builds the exception without throwing it, and each caller below throws the result. The
		/// message begins with the operation name.
		/// </summary>
		private static NotSupportedException NoRequest(string operation)
		{
			return new NotSupportedException(operation + ": в исходном коде сервера нет запроса для этой операции");
		}

		public virtual IList<ListInfo> GetSharedRepositoryLists()
		{
			// Takes no session, and every method below throws before touching its arguments. Even
			// an invalid session gets NotSupportedException.
			throw NoRequest("GetSharedRepositoryLists");
		}

		public virtual string GetFileVersionsList(Guid sessionGuid, int fileID, GroupAttributes groupAttributes, string[] members)
		{
			throw NoRequest("GetFileVersionsList");
		}

		public virtual Stream GetFileVersionsListStreamed(Guid sessionGuid, int fileID, GroupAttributes groupAttributes, string[] members, StreamFormat format)
		{
			throw NoRequest("GetFileVersionsListStreamed");
		}

		public virtual void CreateExtObjectID(Guid sessionGuid, decimal objectID, string extObjectID, decimal extObjectTypeID, string comments)
		{
			throw NoRequest("CreateExtObjectID");
		}

		public virtual decimal GetObjectID(Guid sessionGuid, string extObjectID, decimal extObjTypeID)
		{
			throw NoRequest("GetObjectID");
		}

		public virtual string GetObjectExtID(Guid sessionGuid, decimal objectID, decimal extObjTypeID)
		{
			throw NoRequest("GetObjectExtID");
		}

		public virtual decimal CreateOrUpdateExtObject(Guid sessionGuid, string objectType, string extObjectID, decimal extObjectTypeID, string comments, IDictionary<string, object> members)
		{
			throw NoRequest("CreateOrUpdateExtObject");
		}

		public virtual void DeleteExtObject(Guid sessionGuid, string objectType, string extObjectID, decimal extObjectTypeID)
		{
			throw NoRequest("DeleteExtObject");
		}

		#endregion Operations without a request in the source
	}
}
