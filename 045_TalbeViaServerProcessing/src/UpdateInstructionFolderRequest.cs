/*
 * Edits an instruction folder's properties while holding the folder's locks. When the edit narrows
 * OperTypes on a non-consolidated folder under the user mail or archive root, affected
 * instructions are first moved to predefined folders. Execute takes the lock service lock and the
 * object lock, then compares the current and new view operation names from ReadCurrentOperTypes
 * and GetOperationNames. If any name is removed, MoveInstructionsToPredefinedFolders relocates the
 * instructions that no longer fit, and the members are then written with a WriteQuery in a
 * transaction. The object lock is released in finally whether the update succeeds or throws. Each
 * instruction move runs in its own transaction, and all of them finish before the folder update's
 * transaction is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using log4net;
using System.Collections;
using System.Reflection;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Repository;
using TalbeVia.Server.Core.DefaultClasses;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonConstants;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Запрос на редактирование объекта
    /// </summary>
    public class UpdateInstructionFolderRequest : WriteRequest
    {
        /// <summary>
        /// Root folders of the user mail and archive trees; only folders under these two roots have
        /// their instructions redistributed.
        /// </summary>
        private const long MyMailFolderId = 2100L;
        private const long MyArchiveFolderId = 2106L;

        private readonly long _folderID;
        /// <summary>
        /// Properties and new values for the folder; an "OperTypes" entry, when present, is read as
        /// a string of operation type IDs.
        /// </summary>
        private readonly IDictionary<string, object> _members;

        /// <summary>
        /// Конструктор запроса
        /// </summary>
        /// <param name="container">Контейнер-посредник, который осуществляет работу с другими классами запроса</param>
        /// <param name="user">Пользователь</param>
        /// <param name="folderID">ID редактируемой папки</param>
        /// <param name="members">Свойства и их значения, подлежащие редактированию</param>
        public UpdateInstructionFolderRequest(IObjectContainer container, IUserData user, long folderID, IDictionary<string, object> members)
            : base(container, user, "EDITMAILFOLDER", folderID)
        {
            _members = members;
            _folderID = folderID;
        }

        /// <summary>
        /// Turns a string of operation type IDs into operation names, using
        /// InstructionFolderTypesHelper.GetTypeList and the data manager's operation type table,
        /// one name per ID in list order.
        /// </summary>
        private List<string> GetOperationNames(string operTypeIDs, bool omitAll)
        {
            List<long> tLstTypes = InstructionFolderTypesHelper.GetTypeList(operTypeIDs);
            List<string> result = new List<string>();
            
            foreach (var tTypeId in tLstTypes)
            {
                int tIntId = (int) tTypeId;
                result.Add(Container.DataManager.OperationTypes.GetOperTypeName(tIntId));
            }

            if (omitAll)
            {
                if (omitAll)
                {
                    result.RemoveAll((x) => x == "ALLMAILVIEW" || x == "ALLARCMAILVIEW");
                }
                
                // With omitAll, ALLMAILVIEW and ALLARCMAILVIEW are dropped and only names known to
                // InstructionConstants.ViewOperationConstants are kept, so the comparison in
                // Execute works on specific view operations only.
                result.RemoveAll((x) => !InstructionConstants.ViewOperationConstants.HasOperation(x));
            }

            return result;
        }

        /// <summary>
        /// выполняет редактирование, не возвращая результата(void)
        /// </summary>
        /// <remarks>Метод может выкинуть исключение</remarks>
        public override void Execute()
        {
            ILockServiceClient locker = Container.DataManager.LockService;
            // The LockIfFirst lock on the folder ID covers the whole edit; its using block ends
            // after the object lock has been released in finally.
            using (locker.LockIfFirst(_folderID))
            {
                string entityName = "INSTRUCTIONFOLDER";
                IServerEntity entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
                // The returned flag is handed back to ObjectUnlock in finally together with the
                // folder ID.
                bool objectLocked = Request.ObjectLock(Container.DataManager, _folderID, entity, User);
                try
                {
                    IDictionary<string, object> constraintPivot;
                    // The update is restricted to the row whose single model key equals the folder
                    // ID.
                    constraintPivot = new Dictionary<string, object>
                    {
                        {
                            entity.SingleModelKey.Name,
                            _folderID
                        }
                    };

                    bool needDistributionToPredefined = false;

                    InstructionType instructionType;
                    // Redistribution is considered only when DetectFolderType returns false for
                    // this folder and the members include OperTypes.
                    if (!InstructionUtils.DetectFolderType(_folderID, out instructionType)
                        && _members.ContainsKey("OperTypes"))
                    {
                        // Consolidated folders are skipped, and the folder's root must be
                        // MyMailFolderId or MyArchiveFolderId.
                        if (!InstructionUtils.IsConsolidated(_folderID, Container.DataManager))
                        {
                            long rootFolderId = InstructionUtils.GetRootForFolder(_folderID, Container.DataManager);
                            if (rootFolderId == MyMailFolderId
                                || rootFolderId == MyArchiveFolderId)
                            {
                                var currentOperTypes = GetOperationNames(ReadCurrentOperTypes(_folderID, Container.DataManager), omitAll: true);
                                List<string> newOperTypes = GetOperationNames((string) _members["OperTypes"], omitAll: true);

                                // Only removals count: current {A, B} and new {B, C} give removed
                                // {A}, count 1, so redistribution runs; adding types alone never
                                // triggers it.
                                var removedTypes = currentOperTypes.Where(x => !newOperTypes.Contains(x));
                                var removedCount = removedTypes.Count();

                                if (removedCount != 0)
                                {
                                    needDistributionToPredefined = true;
                                }
                            }
                        }
                    }

                    log.DebugFormat("UpdateInstructionFolderRequest. Флаг needDistributionToPredefined = {0}", needDistributionToPredefined);

                    if (needDistributionToPredefined)
                    {
                        // Runs before the folder row is updated and outside its transaction, and
                        // gets the raw new OperTypes string rather than the filtered names.
                        MoveInstructionsToPredefinedFolders(_folderID, (string)_members["OperTypes"], Container.DataManager, User);
                    }

                    using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
                    {
                        WriteQuery query = new WriteQuery(entity, null);
                        // The base's ObjectID, the folder ID here, is made available to the query
                        // as the ObjectID variable.
                        query.RequestContext.Variables.Add("ObjectID", ObjectID);
                        // The write query is filled from _members and limited by constraintPivot
                        // to this folder's row.
                        BuildUpdateQuery(query, _members, constraintPivot, null);
                        query.SetHints(Hints);
                        SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User);
                        transaction.Complete();
                    }
                }
                finally
                {
                    Request.ObjectUnlock(Container.DataManager, objectLocked, _folderID, User);
                }
            }
        }

        /// <summary>
        /// Reads the folder's stored OperTypes string by ID, loading through the dataManager
        /// argument with the entity taken from Container's repository.
        /// </summary>
        private string ReadCurrentOperTypes(long folderID, IDataManagerEx dataManager)
        {
            var tRepo = Container.DataManager.RepositoryManager.CurrentRepository;
            string entityName = "INSTRUCTIONFOLDER";
            var tEntity = tRepo.GetEntity(entityName);
            var tIDAttr = tEntity.GetAttribute("ID");
            var tConstraint = new AttributeConstraint(ConstraintOperations.Equal, tIDAttr, folderID, true, false);
            var tOpersAttr = tEntity.GetAttribute("OperTypes");
            var tQuery = new ReadQuery(tEntity, new List<IAttributeEntry<IServerAttribute>>{ new AttributeEntry<IServerAttribute>(tIDAttr), new AttributeEntry<IServerAttribute>(tOpersAttr)}, tConstraint);
            var dataCollector = SimpleDataLoader.GetData(dataManager, tQuery);
            // A null collector or a DataSet with no tables is turned into a ProcessingException
            // naming the folder.
            if (dataCollector == null)
            {
                throw new ProcessingException(log, "Не удалось получить аттрибуты папки: folderID={0}", folderID);
            }
            var tSet = dataCollector.Data;
            if (tSet == null || tSet.Tables.Count == 0)
            {
                throw new ProcessingException(log, "Данные не содержат значений необходиых аттрибутов: folderID={0}", folderID);
            }

            // Takes the first row of the first table; the cell is converted to the ID string that
            // GetOperationNames parses.
            var tOperTypes = tSet.Tables[0].Rows[0]["OperTypes"].ConvertTo<string>();

            return tOperTypes;
        }

        /// <summary>
        /// Перемещает поручения из указанной папки в предопределенные папки согласно новому набору типов событий.
        /// Если указанная папка предопределенной не является, то будет выброссено исключение.
        /// </summary>
        /// <param name="folderID"></param>
        /// <param name="newOperTypes"></param>
        /// <param name="dataManager"></param>
        /// <param name="user"></param>
        private void MoveInstructionsToPredefinedFolders(long folderID, string newOperTypes, IDataManagerEx dataManager, IUserData user)
        {
            InstructionType tBaseType;
            long rootID = InstructionUtils.GetRootForFolder(folderID, dataManager);

            if (!InstructionUtils.DetectFolderType(rootID, out tBaseType))
            {
                throw new ProcessingException(log, "Не удалось определить тип базовой папки: folderId={0}", rootID);
            }

            if (rootID != MyMailFolderId && rootID != MyArchiveFolderId)
            {
                throw new ProcessingException(log, "Распределение сообщений предусмотрено только для пользовательских папок: folderId={0}", folderID);
            }

            // Only instructions stored directly in this folder are fetched, with their folder,
            // instruction and owner references.
            List<long> ids = new List<long> { folderID };

            string mailIdAttribute = "MailIDRef";
            string folderIdAttribute = "FolderRef";
            string ownerIdAttribute = "OwnerID";
            DataSet dataSet = InstructionUtils.GetInstructionsInFolders(ids, 
                                                                        new List<string>
                                                                            {
                                                                                folderIdAttribute, 
                                                                                mailIdAttribute, 
                                                                                ownerIdAttribute,
                                                                            }, 
                                                                        dataManager, 
                                                                        user);

            // Target folders come from the mail or archive distribution table, depending on the
            // root, and are tried in that table's order.
            var distributionTableIDs = rootID == MyMailFolderId
                                       ? InstructionConstants.MailDistributionTable
                                       : InstructionConstants.ArchiveDistributionTable;

            var instructions = dataSet.Tables[0];
            for (int i = 0; i < instructions.Rows.Count; i++)
            {
                DataRow row = instructions.Rows[i];
                long mailId = row[mailIdAttribute].ConvertTo<long>();
                long folderId = row[folderIdAttribute].ConvertTo<long>();
                
                InstructionUtils.CheckResult checkResult;

                try
                {
                    // Checks whether the instruction may stay in its current folder under the new
                    // types; an exception here is logged and rethrown, ending the loop and the
                    // whole request.
                    checkResult = InstructionUtils.CheckInstructionMoveToFolder(mailId, folderId, InstructionUtils.CheckExistenceFlag.None, newOperTypes, user, dataManager);                    
                }
                catch (Exception)
                {
                    log.ErrorFormat("Не удалось проверить возможность хранения поручения в прежней папке: instructionID={0}, folderID={1}", mailId, folderId);
                    throw;
                }

                // Only TypesNotMatch leads to a move; any other check result leaves the
                // instruction where it is.
                if (checkResult == InstructionUtils.CheckResult.TypesNotMatch)
                {
                    log.DebugFormat("UpdateInstructionFolderRequest. Должно быть распределено. instrId={0}, instrFolderId={1}", mailId, folderId);
                    bool distributed = false;

                    foreach (long tableId in distributionTableIDs)
                    {
                        try
                        {
                            checkResult = InstructionUtils.CanMoveInstruction(mailId, folderId, tableId, user, dataManager);
                        }
                        catch (Exception e)
                        {
                            // A failed check for one target is logged as a warning and the next
                            // target is tried.
                            log.Warn(string.Format("Не удалось проверить возможность перемещения поручения в папку: instructionID={0}, from={1}, to={2}", mailId, folderId, tableId), e);
                            continue;
                        }

                        if (checkResult == InstructionUtils.CheckResult.Allowed)
                        {
                            log.DebugFormat("UpdateInstructionFolderRequest. Перемещаем. instrId={0}, from={1}, to={2}", mailId, folderId, tableId);

                            // The link to the target is created before the old link is deleted,
                            // both in one transaction; the first allowed target is used and the
                            // loop stops.
                            using (ITransactionEntry t = dataManager.CreateTransaction())
                            {
                                InstructionUtils.CreateInstructionLink(mailId, tableId, dataManager, user, t);
                                InstructionUtils.DeleteInstructionLink(mailId, folderId, dataManager, user, t);
                                distributed = true;
                                t.Complete();
                                break;
                            }
                        }
                        else
                        {
                            log.DebugFormat("UpdateInstructionFolderRequest. Перемещение запрещено. instrId={0}, from={1}, to={2}, reason={3}", mailId, folderId, tableId, checkResult);                            
                        }
                    }

                    if (!distributed)
                    {
                        // Thrown when no target allowed the move; instructions handled earlier
                        // were already moved in their own completed transactions.
                        throw new ProcessingException(log, "Не удалось распределить поручение в предопределенные папки: instructionId={0}", mailId);
                    }
                }
                else
                {
                    log.DebugFormat("UpdateInstructionFolderRequest. Может быть оставлено. instrId={0}, folderId={1}", mailId, folderID);
                }
            }
        }

        /// <summary>
        /// Лог
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
