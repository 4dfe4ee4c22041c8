/*
 * Holds one process-wide repository manager that loads a RepositoryClass from XML module files in
 * a modules directory, saves it back, and turns it into XmlDocument modules whose version
 * attribute is derived from their content. The constructor builds an initial repository without
 * loading any module. LoadServerVersion then replaces it from the main repository file plus
 * blank-suffix files, and LoadFinalVersion replaces it from a Groups file and Module files that
 * share a configured suffix. File names and suffixes come from appSettings, with constants as
 * fallback. XmlModules is shared state: LoadXmlModules or ConvertRepositoryToXmlModules must fill
 * it before CalculateVersion or SaveXmlModules use it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.Repository;
using RepositoryClass = TalbeVia.Server.Repository.RepositoryClass;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    /// <summary>
    /// Экземпляр загрузчика репозитория
    /// </summary>
    public class RGenRepositoryManager : IRGenRepositoryManager, IRepositoryManager
    {
        #region FIELDS

        /// <summary>
        /// Fallback when the appSettings key NewRepository is empty or missing; LoadFinalVersion
        /// builds both the Groups file name and the Module* mask from it.
        /// </summary>
        private const string DefaultNewRepositorySuffix = "NewRepository.xml";
        /// <summary>
        /// Fallback when the appSettings key Repository is empty or missing; LoadXML loads this
        /// file as module MAIN.
        /// </summary>
        private const string DefaultRepositoryXml = "Repository.xml";
        /// <summary>
        /// Fallback when the appSettings key RepositoryBlankSuffix is empty or missing; LoadXML
        /// cuts it from each matching file name to get the module name.
        /// </summary>
        private const string DefaultRepositoryBlankSuffix = "RepositoryBlank.xml";//Для Репозиториев заготовок

        public string ModulesPath
        {
            get { return _modulesPath; }
            // The setter creates the directory if it is absent, so an assigned path exists right
            // after assignment.
            set
            {
                if (!Directory.Exists(value))
                {
                    Directory.CreateDirectory(value);
                }
                _modulesPath = value;
            }
        }

        /// <summary>
        /// XmlDocument-модули со средоточием данных (XmlDocument)
        /// </summary>
        public IDictionary<string, XmlDocument> XmlModules { get; private set; }

        #endregion //FIELDS

        #region PROPERTIES
        public static IRGenRepositoryManager Instance
        {
            get { return InternalInstance; }
        }

        //This property will be kept internal, because the thread safe access is enforced only inside the class
        internal static RGenRepositoryManager InternalInstance
        {
            // Lazy creation: if several threads see null at once, each may construct a manager and
            // run the constructor's loader, but CompareExchange stores only the first, and every
            // caller then reads that stored instance.
            get
            {
                if (_instance == null)
                    Interlocked.CompareExchange(ref _instance, new RGenRepositoryManager(), null);

                return _instance;
            }
        }

        public RepositoryClass Repository
        {
            get { return _currentRepository; }
            private set { _currentRepository = value; }
        }
        /// <summary>
        /// Exposes the same object through IRepository; Save and the static helpers read it via
        /// Instance.
        /// </summary>
        public IRepository CurrentRepository
        {
            get { return Repository; }
        }

        #endregion //PROPERTIES

        #region VARIABLES

        //The singleton's unique instance
        private static RGenRepositoryManager _instance;

        /// <summary>
        /// Assigned straight to the field, so the setter's directory creation does not run for the
        /// default path.
        /// </summary>
        private string _modulesPath = RepositoryLoader.GetDefaultModulesPath();

        private RepositoryClass _currentRepository;

        #endregion //VARIABLES

        #region INIT
        /// <summary>
        /// Private, so instances come only through InternalInstance; Complete(true) runs with no
        /// module loaded, and Repository keeps that result until a Load method replaces it.
        /// </summary>
        private RGenRepositoryManager()
        {
            var repositoryLoader = new RepositoryLoader();
            Repository = (RepositoryClass)repositoryLoader.Complete(true);
        }
        public void LoadClientVersion()
        {
            // Only the server-side load path is supported here; callers get NotSupportedException.
            throw new NotSupportedException("Use LoadServerVersion instead");
        }
        public void Save(bool generateByView)
        {
            // Saves the singleton's CurrentRepository into ModulesPath, passing generateByView
            // first and true second.
            new RepositorySaver(Instance.CurrentRepository, ModulesPath).SaveXML(generateByView, true);
        }
        public void LoadServerVersion()
        {
            try
            {
                // On failure Repository keeps its previous value; the error is logged and rethrown.
                Repository = LoadXML(ModulesPath, true, false);
            }
            catch (Exception ex)
            {
                log.Warn("Ошибка при загрузке репозитория", ex);
                throw;
            }
        }

        public void LoadFinalVersion()
        {
            // The static flag is shared by all RepositoryClass users, so its prior value is kept
            // here and restored in finally even when loading throws; it is forced to false only
            // for this load.
            bool ignoreValidationError = RepositoryClass.ignoreValidationError;
            try
            {
                RepositoryClass.ignoreValidationError = false;
                Repository = LoadFinalVersion(ModulesPath, true, false);
            }
            catch (Exception exc)
            {
                log.Warn("Ошибка при загрузке репозитория", exc);
                throw;
            }
            finally
            {
                RepositoryClass.ignoreValidationError = ignoreValidationError;
            }
        }


        /// <summary>
        /// Modules are read only if Groups&lt;suffix&gt; exists in modulesPath; otherwise the
        /// dictionary stays empty and Complete runs on an empty loader. With the default suffix,
        /// GroupsNewRepository.xml gives module Groups and ModuleSalesNewRepository.xml gives
        /// module ModuleSales.
        /// </summary>
        public RepositoryClass LoadFinalVersion(string modulesPath, bool forServer, bool filterXml)
        {
            var repositoryLoader = new RepositoryLoader();
            var modules = new Dictionary<string, string>();
            string newRepositorySuffix = ConfigurationManager.AppSettings["NewRepository"];
            if (string.IsNullOrEmpty(newRepositorySuffix))
            {
                newRepositorySuffix = DefaultNewRepositorySuffix;
            }
            //Если файл Groups<NewRepository>.xml существует, то будем искать
            //файлы с суффиксом <NewRepository> по маске Module*<NewRepository>
            string gfile = "Groups" + newRepositorySuffix;
            if (File.Exists(Path.Combine(modulesPath, gfile)))
            {
                modules.Add("Groups", gfile);
                log.Debug("Следующие файлы существуют в директории '" + modulesPath + "':");

                string files = "Module*" + newRepositorySuffix;
                foreach (string fname in Directory.GetFiles(modulesPath, files))
                {
                    var fileName = Path.GetFileName(fname);
                    // Replace removes every occurrence of the suffix, not only the trailing one.
                    var moduleName = fileName.Replace(newRepositorySuffix, string.Empty);
                    log.Debug("FileName: " + fileName);
                    log.Debug("ModuleName: " + moduleName);
                    // A repeated module name is logged as an error and that file is skipped, so
                    // the first file found keeps the name.
                    if (!modules.ContainsKey(moduleName))
                    {
                        modules.Add(moduleName, fileName);
                    }
                    else
                    {
                        log.ErrorFormat("Файл \"{0}\": Повторяющееся имя модуля ({1})", fileName, moduleName);
                    }
                }
            }
            foreach (string modName in modules.Keys)
            {
                // Modules are passed by name and directory, unlike LoadXML, which gives LoadModule
                // full file paths.
                repositoryLoader.LoadXML(modName, modulesPath, filterXml);
            }
            return (RepositoryClass)repositoryLoader.Complete(forServer);
        }

        /// <summary>
        /// Загружает XmlModules из *.xml файлов содержащихся в каталоге ModulesPath
        /// </summary>
        public void LoadXmlModules()
        {
            // Replaces the whole XmlModules dictionary with what the loader reads from
            // ModulesPath.
            XmlModules = RepositoryLoader.LoadXmlModules(ModulesPath);
        }
        /// <summary>
        /// Сохраняет XmlModules в *.xml файлы содержащиеся в каталоге ModulesPath
        /// </summary>
        public void SaveXmlModules()
        {
            // Writes whatever XmlModules holds at the time, so one of the fill methods must have
            // run first.
            RepositorySaver.SaveXmlModules(ModulesPath, XmlModules);
        }

        /// <summary>
        /// Преобразует текущий локальный репозиторий Repository  в  набор XmlModules  с сохранением модулей как XmlDocument.
        /// </summary>
        public void ConvertRepositoryToXmlModules()
        {
            var saver = new RepositorySaver(Repository, ModulesPath);
            // Replaces XmlModules with documents built from the current Repository and drops any
            // set loaded earlier.
            XmlModules = saver.GetXML(false, true);
        }

        /// <summary>
        /// Пересчитывает атрибут version каждого модуля XmlModules по его содержимому.
        /// </summary>
        public void CalculateVersion()
        {
            log.Info("CalculateVersion");
            // One stream, hasher and settings object are reused for all modules; CloseOutput false
            // keeps the stream open when each writer is closed.
            var ms = new MemoryStream();
            var sha1 = new System.Security.Cryptography.SHA1Managed();
            var settings = new XmlWriterSettings
            {
                CloseOutput = false,
                Encoding = Encoding.UTF8,
                Indent = false
            };
            // If XmlModules was never filled, it is null and this loop throws
            // NullReferenceException.
            foreach (KeyValuePair<string, XmlDocument> pair in XmlModules)
            {
                log.InfoFormat("CalculateVersion: module {0}", pair.Key);
                XmlDocument xmlModule = pair.Value;
                // Truncating the stream makes each module's hash cover only its own bytes, with
                // nothing left from the previous module.
                ms.SetLength(0);
                var writer = XmlWriter.Create(ms, settings);
                // Blanking the version first keeps the hash independent of any old version value,
                // so a second run over unchanged content gives the same version.
                xmlModule.DocumentElement.SetAttribute("version", string.Empty);
                xmlModule.Save(writer);
                // Closing the writer flushes its buffered output into the stream before the stream
                // is rewound and hashed.
                writer.Close();
                ms.Position = 0;
                byte[] hash = sha1.ComputeHash(ms);
                // SHA-1 gives 20 bytes and the Guid constructor needs exactly 16, so the last 4
                // are dropped and the version is the first 16 digest bytes in Guid text form.
                Array.Resize(ref hash, 16);
                var guid = new Guid(hash);
                xmlModule.DocumentElement.SetAttribute("version", guid.ToString());
            }
            log.Debug("CalculateVersion, return");
        }

        #endregion //INIT

        /// <summary>
        /// Static loader behind LoadServerVersion. The main file is required and loaded as module
        /// MAIN, then each file in the directory that matches *&lt;blank suffix&gt; is added. A
        /// missing main file raises RepositoryException, which LoadServerVersion logs and rethrows.
        /// </summary>
        private static RepositoryClass LoadXML(string modulesPath, bool forServer, bool filterXml)
        {
            var repositoryLoader = new RepositoryLoader();

            string repositorySuffix = ConfigurationManager.AppSettings["Repository"];
            if (string.IsNullOrEmpty(repositorySuffix))
            {
                repositorySuffix = DefaultRepositoryXml;
            }

            const string LoadingModuleName = "MAIN";
            var fileXml = Path.Combine(modulesPath, repositorySuffix);
            if (File.Exists(fileXml))
            {
                log.InfoFormat("file name `{0}`, module name `{1}`", repositorySuffix, LoadingModuleName);
                repositoryLoader.LoadModule(LoadingModuleName, fileXml, filterXml);
            }
            else
            { 
                throw new RepositoryException(log,
                    "Не найден репозиторий!!! modulesPath `{0}`, fileName `{1}`", modulesPath, repositorySuffix);
            }

            string repositoryBlankSuffix = ConfigurationManager.AppSettings["RepositoryBlankSuffix"];
            if (string.IsNullOrEmpty(repositoryBlankSuffix))
            {
                repositoryBlankSuffix = DefaultRepositoryBlankSuffix;
            }

            string files = "*" + repositoryBlankSuffix;

            foreach (string fname in Directory.GetFiles(modulesPath, files))
            {
                var fileName = Path.GetFileName(fname);
                // With the default suffix, OrdersRepositoryBlank.xml becomes module Orders;
                // Repository.xml does not match the *RepositoryBlank.xml mask, so the main file is
                // not loaded twice.
                var moduleName = fileName.Replace(repositoryBlankSuffix, string.Empty);
                log.InfoFormat("file name `{0}`, module name `{1}`", fileName, moduleName);
                repositoryLoader.LoadModule(moduleName, fname, filterXml);
            }
            // LoadServerVersion passes forServer as true.
            return (RepositoryClass)repositoryLoader.Complete(forServer);
        }

        #region Вспомогательные функции
        public static IEntity GetEntity(string entityName)
        {
            // Instance creates the manager on first use, so this call can trigger the
            // constructor's initial load.
            if (Instance != null && Instance.CurrentRepository != null)
            {
                return Instance.CurrentRepository.GetEntity(entityName);
            }

            log.Error("GetEntity: Instance == null || Instance.Repository == null");
            return null;
        }

        public static IAttribute GetAttribute(string entityName, string attributeName)
        {
            if (Instance != null && Instance.CurrentRepository != null)
            {
                return Instance.CurrentRepository.GetEntity(entityName).GetAttribute(attributeName);
            }
            // Unlike GetEntity, this helper and GetMember and GetChild return null without logging
            // when no repository is present.
            return null;
        }
        public static IDataMember GetMember(string entityName, string memberName)
        {
            if (Instance != null && Instance.CurrentRepository != null)
            {
                return Instance.CurrentRepository.GetEntity(entityName).GetMember(memberName);
            }
            return null;
        }
        public static IChild GetChild(string entityName, string childName)
        {
            if (Instance != null && Instance.CurrentRepository != null)
            {
                return Instance.CurrentRepository.GetEntity(entityName).GetChild(childName);
            }
            return null; 
        }

        #endregion

        /// <summary>
        /// Логгер класса RGenRepositoryManager
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
