/*
 * Puts a lazily loaded native security library behind a context that signs, verifies, encrypts and
 * decrypts for the current user. Each adapter operation first runs CheckInitialized, which loads
 * the library and initializes it from the configuration provider on first use. Signing, encryption
 * and decryption also run CheckSID. State moves through NotInitialized, Loaded, Initialized,
 * InitFailed and Disabled, and Close returns it to NotInitialized. A static lock object guards the
 * state changes, and _isLocked rejects a nested Initialize or Configure on the same thread, which
 * the reentrant lock alone would let through.
 */
using System;
using System.Threading;
using TalbeVia.Security.Client;
using System.IO;
using TalbeVia.Security.Client.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Security.Client
{
	public sealed class SecurityContext : ISecurityContext
	{
		#region debug

		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SecurityContext));

		#endregion

		#region members

		/// <summary>
		/// Static, so one lock is shared by every SecurityContext instance, test instances
		/// included.
		/// </summary>
		private static object _syncRoot;
		private const string UserSIDAttr = "SID";
		private const string ConfigurationProviderTypeParameter = "SecurityConfigurationProviderType";

		/// <summary>
		/// Объект используемый для синхронизации операций
		/// </summary>
		private object SyncRoot
		{
			get
			{
				// Created lazily with CompareExchange: if two threads race, both receive whichever
				// object was stored first.
				if (_syncRoot == null)
				{
					var newObject = new object();
					var oldObject = Interlocked.CompareExchange(ref _syncRoot, newObject, null);
					if (oldObject != null) return oldObject;
					return newObject;
				}
				return _syncRoot;
			}
		}

		// флаг блокировки выполнения
		private bool _isLocked;

		private SecurityContextState _state;

		// SecurityContextState - режим выполнения операций с ПД
		internal SecurityContextState State
		{
			get { return _state; }
			// Setting Disabled also clears Enabled, so later operations fail with SS_RES_DISABLED;
			// only the constructors set Enabled.
			set 
			{ 
				_state = value;
				if (_state == SecurityContextState.Disabled)
				{
					Enabled = false;
				}
			}
		}

		private readonly string _libraryPath;

		/// <summary>
		/// When true, Initialize logs that no container is used and marks the context Initialized
		/// before calling the library.
		/// </summary>
		private bool _containerLess;

		internal ISecurityLibrary Library { get; set; }

		#endregion

		#region construction

		/// <summary>
		/// Reading Configuration.Enabled here creates the configuration provider before any user is
		/// assigned, so the provider starts with a null CurrentUserInfo.
		/// </summary>
		public SecurityContext()
		{
			// старт в нормальном режиме, ошибки любых операций самостоятельно
			_isLocked = false;
			// конфигурация
			Enabled = Configuration.Enabled;
			State = Enabled ? SecurityContextState.NotInitialized : SecurityContextState.Disabled;
		}

		/// <summary>
		/// Конструктор для тестирования
		/// </summary>
		/// <param name="enabled">режим работы</param>
		/// <param name="libraryPath"></param>
		/// <param name="noContainer">без контейнера</param>
		public SecurityContext(bool enabled, string libraryPath, bool noContainer)
		{
			_containerLess = noContainer;
			// A non-empty _libraryPath overrides the configured directory in
			// GetSecurityServiceLibraryDirectory.
			_libraryPath = libraryPath;
			_isLocked = false;
			Enabled = enabled;
			State = Enabled ? SecurityContextState.NotInitialized : SecurityContextState.Disabled;
		}

		#endregion

		#region Properties & metods

		private static ISecurityContext _context;

		public static ISecurityContext Current
		{
			get
			{
				// A thread that loses the race drops its instance, and that instance's constructor
				// loaded no library.
				if (_context == null)
				{
					var newObject = new SecurityContext();
					var oldObject = Interlocked.CompareExchange(ref _context, newObject, null);
				}
				return _context;
			}
		}

		/// <summary>
		/// After this call, the next read of Current builds a fresh context.
		/// </summary>
		public static void DisposeCurrent()
		{
			if (_context == null) return;
			log.Debug("DisposeCurrent");
			_context.Dispose();
			_context = null;
		}

		public static string SecuritySystemName
		{
			get { return String.Empty; }
		}

		IUserInfo _currentUserInfo;

		public IUserInfo CurrentUserInfo
		{
			get { return _currentUserInfo; }
			// Also pushes the user into the configuration provider, creating the provider if
			// needed; the Configuration getter copies the user in again whenever Close forces a
			// new provider.
			set
			{
				_currentUserInfo = value;
				Configuration.CurrentUserInfo = value;
			}
		}


		ISecurityConfigurationProvider _configuration;

		private ISecurityConfigurationProvider Configuration
		{
			get
			{
				if (_configuration == null)
				{
					_configuration = CreateSecurityProvider();
					_configuration.CurrentUserInfo = CurrentUserInfo;
				}
				return _configuration;
			}
		}

		public bool Enabled { get; private set; }

		public bool Initialized
		{
			get
			{
				bool result;
				lock(SyncRoot)
				{
					result = State == SecurityContextState.Initialized;
				}
				return result;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Close resets State to NotInitialized and keeps Enabled, so the context can be
		/// initialized again later.
		/// </summary>
		public void Dispose()
		{
			log.Info("Dispose");
			lock (SyncRoot)
			{
				Close();
			}
		}

		#endregion

		#region Адаптер к реализации, выполняющей безопасные операции

		
		/// <summary>
		/// These getters initialize on demand through CheckInitialized, so reading UserSID may load
		/// and initialize the native library.
		/// </summary>
		public string UserSID
		{
			get
			{
				lock (SyncRoot)
				{
					CheckInitialized();
					return Library.UserSID;
				}
			} 
		}
		public string Container
		{
			get
			{
				lock (SyncRoot)
				{
					CheckInitialized();
					return Library.Container;
				}
			}
		}

		public string Prefix
		{
			get
			{
				lock (SyncRoot)
				{
					CheckInitialized();
					return Library.Prefix;
				}
			}
		}

		/// <summary>
		/// Preconditions are Enabled, not yet Initialized, and no Initialize or Configure in
		/// progress on this thread; each violation throws SecurityClientException with the matching
		/// code.
		/// </summary>
		public void Initialize(string userSID, string container, string prefix, string password)
		{
			// контекст новой библиотеки инициализируется его редактируемыми свойствами 
			if (!Enabled)
			{
				throw new SecurityClientException(SecurityResult.SS_RES_DISABLED, log);
			}

			lock (SyncRoot)
			{
				// проверка на одновременное обращение к операции
				if (_isLocked)
				{
					throw new SecurityClientException(SecurityResult.SS_RES_RECURSION, log);
				}
				if (Initialized)
				{
					throw new SecurityClientException(SecurityResult.SS_RES_ALREADY_INITIALIZED, log);
				}

				try
				{
					// включение режима блокировки операций
					_isLocked = true;

					// загрузка библиотеки безопасности
					LoadLibrary();

					// Only Loaded or InitFailed continue; InitFailed permits a retry because
					// LoadLibrary keeps the library already loaded. Any other state returns
					// without an exception, which CheckInitialized turns into
					// SS_RES_NOT_INITIALIZED.
					if (State != SecurityContextState.Loaded)
						if (State != SecurityContextState.InitFailed)
						{
							log.WarnFormat("Метод Initialize, Неверное состояние SecurityContext: {0}", State);
							return;
						}
					if (_containerLess)
					{
						log.Info("Initialize. Container is not used.");
						State = SecurityContextState.Initialized;
					}

					// проба инициализации библиотеки
					try
					{
						log.InfoFormat("Initialize: userSID `{0}`, container `{1}`, prefix `{2}`, null password {3}", userSID, container, prefix, password == null);
						Library.Initialize(userSID, container, prefix, password);
						State = SecurityContextState.Initialized;
					}
					catch (Exception)
					{
						// Example: a first failed call moves Loaded to InitFailed; a second call
						// skips loading, passes the state check and retries Library.Initialize.
						Fail();
						throw;
					}
				}
				finally
				{
					// Cleared even on failure, so later calls are not rejected with
					// SS_RES_RECURSION.
					_isLocked = false;
				}
			}
		}

		public void Configure(string userSID, string container, string prefix, IUserInfo userInfo)
		{
			if (!Enabled)
			{
				throw new SecurityClientException(SecurityResult.SS_RES_DISABLED, log);
			}

			lock (SyncRoot)
			{
				// Logs and returns without throwing when no library is loaded.
				if (Library == null) 
				{
					log.Error("Метод Configure, библиотека безопасности не инициализирована");
					return;
				}

				// проверка на одновременное обращение к операции
				if (_isLocked)
				{
					throw new SecurityClientException(SecurityResult.SS_RES_RECURSION, log);
				}
				try
				{
					// включение режима блокировки операций
					_isLocked = true;

					// конфигурация библиотеки безопасности
					Library.Configure(userSID, container, prefix, userInfo);

					// Copies the values the library settled on into the configuration provider.
					Configuration.Prefix = Library.Prefix;
					Configuration.Container = Library.Container;

					// библиотека должна переинициализироваться
					Close();
				}
				finally
				{
					_isLocked = false;
				}
			}
		}

		/// <summary>
		/// When initialized, reapplies the library's current values. Otherwise the values are read
		/// from CurrentUserInfo, which must be non-null, and from the configuration, and the
		/// library is loaded first because the Configure overload returns early without one.
		/// </summary>
		public void Configure()
		{
			if (Initialized)
			{
				Configure(UserSID, Container, Prefix, CurrentUserInfo);
				return;
			}
			// для конфигурирования библиотека не нужна
			var userSID = CurrentUserInfo.SecurityID;
			var prefix = Configuration.Prefix;
			var container = Configuration.Container;
			LoadLibrary();
			Configure(userSID, container, prefix, CurrentUserInfo);
		}


		/// <summary>
		/// Подписание файла ПАК СКЗИ
		/// </summary>
		public byte[] SignFile(string fileName, TalbeVia.Common.Interfaces.CommonTypes.SignFormat format)
		{
			// CheckSID repeats CheckInitialized and then requires the container's SID to equal the
			// current user's SID.
			CheckInitialized();
			CheckSID();
			return Library.SignFile(fileName, format);
		}

		/// <summary>
		/// Подписание буффера ПАК СКЗИ
		/// </summary>
		public byte[] SignBuffer(byte[] buffer, TalbeVia.Common.Interfaces.CommonTypes.SignFormat format)
		{
			CheckInitialized();
			CheckSID();
			return Library.SignBuffer(buffer, format);
		}

		/// <summary>
		/// Проверка подписи файла ПАК СКЗИ
		/// </summary>
		public SignCheckResult VerifyFileSign(string fileName, byte[] signature)
		{
			CheckInitialized();
			CheckSID();
			return Library.VerifyFileSign(fileName, signature);
		}

		public SignCheckResult VerifyBufferSign(byte[] buffer, byte[] signature)
		{
			// Unlike VerifyFileSign, this needs only initialization; no SID comparison is made.
			CheckInitialized();
			return Library.VerifyBufferSign(buffer, signature);
		}

		public SignCheckResult GetFileSignStatus(string fileName, byte[] signature)
		{
			CheckInitialized();
			return Library.GetFileSignStatus(fileName, signature);
		}

		public SignCheckResult GetBufferSignStatus(byte[] buffer, byte[] signature)
		{
			CheckInitialized();
			return Library.GetBufferSignStatus(buffer, signature);
		}

		public void EncodeFile(string sourceFileName, string targetFileName, CryptUserInfo[] cryptUsers)
		{
			CheckInitialized();
			CheckSID();
			Library.EncodeFile(sourceFileName, targetFileName, cryptUsers);
		}

		public void DecodeFile(string sourceFileName, string targetFileName, byte[] key)
		{
			CheckInitialized();
			CheckSID();
			Library.DecodeFile(sourceFileName, targetFileName, key);
		}

		public CryptUserInfo[] CryptCheckRecipients(string[] userSiDs)
		{
			CheckInitialized();
			CheckSID();
			return Library.CryptCheckRecipients(userSiDs);
		}

		/// <summary>
		/// Reading signature details needs an initialized library but no SID match.
		/// </summary>
		public SignInfo GetSignInfo(byte[] signature, bool loadCertificate)
		{
			CheckInitialized();
			return Library.GetSignInfo(signature, loadCertificate);
		}

		public ExtSignInfo GetExtSignInfo(byte[] signature)
		{
			CheckInitialized();
			return Library.GetExtSignInfo(signature);
		}

		public FullSignatureInfoEx GetFullSignatureInfoEx(byte[] signature)
		{
			CheckInitialized();
			return Library.GetFullSignatureInfoEx(signature);
		}

		public void CalculateMarkands(byte[] markand, CryptUserInfo[] cryptUsers)
		{
			CheckInitialized();
			CheckSID();

			Library.CalculateMarkands(markand, cryptUsers);
		}

		#endregion

		#region helper methods

		/// <summary>
		/// Double-checked: the first Initialized read returns before CheckInitialized takes
		/// SyncRoot itself, and the recheck inside the lock stops two threads from both
		/// initializing. Parameters come from CurrentUserInfo.SecurityID and the configuration's
		/// prefix, container and password. Initialize can return without initializing, so the final
		/// check throws SS_RES_NOT_INITIALIZED.
		/// </summary>
		public void CheckInitialized()
		{
			if (!Enabled)
			{
				throw new SecurityClientException(SecurityResult.SS_RES_DISABLED, log);
			}
			if (Initialized) return;

			lock (SyncRoot)
			{
				if (Initialized) return;

				// для инициализации библиотеки требуется определить параметры инициализации
				// поэтому производится инициализация с чтением настроек
				string userSID = CurrentUserInfo.SecurityID;
				string prefix = Configuration.Prefix;
				string container = Configuration.Container;
				string password = Configuration.Password;

				Initialize(userSID, container, prefix, password);
				if (!Initialized)
				{
					throw new SecurityClientException(SecurityResult.SS_RES_NOT_INITIALIZED, log);
				}
			}
		}

		/// <summary>
		/// String inequality is ordinal and case-sensitive, and null differs from any non-null SID;
		/// a mismatch throws SecurityConfigurationException with SS_RES_CONTEXT_WRONG_USER_ID.
		/// </summary>
		public void CheckSID()
		{
			CheckInitialized();
			if (UserSID != CurrentUserInfo.SecurityID)
			{
				log.ErrorFormat("CheckSID: container sid: {0}, user sid: {1}", UserSID, CurrentUserInfo.SecurityID);
				throw new SecurityConfigurationException(SecurityResult.SS_RES_CONTEXT_WRONG_USER_ID, log);
			}
		}

		#endregion

		
		/// <summary>
		/// Allowed only from NotInitialized or InitFailed; from any other state it logs and leaves
		/// State unchanged.
		/// </summary>
		internal void Disable()
		{
			if (State != SecurityContextState.NotInitialized)
				if (State != SecurityContextState.InitFailed)
			{
				log.WarnFormat("Метод Initialize, Неверное состояние SecurityContext: {0}", State);
				return;
			}

			State = SecurityContextState.Disabled;
		}

		/// <summary>
		/// Loaded becomes InitFailed and keeps the library for a retry, NotInitialized becomes
		/// Disabled, which also clears Enabled, and any other state is only logged.
		/// </summary>
		internal void Fail()
		{
			if (State == SecurityContextState.Loaded)
			{
				State = SecurityContextState.InitFailed;
				return;
			}
			if (State == SecurityContextState.NotInitialized)
			{
				State = SecurityContextState.Disabled;
				return;
			}
			log.WarnFormat("Метод Fail, Неверное состояние SecurityContext: {0}", State);
		}

		/// <summary>
		/// Does nothing when the context is disabled or a library is already loaded, so repeated
		/// calls keep one library. On failure it sets InitFailed while Library stays null, then
		/// rethrows; Initialize calls LoadLibrary outside its inner try, so Fail is not run for
		/// this case.
		/// </summary>
		internal void LoadLibrary()
		{
			if (!Enabled || Library != null)
				return;

			try
			{
				log.Info("LoadLibrary");
				var api = new SecurityApi(GetSecurityServiceLibraryDirectory());
				Library = new SecurityLibrary(api);
				State = SecurityContextState.Loaded;
			}
			catch
			{
				State = SecurityContextState.InitFailed;
				throw;
			}
		}

		/// <summary>
		/// Does nothing when no library is loaded. Clearing _configuration makes the next
		/// Configuration access create a new provider through CreateSecurityProvider.
		/// </summary>
		internal void Close()
		{
			if (Library == null) return;
			Library.Dispose();
			Library = null;
			_configuration = null;
			State = SecurityContextState.NotInitialized;
		}

		/// <summary>
		/// Appends the absolute directory to the process PATH unless PATH already contains it as a
		/// substring. For example, PATH "C:\A" with "lib" resolved under current directory C:\app
		/// becomes "C:\A;C:\app\lib". The method returns the unresolved directory.
		/// </summary>
		private string GetSecurityServiceLibraryDirectory()
		{
			string directory = string.IsNullOrEmpty(_libraryPath) ? Configuration.SecuritySystemDirectory : _libraryPath;
			var pathEnv = Environment.GetEnvironmentVariable("PATH");
			var directoryFull = Path.GetFullPath(directory);
			log.InfoFormat("GetSecurityServiceLibraryDirectory: _libraryPath `{0}`, directory `{1}`, path `{2}`, pathEnv `{3}`", _libraryPath, directory, directoryFull, pathEnv);
			if (pathEnv.IndexOf(directoryFull) < 0)
			{
				pathEnv = pathEnv + ';' + directoryFull;
				Environment.SetEnvironmentVariable("PATH", pathEnv);
			}
			return directory;
		}

		#endregion

		public void BeginOperation()
		{
			CheckInitialized();
			Library.BeginOperation();
		}

		public void BeginDocOperation()
		{
			CheckInitialized();
			Library.BeginDocOperation();
		}

		public byte[] CertifySignature(byte[] clientSignature)
		{
			CheckInitialized();
			return Library.CertifySignature(clientSignature);
		}



        /// <summary>
        /// Builds a new provider on each call, independent of any context instance.
        /// </summary>
        public static bool ReadSecurityEnabled()
        {
            return  CreateSecurityProvider().Enabled;
        }


        /// <summary>
        /// Creates the provider type named by the SecurityConfigurationProviderType app setting and
        /// falls back to ConfigurationProvider when that yields null.
        /// </summary>
        public static ISecurityConfigurationProvider CreateSecurityProvider()
        {
            return AppSettingsHelper.CreateInstanceFromSettings<ISecurityConfigurationProvider>(ConfigurationProviderTypeParameter)
                ?? new ConfigurationProvider();
        }

		public static string GetSecurityLibraryName()
		{
			return SecurityApi.GetSecurityLibraryName();
		}
	}
}
