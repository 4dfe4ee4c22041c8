/*
 * Keeps an in-memory table of client sessions keyed by GUID, backed by rows of the SERVERSESSION
 * entity in the database. A lookup that misses memory tries to rebuild the session from its
 * database row, after checking its client type, how recent its stamp is and whether its SESSION
 * row is still open. A failed lookup is stored as a closed placeholder. CheckSessionStates clears
 * requests, closes expired sessions and drops deleted ones, and SaveSessionStamps writes
 * LastValidDateTime for sessions in batched updates. When AcceptSessionTime is positive, the
 * constructor starts one background scan that force-closes stale database sessions owned by this
 * machine, and Dispose cancels that scan and waits for it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Interfaces;
using TalbeVia.Server.PrivateConfiguration;
using log4net;

namespace TalbeVia.Server {
	using Configuration = TalbeVia.Server.Constants.Configuration;
	internal class SessionManager : ISessionManager, IDisposable {
		private static readonly ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private const string AttrID = "ID";
		private const string AttrSessionGuid = "SessionGUID";

		/// <summary>
		/// TryCloseSession passes LastAccessTime plus these 100 ms to CloseExpiredSession.
		/// </summary>
		private static TimeSpan _roundingTimeout = TimeSpan.FromMilliseconds(100);
		/// <summary>
		/// Maximum age of a LastValidDateTime stamp that AcceptSessionData still accepts; a zero or
		/// negative value also stops the constructor from starting the background scan.
		/// </summary>
		private static TimeSpan _acceptSessionTime = AppSettingsHelper.GetAppSettingsTimeSpan("AcceptSessionTime", Configuration.DefaultAcceptSessionTime);
		/// <summary>
		/// When false, every session missing from memory is cached as closed instead of being
		/// recovered from the database.
		/// </summary>
		private static bool _sessionRecoveryEnabled = AppSettingsHelper.GetAppSettingsBool("EnableRecoverSessions", true);
		/// <summary>
		/// Number of session IDs per stamp UPDATE; BuildUpdateStampQuery treats values below 1 as
		/// 1.
		/// </summary>
		private static int _stampPartitionSize = 100;
		private const string AttrLastValid = "LastValidDateTime";
		private const string AttrSubSystemID = "SubSystemID";
		private const string AttrUserID = "UserID";
		private const string AttrPhysicalUserID = "PhysicalUserID";
		private const string AttrClosedDateTime = "CloseDateTime";
		private const string AttrServerVersion = "ServerVersion";
		private const string AttrClientVersion = "ClientVersion";
		private const string AttrServerName = "ServerName";

		private readonly IObjectContainer _container;

		private IDataManagerEx DataManager {
			get { return _container.DataManager; }
		}

		private IAuthentication Authentication {
			get { return _container.Authentication; }
		}

		/// <summary>
		/// All reads and writes of the session table go through this wrapper's lock; the other
		/// methods work on snapshots from CloneSessions.
		/// </summary>
		private readonly SessionList _sessions = new SessionList();

		/// <summary> Токен отмены фоновой задачи TASK </summary>
		private CancellationTokenSource disposeToken = new CancellationTokenSource();

		/// <summary>
		/// Stays null when AcceptSessionTime is not positive, which is why Dispose checks it.
		/// </summary>
		private Task reviewTask;

		/// <summary>
		/// The scan starts inside the constructor and immediately uses DataManager, so the
		/// container must already be usable when this object is built.
		/// </summary>
		public SessionManager(IObjectContainer objectContainer) {
			_container = objectContainer;

			if (_acceptSessionTime > TimeSpan.Zero) {
				reviewTask = new Task(ReviewDatabaseSessions, disposeToken.Token);
				reviewTask.Start();
			}
		}


		/// <summary>
		/// Append keeps the first session registered under a GUID, so callers must use the returned
		/// instance, which may not be newSession.
		/// </summary>
		public ISession Add(ISession newSession) {
			DataManager.PerformanceMonitor.OpenSession();
			return _sessions.Append(newSession);
		}

		/// <summary>
		/// Sorts a snapshot into three groups: closed sessions whose DeleteTime has passed are
		/// deleted, open but invalid ones are closed, and valid ones get their requests cleared.
		/// Closed sessions not yet due for deletion are left alone. An exception during sorting
		/// stops the loop, but the groups filled so far are still processed.
		/// </summary>
		public void CheckSessionStates() {
			var sessionsForDelete = new List<ISession>();
			var sessionsForClose = new List<ISession>();
			var sessionsForClearRequests = new List<ISession>();

			var sessions = _sessions.CloneSessions();
			try {
				log.DebugFormat("Метод PurgeSessions, число сессий до удаления лишних: {0}", sessions.Count);
				foreach (ISession s in sessions) {
					if (s.IsClosed()) {
						if (s.DeleteTime <= DateTime.Now) {
							sessionsForDelete.Add(s);
						}
						continue;
					}

					if (!s.IsValid()) {
						sessionsForClose.Add(s);
					} else {
						sessionsForClearRequests.Add(s);
					}
				}
			} catch (Exception ex) {
				log.Warn("При просмотре сессий возникло исключение: ", ex);
			}

			log.Debug("Метод PurgeSessions, закрываем все невалидные сессии");
			// Each session's failure is caught and logged so the remaining sessions in the
			// parallel loop are still handled.
			Parallel.For(0, sessionsForClearRequests.Count, (int i) => {
				try {
					ISession s = sessionsForClearRequests[i];
					s.ClearRequests(true);
				} catch (Exception ex) {
					log.Warn("При отмене запросов в сессии возникла ошибка", ex);
				}
			});
			log.Debug("Метод PurgeSessions, все данные по не валидным запросам очищены");

			// TryCloseSession may not close the session at all; if the database shows a newer
			// stamp, it only moves the in-memory access time forward.
			Parallel.For(0, sessionsForClose.Count, (int i) => {
				try {
					ISession s = sessionsForClose[i];
					TryCloseSession(s);
				} catch (Exception ex) {
					log.Warn("При закрыти сессии возникла ошибка", ex);
				}
			});

			// Removal is by GUID under the write lock, so an entry put in place under the same
			// GUID after the snapshot is removed as well.
			int remainingSessions = _sessions.RemoveSessions(sessionsForDelete);
			log.DebugFormat("Метод PurgeSessions, число сессий после удаления лишних: {0}", remainingSessions);
		}


		#region ISessionManager
		/// <summary>
		/// A miss goes to TryRecoverSession. Any entry found in memory, including a closed
		/// placeholder, prevents a database lookup, and an invalid one yields null.
		/// </summary>
		public ISession GetSession(Guid sessionGuid) {
			log.DebugFormat("Метод GetSessionByGUID {0} вход", sessionGuid);

			ISession session = _sessions.FindSession(sessionGuid);
			if (session == null) {
				log.Debug("Метод GetSessionByGUID, неуспешно");
				return TryRecoverSession(sessionGuid);
			}

			if (!session.IsValid()) {
				log.WarnFormat("Время жизни сессии {0} истекло!", sessionGuid);
				return null;
			}

			log.Debug("Метод GetSessionByGUID, успешно");
			return session;
		}

		/// <summary>
		/// GetSession may recover the session from the database first. Unknown or invalid sessions
		/// return false and are not touched.
		/// </summary>
		public bool Close(Guid sessionGuid) {
			log.DebugFormat("Close, sessionGuid {0}", sessionGuid);

			ISession session = GetSession(sessionGuid);
			if (session == null || !session.IsValid()) {
				log.WarnFormat("Close, sessionGuid {0}, выход. Сессия не найдена или не валидна", sessionGuid);
				return false;
			}

			CloseSession(session);
			return true;
		}

		/// <summary>
		/// One timestamp is taken for the whole run, so every row updated gets the same value and
		/// ShouldSaveTimestamp judges all sessions against the same moment.
		/// </summary>
		public void SaveSessionStamps() {
			var nextStamp = DateTime.Now;

			IList<long> savedValues = this.GetSessionsForSaving(nextStamp);

			if (savedValues.Count == 0) {
				return;
			}
			log.DebugFormat("Число сессий, для которых нужно обновить штампы : {0}", savedValues.Count);

			var updateStampQuery = this.BuildUpdateStampQuery(savedValues, nextStamp);

			// Partitions are written in parallel; a partition that keeps failing does not stop the
			// others.
			Parallel.For(0, updateStampQuery.Count, i => {
				var item = updateStampQuery[i];
				SaveStampPartition(item);
			});
		}
		#endregion

		/// <summary>
		/// Makes up to three attempts and stops after the first success. After three failures the
		/// stamps of that partition are not written, and only a debug message is logged.
		/// </summary>
		private void SaveStampPartition(IWriteQuery query) {
			for (int i = 0; i < 3; i++) {
				try {
					SimpleDataLoader.UpdateData(DataManager, query, (IUserData)null);
				} catch (Exception ex) {
					log.Debug("Метод SaveStampPartition, При обновлении штампов возникло исключение", ex);
					continue;
				}
				break;
			}
		}

		#region IDisposable implementation
		/// <summary>
		/// The background scan checks the token only between steps, so Wait can block until the
		/// database call in progress finishes. Failures of Cancel and Wait are logged, not thrown.
		/// </summary>
		public void Dispose() {
			try {
				disposeToken.Cancel(false);
			} catch (Exception ex) {
				log.Warn("Dispose. Token.Cancel failed", ex);
			}

			if (reviewTask != null) {
				try {
					reviewTask.Wait();
				} catch (Exception ex) {
					log.Warn("Dispose. ReivewTask.Wait failed", ex);
				}
			}
		}
		#endregion IDisposable implementation


		#region фоновая задача - сканирование сессий
		/// <summary>
		/// Reads every SERVERSESSION row with up to three attempts, then reviews the rows in
		/// parallel and logs how many were closed and how many failed. Cancellation is checked
		/// before each read and before the review.
		/// </summary>
		private void ReviewDatabaseSessions() {
			log.DebugFormat("ReviewDatabaseSessions. Вход");

			var token = disposeToken.Token;

			const string entityName = "SERVERSESSION";
			var entity = DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

			ReadQuery query = GetReadQuery(entity, null, AttrID, AttrServerVersion, AttrClientVersion, AttrLastValid, AttrSubSystemID, AttrServerName);

			DataTable sessions = null;
			int n = 3;
			for (int i = 0; i < n; i++) {
				try {
					if (token.IsCancellationRequested) {
						log.Debug("ReviewDatabaseSessions. Dispose detected");
						return;
					}

					sessions = SimpleDataLoader.GetData(DataManager, query).DataTable;
				} catch (Exception ex) {
					log.Warn("ReviewDatabaseSessions. Read session error. Pass#" + i, ex);
					continue;
				}
				// удачное чтение
				break;
			}

			// Still null only when all three read attempts threw.
			if (sessions == null) {
				log.Debug("ReviewDatabaseSessions не удалось прочитать данные за 3 попытки");
				return;
			}

			if (token.IsCancellationRequested) {
				log.Debug("ReviewDatabaseSessions. Dispose detected");
				return;
			}

			DataRowCollection rows = sessions.Rows;
			log.InfoFormat("ReviewDatabaseSessions. Считано {0} сессий при старте", rows.Count);
			if (rows.Count == 0) {
				return;
			}

			// счетчик результатов
			long closed = 0;
			// Incremented from parallel iterations, hence Interlocked rather than plain ++.
			long errors = 0;

			try {
				Parallel.For(0, rows.Count, i => {
					DataRow row = rows[i];

					int result = ReviewSingleSession(row, token);
					if (result == 1) Interlocked.Increment(ref closed);
					else if (result == -1) Interlocked.Increment(ref errors);
				});

			} catch (Exception ex) {
				log.Warn("ReviewDatabaseSessions. error", ex);
			}

			log.InfoFormat("ReviewDatabaseSessions. Завершено. Закрыто {0} сессий, ошибок {1}", closed, errors);
		}

		/// <summary>
		/// Returns 1 when the session was closed, -1 when closing or reading the row failed, and 0
		/// when it was skipped. A session is skipped if it belongs to another server, is still
		/// fresh, or cancellation was requested. The owner check runs before the freshness check,
		/// so another machine's sessions are never closed here.
		/// </summary>
		private int ReviewSingleSession(DataRow row, CancellationToken token) {
			long sessionID = -1;
			try {
				sessionID = DataSetTools.AsLong(row, AttrID);
				log.DebugFormat("ReviewDatabaseSessions. review session id={0}", sessionID);

				if (IsAlienSession(row)) {
					log.DebugFormat("ReviewDatabaseSessions. Server names mismatch. id={0}", sessionID);
					return 0;
				}

				if (token.IsCancellationRequested) {
					log.Debug("ReviewDatabaseSessions. Dispose detected");
					return 0;
				}

				if (AcceptSessionData(row)) {
					return 0;
				}

				if (token.IsCancellationRequested) {
					log.Debug("ReviewDatabaseSessions. Dispose detected");
					return 0;
				}

				return SafeCloseSession(sessionID) ? 1 : -1;

			} catch (Exception ex) {
				log.DebugFormat("ReviewDatabaseSessions. session={0}, error={1}", sessionID, ex);
				return -1;
			}
		}

		/// <summary>
		/// An empty server name counts as this machine. The comparison ignores case, so a stored
		/// "HOST1" matches a machine named "host1".
		/// </summary>
		private static bool IsAlienSession(DataRow row) {
			// имя сервера для отличия сессий с одним портом
			string otherName = DataSetTools.AsString(row, AttrServerName);
			string realName = Environment.MachineName;

			bool alien = StringUtils.IsNotEmpty(otherName) && !StringUtils.EqualsIgnoringCase(otherName, realName);
			return alien;
		}
		#endregion фоновая задача - сканирование сессий


		/// <summary>
		/// Closes the database session first, then the in-memory object, then decrements the
		/// performance counter; if the database call throws, the in-memory session stays open.
		/// </summary>
		private void CloseSession(ISession session) {
			log.InfoFormat("CloseSession: ID {0}, DatabaseID {1}", session.ID, session.DatabaseID);

			DataManager.CloseSession(session.DatabaseID);
			session.Close();
			DataManager.PerformanceMonitor.CloseSession();
		}


		/// <summary>
		/// If the data manager does not close the expired session, the database stamp is read back.
		/// If the row is gone, the session is replaced by a closed placeholder. If the row exists,
		/// its LastValidDateTime is copied into memory and may keep the session alive.
		/// </summary>
		private void TryCloseSession(ISession session) {
			if (DataManager.CloseExpiredSession(session.DatabaseID, session.LastAccessTime.Add(_roundingTimeout))) {
				log.InfoFormat("TryCloseSession, CloseExpiredSession: {0}, {1}", session.ID, session.DatabaseID);
				session.Close();
			} else {
				// тут происходит подглядывание в базу, когда сессия в ней не закрылась:
				// подглядывание меняет штамп времени для сессии, но только в памяти

				// формирование SQL для текущего источника данных. 
				ReadQuery query = GetReadQuery(AttrID, session.DatabaseID, AttrLastValid);

				DataTable sessions = SimpleDataLoader.GetData(DataManager, query).DataTable;

				if (sessions.Rows.Count == 0) {
					// О, ужас! Сессия испарилась!
					var closedSession = Session.CreateClosedSession(session.ID);
					// The placeholder has the same GUID, so the next GetSession finds it and does
					// not query the database.
					_sessions.ReplaceSession(closedSession);
				} else {
					DateTime lastValid = DataSetTools.AsDate(sessions.Rows[0], AttrLastValid);
					session.RestoreAccessTime(lastValid);
				}
			}
		}

		/// <summary>
		/// A session from another server is only logged, not rejected. A rebuilt session goes
		/// through Append, so if another thread recovered the same GUID first, that instance is
		/// returned.
		/// </summary>
		private ISession TryRecoverSession(Guid sessionGuid) {
			if (!_sessionRecoveryEnabled) {
				SetClosedSession(sessionGuid);
				return null;
			}

			ReadQuery query = GetReadQuery(
				AttrSessionGuid,
				sessionGuid,
				AttrID, AttrServerVersion, AttrClientVersion, AttrServerName, AttrLastValid, AttrSubSystemID, AttrUserID, AttrPhysicalUserID);

			DataTable sessions = SimpleDataLoader.GetData(DataManager, query).DataTable;

			if (sessions.Rows.Count == 0) {
				// сессия не найдена! Если метод закрытия сессии позволит - создадим пустую закрытую (чтобы не колебаться к базе по данной сессии)
				SetClosedSession(sessionGuid);
				return null;
			}
			DataRow dbRow = sessions.Rows[0];

			if (IsAlienSession(dbRow)) {
				log.WarnFormat("TryRecoverSession. Request session {0} from another server=[{1}]", sessionGuid,
				               DataSetTools.AsString(dbRow, AttrServerName));
			}

			ISession session = ParseSessionData(sessionGuid, dbRow);
			if (session != null) {
				log.InfoFormat("TryRecoverSession: {0}, {1}", session.ID, session.DatabaseID);

				DataManager.PerformanceMonitor.OpenSession();
				return _sessions.Append(session);

			}
			// ParseSessionData rejected the row; the placeholder prevents repeated recovery
			// attempts for this GUID.
			SetClosedSession(sessionGuid);
			return null;
		}

		/// <summary>
		/// Overwrites whatever is stored under the GUID, live session or not.
		/// </summary>
		private void SetClosedSession(Guid sessionGuid) {
			var closedSession = Session.CreateClosedSession(sessionGuid);
			_sessions.ReplaceSession(closedSession);
		}

		/// <remarks> Тут может быть закрытие вновь созданной сессии - если данные не проходят проверку актулаьности!  </remarks>
		/// <returns> Восстановленная сессия или null </returns>
		private ISession ParseSessionData(Guid sessionGuid, DataRow row) {
			// A stale row queues SafeCloseSession on the thread pool and returns null at once,
			// without waiting for the close.
			long databaseID = DataSetTools.AsLong(row, AttrID);

			if (!AcceptSessionData(row)) {
				ThreadPool.QueueUserWorkItem((x) => SafeCloseSession((long)x), databaseID);
				return null;
			}

			// дополнительная проверка корректности данных - так как метод ParseSessionData вызывается в местах, 
			// где IsDatabaseSessionOpen не вызывался до этого, то проверка выполняется только тут
			if (!IsDatabaseSessionOpen(databaseID)) {
				log.DebugFormat("ParseSessionData. Сессия была закрыта {0}", databaseID);
				return null;
			}

			long userID = DataSetTools.AsLong(row, AttrUserID);
			long physicalUserID = DataSetTools.AsLong(row, AttrPhysicalUserID);
			// A stored physical user of 0 falls back to the logical user, e.g. UserID 42 with
			// PhysicalUserID 0 is recovered as 42/42.
			if (physicalUserID == 0) {
				physicalUserID = userID;
			}

			log.DebugFormat("ParseSessionData. SessionID={0}, UserID={1}, PhysicalUserID={2}", databaseID, userID, physicalUserID);

			IUserData userData = Authentication.RecoverUserData(userID, physicalUserID, true);

			Version clientVersion = null;
			var clientVersionVal = DataSetTools.AsString(row, AttrClientVersion);
			// An empty value leaves the client version null; malformed text makes the Version
			// constructor throw, and that exception leaves GetSession.
			if (!string.IsNullOrEmpty(clientVersionVal)) {
				clientVersion = new Version(clientVersionVal);
			}
			return new Session(userData, _container, databaseID, sessionGuid, clientVersion, UserOverwrites.Instance);
		}

		/// <summary>
		/// Accepts only the listed client types, and only when their stamp is recent enough.
		/// Example: with AcceptSessionTime of 10 minutes at 12:00 the mark is 11:50, so a stamp of
		/// 11:55 passes and 11:45 fails. Unknown types are always rejected, which makes the
		/// background scan close them.
		/// </summary>
		internal static bool AcceptSessionData(DataRow row) {
			long id = DataSetTools.AsLong(row, AttrID);
			log.DebugFormat("AcceptSessionData. Проверка сессии id={0}", id);

			// The stored integer is cast without range checking; values outside the listed members
			// fall to default.
			var subSystem = (ClientType)DataSetTools.AsInt(row, AttrSubSystemID);
			switch (subSystem) {
				case ClientType.RestApiServer:
				case ClientType.GrpcServer:
				case ClientType.WebClient:
				case ClientType.WindowsClient:
				case ClientType.TestSystemServer:
				case ClientType.RestApiProxyServer: {

					var dbLastTime = DataSetTools.AsDate(row, AttrLastValid);
					var requestedMark = DateTime.Now.Subtract(_acceptSessionTime);
					var acceptable = dbLastTime >= requestedMark;

					if (!acceptable) {
						log.DebugFormat("AcceptSessionData. Сессия {2} была активна {0}, допускается {1}", dbLastTime, requestedMark, id);
					}

					return acceptable;
				}

				default:
					log.WarnFormat("AcceptSessionData. Неизвестный агент #{1} id={0}", id, subSystem);
					return false;
			}
		}

		/// <summary> Подглядывание в базу: открыта ли сессия </summary>
		/// <param name="dbID"> ID сессии в базе </param>
		private bool IsDatabaseSessionOpen(long dbID) {
			// Looks up the SESSION row whose ModelID equals the given ID. No row counts as closed;
			// otherwise the session is open only while CloseDateTime in the first row is null.
			const string entityName = "SESSION";
			var entity = DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
			var attr = entity.GetAttribute("ModelID");
			var c = new Repository.Constraints.AttributeConstraint(ConstraintOperations.Equal, attr, dbID, databaseValue: false, constantValue: false);

			ReadQuery query = GetReadQuery(
				entity,
				c,
				AttrClosedDateTime);

			DataTable dataTable = SimpleDataLoader.GetData(DataManager, query).DataTable;

			DataRowCollection rows = dataTable.Rows;
			if (rows.Count == 0) {
				return false;
			}

			return rows[0].IsNull(AttrClosedDateTime);
		}

		/// <summary>
		/// Tries the database close up to three times and returns true on the first success. It
		/// never throws, which lets it run on the thread pool and in the parallel scan.
		/// </summary>
		private bool SafeCloseSession(long sessionID) {
			log.InfoFormat("SafeCloseSession. Принудительно закрываем устаревшую сессию id={0}", sessionID);

			const int maxPass = 3;
			for (int pass = 0; pass < maxPass; pass++) {
				try {
					_container.DataManager.CloseSession(sessionID);
					return true;
				} catch (Exception ex) {
					log.WarnFormat("Ошибка при фоновом закрытии сессии id={0}. pass #{1}: {2}", sessionID, pass, ex);
				}
			}
			return false;
		}



		// формирование SQL для текущего источника данных. 
		private ReadQuery GetReadQuery(string whereAttributeName, object whereValue, params string[] selectAttributeNames) {
			// Builds an equality lookup on one SERVERSESSION attribute, e.g. SessionGUID for
			// recovery or ID when a stamp is read back.
			const string entityName = "SERVERSESSION";
			var entity = DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

			var attr = entity.GetAttribute(whereAttributeName);
			var c = new Repository.Constraints.AttributeConstraint(ConstraintOperations.Equal, attr, whereValue, databaseValue: false, constantValue: false);

			return GetReadQuery(entity, c, selectAttributeNames);
		}

		/// <summary>
		/// ReviewDatabaseSessions passes a null constraint here; the other callers pass an equality
		/// constraint. Each named attribute becomes one selected column.
		/// </summary>
		private ReadQuery GetReadQuery(Repository.Interfaces.IServerEntity entity, Repository.Constraints.AttributeConstraint c, params string[] selectAttributeNames) {
			var query = new ReadQuery(entity, c);

			foreach (string attributeName in selectAttributeNames) {
				var attr = entity.GetAttribute(attributeName);
				query.AddAttribute(attr);
			}

			return query;
		}

		/// <summary>
		/// Builds one UPDATE per partition of IDs, setting LastValidDateTime to stampTime for every
		/// row whose ID is in that partition.
		/// </summary>
		private IList<IWriteQuery> BuildUpdateStampQuery(
				IList<long> values, DateTime stampTime
			) {

			int size = _stampPartitionSize;
			if (size < 1) {
				size = 1;
			}

			var partitions = CommonTools.Split(values, size);

			var result = new List<IWriteQuery>();
			foreach (var partition in partitions) {

				const string entityName = "SERVERSESSION";
				var entity = DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

				IWriteQuery writeQuery = new WriteQuery(entity, null);

				var attribLastValid = entity.GetAttribute(AttrLastValid);
				writeQuery.AddTrustedAttribute(attribLastValid, stampTime);
				var attribID = entity.GetAttribute(AttrID);
				// An IN constraint on ID lets a single statement stamp the whole partition.
				var c = new Repository.Constraints.AttributeConstraint(ConstraintOperations.In, attribID, partition, databaseValue: false, constantValue: false);
				writeQuery.AddConstraint(c);

				result.Add(writeQuery);
			}

			return result;
		}

		/// <summary>
		/// Returns the database IDs of valid sessions that ask for a stamp at nextStamp. If
		/// filtering throws, the initial empty list is returned, so SaveSessionStamps does nothing
		/// that run.
		/// </summary>
		private IList<long> GetSessionsForSaving(DateTime nextStamp) {
			var result = new List<long>();

			var sessions = _sessions.CloneSessions();
			try {
				result = sessions.Where(x => x.IsValid() && x.ShouldSaveTimestamp(nextStamp))
					.Select(s => s.DatabaseID).ToList();
			} catch (Exception ex) {
				log.Warn("GetSessionsForSaving. При чтении сессий возникло исключение", ex);
			}

			return result;
		}


		#region внутренний класс

		/// <summary>
		/// Dictionary from session GUID to session, guarded by a reader-writer lock without
		/// recursion, so no method may call another while holding the lock.
		/// </summary>
		private sealed class SessionList {
			private readonly ReaderWriterLockSlim _sessionsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
			private readonly IDictionary<Guid, ISession> _sessions = new Dictionary<Guid, ISession>();

			/// <summary>
			/// Copies the values under the read lock and raises capacity first so AddRange does not
			/// grow the list while the lock is held; the sessions themselves are shared, not
			/// copied.
			/// </summary>
			public List<ISession> CloneSessions() {
				var sessions = new List<ISession>(128);

				_sessionsLock.EnterReadLock();
				try {
					if (sessions.Capacity < _sessions.Count) {
						sessions.Capacity = _sessions.Count;
					}

					sessions.AddRange(_sessions.Values);

				} finally {
					_sessionsLock.ExitReadLock();
				}

				return sessions;
			}

			/// <summary>
			/// First registration wins: an existing entry for the GUID is returned and newSession
			/// is discarded.
			/// </summary>
			public ISession Append(ISession newSession) {
				_sessionsLock.EnterWriteLock();
				try {
					Guid sessionGuid = newSession.ID;
					ISession oldSession;
					_sessions.TryGetValue(sessionGuid, out oldSession);
					if (oldSession != null) {
						return oldSession;
					}

					_sessions.Add(sessionGuid, newSession);

					return newSession;
				} finally {
					_sessionsLock.ExitWriteLock();
				}
			}

			public ISession FindSession(Guid sessionGuid) {
				_sessionsLock.EnterReadLock();
				ISession session;
				try {
					_sessions.TryGetValue(sessionGuid, out session);
				} finally {
					_sessionsLock.ExitReadLock();
				}

				return session;
			}

			/// <summary>
			/// GUIDs already absent are ignored by Dictionary.Remove; the count is read under the
			/// same lock, so it matches the table right after removal.
			/// </summary>
			public int RemoveSessions(IEnumerable<ISession> sessionsForDelete) {
				int remainingSessions = -1;

				_sessionsLock.EnterWriteLock();
				try {
					foreach (var closeSession in sessionsForDelete) {
						_sessions.Remove(closeSession.ID);
					}

					remainingSessions = _sessions.Count;
				} finally {
					_sessionsLock.ExitWriteLock();
				}

				return remainingSessions;
			}

			/// <summary>
			/// The indexer adds the entry or replaces the existing one for the GUID.
			/// </summary>
			public void ReplaceSession(ISession closedSession) {
				_sessionsLock.EnterWriteLock();
				try {
					_sessions[closedSession.ID] = closedSession;
				} finally {
					_sessionsLock.ExitWriteLock();
				}
			}
		}
		#endregion
	}
}
