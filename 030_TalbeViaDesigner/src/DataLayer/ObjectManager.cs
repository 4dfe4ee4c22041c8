/*
 * Provides the designer's single shared entry point to the server: one lazily created
 * ObjectManager that owns a DataManager and a process-wide client repository manager. The
 * constructor picks a synchronization context for the DataManager, preferring the current UI
 * context, then the shared client context, and creating a Windows Forms context if neither exists.
 * Callers first call OpenConnection, then Authenticate, which also synchronizes the repository;
 * both return false after logging on failure. GetObjectTypeID reads the object type list from the
 * server once, caches it, and answers later name lookups from that table.
 */
using System;
using System.Data;
using System.Reflection;
using TalbeVia.DataLayer;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Connection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using log4net;
using TalbeVia.Designer.Interfaces;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using System.Threading;

namespace TalbeVia.Designer.DataLayer
{
    public sealed class ObjectManager : IObjectManager
    {
        #region Vars

        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static IObjectManager _instance;
        private DataTable _objectTypes;
        /// <summary>
        /// Static, so every ObjectManager instance exposes the same repository manager.
        /// </summary>
        private static IClientRepositoryManager repositoryManager = new ClientRepositoryManager();

        #endregion
        #region Singleton

        private ObjectManager()
        {
            // Null means the constructor is running off a Windows Forms UI thread.
            SynchronizationContext wfContext = SynchronizationContext.Current;
            // Если не удалось определить синхронизационный контекст, значит, что это не GUI-приложение, поэтому используем контекст из Common.Client.CommonTypes
            if (wfContext == null)
            {
                wfContext = ClientSynchronizationContext.CurrentContext;
            } 
            
            if ( wfContext == null )
            {
                // The new context is stored in the shared slot, so later lookups reuse it instead
                // of creating another.
                ClientSynchronizationContext.CurrentContext = 
                    new System.Windows.Forms.WindowsFormsSynchronizationContext();
                wfContext = ClientSynchronizationContext.CurrentContext;
            }
            DataManager = new DataManager(wfContext, repositoryManager);
        }

        /// <summary>
        /// Доступ к объекту класса ObjectManager
        /// </summary>
        public static IObjectManager Instance
        {
            get
            {
                // Created on the first read; the internal setter lets code in this assembly
                // replace the instance, and later reads return that replacement.
                if (_instance == null)
                    _instance = new ObjectManager();
                return _instance;
            }
            internal set
            {
                _instance = value;
            }
        }

        #endregion

        #region IObjectManager Members

        public IDataManager DataManager
        {
            get;
            private set;
        }

        public IClientRepositoryManager RepositoryManager
        {
            get { return repositoryManager; }
        }

        public bool OpenConnection(IAuthenticationLogger authenticationLogger)
        {
            authenticationLogger.SetSplashMessage("Соединение с сервером...");
            try
            {
                // Any exception is logged and turned into false; the caller gets no exception
                // details.
                DataManager.NewConnection(null);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка соединения с сервером", ex);
                return false;
            }
            return true;
        }

        public bool Authenticate(AuthenticationData authentication, IAuthenticationLogger authenticationLogger)
        {
            authenticationLogger.SetSplashMessage("Проверка имени пользователя и пароля...");
            try
            {
                DataManager.Authenticate(authentication);
            }
            catch (Exception ex)
            {
                // The failure type only chooses the log message and level, licence problems being
                // logged as warnings; every case returns false.
                if (ex is TalbeVia.Common.Interfaces.Exceptions.AuthenticationException)
                {
                    log.Error("Метод Authenticate: Произошла ошибка аутентификации при входе в систему...", ex);
                }
                else if (ex is TalbeVia.Common.Interfaces.Exceptions.AccessDeniedException)
                {
                    log.Error("Метод Authenticate: Произошла ошибка авторизации при входе в систему...", ex);
                }
                else if (ex is TalbeVia.Common.Interfaces.Exceptions.LicenceException)
                {
                    log.Warn("Метод Authenticate: Произошла ошибка при проверке лицензии пользователя...", ex);
                }
                else
                {
                    log.Error("Метод Authenticate: Неизвестная ошибка...", ex);
                }
                return false;
            }
            authenticationLogger.SetSplashMessage("Синхронизация репозитория...");
            // Runs only after a successful authentication; exceptions from synchronization are not
            // caught here and reach the caller.
            DataManager.SynchronizeRepository(Instance.RepositoryManager);
            authenticationLogger.SetSplashMessage("Проверка прав пользователя...");

            return true;
        }

        public int GetObjectTypeID(string objectTypeName)
        {
            // The table is cached only after a successful load; each failure path returns -1 and
            // leaves _objectTypes null, so the next call retries the request.
            if (_objectTypes == null)
            {
                IRequestBuilder builder = DataManager.CreateRequestBuilder();

                IActionBuilder actionBuilder =
                    builder.CreateReadAction(
                        "VOCABULARIESLIST",
                        GuidHelper.GetGuid("9148A97E-0000-0000-0000-000000000000"),
                        false);

                // The dataset and table names set here are the keys used to read the result back
                // after completion.
                actionBuilder.DataSetName = "ObjectTypesDataSet";
                IObjectBuilder objBuilder = actionBuilder.ObjectNode;
                // The root node loads no links; only the OBJECTTYPES child is loaded, in minimal
                // mode, into the ObjectTypes table.
                objBuilder.LoadMode = LinkLoadMode.None;
                objBuilder = objBuilder.CreateChild("OBJECTTYPES");
                objBuilder.TableName = "ObjectTypes";
                objBuilder.LoadMode = LinkLoadMode.Minimal;

                IRequestProcessing processing = builder.Prepare();
                // Set before Execute so the result is kept and can be fetched with GetDataSet once
                // WaitForComplete returns.
                processing.StoreData = true;
                if (!builder.Execute())
                {
                    log.Error("Метод GetObjectTypeID: не удалось запустить запрос на выполнение действия чтения.");
                    return -1;
                }

                // Blocks the calling thread until the server request finishes.
                processing.WaitForComplete();

                DataSet set = processing.GetDataSet("ObjectTypesDataSet");
                if (set == null)
                {
                    log.Error("Метод GetObjectTypeID: не удалось получить данные с сервера.");
                    return -1;
                }

                _objectTypes = set.Tables["ObjectTypes"];
                if (_objectTypes == null)
                {
                    log.Error("Метод GetObjectTypeID: таблица с типами объектов не найдена.");
                    return -1;
                }

                // Makes the Name filter below match regardless of letter case.
                _objectTypes.CaseSensitive = false;
            }

            // Null becomes an empty name, and single quotes are doubled for the filter syntax,
            // e.g. A'B becomes Name = 'A''B'.
            DataRow[] rows = _objectTypes.Select("Name = '" + (objectTypeName ?? string.Empty).Replace("'", "''") + "'");
            // Both no match and several matches give -1, so only a unique name yields an id.
            if (rows.Length != 1)
                return -1;

            return rows[0].AsInt("ID");
        }

        #endregion
    }
}
