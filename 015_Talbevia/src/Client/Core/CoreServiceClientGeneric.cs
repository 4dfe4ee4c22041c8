/*
 * Wraps a WCF channel to the core service so that every remote operation is logged and any failure
 * is logged and then rethrown, after WCFHelper.TranslateFaults has had a chance to replace it.
 * Operations come in up to four shapes: a blocking call, a Begin/End pair passed straight through,
 * a blocking call whose returned stream is parsed into a DataSet, and a Task-based or
 * accumulator-fed asynchronous call. Every shape funnels into the StdCall helpers, which log at
 * debug level on entry and exit and at error level on failure. The Task-based shapes go through
 * BuildAsyncCall and StdCallAsyncEx. These mark the instance busy in the shared BusyStateHolder
 * from a successful Begin until the result has been converted, and IsBusy reports that state to
 * whatever pools the client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming.Reading;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Connection;

namespace TalbeVia.Client.Core
{
	/// <summary>
	/// Because TClient must itself be an ICoreServiceClient, the inherited Channel can be handed to
	/// every call delegate typed as ICoreServiceClient. Only derived types can construct it,
	/// through the protected constructor.
	/// </summary>
	public class CoreServiceClientGeneric<TClient> : ClientBase<TClient>, ICoreServiceClient, IPoolableAsyncObject
		where TClient : class, ICoreServiceClient
	{
		/// <summary>
		/// Created from typeof(CoreServiceClient), not from this generic type, so every closed form
		/// of this class writes under that one log4net logger name.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(CoreServiceClient));

		/// <summary>
		/// Shared busy state: each asynchronous call built by BuildAsyncCall opens a
		/// BusyStateHolder.Once on it, and IsBusy reads it. The blocking calls and the direct
		/// Begin/End members never touch it.
		/// </summary>
		private BusyStateHolder _busy = new BusyStateHolder();

		/// <summary>
		/// The named endpoint configuration supplies the binding and behaviours, while the given
		/// Uri replaces whatever address that configuration holds.
		/// </summary>
		protected CoreServiceClientGeneric(Uri address, string configurationName) 
			: base(configurationName, new EndpointAddress(address)) 
		{}

		#region ICoreService Members

		/// <summary>
		/// Every read is a remote round trip through StdCall; nothing is cached on the client.
		/// </summary>
		public System.Version ProductVersion
		{
			get { return StdCall(c => c.ProductVersion, "ProductVersion"); }
		}

		public DateTime? LicencedDate
		{
			get { return StdCall(c => c.LicencedDate, "LicencedDate"); }
		}

		/// <summary>
		/// Uses the StdCall overload that logs only the method name, because there are no arguments
		/// to format.
		/// </summary>
		public bool Ping()
		{
			return StdCall(c => c.Ping(), "Ping");
		}

		public bool PingSession(Guid sessionGuid)
		{
			// The session id goes into the entry log and, on failure, into the error log.
			return StdCall(c => c.PingSession(sessionGuid), "PingSession", "PingSession {0}", sessionGuid);
		}

		public bool CloseSession(Guid sessionGuid)
		{
			return StdCall(c => c.CloseSession(sessionGuid), "CloseSession", "CloseSession {0}", sessionGuid);
		}

		/// <summary>
		/// Explicit ICoreService member: the raw response stream goes back to the caller, who must
		/// read and dispose it. GetObjectsListData is the variant that parses the stream and
		/// disposes it.
		/// </summary>
		Stream ICoreService.GetObjectsListStreamed(Guid sessionGuid, string objectType, int startPosition,int itemCount, GroupAttributes groupAttributes, string[] members, string constraint,
		   Dictionary<string, ChildLoadMode> childModes, GetListOptions options, StreamFormat format)
		{
			return StdCall(c => c.GetObjectsListStreamed(sessionGuid, objectType, startPosition, itemCount, groupAttributes, 
				members, constraint, childModes, options, format), "GetObjectsListStreamed Direct!");
		}

		/// <summary>
		/// Like the other direct stream members, this one logs only a fixed label and returns the
		/// unread stream, which the caller owns.
		/// </summary>
		Stream ICoreService.GetNamedListStreamed(Guid sessionID, CompoundKey containerID, string containerType,
														string listName, int skip, int count, GroupAttributes listMode,
														string[] additionalMembers, string listConstraint, GetListOptions options, StreamFormat format)
		{
			return StdCall(c => c.GetNamedListStreamed(sessionID, containerID, containerType, listName, skip, count, listMode,
			   additionalMembers, listConstraint, options, format), "GetNamedListStreamed Direct!");
		}

		public long CreateObject(Guid sessionGuid, string operationTypeName,
		   string objectType,
		   long parentID,
		   IDictionary<string, object> members)
		{
			// The format arguments, including members.ToLog(), are built before StdCall is
			// entered, so they are computed on every call even when debug logging is off.
			return StdCall(c => c.CreateObject(sessionGuid, operationTypeName, objectType, parentID, members), "CreateObject",
				"CreateObject sessionGuid={0}, operationTypeName={1}, objectType=[{2}], parentID={3}, members={4}", sessionGuid, operationTypeName, objectType, parentID, members.ToLog());
		}

		public void UpdateObject(Guid sessionGuid, string operationTypeName, long objectID, VersionOption version, IDictionary<string, object> members)
		{
			// VoidCall adapts the void remote operation to StdCall by returning a dummy 0, so it
			// gets the same logging and fault translation as the value-returning calls.
			VoidCall(c => c.UpdateObject(sessionGuid, operationTypeName, objectID, version, members), "UpdateObject",
				"UpdateObject sessionGuid={0}, operationTypeName={1}, objectID={2}, version={3}, members={4}", sessionGuid, operationTypeName, objectID, version, members.ToLog());
		}

		public void UpdateObjectWithType(Guid sessionGuid, string operationTypeName,
		  string objectType, VersionOption version, IDictionary<string, object> members)
		{
			// Same shape as UpdateObject, but the object is addressed by its type name, not by an
			// id.
			VoidCall(c => c.UpdateObjectWithType(sessionGuid, operationTypeName, objectType, version, members), "UpdateObjectWithType", 
				"UpdateObjectWithType sessionGuid={0}, operationTypeName={1}, objectType=[{2}], version={3}, members={4}", sessionGuid, operationTypeName, objectType, version, members.ToLog());
		}

		public bool CreateMany2Many(Guid sessionGuid, string objectType,
		   IDictionary<string, object> members)
		{
			// Returns the server's boolean as is; a false result is not turned into an exception
			// here.
			return StdCall(c => c.CreateMany2Many(sessionGuid, objectType, members), "CreateMany2Many",
				"CreateMany2Many sessionGuid={0}, objectType=[{1}], members={2}", sessionGuid, objectType, members.ToLog());
		}

		public bool DeleteMany2Many(Guid sessionGuid, string objectType,
		   IDictionary<string, object> members)
		{
			return StdCall(c => c.DeleteMany2Many(sessionGuid, objectType, members), "DeleteMany2Many",
				"DeleteMany2Many sessionGuid={0}, objectType=[{1}], members={2}", sessionGuid, objectType, members.ToLog());
		}

		public void DeleteObject(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID)
		{
			// objectID is a CompoundKey and appears in the log through its own string form.
			VoidCall(c => c.DeleteObject(sessionGuid, operationTypeName, objectType, objectID), "DeleteObject",
				"DeleteObject sessionGuid={0}, operationTypeName=[{1}] objectType=[{2}], objectID={3}", sessionGuid, operationTypeName, objectType, objectID);
		}

		public void DeleteObjectLogical(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID)
		{
			// Identical to DeleteObject in shape and logging; the two differ only in which remote
			// operation runs.
			VoidCall(c => c.DeleteObjectLogical(sessionGuid, operationTypeName, objectType, objectID), "DeleteObjectLogical",
				"DeleteObjectLogical sessionGuid={0}, operationTypeName=[{1}] objectType=[{2}], objectID={3}", sessionGuid, operationTypeName, objectType, objectID);
		}

		AddFileResponse ICoreService.AddFileToDocumentStreamed(AddFileToDocumentParams prms)
		{
			// Checked before StdCall because the log arguments read prms.SessionGuid and other
			// fields while the call is set up; a null prms would otherwise fail with
			// NullReferenceException before anything is logged.
			if (prms == null)
				throw new LoggedArgumentNullException("AddFileToDocumentParams. prms is null", log);
			// Only identifying fields of prms are logged; the Content stream is passed to the
			// server but never formatted.
			return StdCall(c => c.AddFileToDocumentStreamed(prms), "AddFileToDocumentParams",
						   "AddFileToDocumentParams. sessionGuid={0}, documentId={1}, fileTypeId={2}, name=[{3}]", 
						   prms.SessionGuid, prms.DocumentId, prms.FileTypeId, prms.Name);
		}

		AddFileResponse ICoreService.AddVersionToFileStreamed(AddVersionToFileParams prms)
		{
			// Same guard as above: the log arguments dereference prms, so null must be rejected
			// first with a logged ArgumentNullException.
			if (prms == null)
				throw new LoggedArgumentNullException("AddVersionToFileStreamed. prms is null", log);
			return StdCall(c => c.AddVersionToFileStreamed(prms), "AddVersionToFileParams",
						   "AddVersionToFileParams. sessionGuid={0}, fileId={1}", 
						   prms.SessionGuid, prms.FileId);
		}
		
		Stream ICoreService.GetFileStream(Guid sessionGuid, long fileID)
		{
			// Returns the file content as an unread stream owned by the caller. GetFileAsync is
			// the variant that copies it into a caller-supplied stream.
			return StdCall(c => c.GetFileStream(sessionGuid, fileID), "GetFileStream", "GetFileStream sessionGuid={0}, fileID={1}", sessionGuid, fileID);
		}

		public void DeleteFile(Guid sessionGuid, long fileID, long documentID)
		{
			VoidCall(c => c.DeleteFile(sessionGuid, fileID, documentID), "DeleteFile", "DeleteFile sessionGuid={0}, fileID={1}, documentID={2}", sessionGuid, fileID, documentID);
		}

		public long DeleteVersion(Guid sessionGuid, long versionID, long documentID)
		{
			// The long returned by the server is passed through unchanged.
			return StdCall(c => c.DeleteVersion(sessionGuid, versionID, documentID), "DeleteVersion",
				"DeleteVersion sessionGuid={0}, versionID={1}, documentID={2}", sessionGuid, versionID, documentID);
		}

		public string GetObjectTypeName(Guid sessionGuid, long objectID)
		{
			return StdCall(c => c.GetObjectTypeName(sessionGuid, objectID), "GetObjectTypeName", "GetObjectTypeName sessionGuid={0}, objectID={1}", sessionGuid, objectID);
		}

		/// <summary>
		/// Only the Begin call itself goes through StdCall. The IAsyncResult is not recorded in
		/// _busy, and the caller must finish it with EndGetObjectsListStreamed on this instance,
		/// whose Channel started it.
		/// </summary>
		IAsyncResult ICoreServiceClient.BeginGetObjectsListStreamed(Guid sessionGuid, string objectType,
			int startPosition, int itemCount, GroupAttributes groupAttributes,
			string[] members, string constraint,
			Dictionary<string, ChildLoadMode> childModes, GetListOptions options, StreamFormat format,
			AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginGetObjectsListStreamed(sessionGuid, objectType, startPosition, itemCount, groupAttributes, 
				members, constraint, childModes, options, format, callback, state), "BeginGetObjectsListStreamed");
		}

		Stream ICoreServiceClient.EndGetObjectsListStreamed(IAsyncResult state)
		{
			// Errors raised while completing the call surface here, translated by StdCall like
			// those of a blocking call.
			return StdCall(c => c.EndGetObjectsListStreamed(state), "EndGetObjectsListStreamed");
		}

		/// <summary>
		/// Blocks until the stream has been read, then returns the first DataSet in it, or null
		/// when the stream holds none (see StdCallData). The stream is always requested in
		/// StreamFormat.Default.
		/// </summary>
		public DataSet GetObjectsListData(Guid sessionGuid, string objectType,
		   int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint,
		   Dictionary<string, ChildLoadMode> childModes, GetListOptions options)
		{
			return StdCallData(c => c.GetObjectsListStreamed(sessionGuid, objectType, startPosition, itemCount, 
				groupAttributes, members, constraint, childModes, options, StreamFormat.Default), "GetObjectsListData", 
				"GetObjectsListData  sessionGuid={0},  objectType=[{1}],  startPosition={2},  itemCount={3},"
				+ "  groupAttributes={4}, members={5}, constraint={6}",
				sessionGuid, objectType, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}
		
		/// <summary>
		/// The returned task completes with the first DataSet parsed from the stream. A failure of
		/// Begin, End or the parsing step becomes the task's exception, and the instance stays busy
		/// until the parse has finished.
		/// </summary>
		public Task<DataSet> GetObjectsListAsync(Guid sessionGuid, string objectType,
		   int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint,
		   Dictionary<string, ChildLoadMode> childModes, GetListOptions options)
		{
			return StdCallAsync(
				(c, cbk, state) => c.BeginGetObjectsListStreamed(sessionGuid, objectType, startPosition, itemCount,
					groupAttributes, members, constraint, childModes, options, StreamFormat.Default, cbk, state),
				(c, a) => c.EndGetObjectsListStreamed(a), "GetObjectsListAsync",
				"GetObjectsListAsync sessionGuid={0},  objectType=[{1}],  startPosition={2},  itemCount={3},  groupAttributes={4}, members={5}, constraint={6}",
				sessionGuid, objectType, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		/// <summary>
		/// Returns nothing: rows go into accumulator as the stream is read, and a failure reaches
		/// the caller only through accumulator.SetFailure, not as an exception from this method.
		/// </summary>
		public void GetObjectsListAsyncReader(Guid sessionGuid, string objectType,
		  int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint,
		  Dictionary<string, ChildLoadMode> childModes, GetListOptions options, DataAccumulator accumulator)
		{
			StdCallAsyncReader((c, cbk, state) => c.BeginGetObjectsListStreamed(sessionGuid, objectType, startPosition, itemCount,
					groupAttributes, members, constraint, childModes, options, StreamFormat.Default, cbk, state),
				(c, a) => c.EndGetObjectsListStreamed(a), accumulator, "GetObjectsListAsync",
				"GetObjectsListAsync sessionGuid={0},  objectType=[{1}],  startPosition={2},  itemCount={3},  groupAttributes={4}, members={5}, constraint={6}",
				sessionGuid, objectType, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}


		/// <summary>
		/// A public, not explicit, pass-through Begin; like the other direct Begin members it does
		/// not mark the instance busy.
		/// </summary>
		public IAsyncResult BeginGetNamedListStreamed(Guid sessionID, CompoundKey containerID, string containerType,
			string listName, int skip, int count, GroupAttributes listMode,
			string[] additionalMembers, string listConstraint, GetListOptions options, StreamFormat format,
			AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginGetNamedListStreamed(sessionID, containerID, containerType, listName, skip, count,
				listMode, additionalMembers, listConstraint, options, format, callback, state), "BeginGetNamedListStreamed! direct");
		}

		public Stream EndGetNamedListStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndGetNamedListStreamed(state), "EndGetNamedListStreamed! direct");
		}

		/// <summary>
		/// Same pattern as GetObjectsListData: a synchronous streamed call whose result is parsed
		/// and disposed before returning.
		/// </summary>
		public DataSet GetNamedListData(Guid sessionID, CompoundKey containerID, string containerType,
		   string listName, int skip, int count, GroupAttributes listMode,
		   string[] additionalMembers, string listConstraint, GetListOptions options)
		{
			return StdCallData(c => c.GetNamedListStreamed(sessionID, containerID, containerType, listName, skip, count,
				listMode,
				additionalMembers, listConstraint, options, StreamFormat.Default), "GetNamedListData",
				"GetNamedListData sessionID={0}, containerID={1}, containerType=[{2}], listName=[{3}], skip={4}, count={5}, listMode={6}, additionalMembers={7}, constraint={8}",
				sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers.ToLog(), listConstraint.ToLog());
		}

		public Task<DataSet> GetNamedListAsync(Guid sessionID, CompoundKey containerID, string containerType,
			string listName, int skip, int count, GroupAttributes listMode,
			string[] additionalMembers, string listConstraint, GetListOptions options)
		{
			// The begin delegate receives the AsyncCallback and state from Task.Factory.FromAsync
			// through BuildAsyncCall; it must pass both on to the Begin method unchanged, or the
			// task never learns that the call has finished.
			return StdCallAsync(
				(c, cc, s) => c.BeginGetNamedListStreamed(sessionID, containerID, containerType, listName, skip, count, listMode, 
				additionalMembers, listConstraint, options, StreamFormat.Default, cc, s),
				(c, a) => c.EndGetNamedListStreamed(a), "GetNamedListAsync",
					@"GetNamedListAsync sessionID={0}, containerID={1}, containerType=[{2}], listName=[{3}], skip={4}, count={5}, listMode={6}, additionalMembers={7}, constraint={8}",
				sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers.ToLog(), listConstraint.ToLog());
		}

		public void GetNamedListAsyncReader(Guid sessionID, CompoundKey containerID, string containerType,
			string listName, int skip, int count, GroupAttributes listMode,
			string[] additionalMembers, string listConstraint, GetListOptions options, DataAccumulator accumulator)
		{
			// accumulator is checked by StdCallAsyncReader before any remote call starts, so a
			// null accumulator throws synchronously from this method.
			StdCallAsyncReader((c, cc, s) => c.BeginGetNamedListStreamed(sessionID, containerID, containerType, 
				listName, skip, count, listMode, 
				additionalMembers, listConstraint, options, StreamFormat.Default, cc, s),
				(c, a) => c.EndGetNamedListStreamed(a), accumulator, "GetNamedListAsyncReader", "GetNamedListAsyncReader sessionID={0}, containerID={1}, containerType=[{2}], listName=[{3}], skip={4}, count={5}, listMode={6}, additionalMembers={7}, constraint={8}",
				sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers.ToLog(), listConstraint.ToLog());
		}


		IAsyncResult ICoreServiceClient.BeginGetFileStream(Guid sessionGuid, long fileID, AsyncCallback callback,
		   object state)
		{
			// Direct Begin with argument logging; the caller must pair it with EndGetFileStream
			// and dispose the stream that it returns.
			return StdCall(c => c.BeginGetFileStream(sessionGuid, fileID, callback, state), "BeginGetFileStream. EndGetFileStream", 
				"BeginGetFileStream. Direct! sessionGuid={0}, fileID={1}", sessionGuid, fileID);
		}

		Stream ICoreServiceClient.EndGetFileStream(IAsyncResult state)
		{
			return StdCall(c => c.EndGetFileStream(state), "EndGetFileStream. Direct!");
		}

		/// <summary>
		/// The task completes once the whole file has been copied into output. Its value is
		/// discarded (StdCallAsyncEx fills the int source with default 0). output is written to but
		/// not disposed.
		/// </summary>
		public Task GetFileAsync(Guid sessionGuid, long fileID, Stream output)
		{
			return StdCallAsyncEx(
				(c, cbk, s) => c.BeginGetFileStream(sessionGuid, fileID, cbk, s),
				(c, a) => c.EndGetFileStream(a),
				(Task<Stream> task, TaskCompletionSource<int> source) => CopyFileStream(task, output), "GetFileAsync","GetFileAsync. sessionGuid={0}, fileID={1}",
				sessionGuid, 
				fileID
			);
		}

		IAsyncResult ICoreServiceClient.BeginAddFileToDocumentStreamed(AddFileToDocumentParams prms, AsyncCallback callback,
		   object state)
		{
			// Rejects null before logging, because the log arguments read fields of prms.
			if (prms == null)
				throw new LoggedArgumentNullException("BeginAddFileToDocumentStreamed. prms is null", log);
			return StdCall(c => c.BeginAddFileToDocumentStreamed(prms, callback, state), "BeginAddFileToDocumentStreamed",
						   "BeginAddFileToDocumentStreamed. sessionGuid={0}, documentId={1}, fileTypeId={2}, name=[{3}]", 
						   prms.SessionGuid, prms.DocumentId, prms.FileTypeId, prms.Name);
		}

		AddFileResponse ICoreServiceClient.EndAddFileToDocumentStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndAddFileToDocumentStreamed(state), "EndAddFileToDocumentStreamed");
		}

		/// <summary>
		/// Builds the params object here from the loose arguments. It is captured by the begin
		/// delegate and left alive after the call, unlike the blocking AddFileToDocument, which
		/// disposes it.
		/// </summary>
		public Task<long> AddFileToDocumentAsync(Guid sessionGuid, long documentId, long fileTypeId, string name, Stream content)
		{
			// Content is checked up front; the other arguments go to the server unvalidated.
			if (content == null)
				throw new LoggedArgumentNullException("AddFileToDocumentAsync. content is null", log);
			var  prms = new AddFileToDocumentParams { SessionGuid = sessionGuid, DocumentId = documentId, FileTypeId = fileTypeId, Name = name, Content = content };

			return StdCallAsyncEx(
							(c, cb, s) => c.BeginAddFileToDocumentStreamed(prms, cb, s),
							(c, a) => c.EndAddFileToDocumentStreamed(a),
							(Task<AddFileResponse> t, TaskCompletionSource<long> tcs) => tcs.SetResult(t.Result.ID), 
							"AddFileToDocumentAsync", 
							"AddFileToDocumentAsync. sessionGuid={0}, documentId={1}, fileTypeId={2}, name=[{3}]", 
							prms.SessionGuid, prms.DocumentId, prms.FileTypeId, prms.Name
			);
		}

		public long AddFileToDocument(Guid sessionGuid, long documentId, long fileTypeId, string name, Stream content)
		{
			if (content == null)
				throw new LoggedArgumentNullException("AddFileToDocument. content is null", log);

			// prms is created here and disposed by the using block, but it wraps the caller's
			// stream.
			using (var prms = new AddFileToDocumentParams { SessionGuid = sessionGuid, DocumentId = documentId, FileTypeId = fileTypeId, Name = name, Content = content })
			{
				// Blocks for the whole upload through the synchronous streamed operation.
				var result = StdCall(c => c.AddFileToDocumentStreamed(prms), "AddFileToDocument", "AddFileToDocument. sessionGuid={0}, documentId={1}, fileTypeId={2}, name=[{3}]", prms.SessionGuid, prms.DocumentId, prms.FileTypeId, prms.Name);
				// Content is cleared before the using block disposes prms, so prms no longer
				// refers to the caller's stream when it is disposed. If the call throws, this line
				// is skipped and prms is disposed with Content still set.
				prms.Content = null;

				// Only the ID of the response is returned; any other fields of AddFileResponse are
				// dropped.
				return result.ID;
			}
		}

		IAsyncResult ICoreServiceClient.BeginAddVersionToFileStreamed(AddVersionToFileParams prms, AsyncCallback callback, object state)
		{
			if (prms == null)
				throw new LoggedArgumentNullException("BeginAddVersionToFileStreamed. prms is null", log);
			// Null prms is rejected first for the same reason as above: the log arguments read
			// prms.SessionGuid and prms.FileId.
			return StdCall(c => c.BeginAddVersionToFileStreamed(prms, callback, state), "BeginAddVersionToFileStreamed", "BeginAddVersionToFileStreamed. sessionGuid={0}, fileId={1}", prms.SessionGuid, prms.FileId);
		}

		AddFileResponse ICoreServiceClient.EndAddVersionToFileStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndAddVersionToFileStreamed(state), "EndAddVersionToFileStreamed");
		}

		/// <summary>
		/// Same structure as AddFileToDocumentAsync: prms is built locally, captured by the begin
		/// delegate, and the task's value is the response ID.
		/// </summary>
		public Task<long> AddVersionToFileAsync(Guid sessionGuid, long fileId, Stream content)
		{
			if (content == null)
				throw new LoggedArgumentNullException("AddVersionToFileAsync. content is null", log);
			var prms = new AddVersionToFileParams { SessionGuid = sessionGuid, FileId = fileId, Content = content };

			return StdCallAsyncEx(
							(c, cb, s) => c.BeginAddVersionToFileStreamed(prms, cb, s),
							(c, a) => c.EndAddVersionToFileStreamed(a),
							(Task<AddFileResponse> t, TaskCompletionSource<long> tcs) => tcs.SetResult(t.Result.ID),
							"AddVersionToFileAsync",
							"AddVersionToFileAsync. sessionGuid={0}, fileId={1}",
							prms.SessionGuid, prms.FileId
			);
		}

		public long AddVersionToFile(Guid sessionGuid, long fileId, Stream content)
		{
			if (content == null)
				throw new LoggedArgumentNullException("AddVersionToFile. content is null", log);

			// Follows AddFileToDocument: the using block owns prms, and Content is cleared after a
			// successful call so the caller keeps its stream.
			using (var prms = new AddVersionToFileParams { SessionGuid = sessionGuid, FileId = fileId, Content = content })
			{
				var result = StdCall(c => c.AddVersionToFileStreamed(prms), "AddVersionToFile", "AddVersionToFile. sessionGuid={0}, fileId={1}", prms.SessionGuid, prms.FileId);
				prms.Content = null;

				return result.ID;
			}
		}

		Stream ICoreService.GetJournalsListStreamed(Guid sessionGuid, JournalType journalType,
			GroupAttributes groupAttributes, string[] members, string constraint,
			StreamFormat format)
		{
			// Direct stream call with full argument logging; members and constraint go through
			// ToLog before formatting.
			return StdCall(c => c.GetJournalsListStreamed(sessionGuid, journalType, groupAttributes, members, constraint, format), "GetJournalsListStreamed", "GetJournalsListStreamed sessionGuid={0}, journalType={1}, groupAttributes={2}, members={3}, constraint={4}", sessionGuid, journalType, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		IAsyncResult ICoreServiceClient.BeginGetJournalsListStreamed(Guid sessionGuid,
			JournalType journalType,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint, StreamFormat format,
			AsyncCallback callback, object state)
		{
			// Pass-through Begin; it logs only a fixed label, not its arguments.
			return StdCall(c => c.BeginGetJournalsListStreamed(sessionGuid, journalType, groupAttributes, members, constraint, format, callback, state), "BeginGetJournalsListStreamed! direct");
		}

		Stream ICoreServiceClient.EndGetJournalsListStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndGetJournalsListStreamed(state), "EndGetJournalsListStreamed! direct");
		}

		/// <summary>
		/// Parses the journal stream with StdCallData and returns its first DataSet, or null when
		/// there is none.
		/// </summary>
		public DataSet GetJournalsListData(Guid sessionGuid, JournalType journalType,
		  GroupAttributes groupAttributes, string[] members, string constraint)
		{
			return StdCallData(c => c.GetJournalsListStreamed(sessionGuid, journalType, groupAttributes, members, constraint, StreamFormat.Default), "GetGetJournalsListData",
							"GetGetJournalsListData sessionGuid={0}, journalType={1}, groupAttributes={2}, members={3}, constraint={4}",
							sessionGuid, journalType, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		/// <summary>
		/// Task-based journal list; it uses the same busy tracking and conversion path as
		/// GetObjectsListAsync.
		/// </summary>
		public Task<DataSet> GetJournalsListAsync(Guid sessionGuid, JournalType journalType,
			GroupAttributes groupAttributes, string[] members, string constraint)
		{
			return StdCallAsync(
				(c, cc, s) => c.BeginGetJournalsListStreamed(sessionGuid, journalType, groupAttributes, members, constraint, StreamFormat.Default, cc, s),
				(c, a) => c.EndGetJournalsListStreamed(a), "GetJournalsListAsync",
				"GetJournalsListAsync sessionGuid={0}, journalType={1}, groupAttributes={2}, members={3}, constraint={4}",
				sessionGuid, journalType, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		public void GetJournalsListAsyncReader(Guid sessionGuid, JournalType journalType,
			GroupAttributes groupAttributes, string[] members, string constraint, DataAccumulator accumulator)
		{
			// Reader variant: rows go to accumulator, failures go to accumulator.SetFailure, and
			// the method returns as soon as the request has started.
			StdCallAsyncReader(
				(c, cc, s) => c.BeginGetJournalsListStreamed(sessionGuid, journalType, groupAttributes, members, constraint, StreamFormat.Default, cc, s),
				(c, a) => c.EndGetJournalsListStreamed(a), accumulator, "GetObjectsListAsyncReader",
				"GetObjectsListAsyncReader sessionGuid={0}, journalType={1}, groupAttributes={2}, members={3}, constraint={4}",
				sessionGuid, journalType, groupAttributes, members.ToLog(), constraint.ToLog());

		}

		/// <summary>
		/// Returns the server's clock as a DateTimeOffset, so the server's offset is kept along
		/// with the time.
		/// </summary>
		public DateTimeOffset GetServerTime()
		{
			return StdCall(c => c.GetServerTime(), "GetServerTime");
		}

		Stream ICoreService.GetInstructionsListStreamed(Guid sessionGuid, InstructionType instructionType,
			long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes,
			string[] members, string constraint, GetListOptions options, bool disableLogging, StreamFormat format)
		{
			// options and disableLogging are formatted as they are, while members and constraint
			// go through ToLog.
			return StdCall(c => c.GetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount, 
				groupAttributes, members, constraint, options, disableLogging, format), 
				"GetInstructionsListStreamed", "GetInstructionsListStreamed sessionGuid={0}, instructionType={1}, folderID={2}, startPosition={3}, itemCount={4}, groupAttributes={5}, members={6}, constraint={7}, options={8}, disableLogging={9}",
				sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog(), options, disableLogging);
		}

		IAsyncResult ICoreServiceClient.BeginGetInstructionsListStreamed(Guid sessionGuid,
																		InstructionType instructionType,
																		long folderID, int startPosition, int itemCount,
																		GroupAttributes groupAttributes,
																		string[] members, string constraint,
																		GetListOptions options, bool disableLogging, StreamFormat format,
																		AsyncCallback callback, object state)
		{
			// Pass-through Begin without argument logging; the caller owns the stream returned by
			// the matching End.
			return StdCall(c => c.BeginGetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging, format,  callback, state), "BeginGetInstructionsListStreamed! direct");
		}

		Stream ICoreServiceClient.EndGetInstructionsListStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndGetInstructionsListStreamed(state), "EndGetInstructionsListStreamed! direct");
		}
		
		public DataSet GetInstructionsListData(Guid sessionGuid, InstructionType instructionType,
		  long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging)
		{
			// Blocking variant: disableLogging is forwarded to the server along with the other
			// arguments, while the client-side debug and error logging still runs.
			return StdCallData(c => c.GetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging, StreamFormat.Default), "GetInstructionsListStreamed", 
								"GetInstructionsListStreamed sessionGuid={0}, instructionType={1}, folderID={2}, startPosition={3}, itemCount={4}, groupAttributes={5}, members={6}, constraint={7}, options={8}, disableLogging={9}", 
								sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog(), options, disableLogging);
		}

		public Task<DataSet> GetInstructionsListAsync(Guid sessionGuid, InstructionType instructionType,
		  long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes,
		  string[] members, string constraint,
		  GetListOptions options, bool disableLogging)
		{
			// Task variant of the instructions list; the first parsed DataSet, or null, becomes
			// the task's value.
			return StdCallAsync(
				(c, cc, s) => c.BeginGetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount,
					groupAttributes, members, constraint, options, disableLogging, StreamFormat.Default, cc, s),
				(c, a) => c.EndGetInstructionsListStreamed(a), "GetInstructionsListAsync",
				"GetInstructionsListAsync sessionGuid={0}, instructionType={1}, folderID={2}, startPosition={3}, itemCount={4}, groupAttributes={5}, members={6}, constraint={7}, options={8}, disableLogging={9}",
				sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog(), options, disableLogging);
		}

		public void GetInstructionsListAsyncReader(Guid sessionGuid, InstructionType instructionType,
			long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes,
			string[] members, string constraint,
			GetListOptions options, bool disableLogging, DataAccumulator accumulator)
		{
			// Reader variant; the returned void means the caller learns of completion and errors
			// only through accumulator.
			StdCallAsyncReader(
				(c, cc, s) => c.BeginGetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount,
					groupAttributes, members, constraint, options, disableLogging, StreamFormat.Default, cc, s),
				(c, a) => c.EndGetInstructionsListStreamed(a), accumulator, "GetInstructionsListAsyncReader",
				"GetInstructionsListAsyncReader sessionGuid={0}, instructionType={1}, folderID={2}, startPosition={3}, itemCount={4}, groupAttributes={5}, members={6}, constraint={7}, options={8}, disableLogging={9}",
				sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog(), options, disableLogging);


		}

		IAsyncResult ICoreServiceClient.BeginCallMethod(Guid sessionID, string entityName, string methodName, IDictionary<string, object> arguments,
						AsyncCallback callback, object state)
		{
			// Neither the method name nor its arguments reach the log here, only the fixed label.
			return StdCall(c => c.BeginCallMethod(sessionID, entityName, methodName, arguments, callback, state), "BeginCallMethod direct!");
		}

		CallMethodResult ICoreServiceClient.EndCallMethod(IAsyncResult state)
		{
			return StdCall(c => c.EndCallMethod(state), "EndCallMethod direct!");
		}

		/// <summary>
		/// The arguments dictionary is sent to the server but left out of the log; only the
		/// session, entity and method names are formatted.
		/// </summary>
		public Task<CallMethodResult> CallMethodAsync(Guid sessionID, string entityName, string methodName, IDictionary<string, object> arguments)
		{
			return StdCallAsyncEx(
				(c, cc, s) => c.BeginCallMethod(sessionID, entityName, methodName, arguments, cc, s),
				(c, a) => c.EndCallMethod(a), "CallMethodAsync",
				"CallMethodAsync sessionID={0}, entityName=[{1}], methodName=[{2}]",
				sessionID, entityName, methodName);
		}

			public CallMethodResult CallMethod(Guid sessionID, string entityName, string methodName, IDictionary<string, object> arguments)
		{
			// Blocking form of CallMethod with the same logging as CallMethodAsync.
			return StdCall(c => c.CallMethod(sessionID, entityName, methodName, arguments), "CallMethod", 
						   "CallMethod sessionID={0}, entityName=[{1}], methodName=[{2}]",
						   sessionID, entityName, methodName);
		}


		#region Documents

		Stream ICoreService.GetDocumentsListStreamed(Guid sessionGuid, long journalID,
		  int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members, string constraint, DocumentType docType, GetListOptions options, StreamFormat format)
		{
			// Every argument, format included, goes into the log; members and constraint are
			// passed through ToLog first.
			return StdCall(c => c.GetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSeacrh, groupAttributes, members, constraint, docType, options, format), "GetDocumentsListStreamed", "GetDocumentsListStreamed sessionGuid={0}, journalID={1}, startPosition={2}, itemCount={3}, isSearchFolder={4}, skipFullTextSeacrh={5}, groupAttributes={6}, members={7}, constraint={8}, docType={9}, options={10}, format={11}", sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSeacrh, groupAttributes, members.ToLog(), constraint.ToLog(), docType, options, format);
		}

		IAsyncResult ICoreServiceClient.BeginGetDocumentsListStreamed(Guid sessionGuid,
																	  long journalID, int startPosition,
																	  int itemCount, bool isSearchFolder, bool skipFullTextSeacrh,
																	  GroupAttributes groupAttributes,
																	  string[] members, string constraint, DocumentType docType,
																	  GetListOptions options, StreamFormat format,
																	  AsyncCallback callback, object state)
		{
			// Pass-through Begin for the documents list; the matching End returns the unread
			// stream.
			return StdCall(c => c.BeginGetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSeacrh,
				groupAttributes, members, constraint, docType, options, format, callback, state), "BeginGetDocumentsListStreamed! direct");
		}

		Stream ICoreServiceClient.EndGetDocumentsListStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndGetDocumentsListStreamed(state), "EndGetDocumentsListStreamed! direct");
		}

		public DataSet GetDocumentsListData(Guid sessionGuid, long journalID, int startPosition,
		   int itemCount, bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members, string constraint, DocumentType docType, GetListOptions options)
		{
			// members and constraint are handed to the log formatter as they are here, not through
			// ToLog as in most other calls.
			return StdCallData(c => c.GetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSeacrh, groupAttributes, members, 
				constraint, docType, options, StreamFormat.Default), "GetDocumentsListStreamed", 
							   "GetDocumentsListStreamed sessionGuid={0}, journalID={1}, startPosition={2}, itemCount={3}, isSearchFolder={4}, skipFullTextSeacrh={5}, groupAttributes={6}, members={7}, constraint={8}, docType={9}, options={10}",
				   sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSeacrh, groupAttributes, members, constraint, docType, options);
		}

		public Task<DataSet> GetDocumentsListAsync(Guid sessionGuid, long journalID,
		   int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members, string constraint,
		   DocumentType docType, GetListOptions options)
		{
			// Task variant of the documents list; the first DataSet in the stream, or null, is the
			// result.
			return StdCallAsync(
				(c, cc, s) => c.BeginGetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSeacrh, groupAttributes, members, constraint, docType, options, StreamFormat.Default, cc, s),
				(c, a) => c.EndGetDocumentsListStreamed(a),  "GetDocumentsListAsync",
				"GetDocumentsListAsync sessionGuid={0}, journalID={1}, startPosition={2}, itemCount={3}, isSearchFolder={4}, skipFullTextSeacrh={5}, groupAttributes={6}, members={7}, constraint={8}, docType={9}, options={10}",
				sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSeacrh, groupAttributes, members, constraint, docType, options);
		}

		public void GetDocumentsListAsyncReader(Guid sessionGuid, long journalID,
		  int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members, string constraint,
		  DocumentType docType, GetListOptions options, DataAccumulator accumulator)
		{
			// Reader variant; constraint is passed through ToLog for the log, members is not.
			StdCallAsyncReader(
				(c, cc, s) => c.BeginGetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder,
					skipFullTextSeacrh, groupAttributes, members, constraint, docType, options, StreamFormat.Default, cc, s),
				(c, a) => c.EndGetDocumentsListStreamed(a), accumulator, "GetDocumentsListAsyncReader",
				"GetDocumentsListAsyncReader sessionGuid={0}, journalID={1}, startPosition={2}, itemCount={3}, isSearchFolder={4}, skipFullTextSeacrh={5}, groupAttributes={6}, members={7}, constraint={8}, docType={9}, options={10}", 
				sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSeacrh, groupAttributes, members, constraint.ToLog(), docType, options);
		}

		Stream ICoreService.GetInstructionStreamed(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, StreamFormat format, bool disableLogging)
		{
			// Direct single-instruction stream; the caller must read and dispose it.
			return StdCall(c => c.GetInstructionStreamed(sessionGuid, instructionID, groupAttributes, members, format, disableLogging), "GetInstructionStreamed",
						   "GetInstructionStreamed sessionGuid={0}, instructionID={1}, groupAttributes={2}, members={3}, disableLogging={4}",
						   sessionGuid, instructionID, groupAttributes, members.ToLog(), disableLogging);
		}

		public void AddViewer(Guid sessionGuid, long objectID)
		{
			// Void remote call adapted through VoidCall; faults are translated the same way as for
			// value-returning calls.
			VoidCall(c => c.AddViewer(sessionGuid, objectID), "AddViewer", "AddViewer sessionGuid={0}, objectID={1}", sessionGuid, objectID);
		}

		public void RemoveViewer(Guid sessionGuid, long objectID)
		{
			VoidCall(c => c.RemoveViewer(sessionGuid, objectID), "RemoveViewer", "RemoveViewer sessionGuid={0}, objectID={1}", sessionGuid, objectID);
		}

		public bool LockObject(Guid sessionGuid, long objectID)
		{
			// Returns the server's boolean as is; a refused lock is not raised as an exception on
			// the client.
			return StdCall(c => c.LockObject(sessionGuid, objectID), "LockObject", "LockObject sessionGuid={0}, objectID={1}", sessionGuid, objectID);
		}

		public bool UnlockObject(Guid sessionGuid, long objectID)
		{
			// Mirror of LockObject, with the same pass-through of the boolean result.
			return StdCall(c => c.UnlockObject(sessionGuid, objectID), "UnlockObject", "UnlockObject sessionGuid={0}, objectID={1}", sessionGuid, objectID);
		}

		IAsyncResult ICoreServiceClient.BeginGetInstructionStreamed(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, StreamFormat format, bool disableLogging, AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginGetInstructionStreamed(sessionGuid, instructionID, groupAttributes, members, format, disableLogging, callback, state), "BeginGetInstructionStreamed! direct");
		}

		Stream ICoreServiceClient.EndGetInstructionStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndGetInstructionStreamed(state), "EndGetInstructionStreamed! direct");
		}

		public DataSet GetInstructionData(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			// Reads the single-instruction stream into a DataSet and returns the first one, or
			// null when the stream contains none.
			return StdCallData(c => c.GetInstructionStreamed(sessionGuid, instructionID, groupAttributes, members, StreamFormat.Default, disableLogging), "GetInstructionStreamed",
				"GetInstructionStreamed sessionGuid={0}, instructionID={1}, groupAttributes={2}, members={3}, disableLogging={4}",
				sessionGuid, instructionID, groupAttributes, members.ToLog(), disableLogging);
		}
		public Task<DataSet> GetInstructionAsync(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			// Task form of GetInstructionData; the instance stays busy until the stream has been
			// parsed.
			return StdCallAsync(
				(c, cc, s) => c.BeginGetInstructionStreamed(sessionGuid, instructionID, groupAttributes, members, StreamFormat.Default, disableLogging, cc, s),
				(c, a) => c.EndGetInstructionStreamed(a), "GetInstructionAsync", 
				"GetInstructionAsync sessionGuid={0}, instructionID={1}, groupAttributes={2}, members={3}, constraint={4}",
				sessionGuid, instructionID, groupAttributes, members);
		}

		#endregion

		public SendMailResult SendInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode)
		{
			// CoreServiceClient.CheckInstruction runs before anything else, so a rejected
			// instruction throws before any remote call or logging.
			CoreServiceClient.CheckInstruction(instruction, "SendInstruction", true);
			// The log arguments read F_ID and F_RECEIVER from row 0 of Instructions before the
			// remote call runs, so the set must hold at least one instruction row for the call to
			// be made.
			return StdCall(c => c.SendInstruction(sessionGuid, instruction, mode),
				"SendInstruction","SendInstruction. session={0}, mode={1}, id0={2}, receiver0={3}", 
				sessionGuid, mode, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]);
		}

		public bool SendInstructionProjectToMailClient(Guid sessionGuid, InstructionDataSet instruction)
		{
			CoreServiceClient.CheckInstruction(instruction, "SendInstructionProjectToMailClient", true);
			// Same validation and first-row logging as SendInstruction; the server's boolean is
			// returned unchanged.
			return StdCall(c => c.SendInstructionProjectToMailClient(sessionGuid, instruction),
				"SendInstructionProjectToMailClient", "SendInstructionProjectToMailClient. session={0}, id0={1}, receiver0={2}",
				sessionGuid, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]);
		}

		public SaveMailResult SaveInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode)
		{
			CoreServiceClient.CheckInstruction(instruction, "SaveInstruction", true);
			// Only the first instruction row is described in the log, even when the data set
			// carries more rows.
			return StdCall(c => c.SaveInstruction(sessionGuid, instruction, mode),
				"SaveInstruction", "SaveInstruction. session={0}, mode={1}, id0={2}, receiver0={3}",
				sessionGuid, mode, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]);
		}

		public OperMailResult OperInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode, InstructionEditTypeOptions options)
		{
			CoreServiceClient.CheckInstruction(instruction, "OperInstruction", true);
			// options is logged alongside mode, in addition to the first row's id and receiver.
			return StdCall(c => c.OperInstruction(sessionGuid, instruction, mode, options), "OperInstruction", 
				"OperInstruction. session={0}, mode={1}, options={2}, id0={3}, receiver0={4}",
				sessionGuid, mode, options, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]);
		}

		public BatchResult ExecuteBatch(BatchRequest request)
		{
			// CheckBatch throws a logged ArgumentNullException for a null request before StdCall
			// runs.
			CheckBatch(request, "ExecuteBatch");
			// request is formatted by its own ToString in both the debug entry log and the error
			// log.
			return StdCall(c => c.ExecuteBatch(request), "ExecuteBatch", "ExecuteBatch. request={0}", request);
		}

		public void CopyNotes(Guid sessionID, long sourceID, long destinationID, IList<long> includeOnlyOnwers)
		{
			// Only the source and destination ids are logged; the session and the owner filter
			// list are sent but not formatted.
			VoidCall(c => c.CopyNotes(sessionID, sourceID, destinationID, includeOnlyOnwers), "CopyNotes", "CopyNotes. sourceID={0}, destinationID={1}", sourceID, destinationID);
		}

		IAsyncResult ICoreServiceClient.BeginSendInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode,
			AsyncCallback callback, object state)
		{
			// Validation and first-row reads happen while the Begin is being issued, so bad input
			// throws here, not from EndSendInstruction.
			CoreServiceClient.CheckInstruction(instruction, "BeginSendInstruction", true);
			return StdCall(c => c.BeginSendInstruction(sessionGuid, instruction, mode, callback, state),  "BeginSendInstruction",
				"BeginSendInstruction. session={0}, mode={1}, id0={2}, receiver0={3}",
				sessionGuid, mode, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]);
		}

		SendMailResult ICoreServiceClient.EndSendInstruction(IAsyncResult state)
		{
			return StdCall(c => c.EndSendInstruction(state), "EndSendInstruction");
		}

		/// <summary>
		/// The instruction is validated synchronously, so a rejected instruction throws from this
		/// method instead of producing a faulted task.
		/// </summary>
		public Task<SendMailResult> SendInstructionAsync(Guid sessionGuid, InstructionDataSet instruction,
			InstructionEditType mode)
		{
			CoreServiceClient.CheckInstruction(instruction, "SendInstructionAsync", true);
			return StdCallAsyncEx(
				(c, cc, s) => c.BeginSendInstruction(sessionGuid, instruction, mode, cc, s),
				(c, a) => c.EndSendInstruction(a), "SendInstructionAsync",
				"SendInstructionAsync. session={0}, mode={1}, id0={2}, receiver0={3}", sessionGuid, mode, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]					
				);
		}

		IAsyncResult ICoreServiceClient.BeginSaveInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode,
			AsyncCallback callback, object state)
		{
			CoreServiceClient.CheckInstruction(instruction, "BeginSaveInstruction", true);
			// Direct Begin with validation; it does not mark the instance busy, unlike
			// SaveInstructionAsync.
			return StdCall(c => c.BeginSaveInstruction(sessionGuid, instruction, mode, callback, state), 
				"BeginSaveInstruction", "BeginSaveInstruction. session={0}, mode={1}, id0={2}, receiver0={3}", sessionGuid, mode, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]);
		}

		SaveMailResult ICoreServiceClient.EndSaveInstruction(IAsyncResult state)
		{
			return StdCall(c => c.EndSaveInstruction(state), "EndSaveInstruction");
		}

		public Task<SaveMailResult> SaveInstructionAsync(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode)
		{
			CoreServiceClient.CheckInstruction(instruction, "SaveInstructionAsync", true);
			// The task's value is the SaveMailResult returned by EndSaveInstruction, passed
			// through StdCallAsyncEx's default converter.
			return StdCallAsyncEx(
				(c, cc, s) => c.BeginSaveInstruction(sessionGuid, instruction, mode, cc, s),
				(c, a) => c.EndSaveInstruction(a), "SaveInstructionAsync",
				"SaveInstructionAsync. session={0}, mode={1}, id0={2}, receiver0={3}",
				sessionGuid, mode, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]
				);
		}

		IAsyncResult ICoreServiceClient.BeginOperInstruction(Guid sessionGuid, InstructionDataSet instruction,
			InstructionEditType mode, InstructionEditTypeOptions options,
			 AsyncCallback callback, object state)
		{
			CoreServiceClient.CheckInstruction(instruction, "BeginOperInstruction", true);
			// Direct Begin with validation and first-row logging, including options.
			return StdCall(c => c.BeginOperInstruction(sessionGuid, instruction, mode, options, callback, state), "BeginOperInstruction", 
				"BeginOperInstruction. session={0}, mode={1}, options={2}, id0={3}, receiver0={4}",
				sessionGuid, mode, options, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]);
		}

		OperMailResult ICoreServiceClient.EndOperInstruction(IAsyncResult state)
		{
			return StdCall(c => c.EndOperInstruction(state), "EndOperInstruction");
		}

		public Task<OperMailResult> OperInstructionAsync(Guid sessionGuid, InstructionDataSet instruction,
			InstructionEditType mode, InstructionEditTypeOptions options)
		{
			CoreServiceClient.CheckInstruction(instruction, "OperInstructionAsync", true);
			// Task form of OperInstruction; a CheckInstruction failure throws synchronously, while
			// remote failures fault the task.
			return StdCallAsyncEx(
				(c, cc, s) => c.BeginOperInstruction(sessionGuid, instruction, mode, options, cc, s),
				(c, a) => c.EndOperInstruction(a), "OperInstructionAsync",
				"OperInstructionAsync. session={0}, mode={1}, options={2}, id0={3}, receiver0={4}",
				sessionGuid, mode, options, instruction.Instructions[0]["F_ID"], instruction.Instructions[0]["F_RECEIVER"]	
				);
		}

		IAsyncResult ICoreServiceClient.BeginExecuteBatch(BatchRequest request,
			AsyncCallback callback, object state)
		{
			// Same null check as ExecuteBatch, reported under the Begin method's name.
			CheckBatch(request, "BeginExecuteBatch");
			return StdCall(c => c.BeginExecuteBatch(request, callback, state), "BeginExecuteBatch", "BeginExecuteBatch. request={0}", request);
		}

		BatchResult ICoreServiceClient.EndExecuteBatch(IAsyncResult state)
		{
			return StdCall(c => c.EndExecuteBatch(state), "EndExecuteBatch");
		}

		public Task<BatchResult> ExecuteBatchAsync(BatchRequest request)
		{
			// The null check runs before the task is built, so a null request throws from this
			// method instead of producing a faulted task.
			CheckBatch(request, "ExecuteBatchAsync");
			return StdCallAsyncEx(
				(c, cc, s) => c.BeginExecuteBatch(request, cc, s),
				(c, a) => c.EndExecuteBatch(a), "ExecuteBatchAsync",
				"ExecuteBatchAsync. request={0}", request
				);
		}

		IAsyncResult ICoreServiceClient.BeginCopyNotes(Guid sessionID, long sourceID, long destinationID, IList<long> includeOnlyOnwers,
			AsyncCallback callback, object state)
		{
			// The lambda parameter is the same Channel the other members call; it is logged under
			// the CopyNotes label.
			return StdCall(actualServer => actualServer.BeginCopyNotes(sessionID, sourceID, destinationID,includeOnlyOnwers, callback, state), "CopyNotes", "CopyNotes. sourceID={0}, destinationID={1}", sourceID, destinationID);
		}

		void ICoreServiceClient.EndCopyNotes(IAsyncResult state)
		{
			// Void End adapted through VoidCall; exceptions from the remote operation surface
			// here.
			VoidCall(c=> c.EndCopyNotes(state), "EndCopyNotes", "EndCopyNotes");
		}

		public Task CopyNotesAsync(Guid sessionID, long sourceID, long destinationID, IList<long> includeOnlyOnwers)
		{
			// StdCallAsyncEx needs a value-returning End, so the void EndCopyNotes is wrapped to
			// return 0; the resulting Task<int> is exposed as a plain Task.
			return StdCallAsyncEx(
				(srv, c, s) => srv.BeginCopyNotes(sessionID, sourceID, destinationID, includeOnlyOnwers, c, s),
				(srv, a) =>
					{
						srv.EndCopyNotes(a);
						// The 0 is a placeholder value only; callers see a non-generic Task.
						return 0;
					}, "CopyNotesAsync", "CopyNotesAsync. sourceID={0}, destinationID={1}", sourceID, destinationID
				);

		}

		public int GetFolderInstructionsCount(Guid sessionGuid, long folderID, string constraint)
		{
			// Returns the server's int count unchanged; constraint is logged through ToLog.
			return StdCall(c => c.GetFolderInstructionsCount(sessionGuid, folderID, constraint), "GetFolderInstructionsCount", "GetFolderInstructionsCount sessionGuid={0}, folderID={1}, constraint={2}", sessionGuid, folderID, constraint.ToLog());
		}

		IAsyncResult ICoreServiceClient.BeginGetFolderInstructionsCount(Guid sessionGuid, long folderID, string constraint, AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginGetFolderInstructionsCount(sessionGuid, folderID, constraint, callback, state), "BeginGetFolderInstructionsCount", "BeginGetFolderInstructionsCount sessionGuid={0}, folderID={1}, constraint={2}", sessionGuid, folderID, constraint.ToLog());
		}

		int ICoreServiceClient.EndGetFolderInstructionsCount(IAsyncResult state)
		{
			return StdCall(c => c.EndGetFolderInstructionsCount(state), "EndGetFolderInstructionsCount", "EndGetFolderInstructionsCount");
		}

		public Task<int> GetFolderInstructionsCountAsync(Guid sessionGuid, long folderID, string constraint)
		{
			// Task form of the instruction count; the count is the task's value.
			return StdCallAsyncEx(
				(srv, c, s) => srv.BeginGetFolderInstructionsCount(sessionGuid, folderID, constraint, c, s),
				(srv, a) => srv.EndGetFolderInstructionsCount(a), "GetFolderInstructionsCountAsync",
				"GetFolderInstructionsCountAsync sessionGuid={0}, folderID={1}, constraint={2}", sessionGuid, folderID, constraint.ToLog()
				);
		}

		Stream ICoreService.GetDocumentStreamed(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType,
			GroupAttributes groupAttributes, string[] members, bool disableLogging,
			StreamFormat format)
		{
			// Direct document stream; format is sent to the server but not included in the log
			// arguments.
			return StdCall(c => c.GetDocumentStreamed(sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members, disableLogging, format), "GetDocumentStreamed", "GetDocumentStreamed sessionGuid={0}, documentTypeID={1}, documentID={2}, documentType={3}, groupAttributes={4}, members={5}, disableLogging={6}", sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members.ToLog(), disableLogging);
		}

		IAsyncResult ICoreServiceClient.BeginGetDocumentStreamed(Guid sessionGuid, long documentTypeID,
			long documentID, DocumentType documentType,
			GroupAttributes groupAttributes, string[] members, bool disableLogging,
			StreamFormat format,
			AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginGetDocumentStreamed(sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members, disableLogging, format, callback, state), "BeginGetDocumentStreamed", "BeginGetDocumentStreamed sessionGuid={0}, documentTypeID={1}, documentID={2}, documentType={3}, groupAttributes={4}, members={5}, disableLogging={6}", sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members.ToLog(), disableLogging);
		}

		Stream ICoreServiceClient.EndGetDocumentStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndGetDocumentStreamed(state), "EndGetDocumentStreamed", "EndGetDocumentStreamed");
		}

		public DataSet GetDocumentData(Guid sessionGuid, long documentTypeID, long documentID,
		   DocumentType documentType,
		   GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			// Always asks for StreamFormat.Default and parses the result, returning the first
			// DataSet or null.
			return StdCallData(c => c.GetDocumentStreamed(sessionGuid, documentTypeID, documentID, documentType, groupAttributes,
				members, disableLogging, StreamFormat.Default), "GetDocumentData",
				"GetDocumentData sessionGuid={0}, documentTypeID={1}, documentID={2}, documentType={3}, groupAttributes={4}, members={5}, disableLogging={6}",
				sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members.ToLog(), disableLogging);
		}

		public Task<DataSet> GetDocumentAsync(Guid sessionGuid, long documentTypeID,
		   long documentID, DocumentType documentType,
		   GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			// Task form of GetDocumentData; the DataSet is produced by Stream2DataSet before the
			// busy mark is cleared.
			return StdCallAsync(
				(c, cc, ss) => c.BeginGetDocumentStreamed(sessionGuid, documentTypeID, documentID, documentType, groupAttributes,
					members, disableLogging, StreamFormat.Default, cc, ss),
				(c, a) => c.EndGetDocumentStreamed(a), "GetDocumentAsync",
				"GetDocumentAsync sessionGuid={0}, documentTypeID={1}, documentID={2}, documentType={3}, groupAttributes={4}, members={5}, disableLogging={6}",
				sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members.ToLog(), disableLogging);
		}

		Stream ICoreService.GetFiltersListStreamed(Guid sessionGuid, long journalID, long userID, GroupAttributes groupAttributes, string[] members, StreamFormat format)
		{
			// Direct filters stream, returned unread for the caller to dispose.
			return StdCall(c => c.GetFiltersListStreamed(sessionGuid, journalID, userID, groupAttributes, members, format),
				"GetFiltersListStreamed", "GetFiltersListStreamed sessionGuid={0}, journalID={1},  userID={2},  groupAttributes={3}, members={4}",
				sessionGuid, journalID, userID, groupAttributes, members.ToLog());
		}

		public DataSet GetFiltersListData(Guid sessionGuid, long journalID, long userID,
			GroupAttributes groupAttributes, string[] members)
		{
			// Blocking parse of the filters stream; there is no Task or reader variant for filters
			// in this class.
			return StdCallData(c => c.GetFiltersListStreamed(sessionGuid, journalID, userID, groupAttributes,
				members, StreamFormat.Default), "GetFiltersListData",
				"GetFiltersListData sessionGuid={0}, journalID={1},  userID={2},  groupAttributes={3}, members={4}",
				sessionGuid, journalID, userID, groupAttributes, members.ToLog());
		}

		Stream ICoreService.GetFileSignsListStreamed(Guid sessionGuid, long fileID, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			// The log label here reads GetFiltersListData even though this returns the file-signs
			// stream.
			return StdCall(c => c.GetFileSignsListStreamed(sessionGuid, fileID, groupAttributes, members, constraint, format),
				"GetFiltersListData", "GetFiltersListData sessionGuid={0}, fileID={1}, groupAttributes={2}, members={3}, constraint={4}",
				sessionGuid, fileID, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		public DataSet GetFileSignsListData(Guid sessionGuid, long fileID,
			GroupAttributes groupAttributes, string[] members, string constraint)
		{
			// Parses the file-signs stream and returns its first DataSet, or null.
			return StdCallData(c => c.GetFileSignsListStreamed(sessionGuid, fileID, groupAttributes, members, constraint, StreamFormat.Default),
				"GetFileSignsListData", "GetFileSignsListData sessionGuid={0}, fileID={1}, groupAttributes={2}, members={3}, constraint={4}",
				sessionGuid, fileID, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		Stream ICoreService.GetFileVersionsListStreamed(Guid sessionGuid, int fileID, GroupAttributes groupAttributes, string[] members, StreamFormat format)
		{
			// fileID is an int on this pair of members, while most other file ids in this class
			// are long.
			return StdCall(c => c.GetFileVersionsListStreamed(sessionGuid, fileID, groupAttributes, members, format),
				"GetFileVersionsListStreamed", "GetFileVersionsListStreamed sessionGuid={0}, fileID={1}, groupAttributes={2}, members={3}",
				sessionGuid, fileID, groupAttributes, members.ToLog());
		}

		public DataSet GetFileVersionsListData( Guid sessionGuid, int fileID,
			GroupAttributes groupAttributes, string[] members)
		{
			// Blocking parse of the file-versions stream into a DataSet.
			return StdCallData(c => c.GetFileVersionsListStreamed(sessionGuid, fileID, groupAttributes, members, StreamFormat.Default),
				"GetFileVersionsListData", "GetFileVersionsListData sessionGuid={0}, fileID={1}, groupAttributes={2}, members={3}",
				sessionGuid, fileID, groupAttributes, members.ToLog());
		}

		Stream ICoreService.GetFolderDocumentsListStreamed(Guid sessionGuid, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			// Direct folder-documents stream with paging arguments startPosition and itemCount
			// logged.
			return StdCall(c => c.GetFolderDocumentsListStreamed(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, format),
				"GetFolderDocumentsListStreamed", "GetFolderDocumentsListStreamed sessionGuid={0},  folderID={1},  startPosition={2},  itemCount={3}, groupAttributes={4}, members={5}, constraint={6}",
				sessionGuid, folderID, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		public void SetSessionParams(Guid sessionID, SessionParameters paramType, string value)
		{
			// value is logged in brackets as it is, whatever paramType it belongs to.
			VoidCall(c => c.SetSessionParams(sessionID, paramType, value), "SetSessionParams", "SetSessionParams sessionGuid={0}, paramType={1}, value=[{2}]", sessionID, paramType, value);
		}

		public byte[] CertifySignature(Guid sessionID, byte[] clientSignature)
		{
			// The returned bytes come straight from the server; clientSignature is logged through
			// ToLog, not as a raw array.
			return StdCall(c => c.CertifySignature(sessionID, clientSignature), "CertifySignature", "CertifySignature sessionID={0}, clientSignature={1}", sessionID, clientSignature.ToLog());
		}

		public void UpdateInstruction(Guid sessionGuid, long instructionID, IDictionary<string, object> members)
		{
			// members is logged through ToLog; the void remote call goes through VoidCall.
			VoidCall(c => c.UpdateInstruction(sessionGuid, instructionID, members), "UpdateInstruction",
						"UpdateInstruction sessionGuid={0}, instructionID={1}, members={2}", 
						sessionGuid, instructionID, members.ToLog());
		}

		public void UpdateInstructionsOrder(Guid sessionGuid, IDictionary<long, int> instrWithOrders)
		{
			// The id-to-order map is logged through ToLog and sent unchanged.
			VoidCall(c => c.UpdateInstructionsOrder(sessionGuid, instrWithOrders), "UpdateInstructionsOrder", "UpdateInstructionsOrder sessionGuid={0}, instrWithOrders={1}", sessionGuid, instrWithOrders.ToLog());
		}

		public void SaveDocumentSign(Guid sessionGuid, string operTypeName, long objectID, byte[] operESign, Dictionary<long, byte[]> files, bool markOper, IDictionary<OperationAttribute, object> operationData, IDictionary<DocOperationAttribute, object> docOperationData)
		{
			// operationData and docOperationData are sent to the server but are not among the log
			// arguments.
			VoidCall(c => c.SaveDocumentSign(sessionGuid, operTypeName, objectID, operESign, files, markOper, operationData, docOperationData), "SaveDocumentSign", "SaveDocumentSign sessionGuid={0}, operTypeName=[{1}], objectID={2}, operESign={3}, files={4}, markOper={5}", sessionGuid, operTypeName, objectID, operESign, files.ToLog(), markOper);
		}

		public void SaveFileVersionSign(Guid sessionGuid, string operTypeName, byte[] operESign, long fileID, byte[] fileSign)
		{
			// Logged under the SaveDocumentSign label, with both signatures passed through ToLog.
			VoidCall(c => c.SaveFileVersionSign(sessionGuid, operTypeName, operESign, fileID, fileSign), "SaveDocumentSign", "SaveDocumentSign sessionGuid={0}, operTypeName=[{1}], operESign={2}, fileID={3}, fileSign={4}", sessionGuid, operTypeName, operESign.ToLog(), fileID, fileSign.ToLog());
		}

		public long SaveDocumentOperation(Guid sessionGuid, long objectID, long docID, long operID,
			long subOperID, string operTypeName, long mailID,
			int stateID, string notes, string comments, int ordNum)
		{
			// The log format has no placeholders, so only the method name is printed; sessionGuid
			// is passed as an argument but not shown.
			return StdCall(c => c.SaveDocumentOperation(sessionGuid, objectID, docID, operID, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum), "SaveDocumentOperation", "SaveDocumentOperation", sessionGuid);
		}

		public long NewDocumentOperation(Guid sessionGuid, long objectID, long docID,
			long subOperID, string operTypeName, long mailID,
			int stateID, string notes, string comments, int ordNum, int error,
			string text, long memberID)
		{
			// Same logging as SaveDocumentOperation: just the method name.
			return StdCall(c => c.NewDocumentOperation(sessionGuid, objectID, docID, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum, error, text, memberID), "NewDocumentOperation", "NewDocumentOperation", sessionGuid);
		}

		public long SaveOperToLog(Guid sessionGuid, long? operID, int stateID,
			string operTypeName, long? objectID, int? error, string text)
		{
			// Null nullable arguments such as operID or error format as empty text in the log.
			return StdCall(c => c.SaveOperToLog(sessionGuid, operID, stateID, operTypeName, objectID, error, text), 
				"SaveOperToLog", "SaveOperToLog sessionGuid={0}, operID={1}, stateID={2}, operTypeName={3}, objectID={4}, error={5}, text=[{6}]", 
				sessionGuid, operID, stateID, operTypeName, objectID, error, text.ToLog());
		}

		IAsyncResult ICoreServiceClient.BeginGetFolderDocumentsListStreamed(Guid sessionGuid,
			long folderID, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format,
			AsyncCallback callback, object state)
		{
			// Direct Begin with full argument logging; it is not tracked in _busy.
			return StdCall(c => c.BeginGetFolderDocumentsListStreamed(sessionGuid, folderID, startPosition, itemCount,groupAttributes, members, constraint, format, callback, state), "BeginGetFolderDocumentsListStreamed", "BeginGetFolderDocumentsListStreamed sessionGuid={0},  folderID={1},  startPosition={2},  itemCount={3}, groupAttributes={4}, members={5}, constraint={6}", sessionGuid, folderID, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		Stream ICoreServiceClient.EndGetFolderDocumentsListStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndGetFolderDocumentsListStreamed(state), "EndGetFolderDocumentsListStreamed", "EndGetFolderDocumentsListStreamed");
		}

		public DataSet GetFolderDocumentsListData(Guid sessionGuid, long folderID, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint)
		{
			// Blocking parse of the folder-documents stream; returns the first DataSet or null.
			return StdCallData(c => c.GetFolderDocumentsListStreamed(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, StreamFormat.Default), "GetFolderDocumentsListData", "GetFolderDocumentsListData sessionGuid={0},  folderID={1},  startPosition={2},  itemCount={3}, groupAttributes={4}, members={5}, constraint={6}", sessionGuid, folderID, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		public Task<DataSet> GetFolderDocumentsListAsync(Guid sessionGuid, long folderID, int startPosition,
		   int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			// Task form; the completion passes through Stream2DataSet and then clears the busy
			// mark.
			return StdCallAsync(
				(c, cc, ss) => c.BeginGetFolderDocumentsListStreamed(sessionGuid, folderID, startPosition, itemCount,
					groupAttributes, members, constraint, StreamFormat.Default, cc, ss),
				(c, ar) => c.EndGetFolderDocumentsListStreamed(ar), "GetFolderDocumentsListAsync",
				"GetFolderDocumentsListAsync sessionGuid={0},  folderID={1},  startPosition={2},  itemCount={3}, groupAttributes={4}, members={5}, constraint={6}",
				sessionGuid, folderID, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		public void GetFolderDocumentsListAsyncReader(Guid sessionGuid, long folderID, int startPosition,
		  int itemCount, GroupAttributes groupAttributes, string[] members, string constraint,
		  DataAccumulator accumulator)
		{
			// Reader form; failures reach accumulator.SetFailure and this method returns once the
			// request has started.
			StdCallAsyncReader(
				(c, cc, ss) => c.BeginGetFolderDocumentsListStreamed(sessionGuid, folderID, startPosition, itemCount,
					groupAttributes, members, constraint, StreamFormat.Default, cc, ss),
				(c, ar) => c.EndGetFolderDocumentsListStreamed(ar), accumulator, "GetFolderDocumentsListAsyncReader",
				"GetFolderDocumentsListAsyncReader sessionGuid={0},  folderID={1},  startPosition={2},  itemCount={3}, groupAttributes={4}, members={5}, constraint={6}",
				sessionGuid, folderID, startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		Stream ICoreService.GetDocumentsFullTextSearchStreamed(Guid sessionGuid, string text, int startPosition, int itemCount, GroupAttributes groupAttributes,
														 string[] members, string constraint, StreamFormat format)
		{
			// The search text is logged through ToLog like the other free-form strings.
			return StdCall(c => c.GetDocumentsFullTextSearchStreamed(sessionGuid, text, startPosition, itemCount, groupAttributes, members, constraint, format), "GetDocumentsFullTextSearchStreamed", "GetDocumentsFullTextSearchStreamed sessionGuid={0}, text={1}, startPosition={2}, itemCount={3}, groupAttributes={4}, members={5}, constraint={6}", sessionGuid, text.ToLog(), startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		IAsyncResult ICoreServiceClient.BeginGetDocumentsFullTextSearchStreamed(Guid sessionGuid,
			string text, int startPosition, int itemCount, GroupAttributes groupAttributes,
			string[] members, string constraint, StreamFormat format,
			AsyncCallback callback, object state)
		{
			// Direct Begin for full-text search, logging the same fields as the blocking form.
			return StdCall(c => c.BeginGetDocumentsFullTextSearchStreamed(sessionGuid, text, startPosition, itemCount, groupAttributes, members, constraint, format, callback, state), "BeginGetDocumentsFullTextSearchStreamed", "BeginGetDocumentsFullTextSearchStreamed sessionGuid={0}, text={1}, startPosition={2}, itemCount={3}, groupAttributes={4}, members={5}, constraint={6}", sessionGuid, text.ToLog(), startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		Stream ICoreServiceClient.EndGetDocumentsFullTextSearchStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndGetDocumentsFullTextSearchStreamed(state), "EndGetDocumentsFullTextSearchStreamed", "EndGetDocumentsFullTextSearchStreamed");
		}

		public DataSet GetDocumentsFullTextSearchData(Guid sessionGuid, string text, int startPosition,
			int itemCount, GroupAttributes groupAttributes,
			string[] members, string constraint)
		{
			// Blocking full-text search returning the first parsed DataSet, or null.
			return StdCallData(c => c.GetDocumentsFullTextSearchStreamed(sessionGuid, text, startPosition, itemCount, groupAttributes, members, constraint, StreamFormat.Default), "GetDocumentsFullTextSearchData", "GetDocumentsFullTextSearchData sessionGuid={0}, text={1}, startPosition={2}, itemCount={3}, groupAttributes={4}, members={5}, constraint={6}", sessionGuid, text.ToLog(), startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		public Task<DataSet> GetDocumentsFullTextSearchAsync(Guid sessionGuid, string text, int startPosition,
		   int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			// Task form of the full-text search; a parse failure is logged with a PARSE. prefix
			// and faults the task.
			return StdCallAsync(
				(c, cc, ss) => c.BeginGetDocumentsFullTextSearchStreamed(sessionGuid, text, startPosition, itemCount,
					groupAttributes, members, constraint, StreamFormat.Default, cc, ss),
				(c, ar) => c.EndGetDocumentsFullTextSearchStreamed(ar), "GetDocumentsFullTextSearchAsync",
				"GetDocumentsFullTextSearchAsync sessionGuid={0}, text={1}, startPosition={2}, itemCount={3}, groupAttributes={4}, members={5}, constraint={6}",
				sessionGuid, text.ToLog(), startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		public void GetDocumentsFullTextSearchAsyncReader(Guid sessionGuid, string text,
			int startPosition, int itemCount, GroupAttributes groupAttributes,
			string[] members, string constraint, DataAccumulator accumulator)
		{
			// Reader form; search results are pushed into accumulator as they are read.
			StdCallAsyncReader(
				(c, cc, ss) => c.BeginGetDocumentsFullTextSearchStreamed(sessionGuid, text, startPosition, itemCount,
					groupAttributes, members, constraint, StreamFormat.Default, cc, ss),
				(c, ar) => c.EndGetDocumentsFullTextSearchStreamed(ar), accumulator, "GetDocumentsFullTextSearchAsyncReader",
				"GetDocumentsFullTextSearchAsyncReader sessionGuid={0}, text={1}, startPosition={2}, itemCount={3}, groupAttributes={4}, members={5}, constraint={6}",
				sessionGuid, text.ToLog(), startPosition, itemCount, groupAttributes, members.ToLog(), constraint.ToLog());
		}

		public long GetObjectsCount(Guid sessionGuid, string objectType, string constraint)
		{
			// Returns the long count from the server unchanged.
			return StdCall(c => c.GetObjectsCount(sessionGuid, objectType, constraint), "GetObjectsCount", "GetObjectsCount sessionGuid={0}, objectType={1}, constraint={2}", sessionGuid, objectType, constraint.ToLog());
		}

		IAsyncResult ICoreServiceClient.BeginGetObjectsCount(Guid sessionGuid, string objectType,
			string constraint,
			AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginGetObjectsCount(sessionGuid, objectType, constraint, callback, state), "BeginGetObjectsCount", "BeginGetObjectsCount sessionGuid={0}, objectType={1}, constraint={2}", sessionGuid, objectType, constraint.ToLog());
		}

		long ICoreServiceClient.EndGetObjectsCount(IAsyncResult state)
		{
			return StdCall(c => c.EndGetObjectsCount(state), "EndGetObjectsCount", "EndGetObjectsCount");
		}

		public Task<long> GetObjectsCountAsync(Guid sessionGuid, string objectType, string constraint)
		{
			// Task form of GetObjectsCount, with the count passed through as the task's value.
			return StdCallAsyncEx(
				(c, cc, ss) => c.BeginGetObjectsCount(sessionGuid, objectType, constraint, cc, ss),
				(c, ar) => c.EndGetObjectsCount(ar), "GetObjectsCountAsync",
				"GetObjectsCountAsync sessionGuid={0}, objectType={1}, constraint={2}", sessionGuid, objectType, constraint.ToLog()
				);
		}

		public int GetInstructionsCount(Guid sessionGuid, InstructionType instructionType, long documentID, string constraint)
		{
			// Returns the server's int count unchanged.
			return StdCall(c => c.GetInstructionsCount(sessionGuid, instructionType, documentID, constraint), "GetInstructionsCount", "GetInstructionsCount sessionGuid={0}, instructionType={1}, documentID={2}, constraint={3}", sessionGuid, instructionType, documentID, constraint.ToLog());
		}

		IAsyncResult ICoreServiceClient.BeginGetInstructionsCount(Guid sessionGuid, InstructionType instructionType,
			long documentID, string constraint, AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginGetInstructionsCount(sessionGuid, instructionType, documentID, constraint, callback, state), "BeginGetInstructionsCount", "BeginGetInstructionsCount sessionGuid={0}, instructionType={1}, documentID={2}, constraint={3}", sessionGuid, instructionType, documentID, constraint.ToLog());
		}

		int ICoreServiceClient.EndGetInstructionsCount(IAsyncResult state)
		{
			return StdCall(c => c.EndGetInstructionsCount(state), "EndGetInstructionsCount", "EndGetInstructionsCount");
		}

		public Task<int> GetInstructionsCountAsync(Guid sessionGuid, InstructionType instructionType,
			long documentID, string constraint)
		{
			// Task form of GetInstructionsCount.
			return StdCallAsyncEx(
				(c, cc, ss) => c.BeginGetInstructionsCount(sessionGuid, instructionType, documentID, constraint, cc, ss),
				(c, a) => c.EndGetInstructionsCount(a), "GetInstructionsCountAsync",
				"GetInstructionsCountAsync sessionGuid={0}, instructionType={1}, documentID={2}, constraint={3}",
				sessionGuid, instructionType, documentID, constraint.ToLog()
				);
		}

		public long MoveNoticeToArchive(Guid sessionGuid, long objectID)
		{
			// Logged under the GetInstructionsCount label, with objectID as the second value.
			return StdCall(c => c.MoveNoticeToArchive(sessionGuid, objectID), "GetInstructionsCount", "GetInstructionsCount sessionGuid={0}, objectID={1}", sessionGuid, objectID);
		}

		IAsyncResult ICoreServiceClient.BeginMoveNoticeToArchive(Guid sessionGuid, long objectID, AsyncCallback callback,
			object state)
		{
			return StdCall(c => c.BeginMoveNoticeToArchive(sessionGuid, objectID, callback, state), "BeginMoveNoticeToArchive", "BeginMoveNoticeToArchive sessionGuid={0}, objectID={1}", sessionGuid, objectID);
		}

		long ICoreServiceClient.EndMoveNoticeToArchive(IAsyncResult state)
		{
			return StdCall(c => c.EndMoveNoticeToArchive(state), "EndMoveNoticeToArchive", "EndMoveNoticeToArchive");
		}

		public Task<long> MoveNoticeToArchiveAsync(Guid sessionGuid, long objectID)
		{
			// The task's value is the long returned by EndMoveNoticeToArchive.
			return StdCallAsyncEx(
				(c, cc, ss) => c.BeginMoveNoticeToArchive(sessionGuid, objectID, cc, ss),
				(c, a) => c.EndMoveNoticeToArchive(a), "MoveNoticeToArchiveAsync",
				"MoveNoticeToArchiveAsync sessionGuid={0}, objectID={1}", sessionGuid, objectID);
		}

		public void MoveInstructionToFolder(Guid sessionGuid, long instructionID, long sourceFolderID, long destinationFolderID)
		{
			// Void remote move, run through VoidCall.
			VoidCall(c => c.MoveInstructionToFolder(sessionGuid, instructionID, sourceFolderID, destinationFolderID), "MoveInstructionToFolder", "MoveInstructionToFolder sessionGuid={0}, instructionID={1}, sourceFolderID={2}, destinationFolderID={3}", sessionGuid, instructionID, sourceFolderID, destinationFolderID);
		}

		IAsyncResult ICoreServiceClient.BeginMoveInstructionToFolder(Guid sessionGuid, long instructionID, long sourceFolderID,
			long destinationFolderID, AsyncCallback callback,
			object state)
		{
			return StdCall(c => c.BeginMoveInstructionToFolder(sessionGuid, instructionID, sourceFolderID, destinationFolderID, callback, state), "BeginMoveInstructionToFolder", "BeginMoveInstructionToFolder sessionGuid={0}, instructionID={1}, sourceFolderID={2}, destinationFolderID={3}", sessionGuid, instructionID, sourceFolderID, destinationFolderID);
		}

		void ICoreServiceClient.EndMoveInstructionToFolder(IAsyncResult state)
		{
			VoidCall(c => c.EndMoveInstructionToFolder(state), "EndMoveInstructionToFolder", "EndMoveInstructionToFolder");
		}

		public Task MoveInstructionToFolderAsync(Guid sessionGuid, long instructionID, long sourceFolderID, long destinationFolderID)
		{
			// VoidCallAsync wraps the void End so it returns 0 and exposes the resulting Task<int>
			// as a plain Task that completes when the move does.
			return VoidCallAsync(
				(c, cc, ss) => c.BeginMoveInstructionToFolder(sessionGuid, instructionID, sourceFolderID, destinationFolderID, cc, ss),
				(c, a) => c.EndMoveInstructionToFolder(a), "MoveInstructionToFolderAsync",
				"MoveInstructionToFolderAsync sessionGuid={0}, instructionID={1}, sourceFolderID={2}, destinationFolderID={3}", 
				sessionGuid, instructionID, sourceFolderID, destinationFolderID
				);
		}

		public long GetDocumentsCount(Guid sessionGuid, long journalID, string constraint)
		{
			return StdCall(c => c.GetDocumentsCount(sessionGuid, journalID, constraint), "GetDocumentsCount", "GetDocumentsCount sessionGuid={0}, journalID={1}, constraint={2}", sessionGuid, journalID, constraint.ToLog());
		}

		IAsyncResult ICoreServiceClient.BeginGetDocumentsCount(Guid sessionGuid, long journalID, string constraint,
			AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginGetDocumentsCount(sessionGuid, journalID, constraint, callback, state), "BeginGetDocumentsCount", "BeginGetDocumentsCount sessionGuid={0}, journalID={1}, constraint={2}", sessionGuid, journalID, constraint.ToLog());
		}

		long ICoreServiceClient.EndGetDocumentsCount(IAsyncResult state)
		{
			return StdCall(c => c.EndGetDocumentsCount(state), "EndGetDocumentsCount", "EndGetDocumentsCount");
		}

		public Task<long> GetDocumentsCountAsync(Guid sessionGuid, long journalID, string constraint)
		{
			return StdCallAsyncEx(
				(c, cc, ss) => c.BeginGetDocumentsCount(sessionGuid, journalID, constraint, cc, ss),
				(c, ar) => c.EndGetDocumentsCount(ar), "GetDocumentsCountAsync",
				"GetDocumentsCountAsync sessionGuid={0}, journalID={1}, constraint={2}", sessionGuid, journalID, constraint.ToLog()
				);
		}

		public void MoveDocument(Guid sessionGuid, long documentID, long journalID, string regNumber,
			int seqNumber, bool renumber)
		{
			// regNumber and the renumber flag are passed through and logged as they are.
			VoidCall(c => c.MoveDocument(sessionGuid, documentID, journalID, regNumber, seqNumber, renumber), "MoveDocument", "MoveDocument sessionGuid={0}, documentID={1}, journalID={2}, regNumber={3}, seqNumber={4}, renumber={5}", sessionGuid, documentID, journalID, regNumber, seqNumber, renumber);
		}

		IAsyncResult ICoreServiceClient.BeginMoveDocument(Guid sessionGuid, long documentID, long journalID,
			string regNumber, int seqNumber, bool renumber, AsyncCallback callback,
			object state)
		{
			return StdCall(c => c.BeginMoveDocument(sessionGuid, documentID, journalID, regNumber, seqNumber, renumber, callback, state), "BeginMoveDocument", "MoveDocument sessionGuid={0}, documentID={1}, journalID={2}, regNumber={3}, seqNumber={4}, renumber={5}", sessionGuid, documentID, journalID, regNumber, seqNumber, renumber);
		}

		void ICoreServiceClient.EndMoveDocument(IAsyncResult state)
		{
			VoidCall(c => c.EndMoveDocument(state), "EndMoveDocument", "EndMoveDocument");
		}

		public Task MoveDocumentAsync(Guid sessionGuid, long documentID, long journalID, 
			string regNumber, int seqNumber, bool renumber)
		{
			// Task form of MoveDocument built with VoidCallAsync; there is no value to return.
			return VoidCallAsync(
				(c, cc, ss) => c.BeginMoveDocument(sessionGuid, documentID, journalID, regNumber, seqNumber, renumber,  cc, ss),
				(c, a) => c.EndMoveDocument(a), "MoveDocumentAsync",
				"MoveDocumentAsync sessionGuid={0}, documentID={1}, journalID={2}, regNumber={3}, seqNumber={4}, renumber={5}",
				sessionGuid, documentID, journalID, regNumber, seqNumber, renumber
				);
		}

		public void MoveDocumentToArchive(Guid sessionGuid, long documentID, bool checkActiveInstruction)
		{
			// checkActiveInstruction is forwarded to the server; the client applies no check of
			// its own.
			VoidCall(c => c.MoveDocumentToArchive(sessionGuid, documentID, checkActiveInstruction), "MoveDocumentToArchive", "MoveDocumentToArchive sessionGuid={0}, documentID={1}, checkActiveInstruction={2}", sessionGuid, documentID, checkActiveInstruction);
		}

		IAsyncResult ICoreServiceClient.BeginMoveDocumentToArchive(Guid sessionGuid, long documentID,
			bool checkActiveInstruction, AsyncCallback callback,
			object state)
		{
			return StdCall(c => c.BeginMoveDocumentToArchive(sessionGuid, documentID, checkActiveInstruction, callback, state), "BeginMoveDocumentToArchive", "BeginMoveDocumentToArchive sessionGuid={0}, documentID={1}, checkActiveInstruction={2}", sessionGuid, documentID, checkActiveInstruction);
		}

		void ICoreServiceClient.EndMoveDocumentToArchive(IAsyncResult state)
		{
			VoidCall(c => c.EndMoveDocumentToArchive(state), "EndMoveDocumentToArchive", "EndMoveDocumentToArchive");
		}

		public Task MoveDocumentToArchiveAsync(Guid sessionGuid, long documentID, bool checkActiveInstruction)
		{
			// Void task; it faults with the translated exception if the server refuses the move.
			return VoidCallAsync(
				(c, cc, ss) => c.BeginMoveDocumentToArchive(sessionGuid, documentID, checkActiveInstruction, cc, ss),
				(c, a) => c.EndMoveDocumentToArchive(a), "MoveDocumentToArchiveAsync",
				"MoveDocumentToArchiveAsync sessionGuid={0}, documentID={1}, checkActiveInstruction={2}",
				sessionGuid, documentID, checkActiveInstruction
				);
		}

		public long RegisterDocument(Guid sessionGuid, long documentTypeID,
		   long journalID, IDictionary<string, object> members)
		{
			// The long returned by the server is passed back unchanged; members is logged through
			// ToLog.
			return StdCall(c => c.RegisterDocument(sessionGuid, documentTypeID, journalID, members), "RegisterDocument", "RegisterDocument sessionGuid={0}, documentTypeID={1}, journalID={2}, members={3}", sessionGuid, documentTypeID, journalID, members.ToLog());
		}

		IAsyncResult ICoreServiceClient.BeginRegisterDocument(Guid sessionGuid, long documentTypeID,
			long journalID, IDictionary<string, object> members, AsyncCallback callback,
			object state)
		{
			return StdCall(c => c.BeginRegisterDocument(sessionGuid, documentTypeID, journalID, members, callback, state), "BeginRegisterDocument", "BeginRegisterDocument sessionGuid={0}, documentTypeID={1}, journalID={2}, members={3}", sessionGuid, documentTypeID, journalID, members.ToLog());
		}

		long ICoreServiceClient.EndRegisterDocument(IAsyncResult state)
		{
			return StdCall(c => c.EndRegisterDocument(state), "EndRegisterDocument", "EndRegisterDocument");
		}

		public Task<long> RegisterDocumentAsync(Guid sessionGuid, long documentTypeID,
		   long journalID, IDictionary<string, object> members)
		{
			// Task form of RegisterDocument, with the server's long as the task's value.
			return StdCallAsyncEx(
				(c, cc, ss) => c.BeginRegisterDocument(sessionGuid, documentTypeID, journalID, members, cc, ss),
				(c, ar) => c.EndRegisterDocument(ar), "RegisterDocumentAsync",
				"RegisterDocumentAsync sessionGuid={0}, documentTypeID={1}, journalID={2}, members={3}",
				sessionGuid, documentTypeID, journalID, members.ToLog()
				);
		}

		public void RestoreDocumentFromArchive(Guid sessionGuid, long documentId)
		{
			// Void remote call through VoidCall.
			VoidCall(c => c.RestoreDocumentFromArchive(sessionGuid, documentId), "RestoreDocumentFromArchive", "RestoreDocumentFromArchive sessionGuid={0}, documentId={1}", sessionGuid, documentId);
		}

		IAsyncResult ICoreServiceClient.BeginRestoreDocumentFromArchive(Guid sessionGuid, long documentId,
			AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginRestoreDocumentFromArchive(sessionGuid, documentId,  callback, state), "BeginRestoreDocumentFromArchive", "BeginRestoreDocumentFromArchive sessionGuid={0}, documentId={1}", sessionGuid, documentId);
		}

		void ICoreServiceClient.EndRestoreDocumentFromArchive(IAsyncResult state)
		{
			VoidCall(c => c.EndRestoreDocumentFromArchive(state), "EndRestoreDocumentFromArchive", "EndRestoreDocumentFromArchive");
		}

		public Task RestoreDocumentFromArchiveAsync(Guid sessionGuid, long documentId)
		{
			// Void task built with VoidCallAsync.
			return VoidCallAsync(
				(c, cc, ss) => c.BeginRestoreDocumentFromArchive(sessionGuid, documentId, cc, ss),
				(c, a) => c.EndRestoreDocumentFromArchive(a), "RestoreDocumentFromArchiveAsync",
				"RestoreDocumentFromArchiveAsync sessionGuid={0}, documentId={1}",
				sessionGuid, documentId
				);
		}

		public void UpdateDocument(Guid sessionGuid, long documentID, DocumentType documentType,
			IDictionary<string, object> members)
		{
			// documentType is forwarded with members; members is logged through ToLog.
			VoidCall(c => c.UpdateDocument(sessionGuid, documentID, documentType, members), "UpdateDocument", "UpdateDocument sessionGuid={0}, documentID={1}, documentType={2}, members={3}", sessionGuid, documentID, documentType, members.ToLog());
		}

		IAsyncResult ICoreServiceClient.BeginUpdateDocument(Guid sessionGuid, long documentID,
			DocumentType documentType, IDictionary<string, object> members, AsyncCallback callback,
			object state)
		{
			return StdCall(c => c.BeginUpdateDocument(sessionGuid, documentID, documentType, members, callback, state), "BeginUpdateDocument", "BeginUpdateDocument sessionGuid={0}, documentID={1}, documentType={2}, members={3}", sessionGuid, documentID, documentType, members.ToLog());
		}

		void ICoreServiceClient.EndUpdateDocument(IAsyncResult state)
		{
			VoidCall(c => c.EndUpdateDocument(state), "EndUpdateDocument", "EndUpdateDocument");
		}

		public Task UpdateDocumentAsync(Guid sessionGuid, long documentID, DocumentType documentType,
			IDictionary<string, object> members)
		{
			// Void task form of UpdateDocument.
			return VoidCallAsync(
				(c, cc, ss) => c.BeginUpdateDocument(sessionGuid, documentID, documentType, members, cc, ss),
				(c, ar) => c.EndUpdateDocument(ar), "UpdateDocumentAsync",
				"UpdateDocumentAsync sessionGuid={0}, documentID={1}, documentType={2}, members={3}",
				sessionGuid, documentID, documentType, members.ToLog()
				);
		}

		public bool UndeleteDocument(Guid sessionGuid, long documentID)
		{
			// The boolean comes straight from the server; false is not turned into an exception.
			return StdCall(c => c.UndeleteDocument(sessionGuid, documentID), "UndeleteDocument", "UndeleteDocument sessionGuid={0}, documentID={1}", sessionGuid, documentID);
		}

		IAsyncResult ICoreServiceClient.BeginUndeleteDocument(Guid sessionGuid, long documentID,
			AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginUndeleteDocument(sessionGuid, documentID, callback, state), "BeginUndeleteDocument", "BeginUndeleteDocument sessionGuid={0}, documentID={1}", sessionGuid, documentID);
		}

		bool ICoreServiceClient.EndUndeleteDocument(IAsyncResult state)
		{
			return StdCall(c => c.EndUndeleteDocument(state), "EndUndeleteDocument", "EndUndeleteDocument");
		}

		public Task<bool> UndeleteDocumentAsync(Guid sessionGuid, long documentID)
		{
			// Task form of UndeleteDocument with the boolean as the value.
			return StdCallAsyncEx(
				(c, cc, ss) => c.BeginUndeleteDocument(sessionGuid, documentID, cc, ss),
				(c, ar) => c.EndUndeleteDocument(ar), "UndeleteDocumentAsync",
				"UndeleteDocumentAsync sessionGuid={0}, documentID={1}",
				sessionGuid, documentID);
		}

		public void CreateDocumentShortcut(Guid sessionGuid, long folderID, long documentID)
		{
			// Void remote call; the folder and document ids are logged.
			VoidCall(c => c.CreateDocumentShortcut(sessionGuid, folderID, documentID), "CreateDocumentShortcut", "CreateDocumentShortcut sessionGuid={0}, folderID={1}, documentID={2}", sessionGuid, folderID, documentID);
		}

		IAsyncResult ICoreServiceClient.BeginCreateDocumentShortcut(Guid sessionGuid, long folderID,
			long documentID, AsyncCallback callback,
			object state)
		{
			return StdCall(c => c.BeginCreateDocumentShortcut(sessionGuid, folderID, documentID, callback, state), "BeginCreateDocumentShortcut", "BeginCreateDocumentShortcut sessionGuid={0}, folderID={1}, documentID={2}", sessionGuid, folderID, documentID);
		}

		void ICoreServiceClient.EndCreateDocumentShortcut(IAsyncResult state)
		{
			VoidCall(c => c.EndCreateDocumentShortcut(state), "EndCreateDocumentShortcut", "EndCreateDocumentShortcut");
		}

		public Task CreateDocumentShortcutAsync(Guid sessionGuid, long folderID, long documentID)
		{
			// Void task form built with VoidCallAsync.
			return VoidCallAsync(
				(c, cc, ss) => c.BeginCreateDocumentShortcut(sessionGuid, folderID, documentID, cc, ss),
				(c, ar) => c.EndCreateDocumentShortcut(ar), "CreateDocumentShortcutAsync",
				"CreateDocumentShortcutAsync sessionGuid={0}, folderID={1}, documentID={2}",
				sessionGuid, folderID, documentID
				);
		}

		AddFileResponse ICoreService.ReloadFileVersionStreamed(ReloadFileParams prms)
		{
			// Null prms is rejected first because the log arguments read its SessionGuid, FileId
			// and VersionNumber.
			if (prms == null)
				throw new LoggedArgumentNullException("ReloadFileVersionStreamed. prms is null", log);
			return StdCall(c => c.ReloadFileVersionStreamed(prms), "ReloadFileVersionStreamed",
						   "ReloadFileVersionStreamed sessionGuid={0}, fileId={1}, versionNumber={2}",
						   prms.SessionGuid, prms.FileId, prms.VersionNumber);
		}

		IAsyncResult ICoreServiceClient.BeginReloadFileVersionStreamed(ReloadFileParams prms, AsyncCallback callback, object state)
		{
			// Same guard for the direct Begin form.
			if (prms == null)
				throw new LoggedArgumentNullException("BeginReloadFileVersionStreamed. prms is null", log);
			return StdCall(c => c.BeginReloadFileVersionStreamed(prms, callback, state), "BeginReloadFileVersionStreamed",
						   "BeginReloadFileVersionStreamed sessionGuid={0}, fileId={1}, versionNumber={2}",
						   prms.SessionGuid, prms.FileId, prms.VersionNumber);
		}

		AddFileResponse ICoreServiceClient.EndReloadFileVersionStreamed(IAsyncResult state)
		{
			return StdCall(c => c.EndReloadFileVersionStreamed(state), "EndReloadFileVersionStreamed", "EndReloadFileVersionStreamed");
		}

		/// <summary>
		/// Unlike AddFileToDocument there is no using block here: prms is never disposed, and
		/// Content is cleared only after a successful call.
		/// </summary>
		public long ReloadFileVersion(Guid sessionGuid, long fileId, int versionNumber, Stream content)
		{
			if (content == null)
				throw new LoggedArgumentNullException("ReloadFileVersion. content is null", log);

			// The caller's content stream is wrapped, not copied, into prms.
			var prms = new ReloadFileParams { SessionGuid = sessionGuid, FileId = fileId, VersionNumber = versionNumber, Content = content };
			// If this throws, the next two lines are skipped and the exception propagates with
			// prms still holding content.
			var result = StdCall(c => c.ReloadFileVersionStreamed(prms), "ReloadFileVersion", "ReloadFileVersion sessionGuid={0}, fileId={1}, versionNumber={2}", prms.SessionGuid, prms.FileId, prms.VersionNumber);
			// Drops the reference to the caller's stream once the upload has finished.
			prms.Content = null;

			// Returns only the ID from the AddFileResponse.
			return result.ID;
		}

		public Task<long> ReloadFileVersionAsync(Guid sessionGuid, long fileId, int versionNumber, Stream content)
		{
			if (content == null)
				throw new LoggedArgumentNullException("ReloadFileVersionAsync. content is null", log);
			// prms is captured by the begin delegate and kept alive until the asynchronous call
			// completes.
			var prms = new ReloadFileParams { SessionGuid = sessionGuid, FileId = fileId, VersionNumber = versionNumber, Content = content };

			return StdCallAsyncEx(
							(c, cc, ss) => c.BeginReloadFileVersionStreamed(prms, cc, ss), 
							(c, ar) => c.EndReloadFileVersionStreamed(ar),
							(Task<AddFileResponse> t, TaskCompletionSource<long> ts) => ts.SetResult(t.Result.ID), 
							"ReloadFileVersionAsync", 
							"ReloadFileVersionAsync sessionGuid={0}, fileId={1}, versionNumber={2}",
							prms.SessionGuid, prms.FileId, prms.VersionNumber
							);
		}

		public long[] LockFilesForVersions(Guid sessionID, long[] versionIDs, bool ignoreLockErrors)
		{
			// The returned array comes from the server as is; versionIDs is logged through ToLog.
			return StdCall(c => c.LockFilesForVersions(sessionID, versionIDs, ignoreLockErrors), "LockFilesForVersions", "LockFilesForVersions sessionID={0}, versionIDs={1}, ignoreLockErrors={2}", sessionID, versionIDs.ToLog(), ignoreLockErrors);
		}

		IAsyncResult ICoreServiceClient.BeginLockFilesForVersions(Guid sessionID, long[] versionIDs, bool ignoreLockErrors,
			AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginLockFilesForVersions(sessionID, versionIDs, ignoreLockErrors, callback, state), "BeginLockFilesForVersions", "BeginLockFilesForVersions sessionID={0}, versionIDs={1}, ignoreLockErrors={2}", sessionID, versionIDs.ToLog(), ignoreLockErrors);
		}

		long[] ICoreServiceClient.EndLockFilesForVersions(IAsyncResult state)
		{
			return StdCall(c => c.EndLockFilesForVersions(state), "EndLockFilesForVersions", "EndLockFilesForVersions");
		}

		public Task<long[]> LockFilesForVersionsAsync(Guid sessionID, long[] versionIDs, bool ignoreLockErrors)
		{
			// Task form; the task's value is the long[] from EndLockFilesForVersions.
			return StdCallAsyncEx(
				(c, cc, ss) => c.BeginLockFilesForVersions(sessionID, versionIDs, ignoreLockErrors, cc, ss),
				(c, ar) => c.EndLockFilesForVersions(ar), "LockFilesForVersionsAsync",
				"LockFilesForVersionsAsync sessionID={0}, versionIDs={1}, ignoreLockErrors={2}",
				sessionID, versionIDs.ToLog(), ignoreLockErrors
				);
		}

		public int CheckFileSign(Guid sessionGuid, long fileID, long operID, long userID)
		{
			// Returns the server's int result unchanged; no meaning is attached to the value on
			// this side.
			return StdCall(c => c.CheckFileSign(sessionGuid, fileID, operID, userID), "CheckFileSign", "CheckFileSign sessionGuid={0}, fileID={1}, operID={2}, userID={3}", sessionGuid, fileID, operID, userID);
		}

		IAsyncResult ICoreServiceClient.BeginCheckFileSign(Guid sessionGuid, long fileID, long operID, long userID, AsyncCallback callback, object state)
		{
			return StdCall(c => c.BeginCheckFileSign(sessionGuid, fileID, operID, userID, callback, state), "BeginCheckFileSign", "BeginCheckFileSign sessionGuid={0}, fileID={1}, operID={2}, userID={3}", sessionGuid, fileID, operID, userID);
		}

		int ICoreServiceClient.EndCheckFileSign(IAsyncResult state)
		{
			// Logged under the EndLockFilesForVersions label while completing a CheckFileSign
			// call.
			return StdCall(c => c.EndCheckFileSign(state), "EndLockFilesForVersions", "EndLockFilesForVersions");
		}

		public Task<int> CheckFileSignAsync(Guid sessionGuid, long fileID, long operID, long userID)
		{
			// Task form of CheckFileSign.
			return StdCallAsyncEx(
				(c, cc, ss) => c.BeginCheckFileSign(sessionGuid, fileID, operID, userID, cc, ss),
				(c, ar) => c.EndCheckFileSign(ar), "CheckFileSignAsync",
				"CheckFileSignAsync sessionGuid={0}, fileID={1}, operID={2}, userID={3}",
				sessionGuid, fileID, operID, userID
				);

		}

		public bool CheckActionRights(Guid sessionGuid, string mainAction, string subAction,
			CompoundKey parentGuid, string parentEntityName,
			CompoundKey objectGuid, string childEntityName, string childName)
		{
			// Returns the server's boolean; it is logged under the BeginCheckFileSign label with
			// all eight arguments.
			return StdCall(c => c.CheckActionRights(sessionGuid, mainAction, subAction, parentGuid, parentEntityName, objectGuid, childEntityName, childName), "BeginCheckFileSign", "BeginCheckFileSign sessionGuid={0}, mainAction=[{1}], subAction=[{2}], parentGuid={3}, parentEntityName=[{4}], objectGuid={5}, childEntityName=[{6}], childName=[{7}]", sessionGuid, mainAction, subAction, parentGuid, parentEntityName, objectGuid, childEntityName, childName);
		}

		#endregion

		#region IAuthorization Members
		
		public X509Certificate GetSTSCertificate()
		{
			// Fetched on every call; the certificate object is returned as the server sends it.
			return StdCall(c=> c.GetSTSCertificate(), "GetSTSCertificate");
		}

		public LoginResult OpenUserSession(Guid sessionId, long userID, long physicalUserID, System.Version clientVersion, ClientType clientType)
		{
			// clientVersion and clientType are logged next to the user ids to help trace a session
			// opening.
			return StdCall(c => c.OpenUserSession(sessionId, userID, physicalUserID, clientVersion, clientType), 
				"OpenUserSession", "OpenUserSession. sessionID={0}, userId={1}, physUserID={2}, version={3}, clientType={4}", 
				sessionId, userID, physicalUserID, clientVersion, clientType);
		}

		public LoginResult DecryptToken(string tokenXml)
		{
			// tokenXml is not logged; only the method name appears.
			return StdCall(c => c.DecryptToken(tokenXml), "DecryptToken");
		}

		public bool ChangeUserPassword(Guid sessionId, string userName, string oldPassword, string newPassword)
		{
			// Only the session id and user name are formatted; neither password reaches the log.
			return StdCall(c => c.ChangeUserPassword(sessionId, userName, oldPassword, newPassword), 
				"ChangeUserPassword", "ChangeUserPassword. sessionID={0}, userName={1}", sessionId, userName);
		}

		#endregion

		public IDictionary<string, Guid> GetRepositoryVersion(Guid sessionGuid)
		{
			// Returns the server's name-to-Guid map unchanged.
			return StdCall(c => c.GetRepositoryVersion(sessionGuid), "GetRepositoryVersion", "GetRepositoryVersion. sessionID={0}", sessionGuid);
		}

		public string GetRepositoryModule(string name, Guid sessionGuid)
		{
			// Note the argument order: name comes before sessionGuid, unlike most members here.
			return StdCall(c => c.GetRepositoryModule(name, sessionGuid), "GetRepositoryModule", "GetRepositoryModule. sessionID={0}, name=[{1}]", sessionGuid, name);
		}

		#region IClientEntryPoint Members

		/// <summary>
		/// Obtains a pooled client holder for the address and configuration through ServerPool. T
		/// must be a WCF ICommunicationObject, which is the type GetDisposable hands back.
		/// </summary>
		protected static IPoolableObjectHolder<T> Pooled<T>(Uri serverAddress, string configurationName, ClientFactory clientFactory) 
			where T : class, ICommunicationObject
		{
			// The pool is looked up by address, configuration name and factory through
			// ServerPool.GetServerPool.
			var pool = ServerPool.GetServerPool(serverAddress, configurationName, clientFactory);
			// The holder is disposable, so callers can return the client to the pool with a using
			// block.
			return pool.GetDisposable<T, ICommunicationObject>();
		}

		/// <summary>
		/// Static pass-through to ServerPool.SetPoolSize; its return value is handed back unchanged
		/// and no instance state is read.
		/// </summary>
		public static int SetPoolSize(int poolSize)
		{
			return ServerPool.SetPoolSize(poolSize);
		}

		/// <summary>
		/// Forwards to _busy, passing onFree on unchanged, so the busy state comes from the Once
		/// holders opened by BuildAsyncCall.
		/// </summary>
		bool IPoolableAsyncObject.IsBusy(Action<object> onFree)
		{
			return _busy.IsBusy(onFree);
		}

		#endregion


		#region utils

		/// <summary>
		/// Shared by ExecuteBatch, BeginExecuteBatch and ExecuteBatchAsync; methodName is formatted
		/// into the exception message.
		/// </summary>
		private static void CheckBatch(BatchRequest request, string methodName)
		{
			if (request == null)
				throw new LoggedArgumentNullException(log, "{0}. request is null", methodName);
		}
		
		/// <summary>
		/// Adapts a void call to StdCall by returning 0, so void and value-returning operations
		/// share one logging and fault path.
		/// </summary>
		private void VoidCall(Action<ICoreServiceClient> call, string methodName, string logFormat, params object[] args)
		{
			StdCall(c =>
						{
							call(c);
							return 0;
						}, methodName, logFormat, args);
		}

		/// <summary>
		/// Core blocking wrapper: logs the formatted call at debug level, invokes call on Channel,
		/// and logs a debug Exit line on success.
		/// </summary>
		private T StdCall<T>(Func<ICoreServiceClient, T> call, string methodName, string logFormat, params object[] args)
		{
			// Formats with the caller's arguments; a format with more placeholders than arguments
			// is handed to log4net as it is.
			log.DebugFormat(logFormat, args);
			try
			{
				// Channel is the ClientBase proxy for TClient; every operation in this class ends
				// up invoking it here or in StdCall2 or StdCall3.
				var result = call(Channel);
				log.DebugFormat("{0}. Exit", methodName);
				return result;
			}
			catch (FaultException exc)
			{
				// The formatted arguments are logged again at error level, so they show up even
				// when debug logging is off.
				log.ErrorFormat(logFormat, args);
				log.Error(methodName, exc);
				// WCFHelper.TranslateFaults may map the fault to another exception; when it
				// returns null, the original FaultException is rethrown.
				var translated = WCFHelper.TranslateFaults(exc);
				if (translated != null)
					throw translated;
				// A bare throw keeps the original stack trace.
				throw;
			}
			catch (Exception exc)
			{
				// Exceptions other than FaultException, such as communication errors, are logged
				// and rethrown without translation.
				log.ErrorFormat(logFormat, args);
				log.Error(methodName, exc);
				throw;
			}
		}

		/// <summary>
		/// Variant used only for the Begin step of BuildAsyncCall: it passes the AsyncCallback and
		/// state given by Task.Factory.FromAsync through to call along with Channel.
		/// </summary>
		private T StdCall3<T, T1, T2>(Func<ICoreServiceClient, T1, T2, T> call, T1 cbk, T2 state, string methodName, string logFormat, params object[] args)
		{
			log.DebugFormat(logFormat, args);
			try
			{
				// Logging and the translation in the catch blocks match StdCall, so a failing
				// Begin raises the same exceptions as a blocking call.
				var result = call(Channel, cbk, state);
				log.DebugFormat("{0}. Exit", methodName);
				return result;
			}
			catch (FaultException exc)
			{
				log.ErrorFormat(logFormat, args);
				log.Error(methodName, exc);
				var translated = WCFHelper.TranslateFaults(exc);
				if (translated != null)
					throw translated;
				throw;
			}
			catch (Exception exc)
			{
				log.ErrorFormat(logFormat, args);
				log.Error(methodName, exc);
				throw;
			}
		}

		/// <summary>
		/// Variant used for the End step: res is the IAsyncResult that FromAsync supplies when the
		/// operation completes.
		/// </summary>
		private T StdCall2<T, T1>(Func<ICoreServiceClient, T1, T> call, T1 res, string methodName, string logFormat, params object[] args)
		{
			log.DebugFormat(logFormat, args);
			try
			{
				// Exceptions from the remote operation normally surface here, so they are
				// translated before they fault the FromAsync task.
				var result = call(Channel, res);
				log.DebugFormat("{0}. Exit", methodName);
				return result;
			}
			catch (FaultException exc)
			{
				log.ErrorFormat(logFormat, args);
				log.Error(methodName, exc);
				var translated = WCFHelper.TranslateFaults(exc);
				if (translated != null)
					throw translated;
				throw;
			}
			catch (Exception exc)
			{
				log.ErrorFormat(logFormat, args);
				log.Error(methodName, exc);
				throw;
			}
		}


		/// <summary>
		/// Lightweight overload: logs only methodName on entry and on error, so none of the
		/// arguments are ever formatted.
		/// </summary>
		private T StdCall<T>(Func<ICoreServiceClient, T> call, string methodName)
		{
			log.Debug(methodName);
			try
			{
				var result = call(Channel);
				log.DebugFormat("{0}. Exit", methodName);
				return result;
			}
			catch (FaultException exc)
			{
				log.Error(methodName, exc);
				var translated = WCFHelper.TranslateFaults(exc);
				if (translated != null)
					throw translated;
				throw;
			}
			catch (Exception exc)
			{
				log.Error(methodName, exc);
				throw;
			}
		}

		/// <summary>
		/// Blocking stream-to-DataSet helper: both the stream and the reader are disposed when the
		/// method returns or throws. Only the first DataSet from ReadDataSets is returned, and null
		/// when there is none.
		/// </summary>
		private DataSet StdCallData(Func<ICoreServiceClient, Stream> call, string methodName, string logFormat, params object[] args)
		{
			// If StdCall throws, no stream exists and the exception propagates as StdCall left it.
			using (Stream inputStream = StdCall(call, methodName, logFormat, args))
			using (var reader = new DataStreamReader(inputStream))
				return reader.ReadDataSets().FirstOrDefault();
		}

		/// <summary>
		/// Task counterpart of StdCallData: Stream2DataSet is the converter, so the task's value is
		/// the first DataSet in the stream, or null.
		/// </summary>
		private Task<DataSet> StdCallAsync(
						Func<ICoreServiceClient, AsyncCallback, object, IAsyncResult> beginCall,
						Func<ICoreServiceClient, IAsyncResult, Stream> endCall,
						string methodName, string logFormat, params object[] args
				)
		{
			return StdCallAsyncEx(
							beginCall, endCall, 
							(Task<Stream> task, TaskCompletionSource<DataSet> source) => Stream2DataSet(task, source), 
							methodName, logFormat, args
				);
		}

		/// <summary>
		/// Overload for results that need no conversion: the value returned by End becomes the
		/// task's value through ts.SetResult.
		/// </summary>
		private Task<T> StdCallAsyncEx<T>(
						Func<ICoreServiceClient, AsyncCallback, object, IAsyncResult> beginCall,
						Func<ICoreServiceClient, IAsyncResult, T> endCall,
						string methodName, string logFormat, params object[] args
				)
		{
			return StdCallAsyncEx(
							beginCall, endCall, 
							(Task<T> t, TaskCompletionSource<T> ts) => ts.SetResult(t.Result),
							methodName, logFormat, args
			);
		}

		/// <summary>
		/// Wraps a void End into one returning 0 so the general StdCallAsyncEx can be reused;
		/// callers see a non-generic Task.
		/// </summary>
		private Task VoidCallAsync(
				Func<ICoreServiceClient, AsyncCallback, object, IAsyncResult> beginCall,
				Action<ICoreServiceClient, IAsyncResult> endCall,
				string methodName, string logFormat, params object[] args
		)
		{
			return StdCallAsyncEx(
				beginCall,
				(c, a) =>
					{
						endCall(c, a);
						return 0;
					}, 
				(Task<int> t, TaskCompletionSource<int> ts) => ts.SetResult(t.Result),  
				methodName, 
				logFormat, 
				args
			);
		}

		/// <summary>
		/// Runs the remote call through BuildAsyncCall and then routes every outcome into tcs.
		/// Remote failure: the converter continuation t1 is canceled, the EndAsyncOper continuation
		/// runs, and the task-fault continuation sets the exception. Success with a converter that
		/// throws: t1 faults and the PARSE continuation sets that exception. Success with a
		/// converter that completes: a result it set stands, otherwise default(T) is used.
		/// </summary>
		private Task<T> StdCallAsyncEx<Ts,T>(
				Func<ICoreServiceClient, AsyncCallback, object, IAsyncResult> beginCall,
				Func<ICoreServiceClient, IAsyncResult, Ts> endCall,
				Action<Task<Ts>, TaskCompletionSource<T>> converter,
				string methodName, string logFormat, params object[] args
			)
		{
			// The FromAsync task that covers the Begin and End steps; its AsyncState is the
			// BusyStateHolder.Once used later by EndAsyncOper.
			var task = BuildAsyncCall(beginCall, endCall, methodName, logFormat, args);
			var tcs = new TaskCompletionSource<T>();

			// The converter runs only when the remote call succeeded; otherwise t1 ends up
			// canceled instead of running.
			var t1 = task.ContinueWith(t => converter(t, tcs), TaskContinuationOptions.OnlyOnRanToCompletion);

			// Runs after t1 whatever its outcome, including canceled, so the busy mark is cleared
			// after any completion of the remote call and only after the converter has finished
			// with the result.
			t1.ContinueWith(_ => EndAsyncOper(task), TaskContinuationOptions.ExecuteSynchronously);

			// Handles only a faulted t1, meaning the converter threw after a successful remote
			// call.
			t1.ContinueWith(t =>
			{
				// t.Exception is an AggregateException; its InnerException is what is passed on to
				// callers.
				var ex = t.Exception.InnerException;
				// Logged at warn level with a PARSE. prefix, apart from the error logs written by
				// StdCall2 for remote failures.
				log.WarnFormat("PARSE. " + logFormat, args);
				log.Warn("Stream2DataSet", ex);

				// TrySetException is used because the converter may already have completed tcs
				// before it threw.
				tcs.TrySetException(ex);
			}, 
			TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled |TaskContinuationOptions.ExecuteSynchronously);
            // Fills tcs with default(T) when the converter completed without setting a result, as
            // CopyFileStream and Stream2Acc do. If the converter already set one, TrySetResult
            // just returns false. For example, GetFileAsync's task gets 0.
            t1.ContinueWith(_ => tcs.TrySetResult(default(T)), TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);

			task.ContinueWith(t =>
								{
									// SetException, not TrySetException: on this path t1 was
									// canceled, so nothing else has completed tcs yet.
									tcs.SetException(t.Exception.InnerException);
								}, TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled |
									TaskContinuationOptions.ExecuteSynchronously);

			// Propagates cancellation of the FromAsync task to the returned task.
			task.ContinueWith(_ => tcs.TrySetCanceled(), TaskContinuationOptions.OnlyOnCanceled);

			// Reading Exception marks a fault of the returned task as observed, so leaving that
			// task unawaited does not raise TaskScheduler.UnobservedTaskException when it is
			// finalized.
			tcs.Task.ContinueWith(t => t.Exception.GetHashCode(),TaskContinuationOptions.OnlyOnFaulted);

			// The returned task completes only through tcs, never directly from the FromAsync
			// task.
			return tcs.Task;
		}

		/// <summary>
		/// Fire-and-forget reader: the stream is read into accumulator by Stream2Acc, and the
		/// caller gets no task back, so accumulator is the only channel for data and errors.
		/// </summary>
		private void StdCallAsyncReader(
						Func<ICoreServiceClient, AsyncCallback, object, IAsyncResult> beginCall,
						Func<ICoreServiceClient, IAsyncResult, Stream> endCall,
						DataAccumulator accumulator,
						string methodName, string logFormat, params object[] args
				)
		{
			// Checked before any remote call starts, so a null accumulator throws synchronously.
			if (accumulator == null)
				throw new LoggedArgumentNullException("StdCallAsyncReader. accumulator is required", log);

			// The int result is ignored; the task matters only for whether it faults.
			var task = StdCallAsyncEx(
							beginCall, endCall, 
							(Task<Stream> t, TaskCompletionSource<int> tsc) => Stream2Acc(t, accumulator),
							methodName, logFormat, args
					);

			// Only a fault is forwarded; if the task is canceled, accumulator is not told.
			task.ContinueWith(_ => accumulator.SetFailure(task.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
		}

		/// <summary>
		/// Adapts a Begin/End pair to a Task with Task.Factory.FromAsync, wrapping each step in its
		/// logging and translating helper and recording busy state for this instance.
		/// </summary>
		private Task<Ts> BuildAsyncCall<Ts>(
				Func<ICoreServiceClient, AsyncCallback, object, IAsyncResult> beginCall, 
				Func<ICoreServiceClient, IAsyncResult, Ts> endCall, 
				string methodName,string logFormat, object[] args
			)
		{
			// A Once holder bound to the shared _busy; it is passed as the FromAsync state, so it
			// becomes both the state handed to the Begin method and the task's AsyncState.
			var context = new BusyStateHolder.Once(_busy);

			return
				Task.Factory.FromAsync(
					(c, s) =>
					{
						// The Begin log line is prefixed with BEGIN. and the End line with END.,
						// so the two halves of one call can be told apart in the log.
						var r = StdCall3(beginCall, c, s, methodName, "BEGIN." + logFormat, args);
						// Marks the instance busy only after Begin has returned; if Begin throws,
						// this line is skipped and BeginOper is never called.
						context.BeginOper(this);
						// The IAsyncResult from the WCF Begin method is what FromAsync waits on
						// before calling the End delegate.
						return r;
					},
					a => StdCall2(endCall, a, methodName, "END. " + logFormat, args), context);
		}

		/// <summary>
		/// Converter for DataSet tasks: task.Result is read only on the success path, and the
		/// stream and reader are disposed even when parsing throws, which then faults t1.
		/// </summary>
		private void Stream2DataSet(Task<Stream> task, TaskCompletionSource<DataSet> tcs)
		{
			using (var inputStream = task.Result)
			using (var reader = new DataStreamReader(inputStream))
			{
				// Sets null when the stream contains no DataSet.
				tcs.SetResult(reader.ReadDataSets().FirstOrDefault());
			}
		}

		/// <summary>
		/// Ends the busy span opened in BuildAsyncCall; this works only because AsyncState is the
		/// Once object passed to FromAsync there.
		/// </summary>
		private static void EndAsyncOper<Ts>(Task<Ts> task)
		{
			var holder = task.AsyncState.Cast<BusyStateHolder.Once>();
			holder.EndOper();
		}

		/// <summary>
		/// Converter for reader calls: the stream is read into accumulator and disposed afterwards,
		/// and any exception while reading faults t1 and then reaches the caller through
		/// accumulator.SetFailure.
		/// </summary>
		private void Stream2Acc(Task<Stream> task, DataAccumulator accumulator)
		{
			using (var inputStream = task.Result)
			using (var reader = new DataStreamReader(inputStream, accumulator))
				reader.Read();
		}
		/// <summary>
		/// Copies the whole response stream into output and disposes only the response stream;
		/// output stays open for the caller.
		/// </summary>
		private void CopyFileStream(Task<Stream> src, Stream output)
		{
			using (var inputStream = src.Result)
				inputStream.CopyTo(output);
		}
		#endregion

	}
}
