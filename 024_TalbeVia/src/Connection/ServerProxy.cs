/*
 * Forwards client calls to a server object borrowed from a connection pool, and wraps each
 * forwarded call in the same sequence. That sequence is: log entry, a check that the pool is open
 * (and for most calls that the user session is open), a retried invocation on a pooled object,
 * translation of typed service faults into client exceptions, and log exit. The pool reference
 * starts as a shared closed sentinel and is swapped only by Init and Close. IsServerOpen compares
 * against that sentinel, so no server call passes the checks before Init or after Close. List,
 * file and request calls choose between streamed and buffered server variants from
 * userConnection.Streamed, then turn the streams into DataSets, strings or byte arrays. Request
 * XML longer than MemoryLimitSize characters is sent through a temporary file instead of a memory
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading;
using TalbeVia.CommonTypes.Utils;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using Talbevia.Client.CommonTypes.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces;
using System.ServiceModel;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Faults;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.Connection.Interfaces;
using log4net;

namespace TalbeVia.Connection
{
	/// <summary>
	/// Класс для работы с сервером.
	/// </summary>
	public class ServerProxy : IServerProxy
	{
		/// <summary>
		/// One logger is shared by every instance. It is also passed into the client exceptions
		/// built in Prolog, NProlog and Invoke, so those exceptions can write through it.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Supplies two things read on every relevant call: IsSessionOpen, checked by Prolog, and
		/// Streamed, which picks the streamed or buffered path in GetFileContent,
		/// ProcessRequestAdv, the Adv file methods, GetDataSet and GetString.
		/// </summary>
		private readonly IServerConnectionHost userConnection;
		/// <summary>
		/// Retry count handed to TalbeViaConnectionBase.WCFRetry on each Invoke. It is fixed when
		/// the instance is built.
		/// </summary>
		private readonly int _retries;

		/// <summary>
		/// Uses the configured DefaultRetries. The static fields are initialised before any
		/// instance constructor runs, so the value is already read from configuration here.
		/// </summary>
		public ServerProxy(IServerConnectionHost parent)
			: this(parent, DefaultRetries)
		{
		}

		/// <summary>
		/// Static sentinel pool of size 1 whose factory throws InvalidOperationException. Only its
		/// identity matters: IsServerOpen compares connectionPool against this exact object, and
		/// any attempt by it to create an object fails with that exception.
		/// </summary>
		private static readonly IObjectPool<IDorvaDor> ClosedPool = ObjectPool<IDorvaDor>.CreatePool(
			1,
			() => { throw new InvalidOperationException("Pool is closed!"); }
			);

		/// <summary>
		/// Read once per process from the "MemoryStreamLimit" app setting, with 65536 as the
		/// fallback. ProcessRequestAdv uses it both as the character threshold for choosing a temp
		/// file and as the BufferedStream size when reading results.
		/// </summary>
		private static readonly int memoryLimitSize = AppSettingsHelper.GetAppSettingsInt("MemoryStreamLimit", 65536);

		/// <summary>
		/// Read once per process from the "ServerRetries" app setting, with 3 as the fallback. Only
		/// the public constructor uses it.
		/// </summary>
		private static readonly int defaultRetries = AppSettingsHelper.GetAppSettingsInt("ServerRetries", 3);

		/// <summary>
		/// Starts as ClosedPool, so a new proxy rejects calls until Init. It is volatile because
		/// Init and Close may swap it on one thread while calls read it on others. Invoke rereads
		/// it on every retry attempt rather than capturing it once.
		/// </summary>
		private volatile IObjectPool<IDorvaDor> connectionPool = ClosedPool;

		/// <summary>
		/// Lets callers inside the assembly pick the retry count instead of the configured default.
		/// </summary>
		internal ServerProxy(IServerConnectionHost parent, int retries)
		{
			userConnection = parent;
			_retries = retries;
		}

		/// <summary>
		/// Installs the live pool. From this point IsServerOpen is true, and calls borrow objects
		/// from this pool.
		/// </summary>
		public void Init(IObjectPool<IDorvaDor> pool)
		{
			SetPool(pool);
		}

		/// <summary>
		/// Only swaps the reference back to the sentinel; the previous pool is not disposed here. A
		/// call that already passed NProlog rereads connectionPool on its next retry attempt, so
		/// that attempt then borrows from ClosedPool.
		/// </summary>
		public void Close()
		{
			SetPool(ClosedPool);
		}

		private void SetPool(IObjectPool<IDorvaDor> objectPool)
		{
			// Interlocked.Exchange makes the swap atomic. The previous pool it returns is
			// discarded.
			Interlocked.Exchange(ref connectionPool, objectPool);
		}

		public bool IsServerOpen
		{
			// Reference comparison against the shared sentinel, so any pool passed to Init other
			// than ClosedPool counts as open.
			get { return !ReferenceEquals(connectionPool, ClosedPool); }
		}


		/// <summary>
		/// Checks the pool first and the session second. A closed proxy therefore reports
		/// ClosedConnectionException even when the session is also closed, and
		/// ClosedSessionException appears only when the pool is open.
		/// </summary>
		private void Prolog()
		{
			NProlog();

			if (!userConnection.IsSessionOpen)
			{
				throw new ClosedSessionException(log);
			}
		}

		/// <summary>
		/// Pool-only check used by AnyTimeCall. It does not consult userConnection, so it passes
		/// without an open user session.
		/// </summary>
		private void NProlog()
		{
			if (!IsServerOpen)
			{
				throw new ClosedConnectionException(log);
			}
		}

		/// <summary>
		/// Success and Failure have empty bodies. GoodError (typed or plain FaultException, meaning
		/// the server answered with a fault) and BadError (CommunicationException) only differ in
		/// which of the two they reach. Success also runs after every successful pooled call.
		/// </summary>
		private void Success()
		{
		}

		private void Failure()
		{
		}

		private void GoodError()
		{
			Success();
		}

		private void BadError()
		{
			Failure();
		}

		/// <summary>
		/// Pass-through that runs Success and hands back the result. This lets Invoke call it
		/// inline around method(p.Object).
		/// </summary>
		private T Success<T>(T result)
		{
			Success();
			return result;
		}

		/// <summary>
		/// Same as StdCall except it uses NProlog, so it needs an open pool but no open session.
		/// Ping, PingSession, ProductVersion and LicencedDate go through it so they work before
		/// login or after the session ends.
		/// </summary>
		private T AnyTimeCall<T>(
			Func<IDorvaDor, T> method,
			string methodName,
			string inputFormat,
			params object[] args
			)
		{
			LogEnter(methodName, inputFormat, args);
			NProlog();
			var res = Invoke(method);
			LogExit(methodName);
			return res;
		}

		/// <summary>
		/// Reached only when Invoke returns normally. A failed call logs its entry and the thrown
		/// exception's own logging, but no exit line.
		/// </summary>
		private void LogExit(string methodName)
		{
			log.InfoFormat("{0} выход", methodName);
		}


		/// <summary>
		/// With no inputFormat, logs "&lt;methodName&gt; вход". Otherwise inputFormat is formatted
		/// with args and methodName is not logged at all, so the format string itself must name the
		/// operation. The format args are evaluated by each caller before this runs, whether or not
		/// Info logging is on.
		/// </summary>
		private void LogEnter(string methodName, string inputFormat, object[] args)
		{
			if (inputFormat == null)
			{
				log.InfoFormat("{0} вход", methodName);
			}
			else
			{
				log.InfoFormat(inputFormat, args);
			}
		}

		/// <summary>
		/// Main wrapper for session-bound calls, run in this order: log entry, Prolog (pool then
		/// session), Invoke with retries and fault translation, log exit. Prolog runs after
		/// LogEnter, so rejected calls still leave an entry line.
		/// </summary>
		private T StdCall<T>(
			Func<IDorvaDor, T> method,
			string methodName,
			string inputFormat,
			params object[] args
			)
		{
			LogEnter(methodName, inputFormat, args);
			Prolog();
			var res = Invoke(method);
			LogExit(methodName);
			return res;
		}

		/// <summary>
		/// Overload for calls that pass no log text. Entry and exit are logged under the literal
		/// name "StdCall", so these calls cannot be told apart in the log.
		/// </summary>
		private T StdCall<T>(Func<IDorvaDor, T> method)
		{
			LogEnter("StdCall", null, null);
			Prolog();
			var res = Invoke(method);
			LogExit("StdCall");
			return res;
		}

		/// <summary>
		/// Adapts a void server call to the generic path by returning null. Void and value calls
		/// therefore share one logging, retry and fault-mapping route.
		/// </summary>
		private void StdCall(
			Action<IDorvaDor> method,
			string methodName,
			string inputFormat,
			params object[] args
			)
		{
			StdCall<object>(
				c =>
				{
					method(c);
					return null;
				},
				methodName,
				inputFormat,
				args
				);
		}


		/// <summary>
		/// Runs one server call with retries and maps failures. WCF faults with a typed detail
		/// become specific client exceptions, a bare FaultException is rethrown unchanged, and
		/// other CommunicationExceptions become CommunicationFaultException. Exceptions of other
		/// types, including InvalidOperationException from ClosedPool, pass through untouched.
		/// </summary>
		private T Invoke<T>(Func<IDorvaDor, T> method)
		{
			try
			{
				// Each attempt made by WCFRetry runs this lambda afresh, with the instance's retry
				// count and the values 10 and 20 passed through unchanged.
				return TalbeViaConnectionBase.WCFRetry(
					_retries, () =>
								  {
									  // Each attempt borrows its own pooled object and returns it
									  // when the using block ends, including when method throws.
									  // Any Stream the method returns is handed back after the
									  // object has gone back to the pool.
									  using (var p = connectionPool.GetDisposable())
									  {
										  return Success(method(p.Object));
									  }
								  }, 10, 20);
			}
			catch (FaultException<AuthenticationFault> fault)
			{
				// FaultException<T> derives from FaultException, which derives from
				// CommunicationException. The typed catches must stay ahead of the plain
				// FaultException catch, which must stay ahead of the CommunicationException catch,
				// or the specific mappings would never be reached.
				GoodError();
				throw new AuthenticationException(fault.Message, fault, log);
			}
			catch (FaultException<LicenseManagerFault> fault)
			{
				GoodError();
				throw new LicenseManagerException(fault.Message, fault, log);
			}
			catch (FaultException<LicenseFault> fault)
			{
				GoodError();
				throw new LicenceException(fault.Message, fault, log);
			}
			catch (FaultException<AccessDeniedFault> fault)
			{
				GoodError();
				throw new AccessDeniedException(fault.Message, fault, log);
			}
			catch (FaultException<DocumentServerFault> fault)
			{
				GoodError();
				throw new DocServerException(fault.Message, fault, log);
			}
			catch (FaultException<InternalFault> fault)
			{
				GoodError();
				throw new InternalServerException(fault, log);
			}
			catch (FaultException<InvalidSessionFault> fault)
			{
				GoodError();
				throw new InvalidSessionException(fault.Message, fault, log);
			}
			catch (FaultException<LockFault> fault)
			{
				GoodError();

				// Copies the lock details (object, user, editor, entity name) from the fault
				// detail into LockException so callers can report who holds the lock.
				throw new LockException(fault.Message, fault.Detail.ObjectID, fault.Detail.UserID, fault.Detail.EditorID, fault.Detail.EntityName, log);
			}
			catch (FaultException<ReportFault> fault)
			{
				GoodError();
				// ReportExceptionsTranslator.Translate returns the exception object and this line
				// throws it, so the concrete report exception type is decided there.
				throw ReportExceptionsTranslator.Translate(fault, log);
			}
			catch (FaultException<ValidationFault> fault)
			{
				GoodError();
				throw new ValidationException(fault.Message, fault, log);
			}
			catch (FaultException<OperationDeniedFault> fault)
			{
				GoodError();
				// The server's reason is carried over from the fault detail through the Reason
				// property after construction.
				throw new OperationDeniedException(fault.Message, fault, log) { Reason = fault.Detail.Reason };
			}
			catch (FaultException)
			{
				// Any other server fault is rethrown with throw; so the original FaultException
				// and its stack trace reach the caller.
				GoodError();
				// remote exception. throw
				throw;
			}
			catch (CommunicationException ex)
			{
				// Only non-fault communication failures reach this catch. Faults were all handled
				// by the earlier catches.
				BadError();
				throw new CommunicationFaultException(ex, log);
			}
		}

		/// <summary>
		/// Default bounds for the overload below: a sleep of 10 to 19 ms.
		/// </summary>
		private static void RandomDelay()
		{
			RandomDelay(10, 20);
		}

		private static readonly Random _randomDelay = new Random();
		/// <summary>
		/// Random.Next(n) returns 0..n-1, so the sleep is minValue plus 0..(maxValue-minValue-1).
		/// For 10 and 20 that is 10 to 19 ms, and maxValue itself is never reached. The lock is
		/// needed because one static Random is shared across threads.
		/// </summary>
		internal static void RandomDelay(int minValue, int maxValue)
		{
			int delay;
			lock (_randomDelay)
				delay = _randomDelay.Next(maxValue - minValue);

			Thread.Sleep(minValue + delay);
		}


		public Stream GetJournalsListStreamed(
			Guid sessionGuid,
			JournalType journalType,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			StreamFormat format)
		{
			// Streamed list calls return the server's Stream as it is. The pooled object has
			// already been released by Invoke when the caller starts reading.
			return StdCall(actualServer => actualServer.GetJournalsListStreamed(sessionGuid, journalType, groupAttributes, members, constraint, format), "GetJournalsList", null);
		}

		Version ICoreService.ProductVersion
		{
			// Uses AnyTimeCall, so the server version can be read with an open pool but no open
			// session.
			get { return AnyTimeCall(actualServer => actualServer.ProductVersion, "ProductVersion", null); }
		}

		DateTime? ICoreService.LicencedDate
		{
			get { return AnyTimeCall(actualServer => actualServer.LicencedDate, "LicencedDate", null); }
		}


		/// <summary>
		/// Размер буфера для работы в памяти.
		/// </summary>
		/// <remarks>Свойство существует для тестов.</remarks>
		internal static int MemoryLimitSize
		{
			get { return memoryLimitSize; }
		}

		/// <summary>
		/// Количество повторов в слуае ошибки.
		/// </summary>
		internal static int DefaultRetries
		{
			get { return defaultRetries; }
		}

		/// <summary>
		/// Session-free check; it needs only an open pool.
		/// </summary>
		bool ICoreService.Ping()
		{
			return AnyTimeCall(actualServer => actualServer.Ping(), "Ping", null);
		}

		bool ICoreService.PingSession(Guid sessionGuid)
		{
			// Also session-free on the client side. The session id is sent to the server and
			// logged, but userConnection.IsSessionOpen is not consulted.
			return AnyTimeCall(actualServer => actualServer.PingSession(sessionGuid), "PingSession", "PingSession. id={0}", sessionGuid);
		}

		void ICoreService.SetSessionParams(Guid sessionID, SessionParameters paramType, string value)
		{
			// Goes through Prolog, so session parameters can only be set while userConnection
			// reports the session open.
			StdCall(actualServer => actualServer.SetSessionParams(sessionID, paramType, value), "SetSessionParams", null);
		}

		bool ICoreService.CloseSession(Guid sessionGuid)
		{
			// Closing a session also requires the client to still see it as open. Once
			// IsSessionOpen is false this throws ClosedSessionException before reaching the
			// server.
			return StdCall(actualServer => actualServer.CloseSession(sessionGuid), "CloseSession", "CloseSession. id={0}", sessionGuid);
		}

		ServerResult IDorvaDor.CancelRequest(long requestID, Guid sessionGuid)
		{
			return StdCall(actualServer => actualServer.CancelRequest(requestID, sessionGuid), "CancelRequest", null);
		}

		public string GetObjectsList(Guid sessionGuid, string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes, GetListOptions options)
		{
			// All log arguments, including constraint.LogWhere() and members._FirstOrDefault(),
			// are evaluated before StdCall runs, even when Info logging is off or the proxy is
			// closed.
			return StdCall(actualServer => actualServer.GetObjectsList(sessionGuid, objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, options), "GetObjectsList", "GetObjectsList. objectType=[{0}], group={1}, member1={2}, constraint={3}", objectType, groupAttributes, members._FirstOrDefault(), constraint.LogWhere());
		}

		public Stream GetObjectsListStreamed(
			Guid sessionGuid,
			string objectType,
			int startPosition,
			int itemCount,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			Dictionary<string, ChildLoadMode> childModes,
			GetListOptions options,
			StreamFormat format
			)
		{
			// Same checks as GetObjectsList. The returned Stream belongs to the caller once
			// StdCall returns.
			return StdCall(actualServer => actualServer.GetObjectsListStreamed(sessionGuid, objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, options, format),
				"GetObjectsListStreamed", "GetObjectsListStreamed. objectType=[{0}], group={1}, member1={2}", objectType, groupAttributes, members._FirstOrDefault());
		}

		long ICoreService.GetObjectsCount(Guid sessionGuid, string objectType, string constraint)
		{
			// The count comes straight from the server; the constraint is only rendered through
			// LogWhere for the log line.
			return StdCall(actualServer => actualServer.GetObjectsCount(sessionGuid, objectType, constraint), "GetObjectsCount", "GetObjectsCount. objectType=[{0}], constraint={1}", objectType, constraint.LogWhere());
		}

		string IDorvaDor.GetJournalsList(Guid sessionGuid, JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			return StdCall(actualServer => actualServer.GetJournalsList(sessionGuid, journalType, groupAttributes, members, constraint), "GetJournalsList", null);
		}

		long ICoreService.GetDocumentsCount(Guid sessionGuid, long journalID, string constraint)
		{
			return StdCall(actualServer => actualServer.GetDocumentsCount(sessionGuid, journalID, constraint), "GetDocumentsCount", "GetDocumentsCount, journalId={0}", journalID);
		}

		/// <summary>
		/// This public MoveDocument is used when called through the class or through IDorvaDor.
		/// Callers holding an ICoreService reference reach the explicit implementation further down
		/// instead; both forward the same arguments and differ only in their log text.
		/// </summary>
		public void MoveDocument(Guid sessionGuid, long documentID, long journalID, string regNumber, int seqNumber, bool renumber)
		{
			StdCall(actualServer => actualServer.MoveDocument(sessionGuid, documentID, journalID, regNumber, seqNumber, renumber), "MoveDocument", "MoveDocument documentID={0}, journalID={1}, regNumber=[{2}], seqNumber=[{3}], renumber={4}", documentID, journalID, regNumber, seqNumber, renumber);
		}

		public void MoveDocumentToArchive(Guid sessionGuid, long documentID, bool checkActiveInstruction)
		{
			StdCall(actualServer => actualServer.MoveDocumentToArchive(sessionGuid, documentID, checkActiveInstruction), "MoveDocumentToArchive", "MoveDocumentToArchive documentID={0}, checkActiveInstruction={1}", documentID, checkActiveInstruction);
		}

		string IDorvaDor.GetDocumentsList(Guid sessionGuid, int journalID, int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSearch, GroupAttributes groupAttributes, string[] members, string constraint, DocumentType docType, GetListOptions options)
		{
			// The journal id here is int while the streamed counterpart takes long; both are
			// forwarded as given.
			return StdCall(actualServer => actualServer.GetDocumentsList(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSearch, groupAttributes, members, constraint, docType, options), "GetDocumentsList", "GetDocumentsList. journalID={0}, group={1}, docType={2}, constraint={3}", journalID, groupAttributes, docType, constraint.LogWhere());
		}

		Stream ICoreService.GetDocumentsListStreamed(
			Guid sessionGuid,
			long journalID,
			int startPosition,
			int itemCount,
			bool isSearchFolder,
			bool skipFullTextSearch,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			DocumentType docType,
			GetListOptions options,
			StreamFormat format
			)
		{
			// This debug line is written before StdCall, so it appears even when the call is then
			// rejected as closed.
			log.Debug("Потоковая версия GetDocumentsList");
			return StdCall(actualServer => actualServer.GetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSearch, groupAttributes, members, constraint, docType, options, format),
				"GetDocumentsListStreamed", "GetDocumentsListStreamed. journalID={0}, group={1}, docType={2}", journalID, groupAttributes, docType);
		}

		string IDorvaDor.GetTask(Guid sessionGuid, long taskID, GroupAttributes groupAttributes, string[] members)
		{
			return StdCall(actualServer => actualServer.GetTask(sessionGuid, taskID, groupAttributes, members), "GetTask", "GetTask. taskID={0}, group={1}", taskID, groupAttributes);
		}

		string IDorvaDor.GetDocument(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			return StdCall(actualServer => actualServer.GetDocument(sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members, disableLogging), "GetDocument", "GetDocument. docTypeID={0}, docID={1}, docType={2} group={3}", documentTypeID, documentID, documentType, groupAttributes);
		}

		public Stream GetDocumentStreamed(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging, StreamFormat format)
		{
			log.Debug("Потоковая версия GetDocumentStreamed");
			return StdCall(actualServer => actualServer.GetDocumentStreamed(sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members, disableLogging, format),
				"GetDocumentStreamed", "GetDocumentStreamed. docTypeID={0}, docID={1}, docType={2} group={3}", documentTypeID, documentID, documentType, groupAttributes);
		}

		FilterData IDorvaDor.GetFilter(Guid sessionGuid, int filterID)
		{
			return StdCall(actualServer => actualServer.GetFilter(sessionGuid, filterID), "GetFilter", "GetFilter. id={0}", filterID);
		}

		long IDorvaDor.CreateFilter(Guid sessionGuid, FilterData filter)
		{
			return StdCall(actualServer => actualServer.CreateFilter(sessionGuid, filter), "CreateFilter", null);
		}

		void IDorvaDor.UpdateFilter(Guid sessionGuid, int filterID, FilterData filter)
		{
			StdCall(actualServer => actualServer.UpdateFilter(sessionGuid, filterID, filter), "UpdateFilter", "UpdateFilter. id={0}", filterID);
		}

		void IDorvaDor.DeleteFilter(Guid sessionGuid, int filterObjID)
		{
			StdCall(actualServer => actualServer.DeleteFilter(sessionGuid, filterObjID), "UpdateFilter", "UpdateFilter. id={0}", filterObjID);
		}

		void ICoreService.UpdateInstruction(Guid sessionGuid, long instructionID, IDictionary<string, object> members)
		{
			StdCall(actualServer => actualServer.UpdateInstruction(sessionGuid, instructionID, members), "UpdateInstruction", "UpdateInstruction. id={0}", instructionID);
		}

		SendMailResult ICoreService.SendInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode)
		{
			// GetID and GetParent read only the first instruction row, and only for the log line.
			// They run before the server call, whether or not logging is on.
			return StdCall(actualServer => actualServer.SendInstruction(sessionGuid, instruction, mode), "SendInstruction", "SendInstruction. mode={0}, id={1}, parent={2}", mode, GetID(instruction), GetParent(instruction));
		}

		bool ICoreService.SendInstructionProjectToMailClient(Guid sessionGuid, InstructionDataSet instruction)
		{
			return StdCall(actualServer => actualServer.SendInstructionProjectToMailClient(sessionGuid, instruction), "SendInstructionProjectToMailClient", null);
		}

		SaveMailResult ICoreService.SaveInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode)
		{
			return StdCall(actualServer => actualServer.SaveInstruction(sessionGuid, instruction, mode), "SaveInstruction", "SaveInstruction. mode={0}, id={1}, parent={2}", mode, GetID(instruction), GetParent(instruction));
		}

		OperMailResult ICoreService.OperInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode, InstructionEditTypeOptions options)
		{
			return StdCall(actualServer => actualServer.OperInstruction(sessionGuid, instruction, mode, options), "OperInstruction", "OperInstruction. mode={0}, options={1}, id={2}, parent={3}", mode, options, GetID(instruction), GetParent(instruction));
		}

		/// <summary>
		/// Returns null when the data set is null, has no instruction rows, or the first row's
		/// parent column is DBNull; otherwise it returns the first row's F_ParentID. Later rows are
		/// ignored.
		/// </summary>
		private object GetParent(InstructionDataSet instruction)
		{
			if (instruction == null
				|| instruction.Instructions.Count == 0)
				return null;

			if (instruction.Instructions[0].IsF_ParentIDNull())
				return null;

			return instruction.Instructions[0].F_ParentID;
		}

		/// <summary>
		/// Same rules as GetParent, applied to the first row's F_ID.
		/// </summary>
		private object GetID(InstructionDataSet instruction)
		{
			if (instruction == null
				|| instruction.Instructions.Count == 0)
				return null;

			if (instruction.Instructions[0].IsF_IDNull())
				return null;

			return instruction.Instructions[0].F_ID;
		}


		public BatchResult ExecuteBatch(BatchRequest request)
		{
			// The request is logged through its own ToString, via the {0} placeholder.
			return StdCall(actualServer => actualServer.ExecuteBatch(request), "ExecuteBatch", "ExecuteBatch. request={0}",request);
		}

		public void CopyNotes(Guid sessionID, long sourceID, long destinationID, IList<long> includeOnlyOnwers)
		{
			StdCall(actualServer => actualServer.CopyNotes(sessionID, sourceID, destinationID, includeOnlyOnwers), "CopyNotes", "CopyNotes. sourceID={0}, destinationID={1}", sourceID, destinationID);
		}

		string ICoreService.GetObjectTypeName(Guid sessionGuid, long objectID)
		{
			return StdCall(actualServer => actualServer.GetObjectTypeName(sessionGuid, objectID), "GetObjectTypeName", "GetObjectTypeName. objectID={0}", objectID);
		}

		string IDorvaDor.GetFiltersList(Guid sessionGuid, long journalID, long userID, GroupAttributes groupAttributes, string[] members)
		{
			return StdCall(actualServer => actualServer.GetFiltersList(sessionGuid, journalID, userID, groupAttributes, members), "GetFiltersList", "GetFiltersList. journalID={0}, userID={1}, group={2}", journalID, userID, groupAttributes);
		}

		public Stream GetFiltersListStreamed(Guid sessionGuid, long journalID, long userID, GroupAttributes groupAttributes, string[] members, StreamFormat format)
		{
			return StdCall(actualServer => actualServer.GetFiltersListStreamed(sessionGuid, journalID, userID, groupAttributes, members, format), "GetFiltersList", "GetFiltersList. journalID={0}, userID={1}, group={2}", journalID, userID, groupAttributes);
		}

		byte[] IDorvaDor.GetFile(Guid sessionGuid, int fileID)
		{
			// Buffered file read returning the whole content as one array. GetFileContent uses it
			// when the connection is not streamed.
			return StdCall(actualServer => actualServer.GetFile(sessionGuid, fileID), "GetFile", "GetFile. fileID={0}", fileID);
		}

		/// <summary>
		/// Получить содержимое последней версии файла в потоковом режиме.
		/// </summary>
		/// <param name="sessionGuid">ID сессии.</param>
		/// <param name="fileID">ID файла.</param>
		/// <returns>Поток содержащий файл.</returns>
		public Stream GetFileStream(Guid sessionGuid, long fileID)
		{
			// Shared by GetFileContent and GetFileTempStream on the streamed path, so those
			// methods get the same session check, retries and fault mapping.
			return StdCall(actualServer => actualServer.GetFileStream(sessionGuid, fileID), "GetFileStream", "GetFileStream. fileID={0}", fileID);
		}

		string IDorvaDor.GetFileVersionsList(Guid sessionGuid, int fileID, GroupAttributes groupAttributes, string[] members)
		{
			return StdCall(actualServer => actualServer.GetFileVersionsList(sessionGuid, fileID, groupAttributes, members), "GetFileVersionsList", "GetFileVersionsList. fileID={0}, group={1}", fileID, groupAttributes);
		}

		public Stream GetFileVersionsListStreamed(Guid sessionGuid, int fileID, GroupAttributes groupAttributes, string[] members, StreamFormat format)
		{
			return StdCall(actualServer => actualServer.GetFileVersionsListStreamed(sessionGuid, fileID, groupAttributes, members, format), "GetFileVersionsListStreamed", "GetFileVersionsListStreamed. fileID={0}, group={1}", fileID, groupAttributes);
		}

		public int AddFileToDocument(Guid sessionGuid, long documentID, long fileTypeID, string name, byte[] content)
		{
			// Buffered upload; AddFileToDocumentAdv uses this when the connection is not streamed.
			return StdCall(
				actualServer =>
				actualServer.AddFileToDocument(sessionGuid, documentID, fileTypeID, name, content),
				"AddFileToDocument",
				"AddFileToDocument. documentID={0}, fileTypeID={1}, name=[{2}]",
				documentID, fileTypeID, name
				);
		}

		public int AddVersionToFile(Guid sessionGuid, int fileID, byte[] content)
		{
			return StdCall(
				actualServer => actualServer.AddVersionToFile(sessionGuid, fileID, content),
				"AddVersionToFile", "AddVersionToFile. fileID={0}", fileID);
		}


		public AddFileResponse AddFileToDocumentStreamed(AddFileToDocumentParams prms)
		{
			// prms is dereferenced to build the log arguments before StdCall, so a null prms
			// throws NullReferenceException without reaching the server.
			return StdCall(
				actualServer => actualServer.AddFileToDocumentStreamed(prms),
				"AddFileToDocumentStreamed",
				"AddFileToDocumentStreamed. documentID={0}, fileTypeID={1}, name=[{2}]",
				prms.DocumentId, prms.FileTypeId, prms.Name
				);
		}

		public AddFileResponse AddVersionToFileStreamed(AddVersionToFileParams prms)
		{
			// Streamed version upload; AddVersionToFileAdv builds prms with a read-only
			// MemoryStream before calling this.
			return StdCall(
				actualServer => actualServer.AddVersionToFileStreamed(prms),
				"AddVersionToFileStreamed",
				"AddVersionToFileStreamed. fileID={0}", prms.FileId);
		}

		long ICoreService.RegisterDocument(Guid sessionGuid, long documentTypeID, long journalID, IDictionary<string, object> members)
		{
			// Returns the id the server assigns to the newly registered document.
			return StdCall(actualServer => actualServer.RegisterDocument(sessionGuid, documentTypeID, journalID, members), "RegisterDocument", "RegisterDocument. documentTypeID={0}, journalID={1}", documentTypeID, journalID);
		}

		public void RestoreDocumentFromArchive(Guid sessionGuid, long documentID)
		{
			StdCall(actualServer => actualServer.RestoreDocumentFromArchive(sessionGuid, documentID), "RestoreDocumentFromArchive", "RestoreDocumentFromArchive. documentID={0}", documentID);
		}

		void ICoreService.UpdateDocument(Guid sessionGuid, long documentID, DocumentType documentType, IDictionary<string, object> members)
		{
			StdCall(actualServer => actualServer.UpdateDocument(sessionGuid, documentID, documentType, members), "UpdateDocument", "UpdateDocument. documentID={0}, documentType={1}", documentID, documentType);
		}

		string IDorvaDor.GetFileSignsList(Guid sessionGuid, long fileID, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			// Buffered and streamed sign lists both log under "GetFileSignsList".
			return StdCall(actualServer => actualServer.GetFileSignsList(sessionGuid, fileID, groupAttributes, members, constraint), "GetFileSignsList", "GetFileSignsList. fileID={0}, groupAttributes={1}", fileID, groupAttributes);
		}

		public Stream GetFileSignsListStreamed(Guid sessionGuid, long fileID, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			return StdCall(actualServer => actualServer.GetFileSignsListStreamed(sessionGuid, fileID, groupAttributes, members, constraint, format), "GetFileSignsList", "GetFileSignsList. fileID={0}, groupAttributes={1}", fileID, groupAttributes);
		}

		string IDorvaDor.GetInstructionsList(Guid sessionGuid, InstructionType instructionType, int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging)
		{
			// The folder id is int here but long in the explicit ICoreService streamed variant
			// below; each is forwarded as declared.
			return StdCall(actualServer => actualServer.GetInstructionsList(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging), "GetInstructionsList", "GetInstructionsList. instructionType={0}, folderID={1}, groupAttributes={2}", instructionType, folderID, groupAttributes);
		}

		Stream ICoreService.GetInstructionsListStreamed(Guid sessionGuid, InstructionType instructionType, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging, StreamFormat format)
		{
			return StdCall(actualServer => actualServer.GetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging, format), "GetInstructionsListStreamed",
				"GetInstructionsListStreamed. instructionType={0}, folderID={1}, groupAttributes={2}", instructionType, folderID, groupAttributes);
		}

		int ICoreService.GetFolderInstructionsCount(Guid sessionGuid, long folderID, string constraint)
		{
			return StdCall(actualServer => actualServer.GetFolderInstructionsCount(sessionGuid, folderID, constraint), "GetFolderInstructionsCount", "GetFolderInstructionsCount. folderID={0}", folderID);
		}

		int ICoreService.GetInstructionsCount(Guid sessionGuid, InstructionType instructionType, long documentID, string constraint)
		{
			return StdCall(actualServer => actualServer.GetInstructionsCount(sessionGuid, instructionType, documentID, constraint), "GetInstructionsCount", "GetInstructionsCount. instructionType={0}", instructionType);
		}

		public long GetUnreadInstructionsCount(Guid sessionGuid, InstructionType instructionType, long folderID)
		{
			// Count of unread instructions, forwarded without local caching.
			return StdCall(actualServer => actualServer.GetUnreadInstructionsCount(sessionGuid, instructionType, folderID), "GetUnreadInstructionsCount", "GetUnreadInstructionsCount. instructionType={0}, folderID={1}", instructionType, folderID);
		}


		string IDorvaDor.GetInstruction(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			// disableLogging is passed to the server and is also written to this proxy's own Info
			// log.
			return StdCall(actualServer => actualServer.GetInstruction(sessionGuid, instructionID, groupAttributes, members, disableLogging), "GetInstruction", "GetInstruction. instructionID={0}, groupAttributes={1}, disableLogging={2}", instructionID, groupAttributes, disableLogging);
		}

		public Stream GetInstructionStreamed(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, StreamFormat format, bool disableLogging)
		{
			return StdCall(actualServer => actualServer.GetInstructionStreamed(sessionGuid, instructionID, groupAttributes, members, format, disableLogging), "GetInstruction", "GetInstruction. instructionID={0}, groupAttributes={1}, disableLogging={2}", instructionID, groupAttributes, disableLogging);
		}

		void ICoreService.UpdateObject(Guid sessionGuid, string operationTypeName, long objectID, VersionOption version, IDictionary<string, object> members)
		{
			// operationTypeName fills the operationTypeID placeholder in the log text.
			StdCall(actualServer => actualServer.UpdateObject(sessionGuid, operationTypeName, objectID, version, members), "UpdateObject", "UpdateObject. operationTypeID={0}, objectID={1}", operationTypeName, objectID);
		}

		void ICoreService.UpdateObjectWithType(Guid sessionGuid, string operationTypeName, string objectType, VersionOption version, IDictionary<string, object> members)
		{
			StdCall(actualServer => actualServer.UpdateObjectWithType(sessionGuid, operationTypeName, objectType, version, members), "UpdateObjectWithType", "UpdateObjectWithType. operationTypeID={0}, objectType=[{1}]", operationTypeName, objectType);
		}

		long ICoreService.CreateObject(Guid sessionGuid, string operationTypeName, string objectType, long parentID, IDictionary<string, object> members)
		{
			return StdCall(actualServer => actualServer.CreateObject(sessionGuid, operationTypeName, objectType, parentID, members), "CreateObject", "CreateObject. operationTypeID={0}, objectType=[{1}], parentID={2}", operationTypeName, objectType, parentID);
		}

		void ICoreService.DeleteObject(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID)
		{
			StdCall(actualServer => actualServer.DeleteObject(sessionGuid, operationTypeName, objectType, objectID), "DeleteObject", "DeleteObject. operationTypeID={0}, objectType=[{1}], objectID={2}", operationTypeName, objectType, objectID);
		}

		public void DeleteObjectLogical(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID)
		{
			// Forwarded as its own server operation, separate from DeleteObject. Both take the
			// same arguments.
			StdCall(actualServer => actualServer.DeleteObjectLogical(sessionGuid, operationTypeName, objectType, objectID), "DeleteObjectLogical", "DeleteObjectLogical. operationTypeID={0}, objectType=[{1}], objectID={2}", operationTypeName, objectType, objectID);
		}

		void ICoreService.DeleteFile(Guid sessionGuid, long fileID, long documentID)
		{
			StdCall(actualServer => actualServer.DeleteFile(sessionGuid, fileID, documentID), "DeleteFile", "DeleteFile. fileID={0}, documentID={1}", fileID, documentID);
		}

		long ICoreService.DeleteVersion(Guid sessionGuid, long versionID, long documentID)
		{
			return StdCall(actualServer => actualServer.DeleteVersion(sessionGuid, versionID, documentID), "DeleteVersion", "DeleteVersion. versionID={0}, documentID={1}", versionID, documentID);
		}

		void ICoreService.AddViewer(Guid sessionGuid, long objectID)
		{
			StdCall(actualServer => actualServer.AddViewer(sessionGuid, objectID), "AddViewer", "AddViewer. objectID={0}", objectID);
		}

		void ICoreService.RemoveViewer(Guid sessionGuid, long objectID)
		{
			StdCall(actualServer => actualServer.RemoveViewer(sessionGuid, objectID), "RemoveViewer", "RemoveViewer. objectID={0}", objectID);
		}

		long ICoreService.MoveNoticeToArchive(Guid sessionGuid, long objectID)
		{
			return StdCall(actualServer => actualServer.MoveNoticeToArchive(sessionGuid, objectID), "MoveNoticeToArchive", "MoveNoticeToArchive. objectID={0}", objectID);
		}

		void ICoreService.MoveDocumentToArchive(Guid sessionGuid, long documentID, bool checkActiveInstruction)
		{
			// Explicit ICoreService counterpart of the public MoveDocumentToArchive; the two
			// differ only in their log text.
			StdCall(actualServer => actualServer.MoveDocumentToArchive(sessionGuid, documentID, checkActiveInstruction), "MoveDocumentToArchive", "MoveDocumentToArchive. documentID={0}, checkActiveInstruction={1}", documentID, checkActiveInstruction);
		}

		void ICoreService.RestoreDocumentFromArchive(Guid sessionGuid, long documentID)
		{
			StdCall(actualServer => actualServer.RestoreDocumentFromArchive(sessionGuid, documentID), "RestoreDocumentFromArchive", "RestoreDocumentFromArchive. documentID={0}", documentID);
		}

		bool ICoreService.CheckActionRights(Guid sessionGuid, string mainAction, string subAction, CompoundKey parentGuid, string parentEntityName, CompoundKey objectGuid, string childEntityName, string childName)
		{
			// The log placeholders follow the order of the trailing argument list (parentGuid,
			// objectGuid, parentEntityName, ...), not the parameter order of the method.
			return StdCall(actualServer => actualServer.CheckActionRights(sessionGuid, mainAction, subAction, parentGuid, parentEntityName, objectGuid, childEntityName, childName),
				"CheckActionRights", "CheckActionRights. mainAction=[{0}], subAction=[{1}],  parentGuid={2},  objectGuid={3},  parentEntityName=[{4}],  childEntityName=[{5}],  childName=[{6}]", mainAction, subAction, parentGuid, objectGuid, parentEntityName, childEntityName, childName);
		}

		bool ICoreService.CreateMany2Many(Guid sessionGuid, string objectType, IDictionary<string, object> members)
		{
			return StdCall(actualServer => actualServer.CreateMany2Many(sessionGuid, objectType, members), "CreateMany2Many", "CreateMany2Many. objectType=[{0}]", objectType);
		}

		bool ICoreService.DeleteMany2Many(Guid sessionGuid, string objectType, IDictionary<string, object> members)
		{
			return StdCall(actualServer => actualServer.DeleteMany2Many(sessionGuid, objectType, members), "DeleteMany2Many", "DeleteMany2Many. objectType=[{0}]", objectType);
		}

		bool IDorvaDor.CheckMemberRight(Guid sessionGuid, long rightID)
		{
			return StdCall(actualServer => actualServer.CheckMemberRight(sessionGuid, rightID), "CheckMemberRight", "CheckMemberRight. rightID={0}", rightID);
		}

		bool IDorvaDor.IsMainRightActive(long rightID)
		{
			// Takes no session id, yet StdCall still requires an open pool and an open session
			// before forwarding.
			return StdCall(actualServer => actualServer.IsMainRightActive(rightID), "CheckMainRight", "CheckMainRight. rightID={0}", rightID);
		}

		string IDorvaDor.GetFolderDocumentsList(Guid sessionGuid, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			return StdCall(actualServer => actualServer.GetFolderDocumentsList(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint), "GetFolderDocumentsList", "GetFolderDocumentsList. folderID={0}, groupAttributes={1}", folderID, groupAttributes);
		}

		public Stream GetFolderDocumentsListStreamed(Guid sessionGuid, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			return StdCall(actualServer => actualServer.GetFolderDocumentsListStreamed(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, format), "GetFolderDocumentsListStreamed", "GetFolderDocumentsListStreamed. folderID={0}, groupAttributes={1}", folderID, groupAttributes);
		}

		void ICoreService.CreateDocumentShortcut(Guid sessionGuid, long folderID, long documentID)
		{
			// Forwards CreateDocumentShortcut; the entry and exit log lines carry the name given
			// here.
			StdCall(actualServer => actualServer.CreateDocumentShortcut(sessionGuid, folderID, documentID), "GetFolderDocumentsList", "GetFolderDocumentsList. folderID={0}, documentID={1}", folderID, documentID);
		}

		int IDorvaDor.ReloadFileVersion(Guid sessionGuid, int fileID, int version, byte[] content)
		{
			return StdCall(actualServer => actualServer.ReloadFileVersion(sessionGuid, fileID, version, content), "ReloadFileVersion", "ReloadFileVersion fileID={0}, version={1}", fileID, version);
		}

		public AddFileResponse ReloadFileVersionStreamed(ReloadFileParams prms)
		{
			return StdCall(actualServer => actualServer.ReloadFileVersionStreamed(prms), "ReloadFileVersionStreamed", "ReloadFileVersionStreamed");
		}

		void IDorvaDor.DeleteFilterParameters(Guid sessionGuid, int filterID)
		{
			StdCall(actualServer => actualServer.DeleteFilterParameters(sessionGuid, filterID), "DeleteFilterParameters", "DeleteFilterParameters. filterID={0}", filterID);
		}

		string IDorvaDor.ExportDocumentToXml(Guid sessionGuid, Guid documentID, XmlExportOptions options)
		{
			// Uses the short StdCall overload, so the export is logged only as "StdCall".
			return StdCall(actualServer => actualServer.ExportDocumentToXml(sessionGuid, documentID, options));
		}


		string IDorvaDor.ExportVocabularyToXml(Guid sessionGuid, string objectType, IEnumerable<Guid> objectIDs, XmlExportOptions options)
		{
			return StdCall(actualServer => actualServer.ExportVocabularyToXml(sessionGuid, objectType, objectIDs, options));
		}

		public int RegisterDocumentFromXml(Guid sessionGuid, string xml, long journalId)
		{
			return StdCall(actualServer => actualServer.RegisterDocumentFromXml(sessionGuid, xml, journalId));
		}

		int ICoreService.CheckFileSign(Guid sessionGuid, long fileID, long operID, long userID)
		{
			// Returns the server's int result unchanged.
			return StdCall(actualServer => actualServer.CheckFileSign(sessionGuid, fileID, operID, userID), "CheckFileSign", "CheckFileSign fileID={0},  operID={1},  userID={2}", fileID, operID, userID);
		}

		void ICoreService.SaveDocumentSign(Guid sessionGuid, string operTypeName, long objectID, byte[] operESign, Dictionary<long, byte[]> files, bool markOper, IDictionary<OperationAttribute, object> operationData, IDictionary<DocOperationAttribute, object> docOperationData)
		{
			// The signature bytes and file dictionaries are forwarded but not logged; only the
			// operation name, object id and markOper appear.
			StdCall(actualServer => actualServer.SaveDocumentSign(sessionGuid, operTypeName, objectID, operESign, files, markOper, operationData, docOperationData), "SaveDocumentSign", "SaveDocumentSign operTypeName={0}, objectID={1}, markOper={2}", operTypeName, objectID, markOper);
		}


		void ICoreService.SaveFileVersionSign(Guid sessionGuid, string operTypeName, byte[] operESign, long fileID, byte[] fileSign)
		{
			StdCall(actualServer => actualServer.SaveFileVersionSign(sessionGuid, operTypeName, operESign, fileID, fileSign), "SaveFileVersionSign", "SaveFileVersionSign operTypeName={0}, fileID={1}", operTypeName, fileID);
		}

		string IDorvaDor.GetDocumentsFullTextSearch(Guid sessionGuid, string text, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			return StdCall(actualServer => actualServer.GetDocumentsFullTextSearch(sessionGuid, text, startPosition, itemCount, groupAttributes, members, constraint));
		}

		public Stream GetDocumentsFullTextSearchStreamed(Guid sessionGuid, string text, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			return StdCall(actualServer => actualServer.GetDocumentsFullTextSearchStreamed(sessionGuid, text, startPosition, itemCount, groupAttributes, members, constraint, format));
		}

		bool ICoreService.LockObject(Guid sessionGuid, long objectID)
		{
			return StdCall(actualServer => actualServer.LockObject(sessionGuid, objectID), "LockObject", "LockObject objectID={0}", objectID);
		}

		bool ICoreService.UnlockObject(Guid sessionGuid, long objectID)
		{
			return StdCall(actualServer => actualServer.UnlockObject(sessionGuid, objectID), "UnlockObject", "UnlockObject objectID={0}", objectID);
		}

		bool IDorvaDor.DeleteCascadeInstruction(Guid sessionGuid, int objectID)
		{
			return StdCall(actualServer => actualServer.DeleteCascadeInstruction(sessionGuid, objectID), "DeleteCascadeInstruction", "DeleteCascadeInstruction objectID={0}", objectID);
		}

		public string GetInstructionsTree(Guid sessionGuid, long[] instructions)
		{
			// String.Join runs before StdCall, so a null instructions array throws
			// ArgumentNullException before any server call. An empty array logs "ids=".
			return StdCall(actualServer => actualServer.GetInstructionsTree(sessionGuid, instructions), "GetInstructionTreeData", "GetInstructionsTree ids={0}", String.Join(",", instructions));
		}

		string IDorvaDor.ReviewObjectChanged(Guid sessionGuid, int objectID, string objectKeyName, DateTime lastCheck, string entityName, GroupAttributes groupAttributes, string[] members, bool isLoadChangedData)
		{
			return StdCall(actualServer => actualServer.ReviewObjectChanged(sessionGuid, objectID, objectKeyName, lastCheck, entityName, groupAttributes, members, isLoadChangedData), "ReviewObjectChanged", "ReviewObjectChanged objectID={0}, objectKeyName=[{1}], lastCheck={2}, entityName=[{3}], groupAttributes={4}", objectID, objectKeyName, lastCheck, entityName, groupAttributes);
		}

		long ICoreService.SaveOperToLog(Guid sessionGuid, long? operID, int stateID, string operTypeName, long? objectID, int? error, string text)
		{
			// objectID is nullable, so it is logged through ToLog() rather than directly.
			return StdCall(actualServer => actualServer.SaveOperToLog(sessionGuid, operID, stateID, operTypeName, objectID, error, text), "SaveOperToLog", "SaveOperToLog stateID={0}, operTypeName={1}, objectID={2}", stateID, operTypeName, objectID.ToLog());
		}

		void IDorvaDor.CreateExtObjectID(Guid sessionGuid, decimal objectID, string extObjectID, decimal extObjectTypeID, string comments)
		{
			StdCall(actualServer => actualServer.CreateExtObjectID(sessionGuid, objectID, extObjectID, extObjectTypeID, comments), "CreateExtObjectID", "CreateExtObjectID objectID={0},  extObjectID=[{1}],  extObjectTypeID={2}", objectID, extObjectID, extObjectTypeID);
		}

		decimal IDorvaDor.GetObjectID(Guid sessionGuid, string extObjectID, decimal extObjTypeID)
		{
			return StdCall(actualServer => actualServer.GetObjectID(sessionGuid, extObjectID, extObjTypeID));
		}

		string IDorvaDor.GetObjectExtID(Guid sessionGuid, decimal objectID, decimal extObjTypeID)
		{
			return StdCall(actualServer => actualServer.GetObjectExtID(sessionGuid, objectID, extObjTypeID));
		}

		decimal IDorvaDor.CreateOrUpdateExtObject(Guid sessionGuid, string objectType, string extObjectID, decimal extObjectTypeID, string comments, IDictionary<string, object> members)
		{
			return StdCall(actualServer => actualServer.CreateOrUpdateExtObject(sessionGuid, objectType, extObjectID, extObjectTypeID, comments, members));
		}

		void IDorvaDor.DeleteExtObject(Guid sessionGuid, string objectType, string extObjectID, decimal extObjectTypeID)
		{
			StdCall(actualServer => actualServer.DeleteExtObject(sessionGuid, objectType, extObjectID, extObjectTypeID), "DeleteExtObject", "DeleteExtObject objectType=[{0}],  extObjectID=[{1}],  extObjectTypeID={2}", objectType, extObjectID, extObjectTypeID);
		}

		string IDorvaDor.GetReports(Guid sessionGuid, int operTypeID)
		{
			return StdCall(actualServer => actualServer.GetReports(sessionGuid, operTypeID), "GetReports", "GetReports operTypeID={0}", operTypeID);
		}

		DataTable IDorvaDor.GetParameterValuesList(Guid sessionGuid, int reportID, int paramNum, string tableName, string infoField, string keyField, string parentField)
		{
			return StdCall(actualServer => actualServer.GetParameterValuesList(sessionGuid, reportID, paramNum, tableName, infoField, keyField, parentField), "GetParameterValuesList", "GetParameterValuesList id={0}, paramNum={1}, table=[{2}], infoField=[{3}], keyField=[{4}], parentField=[{5}]", reportID, paramNum, tableName, infoField, keyField, parentField);
		}

		ReportParameters IDorvaDor.GetReportParameters(Guid sessionGuid, int reportID, string languagePrefix)
		{
			return StdCall(actualServer => actualServer.GetReportParameters(sessionGuid, reportID, languagePrefix), "GetReportParameters", "GetReportParameters id={0}", reportID);
		}


		public ReportParameters GetNewReportParameters(Guid sessionGuid, int reportID, string languagePrefix)
		{
			return StdCall(actualServer => actualServer.GetNewReportParameters(sessionGuid, reportID, languagePrefix), "GetNewReportParameters", "GetNewReportParameters id={0}", reportID);
		}

		public ReportResponse PrepareReport(BeginPreparingReportRequest request)
		{
			// Runs inside StdCall, so a failed attempt is retried and its faults are mapped like
			// any other call. The report is prepared through the asynchronous Begin/End contract,
			// driven synchronously by TalbeViaConnectionBase.CallSync.
			return StdCall(actualServer =>
			{
				// A pooled object that is a WCF ClientBase gives access to its ChannelFactory. Any
				// other implementation takes the direct path further down.
				var prms = actualServer as ClientBase<IDorvaDor>;
				if (prms != null)
				{
					// ChannelFactory.CreateChannel builds a new channel for this one report call,
					// so the pooled object's own channel is not used for it.
					var proxy = prms.ChannelFactory.CreateChannel();
					try
					{
						return TalbeViaConnectionBase.CallSync(proxy,
															  (a, c, s) =>
																  {
																	  // Resets the request's stream transfer state each
																	  // time the begin delegate runs, so its content is
																	  // sent from the start.
																	  request.ResetStreamTransfer();
																	  return a.BeginPrepareReport(request, c, s);
																  },
															  (a, ar) => a.EndPrepareReport(ar));
					}
					finally
					{
						// The extra channel is closed in finally, whether the report succeeds or
						// throws, so it is not left open after the call.
						WcfConnectionFactory.CloseChannelObject(proxy);
					}
				}
				// Fallback for pooled objects that are not ClientBase, such as other
				// IDorvaDor implementations. The call goes straight through the pooled
				// object.
				log.Info("PrepareReport. actualServer is not a ClientBase<IDorvaDor>");

				// Same Begin/End sequence, issued directly on the pooled object.
				return TalbeViaConnectionBase.CallSync(actualServer,
					(a, c, s) =>
					{
						request.ResetStreamTransfer();
						return a.BeginPrepareReport(request, c, s);
					},
					(a, ar) => a.EndPrepareReport(ar));

			}, "PrepareReport", "PrepareReport id = {0}; Parameters = {1}", request.ReportId, request.Parameters);

		}


		public IAsyncResult BeginPrepareReport(BeginPreparingReportRequest request, AsyncCallback callback, object state)
		{
			// The asynchronous pair always throws OperationDeniedException on this proxy. Callers
			// must use the synchronous PrepareReport, which drives the Begin/End pair on the
			// server object itself.
			throw new OperationDeniedException("Use sync PrepareReport", log);
		}

		public ReportResponse EndPrepareReport(IAsyncResult result)
		{
			throw new OperationDeniedException("Use sync PrepareReport", log);
		}

	


		public void CancelPrepareReport(Guid sessionGuid, Guid reportId)
		{
			// The log text includes only the report id, not the operation name, because an
			// inputFormat replaces the name in LogEnter.
			StdCall(actualServer => actualServer.CancelPrepareReport(sessionGuid, reportId), "CancelPrepareReport", "Report id =  {0}", reportId);
		}

		public List<Guid> GetCompletedReports(Guid sessionGuid)
		{
			// Short StdCall overload; logged only as "StdCall".
			return StdCall(actualServer => actualServer.GetCompletedReports(sessionGuid));
		}


		public List<ReportInfo> GetReportsState(Guid sessionGuid)
		{
			return StdCall(actualServer => actualServer.GetReportsState(sessionGuid));
		}

		public ReportResponse CheckReportCompletion(CheckReportCompletionRequest request)
		{
			// Logs the report instance id taken from the request, so a null request fails before
			// the server call.
			return StdCall(actualServer => actualServer.CheckReportCompletion(request), "CheckReportCompletion", "Report instance id = {0}", request.ReportInstanceId);
		}

		string IDorvaDor.CheckReportParameters(Guid sessionGuid, int reportID, ReportParameters parameters)
		{
			return StdCall(actualServer => actualServer.CheckReportParameters(sessionGuid, reportID, parameters), "CheckReportParameters", "CheckReportParameters id={0}", reportID);
		}

		CreateReportResult IDorvaDor.CreateReport(Guid sessionGuid, int reportID, ReportParameters parameters)
		{
			return StdCall(actualServer => actualServer.CreateReport(sessionGuid, reportID, parameters), "CreateReport", "CreateReport id={0}", reportID);
		}

		string IDorvaDor.GetReportLanguages(Guid sessionGuid)
		{
			return StdCall(actualServer => actualServer.GetReportLanguages(sessionGuid), "GetReportLanguages", null);
		}

		void ICoreService.MoveDocument(Guid sessionGuid, long documentID, long journalID, string regNumber, int seqNumber, bool renumber)
		{
			// Explicit ICoreService implementation, chosen when the caller holds an ICoreService
			// reference; otherwise the public MoveDocument above is used.
			StdCall(actualServer => actualServer.MoveDocument(sessionGuid, documentID, journalID, regNumber, seqNumber, renumber), "MoveDocument", "MoveDocument documentID={0}, journalID={1}, regNumber=[{2}], seqNumber={3}, renumber={4}", documentID, journalID, regNumber, seqNumber, renumber);
		}

		void ICoreService.MoveInstructionToFolder(Guid sessionGuid, long instructionID, long sourceFolderID, long destinationFolderID)
		{
			StdCall(actualServer => actualServer.MoveInstructionToFolder(sessionGuid, instructionID, sourceFolderID, destinationFolderID), "MoveInstructionToFolder", "MoveInstructionToFolder instructionID={0}, sourceFolderID={1}, destinationFolderID=[{2}]", instructionID, sourceFolderID, destinationFolderID);
		}

		string IDorvaDor.FindNamesBySubstring(Guid sessionGuid, string nameSubstring, string fieldType)
		{
			return StdCall(actualServer => actualServer.FindNamesBySubstring(sessionGuid, nameSubstring, fieldType), "FindNamesBySubstring", "FindNamesBySubstring nameSubs=[{0}], fieldType=[{1}]", nameSubstring, fieldType);
		}

		public ProcessRequestResult ProcessRequest(string requestXml, Guid sessionGuid, Guid requestGuid)
		{
			// The whole request XML is written at Debug level before the call, which can produce
			// large log entries.
			log.DebugFormat("ProcessRequest. id={0}, xml={1}", requestGuid, requestXml);
			return StdCall(actualServer => actualServer.ProcessRequest(requestXml, sessionGuid, requestGuid), "ProcessRequest", "ProcessRequest requestGuid={0}", requestGuid);
		}

		public ProcessRequestResultStreamed ProcessRequestStreamed(ProcessRequestStreamed request)
		{
			// Logging runs before the call because sending the request consumes RequestXmlStream;
			// LogRequestXml rewinds it afterwards.
			LogRequestXml("ProcessRequestStreamed", request);
			return StdCall(actualServer => actualServer.ProcessRequestStreamed(request), "ProcessRequestStreamed", "ProcessRequestStreamed requestGuid={0}, length={1}", request.RequestID, request.XmlLength);
		}

		public ProcessRequestResultStreamed ProcesMultiStreamedRequest(ProcessRequestStreamed request)
		{
			LogRequestXml("ProcesMultiStreamedRequest", request);
			return StdCall(actualServer => actualServer.ProcesMultiStreamedRequest(request), "ProcessRequestMultiStreamed", "ProcessRequestMultiStreamed requestGuid={0}, xml length={1}", request.RequestID, request.XmlLength);
		}

		/// <summary>
		/// Выводит в отладочный лог xml запроса, если он находится в памяти.
		/// </summary>
		private static void LogRequestXml(string operation, ProcessRequestStreamed request)
		{
			// Returns early unless Debug logging is on, so the XML is never converted to text for
			// nothing.
			if (!log.IsDebugEnabled)
				return;

			// Only in-memory requests are logged. File-backed streams, such as the temp file used
			// by ProcessRequestAdv, are skipped rather than read.
			var xmlStream = request.RequestXmlStream as MemoryStream;
			if (xmlStream == null)
				return;

			try
			{
				// MemoryStream.ToArray copies the whole buffer regardless of Position, and the
				// bytes are decoded as UTF-8 to match how ProcessRequestAdv writes them.
				log.DebugFormat(operation + ". id={0}, xml={1}", request.RequestID, Encoding.UTF8.GetString(xmlStream.ToArray()));
			}
			finally
			{
				// Rewinds the same stream even when formatting throws, so the following server
				// call sends the XML from its first byte.
				request.RequestXmlStream.Position = 0;
			}
		}

		long ICoreService.SaveDocumentOperation(Guid sessionGuid, long objectID, long docID, long operID, long subOperID, string operTypeName, long mailID, int stateID, string notes, string comments, int ordNum)
		{
			return StdCall(actualServer => actualServer.SaveDocumentOperation(sessionGuid, objectID, docID, operID, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum),
				"SaveDocumentOperation", "SaveDocumentOperation objectID={0}, docID={1}, operID={2}, operTypeID={3}", objectID, docID, operID, operTypeName);
		}

		long ICoreService.NewDocumentOperation(Guid sessionGuid, long objectID, long docID, long subOperID, string operTypeName, long mailID, int stateID, string notes, string comments, int ordNum, int error, string text, long memberID)
		{
			return StdCall(actualServer => actualServer.NewDocumentOperation(sessionGuid, objectID, docID, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum, error, text, memberID),
				"NewDocumentOperation", "NewDocumentOperation objectID={0}, docID={1}, subOperID={2}, operTypeName={3}", objectID, docID, subOperID, operTypeName);
		}

		void ICoreService.UpdateInstructionsOrder(Guid sessionGuid, IDictionary<long, int> instrWithOrders)
		{
			StdCall(actualServer => actualServer.UpdateInstructionsOrder(sessionGuid, instrWithOrders), "UpdateInstructionsOrder", null);
		}

		bool IDorvaDor.DeleteDocument(Guid sessionGuid, int objectID)
		{
			return StdCall(actualServer => actualServer.DeleteDocument(sessionGuid, objectID), "DeleteDocument", "DeleteDocument objectID={0}", objectID);
		}

		#region IDorvaDor Members

		public bool UndeleteDocument(Guid sessionGuid, long documentID)
		{
			// Returns the server's result for the restore of a deleted document.
			return StdCall(actualServer => actualServer.UndeleteDocument(sessionGuid, documentID), "UndeleteDocument", "UndeleteDocument documentID={0}", documentID);
		}

		public long[] LockFilesForVersions(Guid sessionID, long[] versionIDs, bool ignoreLockErrors)
		{
			// Logged without arguments; the version id array is forwarded as given.
			return StdCall(actualServer => actualServer.LockFilesForVersions(sessionID, versionIDs, ignoreLockErrors), "LockFilesForVersions", null);
		}
		#endregion

		/// <summary>
		/// Возвращает текущее время сервера (в UTC, со смещением зоны)
		/// </summary>
		public DateTimeOffset GetServerTime()
		{
			// The server time comes back as the server reports it; nothing is converted here.
			return StdCall(s => s.GetServerTime(), "GetServerTime", null);
		}


		public IList<ListInfo> GetSharedRepositoryLists()
		{
			return StdCall(actualServer => actualServer.GetSharedRepositoryLists(), "GetSharedRepositoryLists", null);
		}

		void IDorvaDor.SetFileVersionContent(Guid sessionID, long versionID, DateTime? lastChangeTime, byte[] content, long statusID)
		{
			StdCall(actualServer => actualServer.SetFileVersionContent(sessionID, versionID, lastChangeTime, content, statusID), "SetFileVersionContent", "SetFileVersionContent versionID={0}, statusID={1}", versionID, statusID);
		}

		byte[] ICoreService.CertifySignature(Guid sessionID, byte[] clientSignature)
		{
			return StdCall(actualServer => actualServer.CertifySignature(sessionID, clientSignature), "CertifySignature", null);
		}


		void ICoreService.CopyNotes(Guid sessionGuid, long sourceID, long destinationID, IList<long> includeOnlyOnwers)
		{
			StdCall(actualServer => actualServer.CopyNotes(sessionGuid, sourceID, destinationID, includeOnlyOnwers), "CopyNotes",
				"CopyNotes fromObjectID='{0}' toObjectID='{1}'", sourceID, destinationID);
		}

		void IDorvaDor.AutoFillDocumentFolder(Guid sessionGuid, long folderID)
		{
			StdCall(actualServer => actualServer.AutoFillDocumentFolder(sessionGuid, folderID), "AutoFillDocumentFolder", "AutoFillDocumentFolder folderID='{0}'", folderID);
		}

		public void RefreshNewInstructionLinks(Guid sessionGuid)
		{
			StdCall(actualServer => actualServer.RefreshNewInstructionLinks(sessionGuid), "UpdateInstructionFolderLinks", "UpdateInstructionFolderLinks");
		}


		public IDictionary<string, Guid> GetRepositoryVersion(Guid sessionGuid)
		{
			// The pooled object is cast to IRepositoryServer. If it does not implement that
			// interface, an InvalidCastException escapes without translation, because Invoke
			// catches only WCF exceptions.
			return StdCall(actualServer => ((IRepositoryServer)actualServer).GetRepositoryVersion(sessionGuid));
		}


		public string GetRepositoryModule(string name, Guid sessionGuid)
		{
			return StdCall(actualServer => ((IRepositoryServer)actualServer).GetRepositoryModule(name, sessionGuid));
		}

		public DataSet GetObjectsListData(Guid sessionGuid, string objectType, int startPosition,
			int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes, GetListOptions options)
		{
			// In buffered mode the fallback calls this proxy's own GetObjectsList rather than the
			// pooled object, so it runs a nested StdCall with its own checks, logging and a second
			// pooled object. The streamed branch uses the object already held.
			return StdCall(actualServer => GetDataSet(actualServer,
				a => a.GetObjectsListStreamed(sessionGuid, objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, options, StreamFormat.Default),
				a => GetObjectsList(sessionGuid, objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, options)),
				"GetObjectsListData", "GetObjectsListData objectType=[{0}], groupAttributes={1}, member1={2}, constraint={3}", objectType, groupAttributes, members._FirstOrDefault(), constraint.LogWhere());
		}

		public byte[] GetFileContent(Guid sessionGuid, int fileID)
		{
			// In streamed mode the file comes through GetFileStream and is gathered into a buffer.
			// Otherwise the buffered GetFile result is returned directly.
			if (userConnection.Streamed)
			{
				using (var content = new UnmanagedDoubleStream(null))
				{
					using (var fileContent = GetFileStream(sessionGuid, fileID))
					{
						// ReSharper disable AccessToDisposedClosure
						using (var contentWriter = content.GetWriteStream())
						// ReSharper restore AccessToDisposedClosure
						{
							// The writer is disposed before content.ToArray runs, so everything
							// copied is written by the time the array is taken.
							fileContent.CopyStream(contentWriter);
						}
					}
					return content.ToArray();
				}
			}
			// Logged as GetFileContent, although it forwards to the server's GetFile.
			return StdCall(actualServer => actualServer.GetFile(sessionGuid, fileID), "GetFileContent", "GetFileContent fileID={0}", fileID);
		}

		public IList<EndpointMetadata> Find(FindCriteria criteria)
		{
			return StdCall(actualServer => actualServer.Find(criteria));
		}

		public System.Security.Cryptography.X509Certificates.X509Certificate GetSTSCertificate()
		{
			return StdCall(actualServer => actualServer.GetSTSCertificate());
		}

		public LoginResult OpenUserSession(Guid sessionId, long userID, long physicalUserID, Version clientVersion, ClientType clientType)
		{
			return StdCall(actualServer => actualServer.OpenUserSession(sessionId, userID, physicalUserID, clientVersion, clientType), "OpenUserSession",
				"OpenUserSession userID={0}, physicalUserID={1}, clientVersion={2}", userID, physicalUserID, clientVersion);
		}

		public LoginResult DecryptToken(string tokenXml)
		{
			return StdCall(actualServer => actualServer.DecryptToken(tokenXml), "DecryptToken", "DecryptToken");
		}

		public bool ChangeUserPassword(Guid sessionId, string login, string password, string newPassword)
		{
			return StdCall(actualServer => actualServer.ChangeUserPassword(sessionId, login, password, newPassword), "ChangeUserPassword", "ChangeUserPassword sessionId={0}, login={1}", sessionId, login);
		}

		public Stream GetFileTempStream(Guid sessionGuid, int fileID)
		{
			// The source stream is disposed when this method returns. The caller works only with
			// the stream returned by GetTempFileStream.
			using (var stream = GetFileStream(sessionGuid, fileID))
			{
				return stream.GetTempFileStream();
			}
		}

		public ProcessRequestResult ProcessRequestAdv(string requestXml, Guid sessionGuid, Guid requestGuid)
		{
			// The streamed path wraps the XML in a ProcessRequestStreamed request and rebuilds a
			// ProcessRequestResult from the streamed reply. Otherwise it falls back to
			// ProcessRequest. A null requestXml throws NullReferenceException on the first Length
			// read.
			if (userConnection.Streamed)
			{
				ProcessRequestResultStreamed resultStreamed;
				// XmlLength is two bytes per character. For example, 1000 characters give 2000,
				// which is also the capacity passed to FileUtils.MemoryBufferSize below.
				var request = new ProcessRequestStreamed
				{
					RequestID = requestGuid,
					SessionID = sessionGuid,
					XmlLength = requestXml.Length * 2
				};

				// Compares characters, not bytes, with MemoryLimitSize. With the default 65536, a
				// 65536-character request still uses memory and a 65537-character one goes through
				// a temp file.
				if (requestXml.Length > MemoryLimitSize)
				{
					log.DebugFormat("ProcessRequestAdv. Запрос на сервер идет через временный файл");
					// The XML is written to the file as UTF-8, the same encoding the in-memory
					// branch uses.
					var fileName = FileUtils.GetTempFileName();
					// фиксируем xml в файле в кодировке UTF8
					File.WriteAllText(fileName, requestXml, Encoding.UTF8);

					// поток ввода для xml-запроса
					using (var requestStream = fileName.GetTempFileStream())
					{
						// The request reads from the temp-file stream, which is disposed right
						// after ProcessRequestStreamed returns.
						request.RequestXmlStream = requestStream;
						// запрос на стороне сервера
						resultStreamed = ProcessRequestStreamed(request);
					}
				}
				else
				{
					log.DebugFormat("ProcessRequestAdv. Запрос на сервер идет через буффер в памяти");
					// Принудительно в кодировке UTF8. Этой же кодировки ждет и сервер.
					using (var requestStream = new MemoryStream(FileUtils.MemoryBufferSize(request.XmlLength)))
					{
						// Disposing this writer also closes requestStream, so the server call has
						// to happen inside this block while the stream is still open.
						using (var writer = new StreamWriter(requestStream, Encoding.UTF8))
						{
							writer.Write(requestXml);
							// Without Flush the writer's buffered characters would not yet be in
							// requestStream, and the server would receive a truncated or empty
							// request.
							writer.Flush();

							// Rewinds after writing so the request is sent from the start;
							// LogRequestXml rewinds it again after logging.
							requestStream.Position = 0; // перемотка входного потока на начало
							request.RequestXmlStream = requestStream;

							// запрос на стороне сервера
							resultStreamed = ProcessRequestStreamed(request);
						}
					}
				}

				// заполняем результат запроса
				var result = new ProcessRequestResult
				{
					Counts = resultStreamed.Counts,
					LightData = resultStreamed.LightData,
					State = resultStreamed.State
				};

				// данные выборки
				using (var stream = new BufferedStream(resultStreamed.AllDataStream, MemoryLimitSize))
				using (var reader = new DataStreamReader(stream))
				{
					// ToArray reads every data set while the buffered stream and reader are still
					// open. A lazy sequence would fail once they are disposed after the using
					// block. Null entries are kept and only skipped in the debug output.
					result.AllData = reader.ReadDataSets().ToArray();
					if (log.IsDebugEnabled && result.AllData != null)
					{
						for (int i = 0; i < result.AllData.Length; i++)
						{
							if (result.AllData[i] != null)
							{
								log.DebugFormat("ProcessRequestAdv. request={0}, ds#{1}: {2}", requestGuid, i, result.AllData[i].GetXml());
							}
						}
					}
				}
				return result;
			}
			// Non-streamed connections send the XML string as it is through ProcessRequest.
			return ProcessRequest(requestXml, sessionGuid, requestGuid);
		}

		public string GetDocumentsListAsString(
			Guid sessionGuid,
			int journalID,
			int startPosition,
			int itemCount,
			bool isSearchFolder,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			DocumentType docType
			)
		{
			// Both branches run with skipFullTextSearch false and GetListOptions.None. The
			// streamed one also uses StreamFormat.Default, and in that mode GetString serializes
			// the first data set read back to a string.
			return StdCall(actualServer => GetString(actualServer,
				a => a.GetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, false, groupAttributes, members, constraint, docType, GetListOptions.None, StreamFormat.Default),
				a => a.GetDocumentsList(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, false, groupAttributes, members, constraint, docType, GetListOptions.None)
				),
				"GetDocumentsListAsString", "GetDocumentsListAsString journalID={0}, isSearchFolder={1}, groupAttributes={2}, constraint={3}",
				journalID, isSearchFolder, groupAttributes, constraint.LogWhere());
		}

		public DataSet GetDocumentsListData(
			Guid sessionGuid,
			int journalID,
			int startPosition,
			int itemCount,
			bool isSearchFolder,
			bool skipFullTextSearch,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			DocumentType docType)
		{
			// Same choice as GetDataSet: the streamed list is read into a DataSet, or the buffered
			// string is deserialized, both on the pooled object StdCall already holds.
			return StdCall(actualServer => GetDataSet(actualServer,
				a => a.GetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSearch, groupAttributes, members, constraint, docType, GetListOptions.None, StreamFormat.Default),
				a => a.GetDocumentsList(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSearch, groupAttributes, members, constraint, docType, GetListOptions.None)
				),
				"GetDocumentsListData", "GetDocumentsListData journalID={0}, isSearchFolder={1}, groupAttributes={2}, constraint={3}",
				journalID, isSearchFolder, groupAttributes, constraint.LogWhere());
		}


		public DataSet GetInstructionsListData(
			Guid sessionGuid,
			InstructionType instructionType,
			int startPosition,
			int itemCount,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			bool disableLogging)
		{
			// Each branch calls the server overload that matches this signature's arguments, with
			// GetListOptions.None; the streamed call here passes no StreamFormat.
			return StdCall(actualServer => GetDataSet(actualServer,
				a => a.GetInstructionsListStreamed(sessionGuid, instructionType, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging),
				a => a.GetInstructionsList(sessionGuid, instructionType, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging)
				),
				"GetInstructionsListData", "GetInstructionsListData instructionType={0}, groupAttributes={1}, constraint={2}",
				instructionType, groupAttributes, constraint.LogWhere());
		}

		public DataSet GetInstructionsListData(
			Guid sessionGuid,
			int folderID,
			int startPosition,
			int itemCount,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			bool disableLogging)
		{
			// Folder-based overload; it is logged under the same GetInstructionsListData name as
			// the type-based one and differs only in the log text.
			return StdCall(actualServer => GetDataSet(actualServer,
				a => a.GetInstructionsListStreamed(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging),
				a => a.GetInstructionsList(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging)
				),
				"GetInstructionsListData", "GetInstructionsListData folderID={0}, groupAttributes={1}, constraint={2}",
				folderID, groupAttributes, constraint.LogWhere());
		}

		public DataSet GetInstructionsListData(
			Guid sessionGuid,
			InstructionType instructionType,
			int folderID,
			int startPosition,
			int itemCount,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			bool disableLogging)
		{
			// The only GetInstructionsListData overload that passes both type and folder, and the
			// streamed call here explicitly requests StreamFormat.Default.
			return StdCall(actualServer => GetDataSet(actualServer,
				a => a.GetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging, StreamFormat.Default),
				a => a.GetInstructionsList(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging)
				),
				"GetInstructionsListData", "GetInstructionsListData folderID={0}, instructionType={1}, groupAttributes={2}, constraint={3}",
				folderID, instructionType, groupAttributes, constraint.LogWhere());
		}

		public string GetInstructionsListAsString(
			Guid sessionGuid,
			InstructionType instructionType,
			int startPosition,
			int itemCount,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			bool disableLogging
			)
		{
			// String counterpart of the type-based data overload; in streamed mode the result is
			// the first data set re-serialized by GetString.
			return StdCall(actualServer => GetString(actualServer,
				a => a.GetInstructionsListStreamed(sessionGuid, instructionType, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging),
				a => a.GetInstructionsList(sessionGuid, instructionType, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging)
				),
				"GetInstructionsListAsString", "GetInstructionsListAsString instructionType={0}, groupAttributes={1}", instructionType, groupAttributes);
		}

		public string GetInstructionsListAsString(
			Guid sessionGuid,
			int folderID,
			int startPosition,
			int itemCount,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			bool disableLogging
			)
		{
			// Folder-based string overload with the same streamed or buffered choice.
			return StdCall(actualServer => GetString(actualServer,
				a => a.GetInstructionsListStreamed(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging),
				a => a.GetInstructionsList(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging)
				),
				"GetInstructionsListAsString", "GetInstructionsListAsString folderID={0}, groupAttributes={1}", folderID, groupAttributes);
		}

		public string GetInstructionsListAsString(
			Guid sessionGuid,
			InstructionType instructionType,
			int folderID,
			int startPosition,
			int itemCount,
			GroupAttributes groupAttributes,
			string[] members,
			string constraint,
			bool disableLogging
			)
		{
			// Type and folder string overload; the streamed call asks for StreamFormat.Default.
			return StdCall(actualServer => GetString(actualServer,
				a => a.GetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging, StreamFormat.Default),
				a => a.GetInstructionsList(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, GetListOptions.None, disableLogging)
				),
				"GetInstructionsListAsString", "GetInstructionsListAsString folderID={0}, instructionType={1}, groupAttributes={2}", folderID, instructionType, groupAttributes);
		}

		public DataSet GetInstructionsTreeData(Guid sessionGuid, long[] instructionIds)
		{
			return StdCall(actualServer =>
			{
				// The tree comes back as a string and is deserialized inside the same pooled call,
				// so a deserialization error surfaces from within Invoke.
				var resultStr = actualServer.GetInstructionsTree(sessionGuid, instructionIds);
				return DataSerializer.DeserializeDataSet(resultStr);
			}, "GetInstructionsTreeData", "GetInstructionsTreeData ids={0}", String.Join(",", instructionIds));
		}

		public long AddFileToDocumentAdv(Guid sessionId, int documentId, int fileTypeId, string name, byte[] content)
		{
			// Non-streamed connections use the byte-array upload. Streamed ones wrap the content
			// in a read-only MemoryStream, treating null content as an empty array.
			if (!userConnection.Streamed)
				return AddFileToDocument(sessionId, documentId, fileTypeId, name, content);

			using (var prms = new AddFileToDocumentParams
			{
				SessionGuid = sessionId,
				DocumentId = documentId,
				FileTypeId = fileTypeId,
				Name = name,
				Content = new MemoryStream(content ?? new byte[0], false)
			})
			{
				// prms is disposed when the using block ends, after the server reply has been
				// returned. The reply ID is cast to int before being returned as long.
				return (int)AddFileToDocumentStreamed(prms).ID;
			}
		}

		public long AddVersionToFileAdv(Guid sessionId, int fileId, byte[] content)
		{
			// Same pattern as AddFileToDocumentAdv: the byte-array upload when not streamed,
			// otherwise a read-only MemoryStream over the content, or over an empty array when it
			// is null.
			if (!userConnection.Streamed)
				return AddVersionToFile(sessionId, fileId, content);

			using (var prms = new AddVersionToFileParams
								  {
									  SessionGuid = sessionId,
									  FileId = fileId,
									  Content = new MemoryStream(content ?? new byte[0], false)
								  })
			{
				return AddVersionToFileStreamed(prms).ID;
			}
		}

		/// <summary>
		/// Получить набор данных.
		/// </summary>
		/// <param name="actualServer">Объект сервера TalbeVia.</param>
		/// <param name="streamed">Функция возвращающая поток со списком.</param>
		/// <param name="stringed">Функция возвращающая данные списка.</param>
		/// <returns>Набор данных.</returns>
		private DataSet GetDataSet(
			IDorvaDor actualServer,
			Func<IDorvaDor, Stream> streamed,
			Func<IDorvaDor, string> stringed
		)
		{
			// Runs inside a StdCall lambda, so the stream is read completely before Invoke returns
			// the pooled object.
			if (userConnection.Streamed)
			{
				log.DebugFormat("Потоковая версия GetDataSet");
				using (var buff = streamed(actualServer))
				using (var reader = new DataStreamReader(buff))
				{
					// Only the first data set is kept; with none in the stream the result is null.
					return reader.ReadDataSets().FirstOrDefault();
				}
			}

			log.DebugFormat("Буферизованная версия GetDataSet");
			var dataStr = stringed(actualServer);
			// The buffered path expects the server string to be a serialized DataSet.
			return DataSerializer.DeserializeDataSet(dataStr);
		}

		/// <summary>
		/// Получить набор данных в строковом формате.
		/// </summary>
		/// <param name="actualServer">Объект сервера TalbeVia.</param>
		/// <param name="streamed">Функция возвращающая поток со списком.</param>
		/// <param name="stringed">Функция возвращающая данные списка.</param>
		/// <returns>Набор данных в строковом формате.</returns>
		private string GetString(
			IDorvaDor actualServer,
			Func<IDorvaDor, Stream> streamed,
			Func<IDorvaDor, string> stringed
			)
		{
			// Returns the same kind of serialized string in both modes. The streamed branch
			// rebuilds it from the first data set, or passes null to SerializeDataSet when the
			// stream holds none.
			if (userConnection.Streamed)
			{
				log.DebugFormat("Потоковая версия GetString");
				DataSet ds;
				using (var buff = streamed(actualServer))
				using (var reader = new DataStreamReader(buff))
				{
					ds = reader.ReadDataSets().FirstOrDefault();
				}
				// The reader and stream are already disposed here; ds was fully read inside the
				// using block.
				return DataSerializer.SerializeDataSet(ds, true);
			}

			log.DebugFormat("Буферизованная версия GetString");
			return stringed(actualServer);
		}

		string IDorvaDor.GetNamedList(Guid sessionID, CompoundKey containerID, string containerType, string listName, int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint, GetListOptions options)
		{
			// skip and count are forwarded for paging but are not logged.
			return StdCall(actualServer => actualServer.GetNamedList(sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options),
				"GetNamedList", "GetNamedList containerID={0}, containerType=[{1}], listName=[{2}],listMode={3}", containerID, containerType, listName, listMode);
		}

		Stream ICoreService.GetNamedListStreamed(Guid sessionID, CompoundKey containerID, string containerType, string listName, int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint, GetListOptions options, StreamFormat format)
		{
			return StdCall(actualServer => actualServer.GetNamedListStreamed(sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options, format),
				"GetNamedListStreamed", "GetNamedListStreamed containerID={0}, containerType=[{1}], listName=[{2}],listMode={3}", containerID, containerType, listName, listMode);
		}

		public DataSet GetNamedListData(Guid sessionID, CompoundKey containerID, string containerType, string listName, int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint, GetListOptions options)
		{
			// Same streamed or buffered choice as the other *Data methods, with
			// StreamFormat.Default on the streamed side.
			return StdCall(actualServer => GetDataSet(actualServer,
				a => a.GetNamedListStreamed(sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options, StreamFormat.Default),
				a => a.GetNamedList(sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options)
				),
				"GetNamedListData", "GetNamedListData containerID={0}, containerType=[{1}], listName=[{2}],listMode={3}", containerID, containerType, listName, listMode);
		}

		public MailRuleData GetMailRule(Guid sessionGuid, long mailRuleID)
		{
			// Mail rule calls are plain forwards: each needs an open session and uses the shared
			// retry and fault mapping.
			return StdCall(actualServer => actualServer.GetMailRule(sessionGuid, mailRuleID), "GetMailRule", "GetMailRule mailRuleID={0}", mailRuleID);
		}

		public long CreateMailRule(Guid sessionGuid, MailRuleData mailRule)
		{
			return StdCall(actualServer => actualServer.CreateMailRule(sessionGuid, mailRule), "CreateMailRule", null);
		}

		public void UpdateMailRule(Guid sessionGuid, long mailRuleID, MailRuleData mailRule)
		{
			StdCall(actualServer => actualServer.UpdateMailRule(sessionGuid, mailRuleID, mailRule), "UpdateMailRule", "UpdateMailRule mailRuleID={0}", mailRuleID);
		}

		public void DeleteMailRule(Guid sessionGuid, long mailRuleObjID)
		{
			StdCall(actualServer => actualServer.DeleteMailRule(sessionGuid, mailRuleObjID), "DeleteMailRule", "DeleteMailRule mailRuleID={0}", mailRuleObjID);
		}

		public bool ExecuteMailRule(Guid sessionGuid, long mailRuleID)
		{
			return StdCall(actualServer => actualServer.ExecuteMailRule(sessionGuid, mailRuleID), "ExecuteMailRule", "ExecuteMailRule mailRuleID={0}", mailRuleID);
		}


		public CallMethodResult CallMethod(Guid sessionID, string entityName, string methodName, IDictionary<string, object> arguments)
		{
			// The result is checked only after a successful call. The row count is computed
			// through _GetRowCount only when Info logging is on.
			var result = StdCall(actualServer => actualServer.CallMethod(sessionID, entityName, methodName, arguments), "CallMethod", "CallMethod entityName=[{0}], methodName=[{1}]", entityName, methodName);
			if (log.IsInfoEnabled)
				log.InfoFormat("CallMethod. rows returned={0}", result._GetRowCount());
			return result;
		}

		public void MergeVocabularyVersions(Guid sessionID, long objectID)
		{
			StdCall(actualServer => actualServer.MergeVocabularyVersions(sessionID, objectID), "MergeVocabularyVersions", "MergeVocabularyVersions objectID={0}", objectID);
		}

		public void WriteOffPartner(Guid sessionID, long[] doubleIDs, long destinationID)
		{
			// Only the destination id is logged; the array of merged ids is forwarded without
			// being written to the log.
			StdCall(actualServer => actualServer.WriteOffPartner(sessionID, doubleIDs, destinationID), "WriteOffPartner", "WriteOffPartner destinationID={0}", destinationID);
		}
	}
}
