/*
 * Wraps calls to a report-building server. Init creates a pool of init channels, schedules an
 * immediate one-time task and a periodic task, and then creates the main server connection. Both
 * tasks run SetupServiceInitParams, which asks the server whether it is initialized and, if not,
 * sends it settings read from app config. Every public report operation goes through StdCall, or
 * through PrepareReportAsync for asynchronous preparation. Each borrows a channel per attempt,
 * retries up to RetryCount times, and on an OperationDeniedFault reruns setup once before the next
 * attempt. Init must complete before any operation, because _serverConnection stays null until
 * then.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Faults;
using TalbeVia.Reporting.Common;
using TalbeVia.Reporting.Common.Faults;

namespace TalbeVia.Server.DataLayer.Reporting {
    /// <summary>
    /// Обращение к серверу построения отчетов
    /// </summary>
    internal class ReportingAccessor : IInitializableDataService, IDisposable
    {
	    #region Const
	    /// <summary>
	    /// App setting key read on every setup run to fill InitInfo.WaitingTimeout, falling back to
	    /// DefaultTimeout.
	    /// </summary>
	    private const string ReportingWatingTimeout = "ReportingWatingTimeout";
		/// <summary>
		/// App setting key for the period of the repeating setup task; the default is 10 seconds.
		/// </summary>
		private const string ServerInitParamFrequency = "ServerInitParamFrequency";
		/// <summary>
		/// Attempt count for StdCall and PrepareReportAsync; StdCallInit keeps its own local count
		/// of 3.
		/// </summary>
		private const int RetryCount = 3;
	    #endregion
	    
		private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod()
			.DeclaringType);

        #region Fields

        private readonly object _processLock = new object();
		private IServerConnectionHolder _serverConnection;
		private ChannelPool<IElbeRenInitChannel> _serverInitChannels;
        /// <summary>
        /// Result of the last availability check. Starting at true makes the first
        /// EndpointNotFoundException throw, while further consecutive ones return quietly.
        /// </summary>
        private bool _wasEnabledLastTime;
		/// <summary>
		/// Set only after every step succeeds, so a failed Init can run again; the helpers skip the
		/// parts that were already created.
		/// </summary>
		private bool _initOnce;
	    /// <summary>
	    /// Volatile so that timer threads running SetupServiceInitParams see the value Dispose
	    /// sets.
	    /// </summary>
	    private volatile bool _disposed;
	    private ITimerTask[] _pingTasks;
	    #endregion

		public ReportingAccessor() {
			_wasEnabledLastTime = true;
		}

        /// <summary>
        /// Инициализация подключения к серверу
        /// </summary>
        /// <param name="dataManager">Минимальный менеджер данных для кеширования общих переменных</param>
        public void Init(IDataManagerEx dataManager) {
			if (_initOnce) {
				return;
			}
			log.Info("Полная инициализация внешней подсистемы...");

			// The init channel pool must exist before the setup tasks call StdCallInit; the
			// one-time task starts with zero delay.
			InitServiceConfigConnection();

			StartServiceInitParamPing();

			// Operations called before this step completes would dereference a null
			// _serverConnection.
			InitServiceConnection();

			_initOnce = true;
			log.Info("Инициализация внешней подсистемы завершена успешно/");
        }

	    #region Dispose
	    /// <summary>
	    /// Because CheckDisposed runs first, a second Dispose throws ObjectDisposedException.
	    /// _disposed is set before the lock, so setup runs that start afterwards stop at
	    /// CheckDisposed.
	    /// </summary>
	    public void Dispose() {
		    CheckDisposed();
		    log.Info("Dispose. Начинается очистка подключений к серверу построения отчетов.");
		    _disposed = true;
		    lock (_processLock) {
				if (_serverConnection != null) {
					_serverConnection.Dispose();
					_serverConnection = null;
				}

				if (_serverInitChannels != null) {
					_serverInitChannels.Dispose();
					_serverInitChannels = null;
				}

			    if (_pingTasks != null) {
				    foreach (var task in _pingTasks) {
					    task.Dispose();
				    }
			    }
			}
		}
		#endregion

		#region IReportingAccessor

		#region Public methods

		/// <summary>
		/// Calls Begin and then End on the same channel, blocking until the report is ready.
		/// ResetStreamTrasfer runs inside the lambda, so it repeats before each StdCall attempt.
		/// </summary>
		public ReportCompletionResponse PrepareReport(ReportRequest request) {
			return StdCall(server => {
				log.Debug("PrepareReport вход");
				request.ResetStreamTrasfer();
				var res = server.BeginPrepareReport(request, null, null);
				var result = server.EndPrepareReport(res);
				log.Debug("PrepareReport выход");
				return result;
			});
		}

		/// <summary>
		/// Начинает асинхронную подготовку отчета.
		/// </summary>
		/// <param name="request">Запрос на построение отчета</param>
		/// <param name="callback">Делегат обратного вызова, который будет вызван после завершения begin операции.</param>
		/// <param name="state">Объект состояния</param>
		/// <returns>Ссылка на асинхронную операцию</returns>
		public IAsyncResult BeginPrepareReport(ReportRequest request, AsyncCallback callback, object state) {
			log.Debug("BeginPrepareReport");
			// EndPrepareReport casts the returned IAsyncResult back to
			// Task<ReportCompletionResponse>, so it relies on ToAsync returning that task.
			return PrepareReportAsync(request).ToAsync(callback, state);
		}

		/// <summary>
		/// Обрабатывает конец асинхронной подготовки отчета.
		/// </summary>
		/// <param name="asyncResult">Ссылка на ожидающую асинхронную операцию.</param>
		/// <returns>Результат выполнения подготовки отчета</returns>
		public ReportCompletionResponse EndPrepareReport(IAsyncResult asyncResult) {
			log.Debug("EndPrepareReport");
			try {
				Task<ReportCompletionResponse> task = (Task<ReportCompletionResponse>) asyncResult;
				// Result blocks until the task finishes; a faulted task surfaces as an
				// AggregateException.
				return task.Result;
			} catch (AggregateException e) {
				if (e.InnerExceptions.Count > 0) {
					// Unwraps the first inner exception so callers see, for example, the
					// ReportException thrown by PrepareReportAsync instead of the wrapper.
					throw e.InnerExceptions[0];
				} else {
					throw;
				}
			}
		}

		/// <summary>
		/// Each attempt takes a fresh channel. The first OperationDeniedFault reruns setup; a later
		/// one is only recorded, and the loop goes on. Example: denied, denied, timeout gives
		/// attempt 1 a setup run, attempt 2 a ReportException as finalError, and attempt 3 the
		/// timeout, which is thrown wrapped.
		/// </summary>
		private async Task<ReportCompletionResponse> PrepareReportAsync(ReportRequest request) {
			log.Debug("PrepareReportAsync");
			bool tryReinit = false;
			Exception finalError = null;
			for (var i = 0; i < RetryCount; i++) {
				using (var hServerChannel = _serverConnection.Get()) {
					var channel = hServerChannel.Object;

					// FromAsync invokes this with its own callback, and the stream is reset right
					// before the request goes out.
					Func<AsyncCallback, object, IAsyncResult> beginCall = (cb, s) => {
						request.ResetStreamTrasfer();
						return channel.BeginPrepareReport(request, cb, s);
					};

					Func<IAsyncResult, ReportCompletionResponse> endCall = ar => channel.EndPrepareReport(ar);

					try {
						// Awaiting inside the using keeps the channel handle borrowed until the
						// End call finishes.
						return await Task.Factory.FromAsync(beginCall, endCall, null);
					} catch (FaultException<OperationDeniedFault> e) {
						if (!tryReinit) {
							log.Warn("Пробуем проинициализировать сервер отчетов и выполнить операцию заново", e);
							tryReinit = true;
							SetupServiceInitParams();
						} else {
							finalError = new ReportException("Операция построения отчета запрещена", e, log);
						}
					} catch (Exception e) {
						log.Warn("Ошибка при построении отчета", e);
						finalError = e;
					}
				}
			}
			throw new ReportException(finalError, log);
		}

		public void CancelPrepareReport(long userId, Guid reportId) {
			log.Debug("CancelPrepareReport вход");
			StdCall(server => {
				server.CancelPrepareReport(userId, reportId);
				return true;
			});
			log.Debug("CancelPrepareReport выход");
		}

		public List<Guid> GetCompletedReports(long userId) {
			log.Debug("GetCompletedReports - получение списка готовых отчетов.");
			return StdCall(server => {
				return server.GetCompletedReports(userId);
			});
		}

		public List<ReportInfo> GetReportsState(long userId) {
			log.Debug("GetReportsState. Получение списка отчетов с их состояниями.");
			return StdCall(server => {
				return server.GetReportsState(userId);
			});
		}

		public ReportCompletionResponse CheckReportCompletion(ReportCompletionRequest request) {
			log.Debug("CheckReportCompletion. Проверить готовность отчета.");
			return StdCall(server => {
				return server.CheckReportCompletion(request);
			});
		}

		/// <summary>
		/// Exceptions from server.Ping are turned into false inside the lambda, so StdCall only
		/// sees failures that happen while getting a channel.
		/// </summary>
		public bool Ping() {
			return StdCall(server => {
				try {
					server.Ping();
					return true;
				} catch (Exception) {
					return false;
				}
			});
		}
		#endregion
		#endregion

		#region Private methods
		/// <summary>
		/// Catch order matters, from the specific FaultException&lt;T&gt; types, to FaultException,
		/// to Exception. Server faults, except a first OperationDeniedFault, are thrown at once as
		/// ReportException without retry. Other exceptions, such as communication errors, are
		/// retried, and after three failures the last one is wrapped and thrown.
		/// </summary>
		private T StdCall<T>(Func<IElbeRen, T> func) {
			Exception error = null;
			var reinitHappened = false;
			for (var i = 0; i < RetryCount; i++) {
				// Cleared so the final throw carries only the error from the last attempt.
				error = null;
				try {
					using (var hServerChannel = _serverConnection.Get()) {
						var result = func(hServerChannel.Object);
						return result;
					}
				} catch (FaultException<OperationDeniedFault> e) {
					if (!reinitHappened) {
						log.Warn("Операция запрещена. Пробуем настроить сервер отчетов и повторно выполнить запрос", e);
						reinitHappened = true;
						SetupServiceInitParams();
					} else {
						log.Warn("Операция запрещена", e);
						throw new ReportException(e, log);
					}
				} catch (FaultException<ReportingTemplateNotFoundFault> e) {
					log.WarnFormat("На сервере построения отчетов произошла ошибка: {0}", e.Detail.Message);
					throw new ReportException(e, log);
				} catch (FaultException<ReportingStoreFault> e) {
					log.WarnFormat("На сервере построения отчетов произошла ошибка: {0}", e.Detail.Message);
					throw new ReportException(e, log);
				} catch (FaultException e) {
					log.Warn("Произошша ошибка во время подготовки отчета", e);
					throw new ReportException(e, log);
				} catch (Exception e) {
					log.Warn("Произошша ошибка во время подготовки отчета", e);
					error = e;
				}
			}
			throw new ReportException("Не получилось выполнить команду на сервере построения отчетов", error, log);
		}

		/// <summary>
		/// Retries any exception and rethrows the third one unwrapped, so an
		/// EndpointNotFoundException still reaches the matching catch in SetupServiceInitParams.
		/// </summary>
		private T StdCallInit<T>(Func<IElbeRenInit, T> func) {
			var retryCount = 3;
			for (var i = 1; i <= retryCount; i++) {
				try {
					using (var serverInit = _serverInitChannels.Get()) {


						var result = func(serverInit.Object);
						return result;
					}
				} catch (Exception) {
					if (i == retryCount)
						throw;
				}
			}
			throw new ReportException("Не получилось выполнить команду на сервере построения отчетов", log);
		}
		#endregion

		#region Configuration
		private void InitServiceConfigConnection() {
			log.Debug("InitServiceConfigConnection вход");
			lock (_processLock) {
				if (_serverInitChannels != null) {
					return; //не даем организовывать подключение второй раз
				}
				// Checked inside the lock so the pool is not created after Dispose has begun.
				CheckDisposed();
				_serverInitChannels = new ChannelPool<IElbeRenInitChannel>();
			}
			log.Debug("InitServiceConfigConnection выход");
		}

		private void InitServiceConnection() {
			log.Debug("InitServiceConnection вход");
			lock (_processLock) {
				if (_serverConnection != null) {
					return; //не даем организовывать подключение второй раз
				}

				CheckDisposed();
				_serverConnection = new ServerConnectionHolder();
				if (_serverConnection == null) {
					throw new ReportingException("Не удалось создать коннетор", log);
				}
			}
			log.Debug("InitServiceConnection выход");
		}

		/// <summary>
		/// The one-time task runs setup immediately, and the periodic one repeats it every
		/// ServerInitParamFrequency. Both are kept so Dispose can stop them.
		/// </summary>
		private void StartServiceInitParamPing() {
			var task = TimerUtils.StartOneTimeTask(TimeSpan.Zero, SetupServiceInitParams);

			var timespan = AppSettingsHelper.GetAppSettingsTimeSpan(ServerInitParamFrequency, TimeSpan.FromSeconds(10));
			var ping = TimerUtils.StartPeriodicTask(timespan, SetupServiceInitParams);

			_pingTasks = new ITimerTask[]{task, ping};
		}

		/// <summary>
		/// Rebuilds InitInfo from app settings on each run and calls Initialize only when the
		/// server reports that it is not initialized.
		/// </summary>
		private void SetupServiceInitParams() {
			log.DebugFormat("InitServiceWithParams. Вход");
			CheckDisposed();
			var info = new InitInfo() {
				WaitingTimeout = AppSettingsHelper.GetAppSettingsTimeSpan(ReportingWatingTimeout, DefaultTimeout),
				Database = AppSettingsHelper.GetAppSettingsString("Database", null),
				ServerLogin = AppSettingsHelper.GetAppSettingsString("ServerLogin", null),
				ServerPassword = AppSettingsHelper.GetAppSettingsString("ServerPassword", null),
				WindowsAuthentication = AppSettingsHelper.GetAppSettingsBool("ServerWindowsAuthentication", false),
			};

			// Trace: the flag is true and the endpoint is missing, so it is set to false and the
			// call throws. On the next run, oldEnabled is false, so it returns quietly. A later
			// success logs that the server is available and sets the flag back to true.
			var oldEnabled = _wasEnabledLastTime;

			bool isReportingInitialized;
			try {
				isReportingInitialized = StdCallInit(x => x.IsInitialized());
				if (!_wasEnabledLastTime) {
					log.InfoFormat("Сервер отчетов стал доступен");
				}
				_wasEnabledLastTime = true;
			} catch (EndpointNotFoundException e) {
				_wasEnabledLastTime = false;
				if (oldEnabled)
					throw new ReportException("Сервер отчетов не доступен", e, log);
				return;
			} catch (Exception e) {
				// Any other failure also marks the server unavailable, so a following
				// EndpointNotFoundException returns without throwing.
				_wasEnabledLastTime = false;
				throw new ReportException(e, log);
			}

			if (!isReportingInitialized) {
				log.Info("Иниициализируем сервер отчетов");
				// Initialization goes through StdCallInit as well, so it gets up to three
				// attempts.
				StdCallInit(x => {
					x.Initialize(info);
					return 0;
				});
			}
			log.DebugFormat("InitServiceWithParams. Выход");

		}
		#endregion

		#region Other
		/// <summary>
		/// Called by Dispose, setup and connection creation, so work after Dispose fails with
		/// ObjectDisposedException.
		/// </summary>
		private void CheckDisposed() {
			if (_disposed) {
				throw new ObjectDisposedException("Сервер построения отчетов остановлен.");
			}
		}
		#endregion
    }
}
