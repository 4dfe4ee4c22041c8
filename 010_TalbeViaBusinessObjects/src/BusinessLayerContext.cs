/*
 * Holds the services of one business layer session: a synchronization context, a repository
 * manager, a data source, an object manager, and an application and services provider that are
 * created lazily. The constructor builds these in dependency order, and the kind of data source
 * depends on ProfileManager's working mode. The static user-interaction helpers first ask the
 * current context from BusinessLayerContextProvider for a handler. If that handler is null, they
 * fall back to application-wide defaults, which answer No, show nothing or return no folder until
 * replaced. Dispose releases the provider, the data source and the object manager, and logs any
 * failure instead of throwing.
 */
using System;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Client.Offline;
using TalbeVia.Client.Offline.Data;
using TalbeVia.Client.Offline.Sync;
using TalbeVia.Client.Utils;
using TalbeVia.Connection.Offline;
using TalbeVia.DataLayer;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using Talbevia.BusinessObjects.Utils;
using Talbevia.Client.CommonTypes;
using System.Threading;
using log4net;

namespace TalbeVia.BusinessObjects
{
	public class BusinessLayerContext : IBusinessLayerContext, ISessionContext, IDisposable
	{
		/// <summary>
		/// The logger is named after the declaring type, which is found by reflection on the
		/// running method.
		/// </summary>
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);


		protected SynchronizationContext _syncContext;
		protected IDataManager _dataSource;
		protected IBusinessObjectFactory _factory;
		protected IObjectManagerEx _manager;
		protected IClientRepositoryManager _repository;
        /// <summary>
        /// Created on first read of Application or AppServicesProvider, by the virtual factories
        /// further below.
        /// </summary>
        private readonly Lazy<IActualApplication> _appInstance;
        private readonly Lazy<IAppServicesProvider> _appServiceProvider;
        private ExecutionStage _stage;

        /// <summary>
        /// Обработчик запросов подверждения действий с данными
        /// </summary>
        public static AskUserDelegate DefaultAskUserHandle
        {
            get { return _defaultAskUserHandle; }
            set
            {
                // Assigning null restores the built-in handler, so this property is never null and
                // AskUserWithResult can call it without a check.
                _defaultAskUserHandle = value ?? AskUserPrivate;
            }
        }

        /// <summary>
        /// Обработчик запросов на показ сообщений для пользователя
        /// </summary>
        public static ShowMessageDelegate DefaultShowUserMessageHandle
        {
            get { return _defaultShowUserMessageHandle; }
            set
            {
                // As with the ask handler, null puts back the silent built-in handler rather than
                // leaving no handler.
                _defaultShowUserMessageHandle = value ?? ShowMessagePrivate;
            }
        }

        /// <summary>
        /// Обработчик запросов на показ диалога выбора каталога
        /// </summary>
        public static ShowSelectDirectoryDialogDelegate DefaultShowSelectDirectoryDialogHandle
        {
            get { return _defaultShowSelectDirectoryHandle; }
            set { _defaultShowSelectDirectoryHandle = value ?? ShowSelectDirectoryDialogPrivate; }
        }

        //Задает отображение пользователю окна с указанием выбора действия
        private static ShowMessageDelegate _defaultShowUserMessageHandle = ShowMessagePrivate;

        //Задает запрос у пользователя на выполнение какого-либо действия
        private static AskUserDelegate _defaultAskUserHandle = AskUserPrivate;

        //Задает вывод к пользователю диалога выбора каталога
        private static ShowSelectDirectoryDialogDelegate _defaultShowSelectDirectoryHandle =
            ShowSelectDirectoryDialogPrivate;

        /// <summary>
        /// Returns true only for Yes. Every other choice gives false, including the built-in No.
        /// </summary>
        public static bool AskUser(IWindowInfo owner, OperationResult operResult)
        {
            return AskUserWithResult(owner, operResult) ==
                   OperationResult.UserChoise.Yes;
        }

        /// <summary>
        /// Задает вопрос пользователю без окна-владельца.
        /// </summary>
        public static bool AskUser(OperationResult operResult)
        {
            return AskUser(null, operResult);
        }

        /// <summary>
        /// Показывает сообщение пользователю без окна-владельца.
        /// </summary>
        public static void ShowUserMessage(OperationResult operResult)
        {
            ShowUserMessage(null, operResult);
        }

        /// <summary>
        /// The handler of the current execution context wins. The static default is used only when
        /// the current context's AskUserHandle returns null, as the base class always does.
        /// </summary>
        public static OperationResult.UserChoise AskUserWithResult(IWindowInfo owner, OperationResult operResult)
        {
            AskUserDelegate askUserHandle = BusinessLayerContextProvider.BusinessContext.AskUserHandle;
            if (askUserHandle != null) //используем контекст, зарегистрированный ранее для текущего контекста исполнения
            {
                return askUserHandle(owner, operResult);
            }

            //используем контекст, заданный для всего приложения
            return DefaultAskUserHandle(owner, operResult);
        }

        /// <summary>
        /// Resolves the handler in the same order as AskUserWithResult: the current context first,
        /// then the application-wide default.
        /// </summary>
        public static void ShowUserMessage(IWindowInfo owner, OperationResult operResult)
        {
            ShowMessageDelegate showMessageHandle = BusinessLayerContextProvider.BusinessContext.ShowUserMesageHandle;
            if (showMessageHandle != null) //используем контекст, зарегистрированный ранее для текущего контекста исполнения
            {
                showMessageHandle(owner, operResult);
                return;
            }

            //используем контекст, заданный для всего приложения
            DefaultShowUserMessageHandle(owner, operResult);
        }

        /// <summary>
        /// Returns whatever path the chosen handler gives. With the built-in default this is null,
        /// so callers must handle a missing folder.
        /// </summary>
        public static string ShowChoseFolderDialog(IWindowInfo owner)
        {
            ShowSelectDirectoryDialogDelegate showSelectDirectoryDialogHandle =
                BusinessLayerContextProvider.BusinessContext.ShowSelectDirectoryDialogHandle;
            if (showSelectDirectoryDialogHandle != null)
            {
                return showSelectDirectoryDialogHandle(owner);
            }

            return DefaultShowSelectDirectoryDialogHandle(owner);
        }

        /// <summary>
        /// With no handler installed, every confirmation is answered No, so AskUser returns false.
        /// </summary>
        private static OperationResult.UserChoise AskUserPrivate(IWindowInfo owner, OperationResult operResult)
        {
            return OperationResult.UserChoise.No;
        }

        private static void ShowMessagePrivate(IWindowInfo owner, OperationResult operResult)
        {
        }

        private static string ShowSelectDirectoryDialogPrivate(IWindowInfo owner)
		{
			return null;
        }

        public BusinessLayerContext()
		{
            // Order matters here. The synchronization context and the repository must exist before
            // CreateDataSource receives them, and the object manager needs the data source's
            // synchronization context. These virtual factories run before a derived constructor's
            // body, so overrides must not rely on derived fields.
            _syncContext = CreateContext();
            _repository = CreateRepositoryManager();
            //Инициализация Lazy<> - синглтонов
            _appServiceProvider = new Lazy<IAppServicesProvider>(CreateServiceProviderInstance, LazyThreadSafetyMode.PublicationOnly);
            _appInstance = new Lazy<IActualApplication>(CreateApplicationInstance, LazyThreadSafetyMode.PublicationOnly);

            DataSource = CreateDataSource(_syncContext, _repository);
            _manager = new ObjectManager(_repository, DataSource.SyncronizationContext);
		}


        public IDataManager DataSource
		{
			get { return this._dataSource; }
            protected internal set 
            {
                // Null does not clear the data source. It builds a new default one from the
                // current synchronization context and repository.
                if (value == null)
                    value = CreateDataSource(_syncContext, _repository);
                this._dataSource = value; 
            }
		}

        IRuntimeObjectManager ISessionContext.ObjectManager
        {
            get { return this.ObjectManager; }
        }

        public IObjectManagerEx ObjectManager
        {
            get { return _manager; }
            protected internal set 
            {
                if (value == null)
                    _manager = new ObjectManager(SessionContext.CurrentContext.RepositoryManager, SessionContext.CurrentContext.DataSource.SyncronizationContext);
                else
                    _manager = value;
            }
        }

        public Talbevia.Client.CommonTypes.IClientRepositoryManager RepositoryManager
        {
            get { return this._repository; }
            protected internal set 
            {
                // Null creates a fresh repository manager through the virtual factory.
                if (value == null)
                    _repository = CreateRepositoryManager();
                else
                    _repository = value;
            }
        }

	    public ExecutionStage ExecutionStage
	    {
	        get { return _stage; }
            set { _stage = value; }
	    }

        public SynchronizationContext SynchronizationContext
        {
            get
            {
                return this._syncContext;
            }
            internal set
            {
                _syncContext = value;
            }
        }

        /// <summary>
        /// The base context supplies no handler of its own, so the static defaults apply. Derived
        /// contexts override this and the two properties below to give each context its own
        /// handlers.
        /// </summary>
        public virtual AskUserDelegate AskUserHandle
        {
            get { return null; }
        }

        public virtual ShowMessageDelegate ShowUserMesageHandle
        {
            get { return null; }
        }

        public virtual ShowSelectDirectoryDialogDelegate ShowSelectDirectoryDialogHandle
        {
            get { return null; }
        }

        public IActualApplication Application
        {
            get { return _appInstance.Value; }
        }

        /// <summary>
        /// Провайдер сервисов
        /// </summary>
        public IAppServicesProvider AppServicesProvider
        {
            get { return _appServiceProvider.Value; }
        }

        public IObjectManagerEx ObjectManagerEx
        {
            // Reads the object manager of SessionContext.CurrentContext, not this instance's
            // _manager, and casts it with CommonUtils.Cast.
            get { return CommonUtils.Cast<IObjectManagerEx>(SessionContext.CurrentContext.ObjectManager); }
        }

        #region Methods

        protected virtual IDataManager CreateDataSource(SynchronizationContext synchronizationContext, IClientRepositoryManager repositoryManager)
        {
            // Online mode uses a plain DataManager. Offline mode wraps an online manager and a
            // local manager in an OfflineDataFilter, with no synchronizer, event sink or
            // connection. ClassicOffline wires up full synchronization.
            DataLayerMode layerMode = ProfileManager.Instance.WorkingMode;
            switch(layerMode)
            {
                case DataLayerMode.Online:
                    return new DataManager(synchronizationContext, repositoryManager);
                case DataLayerMode.Offline:
                    {
                        ILocalDataStorage localStorage = new LocalStorage();
                        IOnlineDataManager onlineDataManager = new DataManager(synchronizationContext, repositoryManager);
                        ILocalDataManager localDataManager = new LocalDataManager(synchronizationContext, repositoryManager, localStorage, null, null);

                        IFilterPolicy filterPolicy = new OfflineFilterPolicy();

                        IServiceState serviceState = new OfflinePolicy();
                        return new OfflineDataFilter(synchronizationContext, filterPolicy, serviceState, onlineDataManager, localDataManager, repositoryManager, null);
                    }
                case DataLayerMode.ClassicOffline:
                    {
                        ILocalDataStorage localStorage = new LocalStorage();
                        IDataLayerEventSink asyncDataLayerEventSink = new DataLayerEventSink(synchronizationContext);
                        // The EventDispatcher wraps the DataLayerEventSink, and the wrapped sink
                        // is the one handed to the scheduler, the synchronizer and the local
                        // manager.
                        IDataLayerEventSink dataLayerEventSink = new EventDispatcher(synchronizationContext, asyncDataLayerEventSink);
                        IAASConnection clientConnection = new AASConnection();
                        ISyncPolicy syncPolicy = new SyncPolicy();
                        Scheduler scheduler = new Scheduler(localStorage, syncPolicy, dataLayerEventSink, repositoryManager);
                        ISynchronizer synchronizer = new Synchronizer(clientConnection, localStorage, dataLayerEventSink, scheduler, syncPolicy, repositoryManager);
                        // Scheduler and Synchronizer need each other, so the synchronizer is
                        // attached after both exist. The local data manager is attached to the
                        // synchronizer the same way below.
                        scheduler.Synchronizer = synchronizer;

                        IOnlineDataManager dataManager = new DataManager(synchronizationContext, repositoryManager);
                        ILocalDataManager localDataManager = new LocalDataManager(synchronizationContext, repositoryManager, localStorage, synchronizer, dataLayerEventSink);
                        synchronizer.LocalDataManager = localDataManager;
                        IServiceState serviceState = new ServiceState(clientConnection, dataManager, localDataManager);
                        // AsyncPolicy wraps the service state, and only the wrapped state reaches
                        // the filter policy and the data filter.
                        IServiceState asyncServiceState = new AsyncPolicy(serviceState);
                        IFilterPolicy filterPolicy = new FilterPolicy(localDataManager, asyncServiceState, syncPolicy);

                        OfflineDataFilter dataFilter = new OfflineDataFilter(synchronizationContext, filterPolicy, asyncServiceState, dataManager, localDataManager, repositoryManager, clientConnection);
                        // Connection failures raised by the synchronizer are routed to the data
                        // filter that is returned.
                        synchronizer.OnConnectionFailure += dataFilter.HandleConnectionFailure;

                        return dataFilter;
                    }
                default:
                    // Any other working mode stops construction with a BusinessLayerException that
                    // carries the logger and the mode value.
                    throw new BusinessLayerException(log, "Некорректный профиль: {0}",
                                                     layerMode);
            }
        }
        
        protected virtual IActualApplication CreateApplicationInstance()
        {
            return BusinessLayerContextProvider.Application.CreateApplicationInstance(this);
        }

        protected virtual IAppServicesProvider CreateServiceProviderInstance()
        {
            return BusinessLayerContextProvider.Application.CreateServiceProviderInstance(this);
        }

        protected virtual Talbevia.Client.CommonTypes.IClientRepositoryManager CreateRepositoryManager()
        {
            return new Talbevia.Client.CommonTypes.ClientRepositoryManager();
        }

        protected virtual SynchronizationContext CreateContext()
        {
            return WinFormsUtils.GetSyncronizationContext();
        }

        protected void RegisterObjectManager(IDataManager dataManager, ObjectManager objectManager)
        {
            // Both assignments go through the property setters, so null arguments trigger their
            // fallbacks. For a null object manager, the fallback reads the current context's data
            // source before DataSource is replaced on the next line.
            this.ObjectManager = objectManager;
            DataSource = dataManager;
        }

        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
            // Each release has its own try block, so a failure in one still lets the others run.
            // The IsValueCreated check avoids creating a services provider just to dispose it.
            try
            {
                if (_appServiceProvider.IsValueCreated)
                    _appServiceProvider.Value.Dispose();
            }
            catch (Exception ex)
            {
                log.Warn("Dispose. Ошибка при освобождении AppServiceProvider", ex);
            }

            try
            {
                _dataSource.Dispose();
            }
            catch (Exception ex)
            {
                //Неправильное закрытие предыдущего контекста
                log.Warn("Dispose. Ошибка при освобождении DataSource", ex);
            }

            try
            {
                _manager.Dispose();
            }
            catch (Exception ex)
            {
                //Неправильное закрытие предыдущего контекста
                log.Warn("Dispose. Ошибка при освобождении ObjectManager", ex);
            }


            
        }
        #endregion
    }
}
