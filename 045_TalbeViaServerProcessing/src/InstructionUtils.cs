/*
 * Server-side helpers for instructions and their folders. Most methods build ReadQuery,
 * WriteQuery, DeleteQuery or CallQuery objects against repository entities such as INSTRUCTION,
 * INSTRUCTIONLINK and ABSTRACTINSTRUCTIONFOLDER, run them through SimpleDataLoader, and turn empty
 * results or non-zero procedure codes into ProcessingException or CallException. GetRootForFolder
 * finds a folder's root by climbing parent ids through the data manager cache, which LoadFolder
 * fills once RegisterCacheService has registered it. DetectFolderType then maps that root id to an
 * InstructionType, and move checks, link creation and the on-read update all build on these two
 * steps. ProcessRules moves a user's links from a rule folder to a root folder, with up to three
 * attempts. A static map from operation type to root folder is loaded on first use and shared by
 * all later callers.
 */
using System.Collections.Generic;
using System.Data;
using TalbeVia.Repository.Interfaces;
using log4net;
using TalbeVia.DataProvider.Interface.Exceptions;
using TalbeVia.DataProvider.Interface;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.ProcessingMethods.ExecuteInstructionRequest;
using TalbeVia.Server.Repository;
using System;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.ProcessingMethods.ExecuteMailRuleRequest;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.Processing;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.Processing.BusinessMethodsTypes;
using System.Linq;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using InQueryConstraint = TalbeVia.Server.Repository.Constraints.InQueryConstraint;

namespace TalbeVia.Server.Processing {
    using Configuration = TalbeVia.Server.Constants.Configuration;

    /// <summary>
    /// Stateless apart from the lazily filled root-folder map and the two settings flags read once
    /// when the class is initialised.
    /// </summary>
    public static class InstructionUtils {
        /// <summary>
        /// Fixed folder ids the methods compare against. HandleCreateInstructionLink turns MailRoot
        /// into Inbox and ArchiveRoot into InboxAr when it sets RootID. CanMoveInstruction treats
        /// MailRoot and ArchiveRoot as the mail-side roots.
        /// </summary>
        private const long MailRoot = 2100L;
        private const long ArchiveRoot = 2106L;
        private const long Inbox = 1999L;
        private const long InboxAr = 2107L;
        /// <summary>
        /// SharedInbox, SharedInboxAr and WorkerInbox are the three folders
        /// HandleCreateInstructionLink checks for an existing link before it assigns a RootID.
        /// WorkerInbox is also the upper bound of DetectFolderType's shared-folder range.
        /// </summary>
        private const long SharedInbox = 2177L;
        private const long SharedInboxAr = 2178L;
        private const long WorkerInbox = 2179L;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <remarks>Инверсия в поведении параметра deleteOldSharedMail</remarks>
        internal static bool AlwaysDeleteOldSharedMail =
            AppSettingsHelper.GetAppSettingsBool("AlwaysDeleteOldSharedMail", false);

        /// <summary>
        /// Отключить действие почтовых правил
        /// </summary>
        private static bool disableMailRules =
            AppSettingsHelper.GetAppSettingsBool("DisableMailRules", false);

        /// <summary>
        /// Read by ProcessRules, which returns at once when the DisableMailRules setting is true.
        /// The value is fixed for the life of the process, because it is read only once when the
        /// class is initialised.
        /// </summary>
        internal static bool IsMailRulesDisabled {
            get { return disableMailRules; }
        }

        /// <summary>
        /// Runs the INSTRUCTIONFOLDER procedure UpdateFolderOnRead for the given folder. It does so
        /// only if IsFolderForUpdateOnRead accepts the folder for this user; otherwise it returns
        /// without any call.
        /// </summary>
        public static void UpdateFolderOnRead(long folderID, IDataManagerEx dataManager, IUserData user, bool deleteOldSharedMail) {
            if (!IsFolderForUpdateOnRead(folderID, dataManager, user)) {
                return;
            }

            // When the AlwaysDeleteOldSharedMail setting is on, it overrides a false argument, so
            // the procedure always gets DeleteOld = true.
            if (AlwaysDeleteOldSharedMail) {
                deleteOldSharedMail = true;
            }
            
            var uiMethod = dataManager.RepositoryManager.GetEntity("INSTRUCTIONFOLDER").Methods["UpdateFolderOnRead"];
            var callQuery = new CallQuery(uiMethod, new Dictionary<string, object> { { "FolderID", folderID }, { "DeleteOld", deleteOldSharedMail } });
            var result = SimpleDataLoader.CallMethod(dataManager, callQuery, user);
            // Return code contract: 0 means success, -2 means the folder is outside the dynamic
            // sorting and is only logged, and any other value, positive or negative, raises
            // ProcessingException.
            var rv = Convert.ToInt32(result.ReturnValue);

            if (rv == -2) {
                log.InfoFormat("UpdateFolderOnRead: папка {0} не участвует в сценарии динамической раскладки", folderID);
                return;
            }
            
            if (rv != 0) {
                throw new ProcessingException(log, "Ошибка в процедуре динамической раскладки; folderID={0}, code={1}", folderID, rv);
            }
        }

        /// <summary>
        /// Calls the INSTRUCTION procedure UpdateInstructionLinks for a single instruction. Any
        /// non-zero return value is reported as a CallException that carries the raw value.
        /// </summary>
        public static void UpdateInstructionLinks(long instructionID, IDataManagerEx dataManager, IUserData user) {
            var iEntity = dataManager.RepositoryManager.GetEntity("INSTRUCTION");
            var query = new CallQuery(iEntity.Methods["UpdateInstructionLinks"],
                new Dictionary<string, object> { { "InstructionID", instructionID } });

            var result = SimpleDataLoader.CallMethod(dataManager, query, user);

            var rv = Convert.ToInt32(result.ReturnValue);
            if (rv != 0) {
                throw new CallException(log, "Ошибка при вызове процедуры обновления связей поручения {0}. Возвращённое значение: {1}", instructionID, result.ReturnValue);
            }
        }

        /// <summary>
        /// Moves the current user's INSTRUCTIONLINK rows from the rule folder of the given type
        /// into that type's root folder. Both folder ids come from InstructionMaps, and a type
        /// missing from either map raises ProcessingException before any data is touched. For Y_In
        /// the forwarding rules run first through ExecuteMailRuleRequest.ProcessRule.
        /// </summary>
        public static void ProcessRules(IDataManagerEx dataManager, IUserData user, InstructionType instructionType) {
            if (IsMailRulesDisabled) {
                log.Debug("ProcessRules. Disabled. Skipped.");
                return;
            }

            // User-created and user-access mail types never have rules applied, so they return
            // before the folder maps are consulted.
            if (instructionType == InstructionType.UserCreateMail || instructionType == InstructionType.UserAccessMail) {
                log.Debug("ProcessRules. User. Skipped.");
                return;
            }

            log.Debug("ProcessRules. Starting...");

            int ruleFolder, rootFolder;
            if (!InstructionMaps.RootFolders.TryGetValue(instructionType, out rootFolder)) {
                throw new ProcessingException(log, "Неожиданный тип поручений {0} у пользователя {1}", instructionType, user.ID);
            }
            if (!InstructionMaps.RuleFolders.TryGetValue(instructionType, out ruleFolder)) {
                throw new ProcessingException(log, "Неожиданный тип поручений {0} у пользователя {1}", instructionType, user.ID);
            }

            var repository = dataManager.RepositoryManager.CurrentRepository;
            string entityName = "INSTRUCTIONLINK";
            IServerEntity entity = repository.GetEntity(entityName);
            IServerAttribute key = entity.GetAttribute("FolderID");

            Exception exception = null;

            // 3 попытки...
            for (int i = 0; i < 3; i++) {
                try
                {
                    // The pause is applied only before the second and third attempts, never before
                    // the first.
                    if (i > 0) {
                        System.Threading.Thread.Sleep(500); //чуток подождать чтобы сработал COMMIT от предыдущего DeleteData/WriteData
                    }

                    //Сначала чистим от "непонятных" связок, заявка №31288
                    dataManager.DeleteObsoleteHiddenLinks(rootFolder, user.ID, ruleFolder);

                    //Обработка правил переадресации
                    if (instructionType == InstructionType.Y_In) {
                        try
                        {
                            ExecuteMailRuleRequest.ProcessRule(0, ruleFolder, user, dataManager);
                        }
                        catch (Exception e)
                        {
                            // A forwarding-rule failure is rethrown on the first two attempts (i =
                            // 0, 1), so the outer catch records it and the loop retries. On the
                            // third attempt (i = 2) it is only logged as a warning, and the link
                            // update still runs.
                            if (i < 2)
                            {
                                throw;
                            }
                            log.Warn("ProcessRules. ExecuteMailRuleRequest fail", e);
                        }
                    }

                    // Selects links whose FolderID equals ruleFolder and whose OwnerID is in the
                    // literal token %UserIdWithVersion%, then rewrites their FolderID to
                    // rootFolder. Example: a rule folder 10 and root folder 20 give UPDATE
                    // FolderID = 20 WHERE FolderID = 10 AND OwnerID IN the token.
                    WriteQuery query = new WriteQuery(entity,
                        new GroupConstraint(ConstraintGroups.And,
                            new AttributeConstraint(ConstraintOperations.Equal, key, ruleFolder, true),
                            new AttributeConstraint(ConstraintOperations.In, entity.GetAttribute("OwnerID"),
                                "%UserIdWithVersion%", false)));

                    query.AddAttribute(key, rootFolder);
                    SimpleDataLoader.UpdateData(dataManager, query, user);

                    exception = null;
                    
                    break;
                }
                catch (Exception ex) {
                    exception = ex;
                    // The attempt number logged is the zero-based loop index, so the three
                    // attempts appear as 0/3, 1/3 and 2/3.
                    log.ErrorFormat("Возникли ошибки при обработке поручений, запрос GetInstructionsListRequest (попытка {0}/3): {1}", i, exception);
                }
            }

            if (exception != null)
                throw new ProcessingException(log, exception, "Возникли ошибки при обработке поручений мастером правил, запрос GetInstructionsListRequest");
        }

        /// <summary>
        /// Decides whether UpdateFolderOnRead should run. It returns true when the folder's root is
        /// Inbox or InboxAr. Otherwise it returns true when the folder's OperTypes list contains
        /// the INBOXVIEW or VIEWINBOXARCHIVE operation id. The second check reads the folder row
        /// and throws ProcessingException if that row is missing.
        /// </summary>
        private static bool IsFolderForUpdateOnRead(long folderID, IDataManagerEx dataManager, IUserData userData) {
            // 1) проверяем входящие, т.к. их может разделять группа пользователей
            long root = GetRootForFolder(folderID, dataManager);
            if (root == Inbox || root == InboxAr) {
                return true;
            }

            //2) проверяем пользователя по типу папки (ему может быть открыта папка)
            List<long> types = GetUserFolderOperationTypeList(folderID, dataManager, userData);
            if (types.Contains(dataManager.OperationTypes.GetOperTypeID("INBOXVIEW")) ||
                types.Contains(dataManager.OperationTypes.GetOperTypeID("VIEWINBOXARCHIVE"))) {
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the ParentID column of a single ABSTRACTINSTRUCTIONFOLDER row by ID. Unlike
        /// GetRootForFolder, it queries the repository directly and does not go through the cache.
        /// </summary>
        public static long GetFolderParentId(long folderId, IDataManagerEx dataManager) {
            string entityName = "ABSTRACTINSTRUCTIONFOLDER";
            IServerEntity entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            //check attributes
            IServerAttribute key = entity.GetAttribute("ID");

            //prepare read query
            AttributeConstraint prmConstraint = new AttributeConstraint(ConstraintOperations.Equal, key, folderId);
            ReadQuery query = new ReadQuery(entity, prmConstraint);
            key = entity.GetAttribute("ParentID");
            query.AddAttribute(key);

            //get data
            DataSet returnValue;
            try
            {
                // Loader failures are logged with the folder id and rethrown unchanged rather than
                // wrapped.
                returnValue = SimpleDataLoader.GetData(dataManager, query).Data;
            }
            catch (Exception e) {
                log.Error(String.Format("Не удалось получить данные по папке поручений: folderId={0}",
                    folderId), e);
                throw;
            }

            // A missing table or a missing row is treated as an error, so callers always get a
            // parent id or an exception.
            if (returnValue.Tables.Count == 0 || returnValue.Tables[0].Rows.Count == 0) {
                throw new ProcessingException(log, String.Format("Пришли пустые данных по папке поручений: folder=Id={0}",
                folderId));
            }

            return CommonUtils.ConvertTo<long>(returnValue.Tables[0].Rows[0]["ParentID"]);
        }

        /// <summary>
        /// Treats a folder as consolidated when its Filter column is neither DBNull nor 0. This is
        /// the inverse of the condition GetFoldersSubtreeList uses to exclude consolidated folders.
        /// </summary>
        public static bool IsConsolidated(long folderId, IDataManagerEx dataManager) {
            string entityName = "ABSTRACTINSTRUCTIONFOLDER";
            IServerEntity entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            //check attributes
            IServerAttribute key = entity.GetAttribute("ID");

            //prepare read query
            AttributeConstraint prmConstraint = new AttributeConstraint(ConstraintOperations.Equal, key, folderId);
            ReadQuery query = new ReadQuery(entity, prmConstraint);
            key = entity.GetAttribute("Filter");
            query.AddAttribute(key);

            //get data
            DataSet returnValue;
            try
            {
                returnValue = SimpleDataLoader.GetData(dataManager, query).Data;
            }
            catch (Exception e) {
                log.Error(String.Format("Не удалось получить данные папки поручений: folderId={0}",
                    folderId), e);
                throw;
            }

            if (returnValue.Tables.Count == 0 || returnValue.Tables[0].Rows.Count == 0) {
                throw new ProcessingException(log, String.Format("Пришли пустые данных по папке поручений: folderId={0}",
                folderId));
            }

            var value = returnValue.Tables[0].Rows[0]["Filter"];
            // Example: Filter = DBNull gives false, Filter = 0 gives false, and Filter = 5 gives
            // true.
            return !(value is DBNull) && CommonUtils.ConvertTo<long>(value) != 0;
        }

        /// <summary>
        /// Получить корневую папку для папки пользователя
        /// </summary>
        internal static long GetRootForFolder(long folderID, IDataManagerEx dataManager) {
            // Climbs the parent chain one cached InstructionFolder at a time. It stops as soon as
            // the current id is 2274 or lower, and returns that id as the root. Example: 5000,
            // whose parent is 4000, whose parent is 2101, returns 2101 after two steps.
            log.DebugFormat("GetRootForFolder: folderID={0}", folderID);

            long current = folderID;
            // The climb is capped at Configuration.RootSearchDepth steps. When the cap is reached,
            // the last id visited is returned even if it is above 2274. DetectFolderType will then
            // usually reject it, and callers such as CanMoveInstruction throw.
            for (int i = 0; i < Configuration.RootSearchDepth; i++) {
                if (current <= 2274L) {
                    //нашли собственно папку
                    log.DebugFormat("GetRootForFolder({0}): {1}", folderID, current);
                    return current;
                }

                InstructionFolder folder;
                // The cache is filled by LoadFolder through RegisterCacheService. A failed lookup
                // or a null entry ends the climb and returns the current, unresolved id instead of
                // throwing.
                if (dataManager.Cache.GetItem<InstructionFolder, long>(current, out folder) &&
                    folder != null) {
                    //перешли на родительскую папку
                    current = folder.ParentID;
                }
                else {
                    log.InfoFormat("GetRootForFolder({0}): не удалось получить папку {1} из кеша", folderID, current);
                    return current;
                }
            }

            log.InfoFormat("GetRootForFolder({0}): слишком большой уровень вложенности; current={1}", folderID, current);
            return current;
        }

        /// <summary>
        /// Mutates the members dictionary of a link about to be created. It adds RootID only for
        /// links whose mail already has a link in SharedInbox, SharedInboxAr or WorkerInbox, and
        /// whose target folder resolves to Inbox or InboxAr. In every other case the dictionary is
        /// left unchanged.
        /// </summary>
        public static void HandleCreateInstructionLink(IDictionary<string, object> members, IDataManagerEx dataManager) {
            IEntity entity = dataManager.RepositoryManager.GetEntity("INSTRUCTIONLINK");
            IReferenceAttribute folder = entity.GetReference("FolderRef");
            IReferenceAttribute mail = entity.GetReference("MailIDRef");

            //check members
            if (!members.ContainsKey(folder.Name) || !members.ContainsKey(mail.Name)) {
                foreach (var pair in members) {
                    log.ErrorFormat("{0}: {1}", pair.Key, pair.Value);
                }
                return;
            }

            object mailId = members[mail.Name];

            //if not exists -> exit
            var query = new ReadQuery(entity, new GroupConstraint(ConstraintGroups.And,
                AttributeConstraint.Equal(mail, mailId),
                new GroupConstraint(ConstraintGroups.Or,
                    AttributeConstraint.Equal(folder, SharedInbox),
                    AttributeConstraint.Equal(folder, SharedInboxAr),
                    AttributeConstraint.Equal(folder, WorkerInbox))));
            // Zero links in the three shared folders means the instruction is outside the dynamic
            // sorting, so no RootID is added.
            int count = SimpleDataLoader.GetCount(dataManager, query);
            if (count == 0) {
                log.DebugFormat("HandleCreateInstructionLink: поручение {0} не участвует в сценарии динамической раскладки", mailId);
                return;
            }
            
            long currentFolderId = CommonUtils.ConvertToLong(members[folder.Name]);

            //если папка из входящих или архива входящих -> выходим
            if (currentFolderId == Inbox || currentFolderId == InboxAr)
                return;

            long root = -1; 

            // MailRoot and ArchiveRoot are mapped straight to Inbox and InboxAr without a cache
            // walk. Other folders are resolved through GetRootForFolder and the same mapping is
            // applied to the result. Example: a subfolder whose chain ends at MailRoot (2100) gets
            // RootID = Inbox (1999).
            if (currentFolderId == MailRoot) {
                root = Inbox;
            }
            else if (currentFolderId == ArchiveRoot) {
                root = InboxAr;
            }
            
            if (root == -1) {
                root = GetRootForFolder(currentFolderId, dataManager);
                if (root == MailRoot) {
                    root = Inbox;
                }
                else if (root == ArchiveRoot) {
                    root = InboxAr;
                }
            }

            // A root outside Inbox and InboxAr, including an unresolved id returned by
            // GetRootForFolder, leaves members untouched.
            if (root == Inbox || root == InboxAr)
            {
                log.DebugFormat("HandleCreateInstructionLink: folderID={0}, root={1}", currentFolderId, root);
                members["RootID"] = root;
            }
        }

        /// <summary>
        /// Определить тип папки пользователя
        /// </summary>
        /// <remarks>При существенных изменениях аналогичный метод документооборота
        /// необходимо синхронизировать с этим.</remarks>
        public static bool DetectFolderType(long folderId, out InstructionType folderType) {
            // Maps a fixed root-folder id to its InstructionType. Explicit cases are checked
            // before the default range test, so 2173 and 2174 resolve to SharedInbox and
            // SharedInboxAr, not SharedFolder. Any other id from 2162 to WorkerInbox (2179) counts
            // as SharedFolder. An unknown id returns false with Y_In in the out parameter, so
            // callers must test the boolean result rather than the type.
            switch (folderId) {
                case Inbox:
                    folderType = InstructionType.Y_In;
                    return true;

                case MailRoot:
                    folderType = InstructionType.UserCreateMail;
                    return true;

                case 2101L:
                    folderType = InstructionType.V_Pr;
                    return true;

                case 2102L:
                    folderType = InstructionType.FA_Fast;
                    return true;

                case 2103L:
                    folderType = InstructionType.FYI_FYI;
                    return true;

                case 2104L:
                    folderType = InstructionType.E_Error;
                    return true;

                case 2105L:
                    folderType = InstructionType.CO_Control;
                    return true;

                case ArchiveRoot:
                    folderType = InstructionType.UserAccessMail;
                    return true;

                case InboxAr:
                    folderType = InstructionType.Y_InAr;
                    return true;

                case 2108L:
                    folderType = InstructionType.V_PrAr;
                    return true;

                case 2109L:
                    folderType = InstructionType.FA_FastAr;
                    return true;

                case 2110L:
                    folderType = InstructionType.FYI_FYIAr;
                    return true;

                case 2111L:
                    folderType = InstructionType.E_ErrorAr;
                    return true;

                case 2173L:
                    folderType = InstructionType.SharedInbox;
                    return true;

                case 2174L:
                    folderType = InstructionType.SharedInboxAr;
                    return true;

                default:
                    if (folderId >= 2162L && folderId <= WorkerInbox) {
                        folderType = InstructionType.SharedFolder;
                        return true;
                    }
                    folderType = InstructionType.Y_In;
                    return false;
            }
        }

        /// <summary>
        /// Получить поддерево папок
        /// </summary>
        /// <returns>список идентификаторов папок</returns>
        public static List<long> GetFoldersSubtreeList(long folderId, bool withConsolidated, IDataManagerEx dataManager, IUserData user) {
            // Builds the condition ID IN (SELECT ID FROM the same entity WHERE ID IN
            // GetUserAllMailFolders(FolderID, IncludeParent = 1)). The function result therefore
            // includes the starting folder as well as its descendants.
            IServerEntity entity = RepositoryManager.GetEntity(dataManager, "ABSTRACTINSTRUCTIONFOLDER");

            string funcName = "GetUserAllMailFolders";
            var innerQuery = new InQueryConstraint(
                entity.GetAttribute("ID"), entity, entity.GetAttribute("ID"));
            var kvPairs = new[] {
                new KeyValuePair<string, object>("FolderID", folderId), 
                new KeyValuePair<string, object>("IncludeParent", 1)                
            };
            var outerQuery = new InFunctionConstraint(
                entity.GetAttribute("ID"), entity.GetMethod(funcName), kvPairs);
            innerQuery.Constraint = outerQuery;

            IConstraint constraint;

            // Without consolidated folders, the subtree condition is ANDed with Filter IS NULL OR
            // Filter = 0. This is the exact complement of IsConsolidated.
            if (withConsolidated) {
                constraint = innerQuery;
            }
            else {
                IServerAttribute prmKey = entity.GetAttribute("Filter");
                var c1 = new GroupConstraint(ConstraintGroups.Or,
                    new AttributeConstraint(ConstraintOperations.IsNull, prmKey, null, false, true),
                    AttributeConstraint.Equal(prmKey, 0L));
                constraint = new GroupConstraint(ConstraintGroups.And, c1, innerQuery);
            }
            
            var query = new ReadQuery(entity, constraint);
            IServerAttribute a1 = entity.GetAttribute("ID");
            query.AddAttribute(a1);

            DataSet dataset;
            try {
                dataset = SimpleDataLoader.GetData(dataManager, query, user).Data;
                if (dataset == null || dataset.Tables.Count == 0) {
                    throw new ProcessingException(log,
                        "Получен пустой набор данных, запрос {0}",
                        MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex) {
                throw new ProcessingException(log, ex,
                    "Возникли ошибки при получении списка дочерних папок, запрос {0}",
                    MethodBase.GetCurrentMethod().Name);
            }

            List<long> result = new List<long>();

            DataTable table = dataset.Tables[0];
            for (int i = 0; i < table.Rows.Count; i++) {
                DataRow row = table.Rows[i];
                long id = CommonUtils.ConvertTo<long>(row["ID"]);
                result.Add(id);
            }
            return result;
        }

        /// <summary>
        /// Outcome of a move check. TypesNotMatch and the two Exists values correspond to procedure
        /// codes 1 or 3 and 2 in CheckInstructionMoveToFolder.
        /// </summary>
        public enum CheckResult {
            Allowed = 0,
            TypesNotMatch,
            ExistsInFolder,
            ExistsInBranch,
        }

        /// <summary>
        /// Cast to int and passed as the CheckExistence procedure parameter. Only the single values
        /// None, CheckFolder and CheckTree are produced here, never a combination.
        /// </summary>
        public enum CheckExistenceFlag {
            None = 0,
            CheckFolder = 1,
            CheckTree = 2,
        }

        /// <summary>
        /// Resolves both folders to their roots and requires each root to be known to
        /// DetectFolderType. It then picks the existence check to run and delegates to
        /// CheckInstructionMoveToFolder with an empty operation-type string.
        /// </summary>
        public static CheckResult CanMoveInstruction(long instructionId, 
            long sourceFolderID, long destinationFolderID, IUserData user, IDataManagerEx dataManager) {

            var sourceRoot = GetRootForFolder(sourceFolderID, dataManager);
            InstructionType sourceFolderType;
            if (!DetectFolderType(sourceRoot, out sourceFolderType)) {
                throw new ProcessingException(log, "Не удалось определить базовую папку: folderID=" + sourceRoot);
            }
            var destRoot = GetRootForFolder(destinationFolderID, dataManager);
            InstructionType destFolderType;
            if (!DetectFolderType(destRoot, out destFolderType)) {
                throw new ProcessingException(log, "Не удалось определить базовую папку: folderID=" + destinationFolderID);
            }

            // определяем перемещение ИЗ "поручений в почте" (в папку поручений) -> уникальность поручения указанного типа
            // ИЛИ ИЗ "поручений" (в папку почты) -> уникальность typeId поручения в ветви папок (исключая текущую папку-источник)
            CheckExistenceFlag flag;
            // The destination is tested first. A move into a mail root (MailRoot or ArchiveRoot)
            // checks the target folder, even when the source is also a mail root. Only a move out
            // of a mail root into a non-mail root checks the whole tree.
            if (destRoot == MailRoot || destRoot == ArchiveRoot) {
                flag = CheckExistenceFlag.CheckFolder;
            }
            else if (sourceRoot == MailRoot || sourceRoot == ArchiveRoot) {
                flag = CheckExistenceFlag.CheckTree;
            }
            else {
                flag = CheckExistenceFlag.None;
                // When neither root is a mail root, a move onto the same folder returns
                // ExistsInFolder at once, without calling the procedure.
                if (sourceFolderID == destinationFolderID) {
                    return CheckResult.ExistsInFolder;
                }
            }

            return CheckInstructionMoveToFolder(instructionId, destinationFolderID, flag, "", user, dataManager);
        }

        /// <summary>
        /// Calls the INSTRUCTION procedure CheckInstructionMoveToFolder. It passes the target
        /// folder, the target folder's root as BaseFolderID, the existence flag and the caller's
        /// operation types. The folder root must be recognised by DetectFolderType before the call
        /// is made.
        /// </summary>
        public static CheckResult CheckInstructionMoveToFolder(long instructionId,
            long folderID, CheckExistenceFlag existenceFlag, string operTypes, 
            IUserData user, IDataManagerEx dataManager) {
            InstructionType destFolderType;
            var destRoot = GetRootForFolder(folderID, dataManager);
            if (!DetectFolderType(destRoot, out destFolderType)) {
                throw new ProcessingException(log, "Не удалось определить базовую папку: folderID=" + folderID);
            }

            IServerEntity iEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTION");
            IMethod method = iEntity.Methods["CheckInstructionMoveToFolder"];


            const string prmInstructionID = "InstructionID";
            const string prmFolderID = "FolderID";
            const string prmBaseFolderID = "BaseFolderID";
            const string prmCheckExistence = "CheckExistence";
            const string prmUserOperTypes = "UserOperTypes";
            
            var callQuery = new
                CallQuery(method, new Dictionary<string, object> {
                    { prmInstructionID, instructionId },
                    { prmFolderID, folderID },
                    { prmBaseFolderID, destRoot },
                    { prmCheckExistence, (int)existenceFlag },
                    { prmUserOperTypes, operTypes }
                });

            CallResult result = SimpleDataLoader.CallMethod(dataManager, callQuery, user);

            // Code mapping: a negative value throws; 0 means Allowed; 1 and 3 mean TypesNotMatch;
            // 2 means ExistsInFolder under CheckFolder and ExistsInBranch otherwise. Any other
            // positive value throws.
            int returnValue = Convert.ToInt32(result.ReturnValue);
            if (returnValue < 0) {
                throw new ProcessingException(log, "Ошибка в процедуре проверки перемещения сообщения в папку; folderID={0}, code={1}", folderID, returnValue);
            }

            switch (returnValue) {
                case 0:
                    return CheckResult.Allowed;
                case 1:
                case 3:
                    return CheckResult.TypesNotMatch;
                case 2:
                    return (existenceFlag == CheckExistenceFlag.CheckFolder) 
                        ? CheckResult.ExistsInFolder : CheckResult.ExistsInBranch;
                default:
                    throw new ProcessingException(log, "Неизвестный код возврата из процедуры проверки перемещения сообщения в папку; folderID={0}, code={1}", folderID, returnValue);
            }
        }

        /// <summary>
        /// Inserts one INSTRUCTIONLINK row for the current user inside the caller's transaction.
        /// HandleCreateInstructionLink runs first and may add a RootID entry, which then becomes an
        /// extra written attribute. The entity must therefore expose a RootID attribute.
        /// </summary>
        internal static void CreateInstructionLink(long instructionId, long folderId,
            IDataManagerEx dataManager, IUserData user, ITransactionEntry transaction) {

            long ownerId = user.ID;

            string entityName = "INSTRUCTIONLINK";
            IServerEntity entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

            var query = new WriteQuery(entity, null);

            var values = new Dictionary<string, object>() {
                { "MailIDRef", instructionId }
                ,{ "FolderRef", folderId }
                ,{ "OwnerID", ownerId }
            };

            HandleCreateInstructionLink(values, dataManager);

            // Each member, including any RootID added above, becomes an attribute of the write
            // query, looked up by the dictionary key.
            foreach (var kv in values) {
                IServerAttribute atr = entity.GetAttribute(kv.Key);

                query.AddAttribute(atr, SortModes.Ascending, true, kv.Value);
            }

            try {
                int count = SimpleDataLoader.CreateData(dataManager, query, transaction, user);
                // A zero row count is turned into an exception inside the try. The catch then logs
                // it and rethrows it unchanged, like loader failures.
                if (count == 0) {
                    throw new ProcessingException(log, "Объект связки не создан: instructionId={0}, folderId={1}, userId={2}", instructionId, folderId, ownerId);
                }
            }
            catch (Exception e) {
                log.Error(String.Format("Не удалось создать связку поручения с папкой: instructionId={0}, folderId={1}, userId={2}", instructionId, folderId, ownerId), e);
                throw;
            }
        }

        /// <summary>
        /// Deletes the link identified by mail, folder and current user inside the caller's
        /// transaction. Unlike CreateInstructionLink, the affected row count is not checked, so
        /// deleting a link that does not exist is not reported.
        /// </summary>
        internal static void DeleteInstructionLink(long instructionId, long folderId,
            IDataManagerEx dataManager, IUserData user, ITransactionEntry transaction) {

            long ownerId = user.ID;

            string entityName = "INSTRUCTIONLINK";
            IServerEntity entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

            var query = new DeleteQuery(entity, null);

            IServerAttribute atr = entity.GetAttribute("MailIDRef");
            query.AddAttribute(atr, SortModes.Ascending, true, instructionId);

            atr = entity.GetAttribute("FolderRef");
            query.AddAttribute(atr, SortModes.Ascending, true, folderId);

            atr = entity.GetAttribute("OwnerID");
            query.AddAttribute(atr, SortModes.Ascending, true, ownerId);

            try {
                SimpleDataLoader.DeleteData(dataManager, query, transaction, user);
            }
            catch (Exception e) {
                log.Error(String.Format("Не удалось удалить связку поручения с папкой: instructionId={0}, folderId={1}, userId={2}", instructionId, folderId, ownerId), e);
                throw;
            }
        }

        /// <summary>
        /// Reads the current user's links whose FolderRef is in the given list. It returns the
        /// requested member columns plus MailIDRef and OwnerID. A result table with zero rows is
        /// returned as is, and only a null DataSet or one with no tables is an error.
        /// </summary>
        public static DataSet GetInstructionsInFolders(List<long> folders, List<string> members, IDataManagerEx dataManager, IUserData user) {
            long userId = user.ID;

            IServerEntity entity = dataManager.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTIONLINK");

            //create constraint
            IServerAttribute atrFolder = entity.GetAttribute("FolderRef");
            AttributeConstraint c1 = new AttributeConstraint(ConstraintOperations.In, atrFolder, folders);
            IServerAttribute atrOwner = entity.GetAttribute("OwnerID");
            AttributeConstraint c2 = new AttributeConstraint(ConstraintOperations.Equal, atrOwner, userId);

            var query = new ReadQuery(entity, new GroupConstraint(ConstraintGroups.And, c1, c2));

            foreach (string mName in members) {
                atrFolder = entity.GetAttribute(mName);
                // An unknown member name aborts the read before any query runs.
                if (atrFolder == null) {
                    throw new ProcessingException(log, "Аттрибут {0} не найден у сущности {1}", mName, "INSTRUCTIONLINK");
                }
                query.AddAttribute(atrFolder);
            }

            atrFolder = entity.GetAttribute("MailIDRef");
            query.AddAttribute(atrFolder);
            atrFolder = entity.GetAttribute("OwnerID");
            query.AddAttribute(atrFolder);


            DataSet dataset;
            try {
                dataset = SimpleDataLoader.GetData(dataManager, query, user).Data;
                if (dataset == null || dataset.Tables.Count == 0) {
                    throw new ProcessingException(log, "Получен пустой набор данных, запрос GetInstructionsInFolders");
                }
            }
            catch (Exception ex) {
                throw new ProcessingException(log, ex, "Возникли ошибки при получении поручений в папках, запрос");
            }

            return dataset;
        }

        /// <summary>
        /// Создать список допустимых типов базовых папок исходя из html-кода пользовательской папки
        /// </summary>
        /// <param name="folderId">id пользовательской папки</param>
        public static List<long> ConstructBaseFoldersForUserFolder(long folderId, IDataManagerEx dataManager, IUserData user) {
            List<long> types = GetUserFolderOperationTypeList(folderId, dataManager, user);
            if (types.Count == 0) {
                throw new ProcessingException(log, "В пользовательской папке отсутствуют значения допустимых типов: ID={0}", folderId);
            }

            var baseFolders = new HashSet<long>();
            types.ForEach(x =>
            {
                if (x != dataManager.OperationTypes.GetOperTypeID("ALLMAILVIEW") && x != dataManager.OperationTypes.GetOperTypeID("ALLARCMAILVIEW"))
                {
                    var baseFolder = GetRootFolderByOperationID(x, dataManager, user);
                    // GetRootFolderByOperationID returns -1 for an unmapped type, and that aborts
                    // the whole build.
                    if (baseFolder < 0)
                    {
                        throw new ProcessingException(log, "Базовая папка не определена для поручения типа {0}", x);
                    }
                    // The HashSet drops duplicate roots, for example when two operation types
                    // share one root folder. The order of the returned list is not guaranteed.
                    baseFolders.Add(baseFolder);
                }
            }
            );

            return baseFolders.ToList();
        }

        /// <summary>
        /// Reads one folder row's OperTypes column and parses it with
        /// InstructionFolderTypesHelper.GetTypeList. A missing row, like any loader error, is
        /// reported as a ProcessingException wrapping the cause.
        /// </summary>
        public static List<long> GetUserFolderOperationTypeList(long folderId, IDataManagerEx dataManager, IUserData user) {
            var repository = dataManager.RepositoryManager.CurrentRepository;
            string entityName = "ABSTRACTINSTRUCTIONFOLDER";
            IServerEntity entity = repository.GetEntity(entityName);

            DataSet dataset = null;
            ReadQuery query = new ReadQuery(entity, null);

            IServerAttribute key = entity.GetAttribute("OperTypes");
            query.AddAttribute(key);

            AttributeConstraint cKey = AttributeConstraint.Equal(entity.SingleModelKey, folderId);
            query.AddConstraint(cKey);

            try {
                dataset = SimpleDataLoader.GetData(dataManager, query, user).Data;
                if (dataset == null || dataset.Tables.Count == 0 || dataset.Tables[0].Rows.Count == 0) {
                    throw new ProcessingException(log, "Возвратился пустой набор данных типа {0}, запрос GetUserFolderOperationTypeList", entity.Name);
                }
            }
            catch (Exception e) {
                throw new ProcessingException(log, e, "Возникли ошибки при получении объекта типа {0}, запрос GetUserFolderOperationTypeList", entity.Name);
            }

            // A DBNull column becomes an empty string through Convert.ToString before parsing.
            string html = Convert.ToString(dataset.Tables[0].Rows[0]["OperTypes"]);

            return InstructionFolderTypesHelper.GetTypeList(html);
        }

        /// <summary>
        /// Returns the ReceiverID column of a single INSTRUCTION row, selected by the entity's
        /// single model key. A missing row raises ProcessingException.
        /// </summary>
        public static long GetInstrictionReceiverID(long instructionID, IDataManagerEx dataManager, IUserData user) {
            var repository = dataManager.RepositoryManager.CurrentRepository;
            string entityName = "INSTRUCTION";
            IServerEntity entity = repository.GetEntity(entityName);

            DataSet dataset = null;
            ReadQuery query = new ReadQuery(entity, null);

            IServerAttribute key = entity.GetAttribute("ReceiverID");
            query.AddAttribute(key);

            AttributeConstraint cKey = AttributeConstraint.Equal(entity.SingleModelKey, instructionID);
            query.AddConstraint(cKey);

            try
            {
                dataset = SimpleDataLoader.GetData(dataManager, query, user).Data;
                if (dataset == null || dataset.Tables.Count == 0 || dataset.Tables[0].Rows.Count == 0)
                {
                    throw new ProcessingException(log, "Возвратился пустой набор данных типа {0}, запрос GetInstrictionReceiverID", entity.Name);
                }
            }
            catch (Exception e)
            {
                throw new ProcessingException(log, e, "Возникли ошибки при получении объекта типа {0}, запрос GetInstrictionReceiverID", entity.Name);
            }

            return CommonUtils.ConvertToLong(dataset.Tables[0].Rows[0]["ReceiverID"]);
        }

        /// <summary>
        /// Registers LoadFolder as the loader for InstructionFolder entries keyed by folder id.
        /// GetRootForFolder depends on this cache to climb the hierarchy.
        /// </summary>
        public static void RegisterCacheService(IDataManagerEx dataManager) {
            dataManager.Cache.RegisterCacheService<InstructionFolder, long>(
                x => LoadFolder(x, dataManager), false, "INSTRUCTIONFOLDER");
        }

        /// <summary>
        /// Cache entry holding only the parent id, which is all that GetRootForFolder needs for
        /// each step.
        /// </summary>
        private class InstructionFolder {
            public readonly long ParentID;

            public InstructionFolder(long parentID) {
                ParentID = parentID;
            }
        }

        /// <summary>
        /// Loader used by the cache service. It reads the folder's ParentID and also stores the new
        /// entry itself with SetItem. A folder with no row yields a null entry, which
        /// GetRootForFolder treats as the end of the climb.
        /// </summary>
        private static KeyValuePair<InstructionFolder, bool> LoadFolder(long folderID, IDataManagerEx dataManager) {
            log.DebugFormat("LoadFolder: folderID {0}", folderID);

            var entity = dataManager.RepositoryManager.GetEntity("ABSTRACTINSTRUCTIONFOLDER");
            var query = new ReadQuery(entity, AttributeConstraint.Equal(entity.SingleModelKey, folderID));
            var parentIdAtr = entity.GetReference("ParentID");
            query.AddAttribute(parentIdAtr);

            var data = SimpleDataLoader.GetData(dataManager, query).DataTable;
            if (data.Rows.Count == 0) {
                return new KeyValuePair<InstructionFolder, bool>(null, true);
            }
            var parentId = DataSetTools.AsLong(data.Rows[0], parentIdAtr.Name);
            log.DebugFormat("LoadFolder: parentID {0}", parentId);

            var folder = new InstructionFolder(parentId);
            dataManager.Cache.SetItem(folderID, false, folder);
            return new KeyValuePair<InstructionFolder, bool>(folder, true);
        }

        /// <summary>
        /// Fills the given map with one entry per root folder listed in
        /// InstructionMaps.RootFolders. The key is the folder's OperTypes value read as an int, and
        /// the value is the folder id. Dictionary.Add throws if two root folders share an OperTypes
        /// value.
        /// </summary>
        private static void LoadRootFoldersOperations(IDictionary<long, long> operations, IDataManagerEx dataManager, IUserData user) {
            var repository = dataManager.RepositoryManager.CurrentRepository;
            string entityName = "INSTRUCTIONFOLDER";
            IServerEntity entity = repository.GetEntity(entityName);

            DataSet dataset = null;
            ReadQuery query = new ReadQuery(entity, null);
            query.AddAttribute(entity.SingleModelKey);
            query.AddAttribute(entity.GetAttribute("OperTypes"));
            IConstraint constraint = AttributeConstraint.In(entity.SingleModelKey, InstructionMaps.RootFolders.Values);
            query.AddConstraint(constraint);

            try {
                dataset = SimpleDataLoader.GetData(dataManager, query, user).Data;
                if (dataset == null || dataset.Tables.Count == 0 || dataset.Tables[0].Rows.Count == 0) {
                    throw new ProcessingException(log, "Возвратился пустой набор данных типа {0}, запрос LoadRootFoldersOperations", entity.Name);
                }
            }
            catch (Exception e) {
                throw new ProcessingException(log, e, "Возникли ошибки при получении объекта типа {0}, запрос GetInstrictionReceiverID", entity.Name);
            }

            // Entries are added outside the try, so an exception here is not wrapped and
            // propagates as thrown.
            foreach (DataRow dr in dataset.Tables[0].Rows) {
                operations.Add(DataSetTools.AsInt(dr, "OperTypes"), DataSetTools.AsInt(dr, entity.SingleModelKey.Name));
            }

        }

        /// <summary>
        /// Loads the operation-to-root map once, using the dataManager and user of the first
        /// caller, and keeps it in a static field for the life of the process. The field is
        /// assigned only after loading succeeds, so a failed load is retried on the next call.
        /// Unknown operation ids return -1.
        /// </summary>
        public static long GetRootFolderByOperationID(long operationID, IDataManagerEx dataManager, IUserData user) {
            if (_rootFoldersOperations == null) {
                var operations = new Dictionary<long, long>();
                LoadRootFoldersOperations(operations, dataManager, user);
                _rootFoldersOperations = operations;
            }

            var rootFoldersOperations = _rootFoldersOperations;
            if (rootFoldersOperations.ContainsKey(operationID)) {
                return rootFoldersOperations[operationID];
            }
            return -1;
        }

        /// <summary>
        /// Null until the first successful GetRootFolderByOperationID call and never refreshed
        /// afterwards.
        /// </summary>
        private static IDictionary<long, long> _rootFoldersOperations;
    }
}
