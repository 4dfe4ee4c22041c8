/*
 * Keeps one server repository for the process and builds it lazily from the XML modules. Readers
 * go through EnsureServerVersion, which loads on first use under _sync, and LoadServerVersion can
 * also be called directly to rebuild from disk. A load reads all modules, builds the repository
 * and stores the module documents for GetClientModule. It then publishes the repository through
 * SetRepository, which raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using log4net;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.PrivateInterfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Загружает серверный репозиторий из XML-модулей каталога ModulesPath: сначала группы, затем
    /// модули. Загрузка выполняется один раз, при первом обращении; SetRepository подменяет
    /// репозиторий и сообщает об этом событием Changed.
    /// </summary>
    public sealed class RepositoryManager : IRepositoryManagerInternal
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string GroupsModule = "Groups";
        private const string ModuleFileMask = "*.xml";

        private readonly object _sync = new object();
        /// <summary>
        /// Volatile so the unlocked check in EnsureServerVersion sees a repository published by
        /// another thread.
        /// </summary>
        private volatile IServerRepository _repository;
        /// <summary>
        /// Replaced as a whole under _sync on each load, never edited in place; SetRepository does
        /// not touch it.
        /// </summary>
        private IDictionary<string, XmlDocument> _modules = new Dictionary<string, XmlDocument>();

        public RepositoryManager()
        {
            ModulesPath = RepositoryLoader.GetDefaultModulesPath();
        }

        public event EventHandler Changed;

        public string ModulesPath { get; private set; }

        public IServerRepository CurrentRepository
        {
            get
            {
                // The first read may perform the whole load on the calling thread.
                EnsureServerVersion();
                return _repository;
            }
        }

        IRepository TalbeVia.Repository.IRepositoryManager.CurrentRepository
        {
            get { return CurrentRepository; }
        }

        public void LoadServerVersion()
        {
            log.InfoFormat("Загрузка репозитория из {0}", ModulesPath);
            var modules = RepositoryLoader.LoadXmlModules(ModulesPath);
            var loader = new RepositoryLoader();
            // Группы нужны при разборе сущностей, поэтому их модуль загружается первым.
            XmlDocument groups;
            // Example: with modules Groups, Docs and Tasks, Groups goes in first and the loop adds
            // Docs and Tasks, skipping Groups so it is not added twice.
            if (modules.TryGetValue(GroupsModule, out groups))
                loader.AddModule(GroupsModule, groups.DocumentElement);
            foreach (var module in modules)
            {
                if (module.Key != GroupsModule)
                    loader.AddModule(module.Key, module.Value.DocumentElement);
            }
            var repository = loader.Complete(true);
            // When called from EnsureServerVersion this thread already holds _sync; the lock is
            // re-entrant, so this does not block.
            lock (_sync)
            {
                _modules = modules;
            }
            // When reached from EnsureServerVersion, Changed handlers run while _sync is held.
            SetRepository(repository);
        }

        public void EnsureServerVersion()
        {
            // Fast path without the lock; the second check inside it makes concurrent first
            // callers load only once. If the load throws, _repository stays null and the next call
            // tries again.
            if (_repository != null)
                return;
            lock (_sync)
            {
                if (_repository == null)
                    LoadServerVersion();
            }
        }

        /// <summary>
        /// Текст XML-модуля с указанным именем, загруженного вместе с текущим репозиторием, или null.
        /// </summary>
        public string GetClientModule(string name)
        {
            EnsureServerVersion();
            XmlDocument module;
            lock (_sync)
            {
                // Only the lookup is locked; the document text is read after the lock is released.
                if (!_modules.TryGetValue(name, out module))
                    return null;
            }
            return module.OuterXml;
        }

        /// <summary>
        /// Принимается только серверный репозиторий.
        /// </summary>
        public bool SetRepository(IRepository newRepository)
        {
            var repository = newRepository as IServerRepository;
            // A repository that is not a server one is refused: false is returned and Changed is
            // not raised.
            if (repository == null)
                return false;
            _repository = repository;
            var handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Наблюдатель за XML-файлами модулей репозитория в каталоге path.
        /// </summary>
        public static FolderWatcher CreateWatcher(string path)
        {
            return new FolderWatcher(path, ModuleFileMask);
        }

        public static IServerEntity GetEntity(IDataManagerEx dataManager, string name)
        {
            return dataManager.RepositoryManager.CurrentRepository.GetEntity(name);
        }

        /// <summary>
        /// Атрибут attributeName сущности entityName текущего репозитория.
        /// </summary>
        public static IServerAttribute GetAttribute(IDataManagerEx dataManager, string entityName, string attributeName)
        {
            return GetEntity(dataManager, entityName).GetAttribute(attributeName);
        }
    }
}
