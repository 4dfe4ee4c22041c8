/*
 * Deletes a filter object together with its parameter rows, and refuses when the filter is still
 * referenced. Execute runs in one transaction. It locks the filter unless the user already holds
 * the lock, then reads the filter's RefID. It throws OperationDeniedException when any
 * ABSTRACTINSTRUCTIONFOLDER row uses the filter object ID, or when the static
 * IsFilterUseInAutoFillFolder finds DOCUMENTPROJECTFOLDER rows using RefID. It then loads
 * FILTERPARAMETER rows through a nested GetObjectsListRequest, deletes them one compound key at a
 * time, deletes the filter row, unlocks if it locked, and commits.
 */
namespace TalbeVia.Server.Processing
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using CommonTypes;
    using CommonTypes.Exceptions;
    using Common.Interfaces;
    using Common.Interfaces.CommonTypes.Utils;
    using Common.Interfaces.Exceptions;
    using DataLayer;
    using DataLayer.Interfaces;
    using Repository;
    using Repository.Constraints;
    using Repository.Interfaces;
    using log4net;
    using RepositoryEntityNames = Constants.RepositoryEntityNames;
    using ServerTypes = CommonTypes.ServerTypes;
    using System.Collections.Generic;
    using CommonTypes.Utils;
    using TalbeVia.Server.Constants;
    using TalbeVia.Repository;
    using BusinessRequest;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

    #region Delete

    /// <summary>
    /// Запрос на удаление фильтра
    /// </summary>
    public class DeleteFilterRequest : WriteRequest
    {
        /// <summary>
        /// Логгер для класса
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ID удаляемого фильтра
        /// </summary>
        private readonly long _filterObjectID;

        /// <summary>
        /// Конструктор класса DeleteFilterRequest
        /// </summary>
        /// <param name="container">Объект IObjectContainer, который проброшен как статика для запроса DeleteFilterRequest</param>
        /// <param name="user">Объект IUserData, который проброшен как статика для запроса DeleteFilterRequest</param>
        /// <param name="filterObjectID">ID удаляемого фильтра</param>
        public DeleteFilterRequest(IObjectContainer container, IUserData user, long filterObjectID)
            : base(container, user, "DELFILTER", filterObjectID)
        {
            TreatNullAsDbNull = true;
            _filterObjectID = filterObjectID;
        }

        /// <summary>
        /// Функция выполнения запроса на удаление фильтра
        /// </summary>
        public override void Execute()
        {
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
            using (ITransactionEntry transactionEntry = Container.DataManager.CreateTransaction())
            {
                string filterEntityName = "FILTER";
                IServerEntity filter = repository.GetEntity(filterEntityName);

                // When the user already holds the filter lock, both locking and unlocking are
                // skipped and the lock remains after the deletion.
                bool isMyLock = Container.DataManager.IsMyLock(_filterObjectID, User.ID, filter, transactionEntry);
                if (!isMyLock)
                {
                    bool lockResult = Container.DataManager.Lock(_filterObjectID, User.ID, transactionEntry);
                    if (!lockResult)
                    {
                        throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать фильтр с ID = {1}", User.ID, _filterObjectID);
                    }
                }

                // Reads only RefID for the filter's model key. RefID is the key for the auto-fill
                // check and the parameter rows, whereas folder references are matched on the
                // object ID.
                ReadQuery filterQuery = new ReadQuery(filter);
                filterQuery.AddAttribute(filter.GetAttribute("RefID"));
                AttributeConstraint idConstraint = new AttributeConstraint(ConstraintOperations.Equal, filter.SingleModelKey, _filterObjectID);
                filterQuery.AddConstraint(idConstraint);

                // выбираем данные фильтра
                int refID;
                DataTable refIdDataTable;
                // Exactly one row is required. Zero rows, several rows or any read failure all
                // surface as a ProcessingException naming the filter ID.
                try
                {
                    refIdDataTable = SimpleDataLoader.GetData(Container.DataManager, filterQuery).DataTable;
                    if (refIdDataTable.Rows.Count != 1)
                    {
                        throw new ProcessingException(log, "Фильтр с ObjID = {0} не найден", _filterObjectID);
                    }
                }
                catch (Exception ex)
                {
                    throw new ProcessingException(log, ex, "Возникли ошибки при поиске фильтра с ObjID = {0}", _filterObjectID);
                }

                // RefID is parsed from its text form as an int, so a non-numeric value or one
                // outside the int range throws here.
                refID = int.Parse(refIdDataTable.Rows[0]["RefID"].ToString());

                // попробуем удалить его - это делать можно только тогда, когда он не используется в свойствах каталогов
                // Прежде надо проверить, можно ли удалить фильтр
                string entityName = "ABSTRACTINSTRUCTIONFOLDER";
                IServerEntity entity = repository.GetEntity(entityName);

                IServerAttribute ownerAttr = RepositoryManager.GetAttribute(Container.DataManager, entityName, "Owner");
                IList<IAttributeEntry<IServerAttribute>> installFilterAttributes = new List<IAttributeEntry<IServerAttribute>>();
                installFilterAttributes.Add(new AttributeEntry<IServerAttribute>(ownerAttr));

                IAttribute filterAttr = RepositoryManager.GetAttribute(Container.DataManager, entityName, "Filter");
                // Matches folder rows whose Filter attribute equals the filter object ID. Only the
                // Owner column is read, to tell the caller's own folders from other users'
                // folders.
                IConstraint filterConstraint = new AttributeConstraint(ConstraintOperations.Equal, filterAttr, _filterObjectID, true, true);

                ReadQuery installFilterQuery = new ReadQuery(entity, installFilterAttributes, filterConstraint);
                var installFilterDataTable = SimpleDataLoader.GetData(Container.DataManager, installFilterQuery).DataTable;            
                // Any reference blocks the deletion. The warning key depends on whether at least
                // one referencing folder is owned by the current user.
                if (installFilterDataTable.Rows.Count > 0)
                {                                                           
                    var existFilterForUser = installFilterDataTable.Select().FirstOrDefault(x => x.AsLong("Owner") == User.ID);
                    if (existFilterForUser != null)
                    {
                        throw new OperationDeniedException("wrnDeleteConsolidatedInstructionFolderFilter", log);
                    }
                    else
                    {                       
                        throw new OperationDeniedException("wrnDeleteConsolidatedInstructionFolderFilterOther", log);
                    }
                }

              // если фильтр используется в автоматическом заполнении каталогов, он не должен быть удален
              if (IsFilterUseInAutoFillFolder(Container.DataManager, Container.DataManager.RepositoryManager, refID))
                {                 
                    // This is reached when DOCUMENTPROJECTFOLDER rows use RefID as FilterID. The
                    // key ending in Other is chosen only when instruction-folder rows exist and
                    // none of them belongs to the caller.
                    var existFilterForUser = installFilterDataTable.Select().FirstOrDefault(x => x.AsLong("Owner") == User.ID);
                    if (installFilterDataTable.Rows.Count == 0 || existFilterForUser != null)
                    {
                        throw new OperationDeniedException("wrnDeleteDocumentFolderFilter", log);
                    }
                    else
                    {
                        throw new OperationDeniedException("wrnDeleteDocumentFolderFilterOther", log);
                    }
             }

                // удаление сложного фильтра
                DataSet filterParamSet = new DataSet();

                // Builds an XML EQUAL constraint on field ID with RefID as its value; for example,
                // RefID 42 gives value="42".
                string filterConstraints = string.Format("<CONSTRAINTS><EQUAL field=\"ID\" value=\"{0}\"/></CONSTRAINTS>", refID);

                // The nested list request runs within this request via Execute(this) and returns
                // serialized XML text in Response. An empty result leaves the DataSet empty and
                // only logs a warning, so no parameters are deleted.
                var filterController = new GetObjectsListRequest(Container, User,
                        "FILTERPARAMETER",
                        CommonTypes.FindPositions.All,
                        -1,
                        CommonTypes.ServerTypes.GroupAttributes.Personal,
                        null,
                        filterConstraints,
                        false);
                filterController.Execute(this);
                string filterXmlResult = (string)filterController.Response;

                if (!string.IsNullOrEmpty(filterXmlResult))
                {
                    filterParamSet = DataSerializer.DeserializeDataSet(filterXmlResult);
                }
                else
                {
                    log.Warn("Не удаётся произвести чтение параметров фильтра из базы");
                }
                int count = 0;
                // Rows are counted only when a FILTERPARAMETER table was deserialized. Otherwise
                // count stays 0 and the delete loop is skipped.
                if (filterParamSet != null && filterParamSet.Tables.Contains("FILTERPARAMETER"))
                {
                    count = filterParamSet.Tables[0].Rows.Count;
                }

                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Parameters are deleted by the compound key (RefID, position), with
                        // positions numbered from 1 up to the row count. For example, three rows
                        // give (RefID,1), (RefID,2) and (RefID,3). Each nested delete runs under
                        // DELFILTER with SkipRangeCheck set.
                        CompoundKey objKey = new CompoundKey(refID, i + 1);
                        new DeleteMultikeyObjectRequest("FILTERPARAMETER", objKey, Container, User, "DELFILTER")
                               {
                                   Hints =
                                       {
                                           SkipRangeCheck
                                               =
                                               true
                                       }
                               }.Execute(this);
                    }
                }

                // The filter row itself is deleted by its model key, only after all parameter
                // deletes have returned.
                DeleteQuery deleteFilterQuery = new DeleteQuery(filter);
                deleteFilterQuery.AddAttribute(filter.SingleModelKey, _filterObjectID);
                SimpleDataLoader.DeleteData(Container.DataManager, deleteFilterQuery, User);

                if (!isMyLock)
                {
                    // Unlocking happens only for a lock this request took. A failed unlock throws
                    // before the commit.
                    bool unlockResult = Container.DataManager.Unlock(_filterObjectID, User.ID, transactionEntry);
                    if (!unlockResult)
                    {
                        throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с фильтра с ID = {1}", User.ID, _filterObjectID);
                    }
                }

                // The commit is called explicitly as the final step, so any earlier exception
                // leaves it uncalled.
                Container.DataManager.CommitTransaction(transactionEntry);
            }
        }

        /// <summary>
        /// Функция проверяет, используется ли фильтр в автоматическом заполнении каталогов
        /// </summary>
        /// <param name="dataManager">Менеджер доступа к данным</param>
        /// <param name="repositoryManager">Менеджер работы с репозиторием</param>
        /// <param name="internalFilterID">Внутренний ID фильтра</param>
        public static bool IsFilterUseInAutoFillFolder(IDataManager dataManager, IServerRepositoryManager repositoryManager, long internalFilterID)
        {
            // определим наличие в атрибуте FilterID сущности DocumentProjectFolder значения
            var entity = repositoryManager.GetEntity("DOCUMENTPROJECTFOLDER");
            // Counts DOCUMENTPROJECTFOLDER rows whose FilterID equals the given internal ID. Any
            // count above zero means the filter is in use; for example, 0 gives false and 2 gives
            // true.
            var filterAttribute = entity.GetAttribute("FilterID");
            var query = new ReadQuery(entity, new AttributeConstraint(ConstraintOperations.Equal, filterAttribute, internalFilterID));
            int result = SimpleDataLoader.GetCount(dataManager, query);
            return result > 0;
        }
    }

    #endregion Delete
}
