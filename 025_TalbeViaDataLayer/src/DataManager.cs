/*
 * Client-side data access facade that forwards data operations to a remote server through one
 * current connection, passing that connection's session ID with most calls. NewConnection must run
 * before the server calls, because most of them read CurrentConnection without checking it. Calls
 * without a callback go through the result-returning InvokeBusinessMethod, which returns the
 * server result or throws. Calls with a callback go through RunBusinessMethod, which runs them on
 * the calling thread or queues them on the thread pool and posts the callback to the
 * synchronization context. An invalid session raises SessionInvalidation, also posted to that
 * context, and the nested SynchContext lets a WinForms GUI thread keep pumping messages while it
 * waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.Client.Core;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.MuitiStream;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Connection;
using TalbeVia.GuiBase;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using log4net;
using ListInfo = TalbeVia.CommonTypes.ListInfo;
using ServerUriBuilder = Talbevia.Client.CommonTypes.ServerUriBuilder;

namespace TalbeVia.DataLayer {
    /// <summary>
    ///  лиент доступа к данным.
    /// </summary>
    public class DataManager : IOnlineDataManager, IDataManager, IDisposable {
        private const string DefaultOfflineDBConnectionString = "";
        /// <summary>
        /// Logger named after the declaring type and shared by all instances; it is also handed to
        /// the LoggedException, BusinessLayerException and InvalidSessionException constructors
        /// used below.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static bool _cacheRepository = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsBool("CacheRepository", true);

        /// <summary>
        /// The one live server connection: null until NewConnection and again after Dispose. Nearly
        /// every server call reads its Server and SessionID, so those members require it to be set.
        /// </summary>
        private ITalbeViaConnection _currentConnection;
        /// <summary>
        /// Target for posting async callbacks and the SessionInvalidation event; set once in the
        /// constructor.
        /// </summary>
        private ISynchronizationContext _syncContext;
        /// <summary>
        /// Client repository manager from the constructor; it cannot be null once construction
        /// succeeds and is handed to every RequestBuilder.
        /// </summary>
        private Talbevia.Client.CommonTypes.IClientRepositoryManager _manager;
        private IServiceState _serviceState;

        /// <summary>
        /// —оздать онтракт.
        /// </summary>
        /// <param name="context">ѕлатформа</param>
        /// <param name="manager">ѕровайдер клиентского репозитори€</param>
        public DataManager(SynchronizationContext context, Talbevia.Client.CommonTypes.IClientRepositoryManager manager) {
            _manager = manager;
            // The check comes after the assignment, but the throw means no instance with a null
            // manager ever escapes the constructor.
            if (manager == null) {
                throw new InvalidOperationException("Менеджер репозитория должен быть передан в констуктор DataManager");
            }

            // A context that already implements ISynchronizationContext is used as is; any other
            // is wrapped in SynchContext so Post, Send and WaitOne share one interface.
            _syncContext = context as ISynchronizationContext ?? new SynchContext(context);

            // Starts in the online state, and nothing in this class replaces the object
            // afterwards.
            _serviceState = new OnlineServiceState();
        }

        /// <summary>
        /// Raised through the synchronization context whenever a server call fails with an invalid
        /// session; Dispose removes every subscriber.
        /// </summary>
        public event EventHandler SessionInvalidation;

        public IServiceState ServiceState { get { return _serviceState; } }

        /// <summary>
        /// Reports the connection's discovery service URL, not its server URL (that is
        /// CoreServerUrl), and an empty string when there is no connection or no URL;
        /// GetServiceAdress builds its lookups from this value.
        /// </summary>
        public string ServerUrl {
            get {
                return CurrentConnection != null && CurrentConnection.DiscoveryServiceUrl != null
                           ? CurrentConnection.DiscoveryServiceUrl
                           : string.Empty;
            }
        }

        public string CoreServerUrl {
            get {
                return CurrentConnection != null && CurrentConnection.ServerUrl != null
                           ? CurrentConnection.ServerUrl
                           : string.Empty;
            }
        }

        /// <summary>
        /// ¬ерси€ сервера.
        /// </summary>
        public Version ServerProductVersion {
            // Returns null rather than throwing when there is no connection or server, unlike
            // ServerLicencedDate below.
            get { return CurrentConnection != null && CurrentConnection.Server != null ? CurrentConnection.Server.ProductVersion : null; }
        }

        /// <summary>
        /// ѕолучение даты отсчета лицензии.
        /// </summary>
        /// <returns></returns>
        public DateTime? ServerLicencedDate {
            get {
                // Throws instead of returning null, so callers must confirm that a connection with
                // a server exists before reading this.
                if (CurrentConnection == null || CurrentConnection.Server == null) {
                    throw new InvalidOperationException("Следует проверять результат вызова метода NewConnection.");
                }
                return CurrentConnection.Server.LicencedDate;
            }
        }

        /// <summary>
        /// контекст синхронизации
        /// </summary>
        public ISynchronizationContext SyncronizationContext { get { return _syncContext; } }

        /// <summary>
        /// Only SwitchToOfflineMode sets this, and nothing else in this class reads it; server
        /// calls are not blocked by it.
        /// </summary>
        public bool IsOfflineMode { get; private set; }

        // OnlineDataManager.
        public bool OfflineWorkPossible { get { return true; } }

        public Talbevia.Client.CommonTypes.IClientRepositoryManager RepositoryManager { get { return _manager; } }

        protected ITalbeViaConnection CurrentConnection { get { return _currentConnection; } }

        /// <summary>
        /// Guid.Empty stands for no connection here; the raw CurrentConnection.SessionID read by
        /// the server calls has no such fallback.
        /// </summary>
        public Guid GetSessionId() {
            return CurrentConnection != null ? CurrentConnection.SessionID : Guid.Empty;
        }

        /// <summary>
        /// Errors from Close are only logged, so Dispose does not throw for them, and the reference
        /// is dropped either way. A second call finds no connection and only clears the event
        /// again.
        /// </summary>
        public void Dispose() {
            if (CurrentConnection != null) {
                try {
                    CurrentConnection.Close();
                } catch (Exception ex) {
                    log.WarnFormat("Ошибка при закрытии соединения {0}", ex);
                }
                _currentConnection = null;
            }
            // After this, any SessionInvalidation callback still queued on the context finds the
            // event null and calls nobody.
            SessionInvalidation = null;
        }

        /// <summary>
        /// Sends the credentials together with this client's version and the full-client type;
        /// throws LoggedException if NewConnection has not run.
        /// </summary>
        public virtual void Authenticate(AuthenticationData authentication) {
            if (CurrentConnection == null) {
                throw new LoggedException("Соединение с сервером не установлено", log);
            }
            CurrentConnection.Authenticate(authentication, ProductVersion.ToString(), ClientType.FullClient);
        }

        public virtual void ChangeUserPassword(ChangePasswordData data) {
            if (CurrentConnection == null) {
                throw new LoggedException("Соединение с сервером не установлено", log);
            }
            CurrentConnection.ChangePassword(data);
        }

        /// <summary>
        /// There is no connection check here, so calling it before NewConnection throws
        /// NullReferenceException.
        /// </summary>
        public ConnectionData GetConnectionData() {
            return CurrentConnection.GetConnectionData();
        }

        public void CheckOfflineDB(string server, string login) {
        }

        public void CreateOfflineDB(string server, string login) {
        }

        public void SynchronizeOfflineDB(string server, string login) {
        }

        public IRequestBuilder CreateRequestBuilder() {
            // Each call returns a new builder bound to this manager and to the repository manager.
            return new RequestBuilder(1, this, RepositoryManager);
        }

        /// <summary>
        /// The new connection is stored only after Initialize returns, so an exception from
        /// Initialize leaves the previous value of _currentConnection in place.
        /// </summary>
        public void NewConnection(string url) {
            log.InfoFormat("Подключение к серверу '{0}'", url);
            var uriBuilder = BuildServerInfo(url);
            ITalbeViaConnection connection = new TalbeViaConnectionBase();
            var serverData = new ServerData(uriBuilder.ToString());
            connection.Initialize(serverData);
            _currentConnection = connection;
        }

        /// <summary>
        /// Starts from the server settings returned by GetConfigData and merges in whatever
        /// ParseUrl extracts from the url; NewConnection uses the builder's string form as the
        /// ServerData address.
        /// </summary>
        public static ServerUriBuilder BuildServerInfo(string url) {
            var configData = ServerUriBuilder.GetConfigData();
            var parsedData = ServerUriBuilder.ParseUrl(url);
            configData.Merge(parsedData);
            return configData;
        }

        /// <summary>
        /// Returns false when there is no connection or server. Otherwise the repository manager is
        /// converted through CommonUtils.Cast, and the result of a RepositorySynchronizer run is
        /// returned for the current session and the default repository path.
        /// </summary>
        public virtual bool SynchronizeRepository(TalbeVia.Repository.IRepositoryManager repositoryManager) {
            if (CurrentConnection == null || CurrentConnection.Server == null) {
                return false;
            }
            IRepositoryServer repositoryServer = CurrentConnection.Server;
            if (repositoryServer == null) {
                return false;
            }
            var synchronizer = new RepositorySynchronizer(CommonUtils.Cast<Talbevia.Client.CommonTypes.IClientRepositoryManager>(repositoryManager), repositoryServer);
            return synchronizer.Synchronize(CurrentConnection.SessionID, ClientRepositoryManager.DefaultRepositoryPath);
        }

        public bool ExecuteRequest(IRequestProcessing requestHandle) {
            // Returns false instead of throwing when there is no connection, so a false result can
            // mean either no connection or a false answer from the connection.
            return CurrentConnection != null && CurrentConnection.ExecuteRequest(requestHandle);
        }

        public IRequestProcessing PrepareRequest(string textXml, IEnumerable<StreamSource> streams) {
            // Returns null instead of throwing when there is no connection; callers must check
            // before passing the result to ExecuteRequest.
            if (CurrentConnection == null) {
                return null;
            }
            return CurrentConnection.PrepareRequest(textXml, streams);
        }

        public byte[] GetLoginToken() {
            if (CurrentConnection == null) {
                throw new LoggedException("Соединение с сервером не установлено", log);
            }
            return CurrentConnection.GetLoginToken();
        }

        /// <summary>
        ///  ѕереводит ServerMethodCall <t /> в ServerMethodCall <object /> и вызыеает метод
        /// </summary>
        /// <param name="sync">
        /// The sync.
        /// </param>
        /// <param name="method">
        /// The method.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <typeparam name="T">
        /// тип возвращемого значени€
        /// </typeparam>
        private void RunBusinessMethod<T>(bool sync, ServerMethodCall<T> method, Callback<T> callback) {
            // With sync set, the server call and the callback both run on the caller's thread, and
            // exceptions thrown by the callback reach the caller. Otherwise the call runs on a
            // thread-pool thread and its outcome is posted to the synchronization context. The
            // wrapper passed down is never null, so InvokeBusinessMethod reports errors through it
            // rather than rethrowing, and a null callback simply drops the result and the error.
            if (sync) {
                InvokeBusinessMethod(method, callback);
            } else {
                // The null check on callback runs inside the posted delegate, after the server
                // call has already finished on the worker thread.
                ThreadPool.QueueUserWorkItem(x => InvokeBusinessMethod(method, (output, exception, options) => SyncronizationContext.Post(y => { if (callback != null) callback(output, exception, options); }, null)));
            }
        }

        // DataManager.

        /// <summary>
        ///  вызывает метод <see cref="IDorvaDor"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        /// <param name="callback"></param>
        /// <exception cref="InvalidSessionException">если возникло исключение сессии, дополнительно событие <see cref="SessionInvalidation"/> происходит после вызова колбэка</exception>
        private void InvokeBusinessMethod<T>(ServerMethodCall<T> method, Callback<T> callback) {
            // The callback runs exactly once, in the finally block, with either the result or
            // default(T) plus the exception. When the callback is null, a server exception is
            // rethrown. When it is not null, the exception goes only to the callback, so a
            // synchronous wrapper that wants to throw must do it from inside the callback. A null
            // CurrentConnection causes a NullReferenceException inside the try, which is handled
            // like a server error.
            T result = default(T);
            Exception exception = null;
            bool isInvalidSession = false;

            try {
                // RestartRequestTimer is reached only when the server call returns normally.
                result = method(CurrentConnection.Server);
                //сбрасываем ожидатель, тем самым отодвигаем, ибо это нормально общение
                CurrentConnection.RestartRequestTimer();
            } catch (Exception ex) {
                result = default(T);
                exception = ex;
                // Only InvalidSessionException sets the flag here; the inner finally block uses
                // the flag to raise the event.
                isInvalidSession = exception is InvalidSessionException;
                log.Info("InvokeBusinessMethod", ex);

                if (callback == null) {
                    throw;
                }
            } finally {
                try {
                    if (callback != null) {
                        callback(result, exception, ParseDataOptions.Default);
                    }
                }
                catch (InvalidSessionException) {
                    isInvalidSession = true;
                    throw;
                }
                finally {
                    // Runs whether the callback succeeded or threw, so the event is posted once
                    // per invalid-session failure even while the callback's own exception
                    // propagates.
                    if (isInvalidSession) {
                        PostSessionInvalidationEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Result-returning variant used by the synchronous members: it returns the server result
        /// or throws. Both InvalidSessionException and a WCF FaultException carrying
        /// InvalidSessionFault post SessionInvalidation. The fault is rethrown as an
        /// InvalidSessionException so callers see one exception type; every other exception,
        /// including a plain InvalidSessionException, is rethrown unchanged.
        /// </summary>
        private T InvokeBusinessMethod<T>(ServerMethodCall<T> method) {
            var result = default(T);
            try {
                result = method(CurrentConnection.Server);
                //сбрасываем ожидатель, тем самым отодвигаем, ибо это нормально общение
                CurrentConnection.RestartRequestTimer();
            } catch (Exception ex) {
                if (ex is InvalidSessionException || ex is FaultException<TalbeVia.Common.Interfaces.Faults.InvalidSessionFault>) {
                    PostSessionInvalidationEvent();

                    if (ex is FaultException<TalbeVia.Common.Interfaces.Faults.InvalidSessionFault>) {
                        throw new InvalidSessionException(ex.Message, ex, log);
                    }
                }

                throw;
            }

            return result;
        }

        // DataUpdateEventsProvider
        /// <summary>
        ///  ¬ыполн€ет перенос указанного поручени€ из одной папки поручений в другую.
        /// </summary>
        /// <param name="instructionID">
        /// »дентификатор переносимого п?
        /// </param>
        /// <param name="sourceFolderID">
        /// »дентификатор исходной (родительской) папки поручений.
        /// </param>
        /// <param name="destinationFolderID">
        /// »дентификатор конечной (целевой) папки поручений.
        /// </param>
        /// <exception cref="LoggedException">
        /// ¬ случае ошибки при выполнении.
        /// </exception>
        public void MoveInstructionToFolder(long instructionID, long sourceFolderID, long destinationFolderID) {
            // The server method returns nothing, so the lambda returns 0 to fit
            // ServerMethodCall<T>; many void server calls below use the same pattern.
            InvokeBusinessMethod(x => {x.MoveInstructionToFolder(CurrentConnection.SessionID, instructionID, sourceFolderID, destinationFolderID); return 0; });
        }

        /// <summary>
        ///  ощщает количество объектов сконкретным типом.
        /// </summary>
        /// <param name="objectType">
        /// ѕоисковый вокабул€р(тип объекта)
        /// </param>
        /// <param name="constraint">
        /// ’ранимый фильтр.
        /// </param>
        /// <param name="callback">
        /// ’ранимый обратный вызов.
        /// </param>
        /// <param name="sync">
        /// The sync.
        /// </param>
        public void GetObjectsCount(string objectType, string constraint, Callback<int> callback, bool sync) {
            // The server count is a long; this adapter narrows it to int with a cast before
            // passing it on, and keeps the null-callback check needed on the async path.
            var longCallback = new Callback<long>(delegate(long r, Exception e, ParseDataOptions o) { if (callback != null) callback((int)r, e, o); });

            RunBusinessMethod(sync, x=>x.GetObjectsCount(CurrentConnection.SessionID, objectType, constraint), longCallback);
        }

        public int GetObjectsCount(string objectType, string constraint) {
            // Blocking form: it runs the callback variant with sync set to true, so the closure
            // fills result before the method returns. Errors become exceptions inside the
            // callback: the exception from TranslateCommonErrors if it returns one, otherwise a
            // BusinessLayerException. Because InvokeBusinessMethod calls the callback in its
            // finally block, that exception reaches this caller. For example, a server count of
            // 42L passes through longCallback as 42 and is returned.
            var result = 0;
            Callback<int> callback = delegate(int output, Exception exception, ParseDataOptions options) {
                                                              if (exception != null) {
                                                                  var translatedException = exception.TranslateCommonErrors();
                                                                  if (translatedException != null) {
                                                                      throw translatedException;
                                                                  }
                                                                  throw new BusinessLayerException(exception.Message, exception, log);
                                                              }
                                                              result = output;
                                                          };
            GetObjectsCount(objectType, constraint, callback, true);
            return result;
        }

        /// <summary>
        ///  Gets the objects list.
        /// </summary>
        /// <param name="objectType">
        /// God tipa ob'vekta.
        /// </param>
        /// <param name="startPosition">
        /// Position.
        /// </param>
        /// <param name="itemCount">
        /// The item count.
        /// </param>
        /// <param name="groupAttributes">
        /// The group attributes.
        /// </param>
        /// <param name="members">
        /// The members.
        /// </param>
        /// <param name="constraint">
        /// zaprosnik.
        /// </param>
        /// <param name="childModes">
        /// The child modes.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <param name="sync">
        /// The sync.
        /// </param>
        /// <exception cref="BusinessLayerException">
        /// Error poluchenija objectlisto.
        /// </exception>
        /// <exception cref="DBLayerException">
        /// Error poluchenija objectlist.
        /// </exception>
        public void GetObjectsList(string objectType, int startPosition, int itemCount,
                                    GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes, DataSetCallback callback,
                                    bool sync) {
            // The lambda captures the arguments but reads CurrentConnection.SessionID only when it
            // runs, which in async mode is on the thread-pool thread; GetListOptions.None is
            // always sent.
            var method = new ServerMethodCall<DataSet>(delegate(IDorvaDorExtension x) { return x.GetObjectsListData(CurrentConnection.SessionID, objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, GetListOptions.None); });
            // The adapter calls callback without a null check, so callers of this overload must
            // supply one.
            RunBusinessMethod(sync, method, delegate(DataSet x, Exception y, ParseDataOptions o) {callback(x, y,o); });
        }

        /// <summary>
        /// Синхронный вариант получения списка объектов
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="startPosition"></param>
        /// <param name="itemCount"></param>
        /// <param name="groupAttributes"></param>
        /// <param name="members"></param>
        /// <param name="constraint"></param>
        /// <param name="childModes"></param>
        /// <returns></returns>
        public DataSet GetObjectsList(string objectType, int startPosition, int itemCount,
                                    GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes) {
            
            // Synchronous wrapper: result stays null unless the callback receives a DataSet. Any
            // error becomes a BusinessLayerException thrown from the callback, without the
            // TranslateCommonErrors step that GetObjectsCount applies.
            DataSet result = null;
            DataSetCallback callback = delegate(DataSet dataSet, Exception exception, ParseDataOptions options) {
                                                          if (exception != null) {
                                                              throw new BusinessLayerException(exception.Message, exception, log);
                                                          }
                                                          result = dataSet;
                                                      };
            GetObjectsList(objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, callback,true);
            return result;
        }






        // DocflowDataProvider
        public void GetFolderInstructionsCount(Guid folderID, string constraint, Callback<int> callback, bool sync) {
            // The folder Guid is converted by GuidHelper.ConvertToInt on the calling thread,
            // before the call is run or queued.
            var intFolderID = GuidHelper.ConvertToInt(folderID);
            ServerMethodCall<int> method = delegate(IDorvaDorExtension serverExtension) { return serverExtension.GetFolderInstructionsCount(CurrentConnection.SessionID, intFolderID, constraint); ; };
            RunBusinessMethod(sync, method, callback);
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="instructionType">
        /// The instruction type.
        /// </param>
        /// <param name="documentID">
        /// The document id.
        /// </param>
        /// <param name="constraint">
        /// The constraint.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <param name="sync">
        /// The sync.
        /// </param>
        public void GetInstructionsCount(InstructionType instructionType, long documentID, string constraint,
                                          Callback<int> callback, bool sync) {
            // Unlike the folder variant, documentID is sent to the server as a long, with no Guid
            // conversion.
            ServerMethodCall<int> method =
                serverExtension =>
                serverExtension.GetInstructionsCount(CurrentConnection.SessionID, instructionType, documentID, 
                                                        constraint);

            RunBusinessMethod(sync, method, callback);
        }

        public void GetUnreadInstructionsCount(InstructionType instructionType, bool sync,
                                                Callback<long> callback) {
            // Sends -1 in the position where GetUnreadFolderInstructionsCount sends a folder id;
            // that variant also fixes the type to IN_INSTRUCTIONS.
            ServerMethodCall<long> method =
                serverExtension => 
                serverExtension.GetUnreadInstructionsCount(CurrentConnection.SessionID, instructionType, -1);

            RunBusinessMethod(sync, method, callback);
        }

        public void GetUnreadFolderInstructionsCount(long folderId, bool sync,
                                                      Callback<long> callback) {
            ServerMethodCall<long> method =
                serverExtension => serverExtension.GetUnreadInstructionsCount(CurrentConnection.SessionID,
                                                                               InstructionType.IN_INSTRUCTIONS,
                                                                               folderId);

            RunBusinessMethod(sync, method, callback);
        }

        public void GetInstructionsTreeData(long[] instructionIds, Callback<DataSet> callback, bool sync) {
            ServerMethodCall<DataSet> method =
                s=>s.GetInstructionsTreeData(CurrentConnection.SessionID,instructionIds);
            RunBusinessMethod(sync, method, callback);
        }

        public void GetTask(Guid taskID, GroupAttributes groupAttributes, string[] members,
                             DataSetCallback callback, bool sync) {
            ServerMethodCall<string> method =
                delegate(IDorvaDorExtension serverExtension) {
                    return
                        serverExtension.GetTask(CurrentConnection.SessionID,
                                                 GuidHelper.ConvertToInt(
                                                     taskID),
                                                 groupAttributes,
                                                 members);
                };
            // The server returns the task as a serialized string, so this adapter deserializes it
            // with DataSerializer before passing on a DataSet. With a null callback the string is
            // discarded without being deserialized.
            Callback<string> cb =
                delegate(string r, Exception e, ParseDataOptions o) {
                    if (callback == null) {
                        return;
                    }

                    var output = DataSerializer.DeserializeDataSet(r);
                    callback(output, e, o);
                };
            RunBusinessMethod(sync, method, cb);
        }

        public void GetDocument(int documentTypeID, long documentID, GroupAttributes groupAttributes, string[] members, DocumentType documentType,
                                 DataSetCallback callback, bool sync, bool disableLogging) {
            ServerMethodCall<DataSet> method =
                x => {
                       return x.GetDocumentData(CurrentConnection.SessionID,
                                                                     documentTypeID, documentID, documentType,
                                                                     groupAttributes, 
                                                                     members, disableLogging);
                     };
            RunBusinessMethod(sync,
                               method,
                               delegate(DataSet x, Exception y, ParseDataOptions o) {callback(x, y, o); });

        }

        public void GetDocument(int documentTypeID, long documentID, GroupAttributes groupAttributes, string[] members, DocumentType documentType,
                                 DataSetCallback callback, bool sync) {
            // Shorter overload: always forwards disableLogging as true.
            GetDocument(documentTypeID, documentID, groupAttributes, members, documentType, callback, sync, true);
        }

        public void GetDocumentList(DocumentType documentType, long journalId, int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSearch, GroupAttributes groupAttributes, string[] members, string constraint, DataSetCallback callback, bool sync) {
            // journalId is narrowed to int with a cast because GetDocumentsListData takes an int.
            ServerMethodCall<DataSet> method = x => x.GetDocumentsListData(CurrentConnection.SessionID, (int)journalId, startPosition, itemCount, isSearchFolder, skipFullTextSearch, groupAttributes, members, constraint, documentType);

            RunBusinessMethod(sync,
                                method,
                                delegate(DataSet x, Exception y, ParseDataOptions o) {callback(x, y, o); });
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="mailRuleID">
        /// The mail rule id.
        /// </param>
        /// <returns>
        ///  
        /// </returns>
        public MailRuleData GetMailRule(long mailRuleID) {
            // The synchronous mail-rule members return the server result directly or throw through
            // the result-returning InvokeBusinessMethod.
            return InvokeBusinessMethod(x => x.GetMailRule(CurrentConnection.SessionID, mailRuleID));
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="mailRule">
        /// The mail rule.
        /// </param>
        /// <returns>
        ///  
        /// </returns>
        public long CreateMailRule(MailRuleData mailRule) {
            return InvokeBusinessMethod(x => x.CreateMailRule(CurrentConnection.SessionID, mailRule));
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="mailRuleID">
        /// The mail rule id.
        /// </param>
        /// <param name="mailRule">
        /// The mail rule.
        /// </param>
        public void UpdateMailRule(long mailRuleID, MailRuleData mailRule) {
            InvokeBusinessMethod(x => { x.UpdateMailRule(CurrentConnection.SessionID, mailRuleID, mailRule); return 0; });
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="mailRuleObjID">
        /// The mail rule obj id.
        /// </param>
        public void DeleteMailRule(long mailRuleObjID) {
            InvokeBusinessMethod(x => { x.DeleteMailRule(CurrentConnection.SessionID, mailRuleObjID); return 0; });
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="mailRuleID">
        /// The mail rule id.
        /// </param>
        /// <returns>
        ///  
        /// </returns>
        public bool ExecuteMailRule(long mailRuleID) {
            return InvokeBusinessMethod(x => x.ExecuteMailRule(CurrentConnection.SessionID, mailRuleID));
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="filterID">
        /// The filter id.
        /// </param>
        /// <returns>
        ///  
        /// </returns>
        public FilterData GetFilter(long filterID) {
            // The long filter IDs are cast to int for the server's filter methods, here and in
            // UpdateFilter and DeleteFilter.
            return InvokeBusinessMethod(x => x.GetFilter(CurrentConnection.SessionID, (int)filterID));
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="filter">
        /// The filter.
        /// </param>
        /// <returns>
        ///  
        /// </returns>
        public long CreateFilter(FilterData filter) {
            return InvokeBusinessMethod(x => x.CreateFilter(CurrentConnection.SessionID, filter));
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="filterID">
        /// The filter id.
        /// </param>
        /// <param name="filter">
        /// The filter.
        /// </param>
        public void UpdateFilter(long filterID, FilterData filter) {
            InvokeBusinessMethod(x => { x.UpdateFilter(CurrentConnection.SessionID, (int)filterID, filter); return 0; });
        }

        /// <summary>
        ///  
        /// </summary>
        /// <param name="filterObjID">
        /// The filter obj id.
        /// </param>
        public void DeleteFilter(long filterObjID) {
            InvokeBusinessMethod(x => { x.DeleteFilter(CurrentConnection.SessionID, (int)filterObjID); return 0; });
        }

        public void GetInstructionsList(InstructionType instructionType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint,
                                         DataSetCallback callback, bool sync) {
            // The last argument is fixed to false; the folder overload below sends the same value
            // and adds folderID.
            ServerMethodCall<DataSet> method = 
                x => x.GetInstructionsListData(CurrentConnection.SessionID, instructionType, startPosition, itemCount, groupAttributes, members, constraint, false);

            RunBusinessMethod(sync, method, delegate(DataSet x, Exception y, ParseDataOptions o) {callback(x, y, o); });
        }

        public void GetInstructionsList(InstructionType instructionType, int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint,
           DataSetCallback callback, bool sync)
        {
            ServerMethodCall<DataSet> method = 
                x => x.GetInstructionsListData(CurrentConnection.SessionID, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, false);
            RunBusinessMethod(sync, method, delegate(DataSet x, Exception y, ParseDataOptions o) { callback(x, y, o); });
        }

        public void AddViewer(Guid objectID) {
            InvokeBusinessMethod(x => { x.AddViewer(CurrentConnection.SessionID, GuidHelper.ConvertToInt(objectID)); return 0; });
        }

        public void RemoveViewer(Guid objectID) {
            InvokeBusinessMethod(x => { x.RemoveViewer(CurrentConnection.SessionID, GuidHelper.ConvertToInt(objectID)); return 0; });
        }

        public DataSet FindNamesBySubstring(string nameSubstring, string fieldType) {
            // The server returns a serialized DataSet string, which is deserialized here on the
            // calling thread.
            var serialized = InvokeBusinessMethod(x => x.FindNamesBySubstring(CurrentConnection.SessionID, nameSubstring, fieldType));
            return DataSerializer.DeserializeDataSet(serialized);
        }

        public void SwitchToOfflineMode() {
            // Only sets the flag; the connection stays open and later server calls still go
            // through it.
            IsOfflineMode = true;
        }

        public string ExportDocumentToXml(Guid documentID, XmlExportOptions options) {
            return InvokeBusinessMethod(x => x.ExportDocumentToXml(CurrentConnection.SessionID, documentID, options));
        }

        public string ExportVocabularyElementsToXml(string objectType, IEnumerable<Guid> objectIDs, XmlExportOptions options) {
            return InvokeBusinessMethod(x => x.ExportVocabularyToXml(CurrentConnection.SessionID, objectType, objectIDs, options));
        }

        public int RegisterDocumentFromXml(string xml, long journalId) {
            return InvokeBusinessMethod(x => x.RegisterDocumentFromXml(CurrentConnection.SessionID, xml, journalId));
        }

        public virtual void CheckLogin(AuthenticationData authenticationData, string ldServerUri)
        {
            // Sets AuthenticateOnly on the caller's own object, then opens a separate session at
            // ldServerUri through TalbeViaConnectionBase.CreateSession. The current connection and
            // SessionInvalidation are left untouched, and exceptions from CreateSession are not
            // wrapped.
            authenticationData.AuthenticateOnly = true;
            TalbeViaConnectionBase.CreateSession(
                ldServerUri,
                authenticationData,
                ProductVersion.ToString(),
                ClientType.FullClient);
        }

        /// <summary>
        /// Client version sent with Authenticate and CheckLogin.
        /// </summary>
        public static Version ProductVersion {
            get { return WinFormsUtils.AppVersion; }
        }

        #region Creation

        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="operationTypeName">Операция создания объекта</param>
        /// <param name="objectType">Создавемый объект</param>
        /// <param name="members">Атрибуты</param>
        /// <returns>Идентификатор созданного объекта.</returns>
        /// <exception cref="DB2LayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="DbException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="BusinessLayerException">На wcf-сервере обнаружен некорректный доступ к нативному коду.</exception>
        /// <exception cref="BusinessLayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="ClientException">На клиентском приложении переданы неверные параметры операции. Внимательно изучите ошибку.</exception>
        public CompoundKey CreateObject(string operationTypeName, string objectType, NameValueCollection members) {
            // ParentID is taken from the members themselves. A missing, empty or non-numeric value
            // gives 0; for example "17" yields 17 and "abc" yields 0. The server's numeric result
            // is converted to a Guid and then cast to CompoundKey.
            int parentID;
            if (!int.TryParse(members["ParentID"], out parentID)) {
                parentID = 0;
            }
            var membersForWcf = CommonUtils.NameValueCollectionToDictionary2(members);
            var result = InvokeBusinessMethod(x => x.CreateObject(CurrentConnection.SessionID, operationTypeName,
                                                                   objectType, parentID, membersForWcf));

            return (CompoundKey)GuidHelper.GetGuid(result);
        }

        #endregion

        #region Update

        /// <summary>
        /// Обновить объект.
        /// </summary>
        /// <param name="objectID">Идентификатор редактируемого объекта.</param>
        /// <param name="operationTypeName">«Операция изменения объекта»</param>
        /// <param name="members">Атрибуты объекта для обновления</param>
        /// <exception cref="DB2LayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="DbException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="BusinessLayerException">На wcf-сервере обнаружен некорректный доступ к нативному коду.</exception>
        /// <exception cref="BusinessLayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="ClientException">На клиентском приложении переданы неверные параметры операции. Внимательно изучите ошибку.</exception>
        public void UpdateObject(CompoundKey objectID, string operationTypeName, NameValueCollection members) {
            var membersForWcf = CommonUtils.NameValueCollectionToDictionary2(members);
            // Sends VersionOption.NotUsed, so no version check value is passed for this update.
            InvokeBusinessMethod(x => { x.UpdateObject(CurrentConnection.SessionID, operationTypeName, objectID, VersionOption.NotUsed, membersForWcf); return 0; });
        }

        /// <summary>
        /// Обновить объект.
        /// </summary>
        /// <param name="objectID">Идентификатор редактируемого объекта.</param>
        /// <param name="operationTypeName">«Операция изменения объекта»</param>
        /// <param name="members">Атрибуты объекта для обновления</param>
        /// <exception cref="DB2LayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="DbException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="BusinessLayerException">На wcf-сервере обнаружен некорректный доступ к нативному коду.</exception>
        /// <exception cref="BusinessLayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="ClientException">На клиентском приложении переданы неверные параметры операции. Внимательно изучите ошибку.</exception>
        public void UpdateObjectEx(CompoundKey objectID, string operationTypeName, NameValueCollection members, bool sync, VoidCallback callback) {
            // Unlike UpdateObject, the members are converted inside the delegate, so in async mode
            // the conversion runs on the worker thread, and the delegate calls
            // CurrentConnection.Server rather than its own argument. The VoidCallback adapter
            // receives only the exception, which is null on success; the 0 result is dropped.
            RunBusinessMethod(sync, server => {
                var membersForWcf = CommonUtils.NameValueCollectionToDictionary2(members);
                CurrentConnection.Server.UpdateObject(CurrentConnection.SessionID, operationTypeName, objectID, VersionOption.NotUsed, membersForWcf);
                CurrentConnection.RestartRequestTimer();
                return 0;
            }, (x, e, o) => { if(callback!=null) callback(e); });
        }

        #endregion

        #region Delete

        /// <summary>
        /// Удалить объект.
        /// </summary>
        /// <param name="objectID">ID объекта</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="operationTypeName">Операция удаления объекта</param>
        /// <exception cref="DB2LayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="DbException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="BusinessLayerException">На wcf-сервере обнаружен некорректный доступ к нативному коду.</exception>
        /// <exception cref="BusinessLayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="ClientException">На клиентском приложении переданы неверные параметры операции. Внимательно изучите ошибку.</exception>
        public void DeleteObject(CompoundKey objectID, string objectType, string operationTypeName) {
            InvokeBusinessMethod(x => { x.DeleteObject(CurrentConnection.SessionID, operationTypeName, objectType, objectID); return 0; });
        }

        /// <summary>
        /// Удалить объект.
        /// </summary>
        /// <param name="objectID">ID объекта</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="operationTypeName">Операция удаления объекта</param>
        /// <exception cref="DB2LayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="DbException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="BusinessLayerException">На wcf-сервере обнаружен некорректный доступ к нативному коду.</exception>
        /// <exception cref="BusinessLayerException">При работе с БД на wcf-сервере возникли ошибки.</exception>
        /// <exception cref="ClientException">На клиентском приложении переданы неверные параметры операции. Внимательно изучите ошибку.</exception>
        public void DeleteObjectEx(CompoundKey objectID, string objectType, string operationTypeName, bool sync, VoidCallback callback) {
            // Same shape as UpdateObjectEx: the callback receives only the exception, which is
            // null when the delete succeeded.
            RunBusinessMethod(sync, server => {
                CurrentConnection.Server.DeleteObject(CurrentConnection.SessionID, operationTypeName, objectType, objectID);
                CurrentConnection.RestartRequestTimer();
                return 0;
            }, (x, e, o) => { if (callback != null) callback(e); });
        }
        #endregion

        public void DeleteObjectLogical(CompoundKey objectID, string objectType, string operationTypeName) {
            InvokeBusinessMethod(x => { x.DeleteObjectLogical(CurrentConnection.SessionID, operationTypeName, objectType, objectID); return 0; });
        }

        public void UpdateObjectWithType(string operationTypeName, string objectType, VersionOption version, IDictionary<string, string> members) {
            // Values are boxed to object because UpdateObjectWithType takes an object dictionary;
            // ToDictionary builds a new dictionary and leaves the caller's one unchanged.
            InvokeBusinessMethod(x => { x.UpdateObjectWithType(CurrentConnection.SessionID, operationTypeName, objectType, version, members.ToDictionary(m => m.Key, m => (object)m.Value)); return 0; });
        }

        public void DeleteFile(Guid fileID, Guid documentID) {
            InvokeBusinessMethod(x => { x.DeleteFile(CurrentConnection.SessionID, GuidHelper.ConvertToInt(fileID), GuidHelper.ConvertToInt(documentID)); return 0; });
        }

        public long DeleteFileVersion(Guid versionID, long documentID) {
            return InvokeBusinessMethod(x => x.DeleteVersion(CurrentConnection.SessionID, GuidHelper.ConvertToInt(versionID), documentID));
        }

        public bool CheckActionRights(string action, CompoundKey modelKey, string entityName) {
            // The single-object overload sends null for the sub-action, parent key, parent entity
            // name and child name.
            return InvokeBusinessMethod(x => x.CheckActionRights(CurrentConnection.SessionID, action, null, null, null, modelKey, entityName, null));
        }

        public bool CheckActionRights(string mainAction, CompoundKey modelKey, string entityName, string subAction, CompoundKey parentModelKey, string parentEntityName, string childName) {
            // The arguments are reordered for the server: the sub-action and parent data come
            // before modelKey and entityName.
            return InvokeBusinessMethod(x => x.CheckActionRights(CurrentConnection.SessionID, mainAction, subAction, parentModelKey, parentEntityName, modelKey, entityName, childName));
        }

        public void MoveDocumentToArchive(long documentID, bool checkActiveInstruction) {
            InvokeBusinessMethod(x => { x.MoveDocumentToArchive(CurrentConnection.SessionID, documentID, checkActiveInstruction); return 0; });
        }

        public void RestoreDocumentFromArchive(long documentID) {
            InvokeBusinessMethod(x => { x.RestoreDocumentFromArchive(CurrentConnection.SessionID, documentID); return 0; });
        }

        public long MoveInstructionToArchive(long instructionID) {
            return InvokeBusinessMethod(x => x.MoveNoticeToArchive(CurrentConnection.SessionID, instructionID));
        }

        public bool CheckUserMemberRight(long rightID) {
            // rightID is cast to int; CheckMainRight below sends no session ID at all.
            return InvokeBusinessMethod(x => x.CheckMemberRight(CurrentConnection.SessionID, (int)rightID));
        }

        public bool CheckMainRight(long rightID) {
            return InvokeBusinessMethod(x => x.IsMainRightActive((int)rightID));
        }

        public bool DeleteMany2Many(string objectType, NameValueCollection members) {
            var membersForWcf = CommonUtils.NameValueCollectionToDictionary2(members);
            return InvokeBusinessMethod(x => x.DeleteMany2Many(CurrentConnection.SessionID, objectType, membersForWcf));
        }

        public bool CreateMany2Many(string objectType, NameValueCollection members) {
            var membersForWcf = CommonUtils.NameValueCollectionToDictionary2(members);
            return InvokeBusinessMethod(x => x.CreateMany2Many(CurrentConnection.SessionID, objectType, membersForWcf));
        }

        public void CreateDocumentShortcut(long folderID, long documentID) {
            InvokeBusinessMethod(x => { x.CreateDocumentShortcut(CurrentConnection.SessionID, folderID, documentID); return 0; });
        }

        /// <summary>
        /// Only LoggedException is caught. It is logged, and the method returns false, which looks
        /// the same as the server refusing the lock; any other exception still propagates.
        /// UnlockObject follows the same pattern.
        /// </summary>
        public bool LockObject(Guid objectID) {
            var result = false;
            try {
                result = InvokeBusinessMethod(x => x.LockObject(CurrentConnection.SessionID, GuidHelper.ConvertToInt(objectID)));
            } catch (LoggedException ex) {
                log.Error("Ошибка блокировки", ex);
            }
            return result;
        }

        public bool UnlockObject(Guid objectID) {
            var result = false;
            try {
                result = InvokeBusinessMethod(x => x.UnlockObject(CurrentConnection.SessionID, GuidHelper.ConvertToInt(objectID)));
            } catch (LoggedException ex) {
                log.Error("Ошибка разблокировки", ex);
            }
            return result;
        }
        public bool DeleteCascadeInstruction(Guid objectID) {
            return InvokeBusinessMethod(x => x.DeleteCascadeInstruction(CurrentConnection.SessionID, GuidHelper.ConvertToInt(objectID)));
        }


        public OperMailResult OperInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType, InstructionEditTypeOptions instructionEditTypeOptions) {
            return InvokeBusinessMethod(x => x.OperInstruction(CurrentConnection.SessionID, instructionDataSet, instructionEditType, instructionEditTypeOptions));
        }

        public void SendInstructionProjectToMailClient(InstructionDataSet instructionDataSet) {
            InvokeBusinessMethod(x => { x.SendInstructionProjectToMailClient(CurrentConnection.SessionID, instructionDataSet); return 0; });
        }

        public void SendInstruction(InstructionDataSet instructionDataSet, bool sync, Callback<SendMailResult> callback) {
            RunBusinessMethod(sync, s => s.SendInstruction(CurrentConnection.SessionID, instructionDataSet,
                                                            InstructionEditType.NotSet), callback);
        }

        public SendMailResult SendInstruction(InstructionDataSet instructionDataSet) {
            return InvokeBusinessMethod(x => x.SendInstruction(CurrentConnection.SessionID, instructionDataSet, InstructionEditType.NotSet));
        }

        public void SendInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType, bool sync, Callback<SendMailResult> callback) {
            RunBusinessMethod(sync, s => s.SendInstruction(CurrentConnection.SessionID, instructionDataSet,
                                                            instructionEditType), callback);
        }

        public SendMailResult SendInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType) {
            return InvokeBusinessMethod(x => x.SendInstruction(CurrentConnection.SessionID, instructionDataSet, instructionEditType));
        }

        public SaveMailResult SaveInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType) {
            return InvokeBusinessMethod(x => x.SaveInstruction(CurrentConnection.SessionID, instructionDataSet, instructionEditType));
        }

        public void UpdateInstruction(Guid instructionID, NameValueCollection members) {
            // Uses NameValueCollectionToDictionary rather than the
            // NameValueCollectionToDictionary2 used by the object methods, then boxes each value
            // to object for UpdateInstruction.
            var membersForWcf = CommonUtils.NameValueCollectionToDictionary(members);
            InvokeBusinessMethod(x =>
                                  {
                                      x.UpdateInstruction(CurrentConnection.SessionID, GuidHelper.ConvertToInt(instructionID),
                                                           membersForWcf.ToDictionary(k => k.Key, k => (object)k.Value));
                                      return 0;
                                  });
        }

        public void MoveDocument(long documentID, long journalID, string regNumber, int seqNumber, bool renumber) {
            InvokeBusinessMethod(x => { x.MoveDocument(CurrentConnection.SessionID, documentID, journalID, regNumber, seqNumber, renumber); return 0; });
        }

        public DateTime DateTimeObjectChanged(Guid objectID, string keyAttributeName, DateTime lastCheck, string entityName, string lastEditAttributeName, string createAttributeName) {
            var recordDataRaw = InvokeBusinessMethod(x => x.ReviewObjectChanged(CurrentConnection.SessionID, GuidHelper.ConvertToInt(objectID), keyAttributeName, lastCheck, entityName, GroupAttributes.OnlyDefaultAttributes, null, false));
            // An empty reply, or a reply without rows, gives DateTime.MinValue. Otherwise the
            // result is the latest of lastCheck and every DateTime found in the two named columns;
            // DBNull and other non-DateTime values are skipped. For example, lastCheck 10:00 with
            // a row edited at 10:05 and created at 09:00 returns 10:05.
            if (string.IsNullOrEmpty(recordDataRaw)) {
                return DateTime.MinValue;
            }
            var recordData = DataSerializer.DeserializeDataSet(recordDataRaw);
            if (recordData == null || recordData.Tables.Count == 0 || recordData.Tables[0].Rows.Count == 0) {
                log.InfoFormat("DateTimeObjectChanged: Данные по объекту не получены; id {0}, entity {1}, lastCheck {2:o}", objectID, entityName, lastCheck);
                return DateTime.MinValue;
            }
            // Both column names must exist in the first table, or the DataRow indexer throws
            // ArgumentException.
            foreach (DataRow row in recordData.Tables[0].Rows) {
                if (row[lastEditAttributeName] is DateTime && 
                    DateTime.Compare((DateTime)row[lastEditAttributeName], lastCheck) > 0)
                {
                    lastCheck = (DateTime)row[lastEditAttributeName];
                }
                if (row[createAttributeName] is DateTime && 
                    DateTime.Compare((DateTime)row[createAttributeName], lastCheck) > 0)
                {
                    lastCheck = (DateTime)row[createAttributeName];
                }
            }
            return lastCheck;
        }

        public void MergeVocabularyVersions(long objectID) {
            InvokeBusinessMethod(x => { x.MergeVocabularyVersions(CurrentConnection.SessionID, objectID); return 0; });
        }

        public void WriteOffPartner(long[] doubleIDs, long destinationID) {
            InvokeBusinessMethod(x => { x.WriteOffPartner(CurrentConnection.SessionID, doubleIDs, destinationID); return 0; });
        }

        public IList<ListInfo> GetSharedRepositoryLists() {
            return InvokeBusinessMethod(x => x.GetSharedRepositoryLists());
        }

        public DataRow[] GetReports(int operTypeID) {
            var reports = InvokeBusinessMethod(x => x.GetReports(CurrentConnection.SessionID, operTypeID));
            DataSet dstReports = DataSerializer.DeserializeDataSet(reports);
            // A reply without tables throws LoggedException; otherwise Select with no filter
            // returns every row of the first table, possibly none.
            if (dstReports.Tables.Count < 1) {
                throw new LoggedException("При получении списка отчетов возникла ошибка", log);
            }
            return dstReports.Tables[0].Select();
        }

        public System.Data.DataTable GetParameterValuesList(int reportID, int paramNum, string tableName, string infoField, string keyField, string parentField) {
            return InvokeBusinessMethod(x => x.GetParameterValuesList(CurrentConnection.SessionID, reportID, paramNum, tableName,
                                                 infoField, keyField, parentField));
        }

        public DataRow[] GetReportsLanguages() {
            var reports = InvokeBusinessMethod(x => x.GetReportLanguages(CurrentConnection.SessionID));
            DataSet dstReports = DataSerializer.DeserializeDataSet(reports);
            // Same check as GetReports: a reply without tables throws, and otherwise all rows of
            // the first table are returned.
            if (dstReports.Tables.Count < 1) {
                throw new LoggedException("При получении списка языков отчетов возникла ошибка", log);
            }
            return dstReports.Tables[0].Select();
        }

        public DateTimeOffset GetServerTime() {
            // Called without a session ID.
            return InvokeBusinessMethod(x => x.GetServerTime());
        }

        public IReportParametersRuntime GetReportParameters(int reportID, string languagePrefix) {
            return InvokeBusinessMethod(x => x.GetReportParameters(CurrentConnection.SessionID, reportID, languagePrefix));
        }

        public IReportParametersRuntime GetNewReportParameters(int reportID, string languagePrefix) {
            return InvokeBusinessMethod(x => x.GetNewReportParameters(_currentConnection.SessionID, reportID, languagePrefix));
        }

        /// <summary>
        /// Возвращает стрим на сервере с подготовленным отчетом.
        /// </summary>
        /// <param name="reportId">Идентификатор отчета</param>
        /// <param name="parameters">Значения параметров отчета</param>
        /// <param name="reportSessionId">Хранит отчеты по идентификаторам</param>
        /// <returns></returns>
        public Stream GetReport(int reportId, ReportParameters parameters, Guid reportSessionId) {
            // Calls the server directly rather than through InvokeBusinessMethod, so any
            // exception, including an invalid session, propagates unchanged and
            // SessionInvalidation is not raised. PrepareTransferWithStream runs on the request
            // before it is sent, and the returned stream is handed to the caller unread.
            var request = new BeginPreparingReportRequest {
                Parameters = parameters,
                ReportId = reportId,
                SessionGuid = _currentConnection.SessionID,
                ReportSessionId = reportSessionId,
            };

            request.PrepareTransferWithStream();

            var response = _currentConnection.Server.PrepareReport(request);
            _currentConnection.RestartRequestTimer();

            return response.Report;
        }

        /// <summary>
        /// Прерывает подготовку отчета на сервере
        /// </summary>
        /// <param name="reportSessionId">Идентификатор сессии отчета</param>
        public void CancelReport(Guid reportSessionId) {
            InvokeBusinessMethod(x => { x.CancelPrepareReport(_currentConnection.SessionID, reportSessionId); return 0; });
        }

        public string CreateReport(int id, IReportParameters rp) {
            var result = InvokeBusinessMethod(x => x.CreateReport(CurrentConnection.SessionID, id, (ReportParameters)rp));
            log.DebugFormat("Отчет создан: '{0}' ({1} bytes)", result.ReportFileName, result.ReportContent.Length);

            // The file goes into FileUtils.TempPath under the server's name, cut down by
            // Path.GetFileName to its last segment; for example, a name ending in reports\a.rtf
            // gives a.rtf, and a null name gives report.rtf. An existing file with that name is
            // overwritten. A write failure is logged and reported as String.Empty instead of a
            // path, while server errors still throw.
            var tempDir = FileUtils.TempPath;
            string fileName = Path.GetFileName(result.ReportFileName) ?? "report.rtf";
            var filePath = Path.Combine(tempDir, fileName);
            try {
                File.WriteAllBytes(filePath, result.ReportContent);
                return filePath;
            } catch (Exception ex) {
                log.ErrorFormat("Ошибка при попытке записать файл отчёта по пути: '{0}'. Ошибка: {1}", filePath, ex.Message);
            }
            return String.Empty;
        }

        public void DeleteFilterParameters(Guid filterID) {
            InvokeBusinessMethod(x => { x.DeleteFilterParameters(CurrentConnection.SessionID, GuidHelper.ConvertToInt(filterID)); return 0; });
        }

        public string GetObjectTypeName(int objectID) {
            return InvokeBusinessMethod(x => x.GetObjectTypeName(CurrentConnection.SessionID, objectID));
        }

        public long NewDocumentOperation(long objectID, long DocID, long SubOperID, string OperTypeName, long MailID,
            int StateID, string Notes, string Comments, int ordNum, int Error, string Text, long MemberID) {
            // Pass-through: every argument goes to the server in the same order, after the session
            // ID.
            return
                InvokeBusinessMethod(
                    x =>
                    x.NewDocumentOperation(CurrentConnection.SessionID, objectID, DocID, SubOperID, OperTypeName, MailID,
                                   StateID, Notes, Comments, ordNum, Error, Text, MemberID));
        }

        public string SaveDocumentSign(string operTypeName, long objectID, byte[] operESign, Dictionary<long, byte[]> files,
            bool markOper, IDictionary<OperationAttribute, object> operationData, IDictionary<DocOperationAttribute, object> docOperationData) {
            return
                InvokeBusinessMethod(
                    x => {
                             // The server call returns no value, so success is reported with a
                             // constant string; failures throw instead of returning.
                             x.SaveDocumentSign(CurrentConnection.SessionID, operTypeName, objectID, operESign, files,
                                                 markOper, operationData, docOperationData);
                             return "Success";
                         });
        }

        #region named lists

        /// <summary>
        /// getnamedlist return dataset and provide to callback.
        /// </summary>
        /// <param name="containerId">id of parent</param>
        /// <param name="containerType">entity name of items container (document or folder)</param>
        /// <param name="listName">list name ("all", "attachment", "notes" and etc.)</param>
        /// <param name="skip">start position of page</param>
        /// <param name="count">amount of items to load. 0 and less means load all items</param>
        /// <param name="listMode">define list attributes: default, complete or all</param>
        /// <param name="additionalMembers">if listName is FolderView - additionalMembers == null, or (string.Empty, string.empty)</param>
        /// <param name="listConstraint">specify constraint by membering</param>
        /// <param name="options">some optional</param>
        /// <param name="callback">callback</param>
        /// <param name="sync">sync or async</param>
        public void GetNamedList(CompoundKey containerID, string containerType, string listName, int skip, int count,
                                  GroupAttributes listMode, string[] additionalMembers, string listConstraint,
                                  GetListOptions options, DataSetCallback callback, bool sync) {
            // A null callback stays null, so with sync set InvokeBusinessMethod rethrows server
            // errors to the caller. In async mode RunBusinessMethod always passes its own wrapper,
            // so errors are only logged and the result is dropped.
            Callback<DataSet> callbackResult = null;
            if (callback != null) {
                callbackResult = delegate(DataSet x, Exception y, ParseDataOptions o) {callback(x, y, o); };
            }

            var method = new ServerMethodCall<DataSet>(x => x.GetNamedListData(CurrentConnection.SessionID, containerID,
                                                                                containerType, listName, skip, count,
                                                                                listMode, additionalMembers,
                                                                                listConstraint, options));

            RunBusinessMethod(sync, method, callbackResult);
        }

        #endregion named lists

        public void UpdateInstructionsOrder(IDictionary<long, int> instrWithOrders) {
            InvokeBusinessMethod(x => { x.UpdateInstructionsOrder(CurrentConnection.SessionID, instrWithOrders); return 0; });
        }

        #region delete undelete
        public bool DeleteDocument(Guid objectID) {
            return InvokeBusinessMethod(x => x.DeleteDocument(CurrentConnection.SessionID, GuidHelper.ConvertToInt(objectID)));
        }

        public bool UndeleteDocument(long documentID) {
            return InvokeBusinessMethod(x => x.UndeleteDocument(CurrentConnection.SessionID, documentID));
        }

        #endregion

        public Guid CreateOperation(int? operID, string operTypeName, Guid stateID, CompoundKey objectID,
                                     int? errorCode, string text) {
            int? objID = null;
            // A null objectID sends null. IDs below -1 are logged as a warning but still sent. The
            // server returns the new operation ID as a decimal, which is converted to a Guid for
            // the caller.
            if (objectID != null) {
                objID = GuidHelper.ConvertToInt(objectID);
                if (objID < -1) {
                    log.WarnFormat("CreateOperation: objID={0}", objID);
                }
            }

            decimal dirtyOperID = InvokeBusinessMethod(x =>
                                                    x.SaveOperToLog(CurrentConnection.SessionID, operID, GuidHelper.ConvertToInt(stateID), operTypeName, objID, errorCode, text));
            return GuidHelper.GetGuid(dirtyOperID);
        }

        public long[] LockFilesForVersions(long[] versionIDs, bool ignoreLockErrors) {
            return InvokeBusinessMethod(x => x.LockFilesForVersions(CurrentConnection.SessionID, versionIDs, ignoreLockErrors));
        }

        public byte[] CertifySignature(byte[] clientSignature) {
            return InvokeBusinessMethod(x => x.CertifySignature(CurrentConnection.SessionID, clientSignature));
        }

        public void CallMethod(string entityName, string methodName, IDictionary<string, object> arguments, bool sync,
                                Callback<CallResult> callback) {
            log.DebugFormat("CallMethod, sync={2}, entityName={0}, methodName={1}", entityName, methodName, sync);
            Callback<CallMethodResult> callbackResult =
                delegate(CallMethodResult c, Exception e, ParseDataOptions o) {
                    if (callback != null) {
                        // CallMethodResult is converted to CallResult only when there is a
                        // callback to receive it, and in async mode that conversion runs on the
                        // synchronization context.
                        var result = CallResult.FromMethodResult(c);
                        callback(result, e, o);
                    }
                };
            RunBusinessMethod(sync,
                               s => s.CallMethod(CurrentConnection.SessionID, entityName, methodName, arguments),
                               callbackResult);
        }

        public void GetFileContent(long versionId, string tempFileName, bool sync, VoidCallback callback) {
            log.DebugFormat("CallMethod, sync={2}, versionId={0}, tempFileName={1}", versionId, tempFileName, sync);
            // A null callback stays null, so sync-mode errors are rethrown to the caller; a
            // non-null one receives only the exception, which is null on success.
            Callback<int> callbackResult = callback!=null?delegate(int i, Exception e, ParseDataOptions o) {
                    callback(e);
                }:(Callback<int>)null;
            RunBusinessMethod(sync,
                               s => LoadFile(s,versionId, tempFileName),
                               callbackResult);
        }

        private int LoadFile(IDorvaDor server, long versionId, string tempFileName) {
            // Streams the version's content from the server into tempFileName, creating or
            // overwriting the file. Both streams are disposed even if copying fails, which can
            // leave a partial file. The method returns 0 only to fit ServerMethodCall<int>.
            using (var responseStream = server.GetFileStream(CurrentConnection.SessionID, versionId)) {
                using (var fileStream = File.Create(tempFileName)) {
                    responseStream.CopyTo(fileStream);
                    log.InfoFormat("LoadFile: id {0}, size {1}", versionId, fileStream.Length);
                }
            }
            return 0;
        }

        /// <summary>
        /// —оздает локальное соединение.
        /// </summary>
        /// <param name="action">
        /// All Локальное действие.
        /// </param>
        /// <param name="id">
        /// All id объекта.
        /// </param>
        /// <param name="entityName">
        /// All Тип объекта.
        /// </param>
        /// <param name="containerID">
        /// The container id.
        /// </param>
        /// <param name="containerType">
        /// The container type.
        /// </param>
        /// <param name="containerList">
        /// The container list.
        /// </param>
        /// <returns>
        /// All Созданный объект.
        /// </returns>
        public ILocalStorageConnection OpenLocalConnection(LocalAction action, CompoundKey id, string entityName, CompoundKey containerID, string containerType, string containerList) {
            return null;
        }

        /// <summary>
        /// Counter for NewLocalID; it starts at -1 and only moves down.
        /// </summary>
        private long idCounter = -1;

        /// <summary>
        /// Генерирует локальный идентификатор.
        /// </summary>
        /// <returns>
        /// Локальный идентификатор.
        /// </returns>
        public long NewLocalID() {
            // Interlocked.Decrement gives each call a distinct value, even across threads: the
            // first call returns -2, the next -3, and so on.
            return Interlocked.Decrement(ref idCounter);
        }

        public void CopyNotes(long sourceID, long destinationID, IList<long> filter) {
            InvokeBusinessMethod(x => { x.CopyNotes(CurrentConnection.SessionID, sourceID, destinationID, filter); return 0; });
        }

        public void AutoFillDocumentFolder(long folderID)
        {
            log.DebugFormat("AutoFillDocumentFolder, вход, folderID={0}", folderID);
            InvokeBusinessMethod(x => { x.AutoFillDocumentFolder(CurrentConnection.SessionID, folderID); return 0; });
            log.DebugFormat("AutoFillDocumentFolder, выход, folderID={0}", folderID);
        }

        public void ExecuteBatch(BatchRequest request, IEnumerable<StreamSource> streams, bool sync, Callback<BatchResult> callback) {
            // The session GUID is written into the caller's request object on the calling thread,
            // before the call is run or queued.
            request.SessionGuid = CurrentConnection.SessionID;
            RunBusinessMethod(sync, x => {
                // With no streams the request is flagged EmptyStream. Otherwise the streams are
                // wrapped in one MultiStreamOutput that is disposed as soon as ExecuteBatch
                // returns, so the server call must finish with it before then.
                if(streams == null) {
                    request.EmptyStream = true;
                    return x.ExecuteBatch(request);
                }
                var streamProvider = new StreamSourceProvider(streams);
                using (var multiStream = new MultiStreamOutput(streamProvider)) {
                    request.MultiStream = multiStream;
                    return x.ExecuteBatch(request);
                }
            }, callback);
        }
        
        public void RefreshNewInstructionLinksRequest() {
			InvokeBusinessMethod( server => { server.RefreshNewInstructionLinks( this.CurrentConnection.SessionID ); return 0; } );
		}

        public void Start() {
        }

        public void NewLocalConnection(ConnectionData connectionData) {
            // Always throws, because a local connection is not available through this class; the
            // exception is logged at debug level before it is thrown.
            var ex = new InvalidOperationException("Метод <NewLocalConnection> создает локальное соединение и его вызов через <DataManager> неприемлим.");
            log.Debug("Метод <NewLocalConnection> создает локальное соединение и его вызов через <DataManager> неприемлим.", ex);
            throw ex;
        }

        public EndpointMetadata GetServiceAdress(Type contract) {
            // A lookup for the discovery contract is answered locally from ServerUrl, with no
            // network query. Any other contract is found by querying the discovery service at
            // ServerUrl: IDorvaDor is limited to the NetTcp and NotSecured transports, and other
            // contracts pass null transport URIs. The first address found is returned, or null
            // when nothing matches.
            if (contract == typeof(IDiscovery)) {
                var url = ServerUrl;
                return new EndpointMetadata {
                                                ContractTypeName = ServerData.DiscoveryContract,
                                                Endpoint = new Uri(url.ToWcfUri())
                                            };
            }
            var securedUri = ServerUrl;
            using (var d = new DiscoveryClient(securedUri)) {
                Uri[] transportUris = null;
                if (contract == typeof(IDorvaDor)) {
                    // PERFORMANCE
                    transportUris = new [] { TalbeViaDiscovery.NetTcp, TalbeViaDiscovery.NotSecured };
                }
                var criteria = new FindCriteria(contract, transportUris);
                var addresses = d.Find(criteria);
                if (addresses.Count == 0) {
                    return null;
                }
                return addresses[0];
            }
        }

        private void PostSessionInvalidationEvent() {
            // Posted rather than raised directly, so handlers run on the synchronization context
            // instead of the thread that saw the failure. The null check runs when the posted
            // delegate executes, so handlers removed by Dispose before then are not called.
            _syncContext.Post(x => { if (SessionInvalidation != null) SessionInvalidation(this, null); }, null);
        }

        /// <summary>
        /// Adapter that gives a plain SynchronizationContext the ISynchronizationContext interface;
        /// Post and Send pass straight through to the wrapped context.
        /// </summary>
        public class SynchContext : ISynchronizationContext {
            private readonly SynchronizationContext _context;

            public SynchContext(SynchronizationContext syncContext) {
                _context = syncContext;
            }

            public void Post(SendOrPostCallback method, object state) {
                _context.Post(method, state);
            }

            public void Send(SendOrPostCallback method, object state) {
                _context.Send(method, state);
            }

            public bool WaitOne(WaitHandle handle, TimeSpan timeout) {
                // On the WinForms GUI thread, one long blocking wait would stop message
                // processing. The wait is therefore split into slices of at most 50 ms, with
                // Application.DoEvents between them; for example, a 120 ms timeout waits about 50,
                // 50 and 20 ms, then returns false. Any other thread or context simply blocks on
                // the handle for the whole timeout.
                if (_context is WindowsFormsSynchronizationContext && Thread.CurrentThread.ManagedThreadId == WinFormsUtils.GuiThreadID ) {
                    // A zero-timeout probe returns at once when the handle is already set,
                    // skipping the loop and DoEvents.
                    if (handle.WaitOne(0)) {
                        return true;
                    }
                    var interval = TimeSpan.FromMilliseconds(50);
                    var end = DateTime.Now + timeout;
                    while (true) {
                        var now = DateTime.Now;
                        if (now >= end) {
                            return false;
                        }
                        // The last slice is cut to the time remaining, so the wait never runs past
                        // the deadline by up to a full interval.
                        var ltimeout = end - now;
                        var linterval = ltimeout > interval ? interval : ltimeout;
                        if(handle.WaitOne(linterval)) {
                            return true;
                        }
                        DoOnWait();
                    }
                }
                return handle.WaitOne(timeout);
            }

            public void DoOnWait() {
                // DoEvents processes queued window messages, so UI event handlers can run
                // re-entrantly while a caller is waiting.
                Application.DoEvents();
            }
        }
    }

}
