using System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.PrivateConfiguration;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Processing.Batches;
using TalbeVia.Server.Security;

namespace TalbeVia.Server
{
	public partial class DorvaDor
	{
		private LicencesManager _licenceManager;

		/// <summary>
		/// The periodic jobs of the server (a job whose period setting is zero is not started).
		/// </summary>
		private Common.Interfaces.CommonTypes.IPeriodicTimerTask[] _tasks;

		/// <summary>
		/// The parameter must stay named "dataManager": ServerInterceptor.CreateServer passes it by
		/// that name.
		/// </summary>
		public DorvaDor(IDataManagerEx dataManager)
		{
			log.Info("ctor(IDataManagerEx)");
			_dataManager = dataManager;
			_authentication = new Authentication(dataManager);
			_userDataProvider = new UserDataProvider(dataManager);
			_licenceManager = new LicencesManager(dataManager);
			_changeTrackingService = new ChangeTrackingService();
			_batchProcessorFactory = new DefaultProcessorFactory();
			_businessRequestManager = new BusinessRequestManager(this);
			_processorManager = new ProcessorManager(this, new RightChecker(dataManager));
			JournalList.Register(dataManager);
			InstructionUtils.RegisterCacheService(dataManager);
			ReceiversListDataProvider.RegisterCacheServices(dataManager);
			_sessionManager = new SessionManager(this);
			_sessionTimer = new System.Threading.Timer(ReviewSessions, null, _sessionReviewPeriod, _sessionReviewPeriod);
			Processing.ListCache.ListCacheUtils.RegisterListProvider(this);
			_tasks = new[]
			{
				Processing.Tasks.UpdateObjectChangeTask.Start(this),
				Processing.Tasks.UpdateInstructionLinksTask.Start(dataManager),
				Processing.Tasks.ShrinkChangeLogTask.Start(dataManager)
			};
		}

		/// <summary>
		/// Creates the data layer (its database connection comes from the .config) and the server
		/// over it, with the interception ServerInterceptor sets up.
		/// </summary>
		public static DorvaDor CreateInstance()
		{
			log.Info("CreateInstance");
			var dataManager = new DataManager(DataLayer.PerformanceMonitor.Instance);
			var server = ServerInterceptor.CreateServer(ServerInterceptor.DecorateDataManager(dataManager));
			return server;
		}

		/// <summary>
		/// The licence check of the server (its LicencesManager).
		/// </summary>
		public LicencesManager LicenceManager
		{
			get { return _licenceManager; }
		}

		/// <summary>
		/// Opens a session of the user: checks the user licence, loads the user, registers the
		/// session in the database and keeps it in the session manager.
		/// </summary>
		public virtual LoginResult OpenUserSessionInternal(long logicalUserId, long physicalUserId, Version clientVersion, ClientType clientType)
		{
			log.InfoFormat("OpenUserSessionInternal. UserID={0}, PhysicalUserID={1}, ClientVersion={2}, ClientType={3}", logicalUserId, physicalUserId, clientVersion, clientType);
			_licenceManager.ValidateUserLicense();
			var userData = _authentication.RecoverUserData(logicalUserId, physicalUserId, true);
			var sessionGuid = Guid.NewGuid();
			long databaseID = _dataManager.CreateSession(logicalUserId, physicalUserId, sessionGuid, clientVersion, clientType);
			var session = _sessionManager.Add(new Session(userData, this, databaseID, sessionGuid, clientVersion, UserOverwrites.Instance));
			return new LoginResult { OnlineSessionId = session.ID, UserId = logicalUserId, FaultCode = FaultCodes.None };
		}

		public virtual DateTime? LicencedDate
		{
			get { return _licenceManager.LicenceDate; }
		}

		/// <summary>
		/// Opens a session for a user on behalf of the caller's own (valid) session.
		/// </summary>
		public virtual LoginResult OpenUserSession(Guid sessionId, long userID, long physicalUserID, Version clientVersion, ClientType clientType)
		{
			GetSession(sessionId);
			return OpenUserSessionInternal(userID, physicalUserID, clientVersion, clientType);
		}
	}
}
