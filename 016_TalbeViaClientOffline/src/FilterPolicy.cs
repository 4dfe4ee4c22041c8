/*
 * Decides whether a data request should be answered from local storage (true) or sent to the
 * online server (false). IsOfflineRequest is the only public entry point: it reads availability
 * flags from the service state and asks the local data manager whether the object is stored
 * locally. Where those do not settle it, private helpers turn container types, list names and mail
 * folder types into answers from the sync policy flags. The folder and journal checks look up
 * entity types in the repository of the current session context, so that context must exist before
 * those paths run.
 */
using System;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Client.Offline
{
    public class FilterPolicy : IFilterPolicy
    {
        private ILocalDataManager _dataManager;
        /// <summary>
        /// Supplies only the two availability flags, IsOnlineServerAvailable and
        /// IsLocalStorageAvailable, which are read afresh on each call.
        /// </summary>
        private IServiceState _asyncPolicy;
        private ISyncPolicy _syncPolicy;

        /// <summary>
        /// The service state is used on every call, while the data manager and sync policy are used
        /// only on some paths.
        /// </summary>
        public FilterPolicy(ILocalDataManager dataManager, IServiceState asyncPolicy, ISyncPolicy syncPolicy)
        {
            _dataManager = dataManager;
            _asyncPolicy = asyncPolicy;
            _syncPolicy = syncPolicy;
        }

        /// <summary>
        /// Throws when neither side is available, and returns true whenever the server is down but
        /// storage is up. With both up, vocabulary requests pass only if both list policies allow
        /// them, so a listName whose child entity derives from DOCUMENT gives false when
        /// SyncJournals is off. Otherwise a container ID given without a type is resolved through
        /// the system folder table, so a single-part key 1999 becomes INBOX. An object missing from
        /// local storage in that container then gets the value of SyncInboxMailFolder.
        /// </summary>
        public bool IsOfflineRequest(CompoundKey objectID, string objectType, CompoundKey containerID, string containerType,
            string listName)
        {
            // Если сервер не доступен и локальный сторедж не доступен - бросаем исключение, никаких действий выполнить нельзя
            if (!_asyncPolicy.IsOnlineServerAvailable && !_asyncPolicy.IsLocalStorageAvailable) 
                throw new ServerIsNotAvailableException("сервер недоступен");

            //  Если сервер доступен, решаем по локальному стораджу и политикам синхронизации
            if (_asyncPolicy.IsOnlineServerAvailable)
            {
                //  Если онлайн но оффлайн нет, значит запрос должен пойти только в онлайн
                if (!_asyncPolicy.IsLocalStorageAvailable)return false;

                //  Если запрос связан со словарями - проверяем политики журналов и папок
                if (IsRequestVocabularies(objectID, objectType, containerID, containerType))
                    return CheckDocumentListsPolicy(objectType, listName) && CheckFoldersPolicy(objectType, listName);


                //  Проверяем, является ли containerID дефолтной папкой
                if (containerID != null && string.IsNullOrEmpty(containerType))
                    containerType = GetSystemMailFolderById(containerID);

                //  Если этот объект есть в локальной базе, то не проверяем онлайн или мы оффлайн
                if (_dataManager.IsLocalObject(objectID, objectType, containerID, containerType, listName))
                    return true;


                //  Если контейнер - корневой системный ящик проверим его через политику
                return (!string.IsNullOrEmpty(containerType) && IsMailFolder(containerType) && 
                    CheckMailFolderPolicy(containerType));
            }
            
            //  Если сервер недоступен - работаем только оффлайн
            return true;
        }
        
        /// <summary>
        /// Returns false only when private folder sync is off, the entity for objectType exists, it
        /// has a child named listName, and that child's entity derives from DOCUMENTSHORTCUT. Every
        /// other case, including unknown types or names, returns true.
        /// </summary>
        private bool CheckFoldersPolicy(string objectType, string listName)
        {
            // Blank inputs leave nothing to look up, so this check does not veto offline handling.
            if (string.IsNullOrWhiteSpace(objectType) || string.IsNullOrWhiteSpace(listName))
                return true;

            if (!_syncPolicy.SyncPrivateFolders)
            {
                // The cast expects the session's repository manager to implement
                // IRepositoryManager; both entities are resolved by type name on each call.
                IRepository repository = ((IRepositoryManager)SessionContext.CurrentContext.RepositoryManager).CurrentRepository;
                IEntity documentListEntity = repository.GetEntity(objectType);
                IEntity folderEntity = repository.GetEntity("DOCUMENTSHORTCUT");

                if (documentListEntity != null)
                {
                    var child = documentListEntity.GetChild(listName);

                    if (child != null)
                    {
                        if (child.Entity.IsSuccessorOf(folderEntity))
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Mirrors CheckFoldersPolicy using SyncJournals and the DOCUMENT entity, so a list whose
        /// child derives from DOCUMENT stays online when journals are not synced.
        /// </summary>
        private bool CheckDocumentListsPolicy(string objectType, string listName)
        {
            if (string.IsNullOrWhiteSpace(objectType) || string.IsNullOrWhiteSpace(listName))
                return true;

            if (!_syncPolicy.SyncJournals)
            {
                IRepository repository = ((IRepositoryManager)SessionContext.CurrentContext.RepositoryManager).CurrentRepository;
                IEntity documentListEntity = repository.GetEntity(objectType);
                IEntity documentEntity = repository.GetEntity("DOCUMENT");

                if (documentListEntity != null)
                {
                    var child = documentListEntity.GetChild(listName);

                    if (child != null)
                    {
                        if (child.Entity.IsSuccessorOf(documentEntity))
                            return false;
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// Only single-part keys can name a system folder. The one part is converted to int and
        /// matched against the fixed table, and any other value yields null, leaving the container
        /// type unresolved.
        /// </summary>
        private string GetSystemMailFolderById(CompoundKey id)
        {
            if (id.Length > 1)
                return null;

            int intId = CommonUtils.ConvertTo<int>(id);

            switch (intId)
            {
                case 1999: return "INBOX";
                case 2101: return "SENTITEMS";
                case 2102: return "DRAFTS";
                case 2103: return "UNDERCONTROL";
                case 2104: return "EXECUTIONCONTROL";
                case 2110: return "EXECUTIONCONTROLARCHIVE";
                case 2107: return "INBOXARCHIVE";
                case 2108: return "SENTITEMSARCHIVE";
                case 2109: return "CONTROLDISABLED";
                default: return null;
            }
        }

        /// <summary>
        /// Case-insensitive membership test over the same nine names that GetSystemMailFolderById
        /// can return; the caller rejects null or empty input first, since ToUpper needs a non-null
        /// string.
        /// </summary>
        private bool IsMailFolder(string folderType)
        {
            string upType = folderType.ToUpper();

            switch (upType)
            {
                case "INBOX":
                case "SENTITEMS":
                case "DRAFTS":
                case "UNDERCONTROL":
                case "EXECUTIONCONTROL":
                case "EXECUTIONCONTROLARCHIVE":       
                case "INBOXARCHIVE":          
                case "SENTITEMSARCHIVE":      
                case "CONTROLDISABLED":  
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// UNDERCONTROL and EXECUTIONCONTROL share SyncOtherMailFolder, and the three archive names
        /// plus CONTROLDISABLED share SyncArchiveMailFolder. Unknown names give false, sending the
        /// request online.
        /// </summary>
        private bool CheckMailFolderPolicy(string folderType)
        {
            string upType = folderType.ToUpper();

            switch (upType)
            {
                case "INBOX": 
                    return _syncPolicy.SyncInboxMailFolder;
                case "SENTITEMS":
                    return _syncPolicy.SyncSentItemsMailFolder;
                case "DRAFTS":
                    return _syncPolicy.SyncDraftMailFolder;
                case "UNDERCONTROL":
                case "EXECUTIONCONTROL": 
                    return _syncPolicy.SyncOtherMailFolder;
                case "EXECUTIONCONTROLARCHIVE":       
                case "INBOXARCHIVE":          
                case "SENTITEMSARCHIVE":      
                case "CONTROLDISABLED":
                    return _syncPolicy.SyncArchiveMailFolder;
                default:
                    return false;
            }
        }
        

        // Проверка объекта на объекты типа [VOCABULARIES]
        private static bool IsRequestVocabularies(CompoundKey objectID, string objectType, CompoundKey containerID, string containerType)
        {
            // Если objectType или containerType - словарь или список словарей
            if (string.Compare(objectType, "VOCABULARIESLIST", true) == 0 || string.Compare(objectType, "VOCABULARY", true) == 0)
                return true;
            // Comparisons ignore case and a null type simply fails to match, so a vocabulary
            // container alone is enough.
            if (string.Compare(containerType, "VOCABULARIESLIST", true) == 0 || string.Compare(containerType, "VOCABULARY", true) == 0)
                return true;

            return false;
        }

    }
}
