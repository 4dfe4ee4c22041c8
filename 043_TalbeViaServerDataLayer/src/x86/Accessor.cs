/*
 * Runs calls to a separate 32-bit subsystem through a process holder from IProcessHolderFactory,
 * and starts, restarts and stops that process as needed. Init stores the data manager and starts
 * the first process on the calling thread. Every public call then goes through StdCall, which
 * borrows a pooled channel from the current holder, invokes a delegate and reports the outcome to
 * IFaultRecoverPolicy. currentProcess is the shared state: it is written under processLock, while
 * EnsurePool and process_Exited read the volatile field without locking. Exit events and restart
 * requests replace the process, and background starts run on the thread pool.
 */
using System;
using System.Threading;
using System.Reflection;
using System.Configuration;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Internal;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.x86;
using log4net;
using SecurityInfo = TalbeVia.Server.DataLayer.Interfaces.x86.SecurityInfo;

namespace TalbeVia.Server.DataLayer.x86
{
  /// <summary>
  /// Init must run before any other call, because process setup reads _dataManager and only Init
  /// assigns it.
  /// </summary>
  internal class Accessor : IExternalDataService
  {              
    #region Поля

    private const string _DorvaDorExeName = "TalbeVia.Server.32.exe";
    /// <summary>
    /// Number of StdCall attempts for the Init call sent to the subsystem during process setup.
    /// </summary>
    private const int RETRY_ON_INIT = 10;
    /// <summary>
    /// Attempts for each public call: with 3, the delegate is tried at most three times before
    /// System32Exception.
    /// </summary>
    private const int RETRY_ON_CALL = 3;
    /// <summary>
    /// Set only after InitProcess succeeds, so a failed Init can be called again.
    /// </summary>
    private bool initOnce = false;
    /// <summary>
    /// Volatile because Dispose sets it on one thread while thread-pool work reads it in
    /// ScheduleStartProcess and CheckDisposed.
    /// </summary>
    private volatile bool disposed = false;    
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Текущий процесс. Если процесс null, значит он
    /// еще не инициализирован
    /// </summary>
    private volatile IProcessHolder currentProcess;

    /// <summary>
    /// Разнообразная информация, предоставляемая пользователем библиотеке
    /// </summary>                        
    private IDataManagerEx _dataManager;
    private readonly IFaultRecoverPolicy _faultPolicy;
    private readonly IProcessHolderFactory _factory;

    /// <summary>
    /// Фабрика по умолчанию
    /// </summary>
    private static IProcessHolderFactory _defaultFactory = new ProcessHolder.Factory();

    /// <summary>
    /// Путь к серверу лицензирования
    /// </summary>    
    private string licenseManagerPath = ConfigurationManager.AppSettings["LicenceManagerServer"];

    /// <summary>
    /// Блокировщик операций с текущим процессом
    /// </summary>
    private readonly object processLock = new object();

    #endregion Поля

    #region Методы

    public Accessor()
      : this(_defaultFactory, new DelayedRestartPolicy())
    { }

    /// <summary>
    /// Lets another holder factory and restart policy be supplied; the public constructor uses the
    /// shared default factory and DelayedRestartPolicy.
    /// </summary>
    internal Accessor(IProcessHolderFactory processFactory, IFaultRecoverPolicy faultPolicy)
    {
      _factory = processFactory;
      _faultPolicy = faultPolicy;
    }

    #region IExternalDataService

    public void Init(IDataManagerEx dataManager)
    {
      if (initOnce)
        return;

      log.Info("Полная инициализация внешней подсистемы...");            
      _dataManager = dataManager;      
      // Passing true lets a restart request received during this first setup restart the process;
      // background starts pass false.
      InitProcess(true);
      initOnce = true;

      log.Info("Инициализация внешней подсистемы завершена успешно");
    }

    #region IDisposable

    public void Dispose()
    {
      log.Info("Dispose. Начинается закрытие 32-битной подсистемы");
      // Set before taking the lock, so ScheduleStartProcess and CheckDisposed refuse new starts
      // even while another thread holds processLock.
      disposed = true;
      lock (processLock)
        if (currentProcess != null)
          ScheduleStopProcess(currentProcess);
    }

    #endregion

    #endregion

    #region methods

    /// <summary>
    /// Инициализирует процесс. Если процесс уже запущен - ничего не делает.
    /// </summary>
    private void InitProcess(bool allowRecursion)
    {
      // The lock is reentrant for the same thread. This matters because SetupParameters runs
      // StdCall under it, and a restart inside StdCall calls InitProcess again on that thread.
      lock (processLock)
      {
        // Returning when a holder exists means repeated or concurrent calls start at most one
        // process.
        if (currentProcess != null)
          return;

        CheckDisposed();

        // The holder is published before setup, so the StdCall in SetupParameters finds it through
        // EnsurePool instead of starting another.
        currentProcess = _factory.Create(CheckDisposed, this.process_Exited);
        if (currentProcess == null)
          throw new System32Exception("Не удалось создать процесс", log);

        if (currentProcess.HasExited)
        {
          log.WarnFormat("InitProcess. Текущий процесс неожиданно завершен. id={0}", currentProcess.Id);
          ClearProcessData();
          throw new System32Exception("Не удалось инициализировать процесс", log);
        }

        try
        {
          // On failure the holder is dropped and the exception rethrown, so the next EnsurePool
          // starts afresh.
          SetupParameters(allowRecursion);
        }
        catch (Exception)
        {
          log.WarnFormat("InitProcess. Ошибка инциализации процесса. id={0}", currentProcess.Id);          
          ClearProcessData();
          throw;
        }
      }
    }

    /// <summary>
    /// Инициализирует процесс в асинхронном режиме
    /// </summary>
    private void ScheduleStartProcess()
    {
      if (disposed)
      {
        log.Debug("ScheduleStartProcess. Отменена так как акцессор останавливается.");
        return;
      }

      /// Мы можем получить вызов сразу несколькими потоками.
      /// Для исключения многократной параллельной инициализации поток начнет работу
      /// только в случае, если до этого процесс вообще завершен
      lock (processLock)
      {
        // An exited holder is cleared so a new one can start; a live one means there is nothing to
        // do.
        if (currentProcess != null)
        {
          if (currentProcess.HasExited)
          {
            log.InfoFormat("ScheduleStartProcess. Текущий процесс неожиданно завершен. id={0}", currentProcess.Id);
            ClearProcessData(); 
          }
          else
          {
            log.DebugFormat("ScheduleStartProcess. Уже есть активный процесс");
            return;
          }
        }
      }

      // The lock is released before queuing. If several threads queue a start, the null check in
      // InitProcess lets only the first create a process.
      log.InfoFormat("ScheduleStartProcess. Ставим в очередь задачу на инициализацию процесса");      
      // Стартуем из тредпула, чтобы не тормозить процесс
      ThreadPool.QueueUserWorkItem(s => SafeInitProcess());
    }

    /// <summary>
    /// Очищает данные о текущем процессе.
    /// Необходимо вызывать после завершения процесса или возникновения исключительной ситуации.
    /// </summary>
    private void ClearProcessData()
    {
      // Unsubscribing process_Exited stops a dropped holder's later exit from triggering another
      // restart.
      if (currentProcess != null)
      {
        currentProcess.Exited -= process_Exited;
        currentProcess = null;
      }
    }

    /// <summary>
    /// Поставить процесс в очередь на остановку
    /// </summary>
    private void ScheduleStopProcess(IProcessHolder process)
    {
      log.InfoFormat("Ставим в очередь на остановку процесс {0}", process.Id);
      // Clearing only when the holder is still current keeps a stop of an older holder from
      // dropping its replacement.
      lock (processLock)
        if (process == currentProcess)
          ClearProcessData();

      // Stopping runs on the thread pool, so the caller, which may be inside processLock, does not
      // wait for the process to end.
      ThreadPool.QueueUserWorkItem(StopProcess, process);
    }

    private void SafeInitProcess()
    {
      log.InfoFormat("Начинаем фоновую инициализацию 32-битной подсистемы");
      // A System32Exception ends this background attempt without rescheduling; a later public call
      // starts a process through EnsurePool.
      try
      {
        // false: a restart request during this setup is logged and uses up an attempt, rather than
        // nesting another restart.
        InitProcess(false);
      }
      catch (System32Exception)
      {
        // При этом исключении мы уже будем логгировать ошибки
      }
      catch (Exception ex)
      {
        // Other exceptions reschedule after the pause, so starting repeats at least ten seconds
        // apart until it succeeds. After Dispose, CheckDisposed throws ObjectDisposedException,
        // which lands here, and ScheduleStartProcess then returns without queuing.
        log.Warn("SafeInitProcess. Ошибка при инициализации процесса", ex);
        // Без этого был слишком быстрый рестарт процесса, что приводило к 
        // бесконечному рестарту и замусориванию таска
        Thread.Sleep(TimeSpan.FromSeconds(10));
        ScheduleStartProcess();
      }
    }

    /// <summary>
    /// Установить параметры процесса
    /// </summary>    
    private void SetupParameters(bool allowRecursion)
    {
      // The version check and info gathering run before the subsystem is contacted; a failure here
      // propagates, and InitProcess clears the holder.
      _dataManager.RepositoryManager.EnsureServerVersion();
      var info = new InitInfo
      {
        LicenseManagerServer = licenseManagerPath,
        DSInfo = DataLayer.DocumentServer.DefaultDocumentServerProvider.GetServerInfo(_dataManager),
        ExchInfo = ExchangeWrapper.GetExchangeInfo(_dataManager),
        SecurityInfo = GetSecurityInfo(),
        ReportInfo = ReportManager.GetReportInfo(_dataManager)
      };
      // The delegate returns true only because StdCall requires a result type.
      StdCall(s =>
      {
        s.Init(info);
        return true;
      }, allowRecursion, RETRY_ON_INIT);
    }
    
    /// <summary>
    /// Builds the security part of InitInfo from application settings, read anew on each process
    /// setup.
    /// </summary>
    private TalbeVia.Server.DataLayer.Interfaces.x86.SecurityInfo GetSecurityInfo()
    {
      return new TalbeVia.Server.DataLayer.Interfaces.x86.SecurityInfo
      {
        Enabled = AppSettingsHelper.GetAppSettingsBool("SecurityEnabled", false),
        Path = AppSettingsHelper.GetAppSettingsString("SecuritySystemDirectory", null, true),
        SecurityID = AppSettingsHelper.GetAppSettingsString("SecurityID", "3887ca5c-7358-4430-9700-24782128ee62"),
        Prefix = AppSettingsHelper.GetAppSettingsString("SecurityPrefix", "disk"),
        Container = AppSettingsHelper.GetAppSettingsString("SecurityContainer", null, true),
        Password = AppSettingsHelper.GetAppSettingsString("SecurityPassword", string.Empty),
        UseContainer = AppSettingsHelper.GetAppSettingsBool("OpenSecurityContainer", false)
      };
    }

    /// <summary>
    /// Stops the holder, then starts a replacement on the calling thread. When the holder is
    /// current, the stop clears currentProcess first, so InitProcess does not return early.
    /// </summary>
    private void RestartProcess(IProcessHolder process)
    {
      ScheduleStopProcess(process);
      InitProcess(false);
    }

    /// <summary>
    /// Runs on the thread pool with the holder as state; stop errors are only logged, since the
    /// holder is already detached.
    /// </summary>
    private void StopProcess(object state)
    {
      var process = state as IProcessHolder;
      log.InfoFormat("Начинаем остановку процесса {0}", process.Id);
      try
      {
        process.StopProcess();
      }
      catch (Exception ex)
      {
        log.InfoFormat("Ошибка остановке процесса {0}: {1}", process.Id, ex);
      }
    }
    
    /// <summary>
    /// Passed to the factory and called at the start of InitProcess; it throws once Dispose has
    /// run.
    /// </summary>
    private void CheckDisposed()
    {
      if (disposed)
        throw new ObjectDisposedException("32-битная подсистема остановлена");
    }

    private void process_Exited(object sender, EventArgs e)
    {
      var exitedProcess = sender as IProcessHolder;
      if (exitedProcess == null)
        return;

      log.InfoFormat("Получено событие о завершении процесса {0}", exitedProcess.Id);
      ///обработка неожиданного закрытия процесса
      var processHolder = currentProcess;
      if (processHolder == null)
        return;
      // Events from any holder other than the current one are ignored, so an old process finishing
      // its scheduled stop restarts nothing.
      if (processHolder.Id != exitedProcess.Id)
        return;

      // The stop clears currentProcess first, so ScheduleStartProcess finds no holder and queues a
      // new start.
      ScheduleStopProcess(currentProcess);
      ScheduleStartProcess();
    }

    #endregion methods

    #region StdCall mechanism

    /// <summary>
    /// Returns the current holder, or starts one on the calling thread; it throws if that start
    /// left no holder.
    /// </summary>
    private IProcessHolder EnsurePool()
    {
      var process = currentProcess;
      if (process != null)
        return process;

      InitProcess(false);
      process = currentProcess;
      if (process != null)
        return process;

      throw new System32Exception("Не получилось инициализировать 32-битную подсистему", log);
    }

    /// <summary>
    /// Public calls get RETRY_ON_CALL attempts and may restart the process.
    /// </summary>
    private T StdCall<T>(Func<IDorvaDor32, T> method)
    {
      return StdCall(method, true, RETRY_ON_CALL);
    }

    /// <summary>
    /// Exceptions other than communication ones propagate at once. Example: with retries 3 and a
    /// live process that keeps failing with communication errors, there are three attempts, each
    /// followed by a 500 ms sleep, and then System32Exception.
    /// </summary>
    private T StdCall<T>(Func<IDorvaDor32, T> method, bool allowRecursion, int retries)
    {
      for (int i = 0; i < retries; i++)
      {
        IProcessHolder process = null;
        try
        {
          process = EnsurePool();          
          // Disposing the holder hands the channel back to the pool.
          using (var holder = process.Get())
          {
            var result = method(holder.Object);
            _faultPolicy.GoodCall();
            return result;
          }
        }
        catch (System.ServiceModel.FaultException<ShutdownRequest>)
        {
          // This catch must come before FaultException, which the generic type derives from. A
          // shutdown request uses up an attempt without the 500 ms sleep.
          log.Info("От подсистемы получен запрос на перезапуск");
          // With allowRecursion false no restart is made here; the error is logged and the try
          // is used up.
          if (!allowRecursion)
          {
            log.Error("От подсистемы получен запрос на перезапуск в процессе инциализации");
          }
          else
          {
            RestartProcess(process);
          }
        }
        catch (System.ServiceModel.FaultException)
        {
          // Other faults are replies from the service, so they reach the caller without a retry or
          // restart; this catch must come before CommunicationException, their base type.
          throw;
        }
        catch (System.ServiceModel.CommunicationException commEx)
        {
          // процесс мог неожиданно умереть, тогда надо перезапустить
          // может случиться любая беда, рестарт необходим.
          if (process != null && process.HasExited)
          {
            // Restarts happen only when allowRecursion is true; otherwise the attempt is simply
            // retried after the sleep.
            if (allowRecursion)
            {
              log.Warn("StdCall. Process exited. Restart", commEx);
              RestartProcess(process);
            }
          }
          else if (process != null && _faultPolicy.RestartOnBadCall())
          {
            // While the process is alive, the fault policy decides whether this error warrants a
            // restart.
            if (allowRecursion)
            {
              log.Warn("StdCall. Nth Communication error. Restart", commEx);
              RestartProcess(process);
            }
          }
          log.Info("StdCall. 1st Communication error. Sleep", commEx);
          // Every communication error, restarted or not, pauses 500 ms before the next attempt.
          Thread.Sleep(500);
        }
      }
      // Reached when every attempt ended in a handled fault or communication error.
      throw new System32Exception("Не удалось инициализировать 32-битную подсистему", log);
    }

    #endregion

    #region Вызовы 32-битной подсистемы

    /// <summary>
    /// Each property read here is a cross-process call through StdCall, so it can block, retry and
    /// restart the subsystem.
    /// </summary>
    public bool IsLicencedUsersLimitExceeded
    {
      get { return StdCall(s => s.IsLicencedUsersLimitExceeded); }
    }

    public bool IsServerLicenceValid
    {
      get { return StdCall(s => s.IsServerLicenceValid); }
    }

    public string GetReportParameters(int id, string languagePrefix, string login, string password, string sqlType, string database)
    {
      return StdCall(s => s.GetReportParameters(id, languagePrefix, login, password, sqlType, database));
    }

    public string CheckReportParameters(int id, string login, string password, string sqlType, string database, string parametersXml)
    {
      return StdCall(s => s.CheckReportParameters(id, login, password, sqlType, database, parametersXml));
    }

    public string CreateReport(int id, string login, string password, string sqlType, string database, string parametersXml)
    {
      return StdCall(s => s.CreateReport(id, login, password, sqlType, database, parametersXml));
    }

    public string ExportObject(int exportOption, int objectID, out string description)
    {
      // Out parameters cannot be used inside a lambda, so values pass through locals, and only the
      // successful attempt's output is copied out.
      string descriptionResult = null;
      var result = StdCall(s =>
      {
        string desc;
        var exported = s.ExportObject(exportOption, objectID, out desc);
        descriptionResult = desc;
        return exported;
      });
      description = descriptionResult;
      return result;
    }

    public string ExportManuals(int exportOption, string objectTypeID)
    {
      return StdCall(s => s.ExportManuals(exportOption, objectTypeID));
    }

    public string ExportObjects(int exportOption, string vocabularyObjectIDs)
    {
      return StdCall(s => s.ExportObjects(exportOption, vocabularyObjectIDs));
    }

    public string ExportDocument(int exportOption, int docID, out string description, out string fieldNames)
    {
      string descriptionResult = null;
      string fieldNamesResult = null;
      var result = StdCall(s =>
      {
        string desc, names;
        var exported = s.ExportDocument(exportOption, docID, out desc, out names);
        descriptionResult = desc;
        fieldNamesResult = names;
        return exported;
      });
      description = descriptionResult;
      fieldNames = fieldNamesResult;
      return result;
    }

    public int ImportDocument(string xml, int journalId, ImportDocumentOptions options)
    {
      return StdCall(s => s.ImportDocument(xml, journalId, options));
    }

    public SignInfo GetSignInfo(byte[] signature)
    {
      return StdCall(s => s.GetSignInfo(signature));
    }

    public int VerifyFileSign(string filePath, byte[] signature)
    {
      return StdCall(s => s.VerifyFileSign(filePath, signature));
    }

    public byte[] CertifySignature(byte[] clientSignature)
    {
      return StdCall(s => s.CertifySignature(clientSignature));
    }

    public DateTime? LicenseDate
    {
      get { return StdCall(s => s.LicenseDate); }
    }

    #endregion

    #endregion Методы
  }
}
