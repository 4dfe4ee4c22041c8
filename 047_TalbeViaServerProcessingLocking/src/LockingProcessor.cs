/*
 * Handles lock and unlock requests for lockable entities and provides static helpers to lock,
 * unlock, release all of a user's locks, or test who holds a lock. ProcessRequest reads objectID
 * and objectType from the request XML and resolves the entity through the Action's repository. It
 * then routes to Lock or Unlock using Container.DataManager, so Action and Container must be set
 * before requests arrive. Lock and Unlock reject null or non-lockable entities, call the data
 * manager and, when a request is given, send a one-entry result map to the request's DataReceiver.
 */
namespace TalbeVia.Server.Processing.Locking
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml;

    using log4net;

    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Utils;

    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.Repository.Interfaces;

    public class LockingProcessor : IProcessor
    {
        #region Свойства.

        /// <summary>
        /// Set from outside through the Action property. ProcessRequest dereferences
        /// Action.Entity.Repository, so this field must be assigned before that call.
        /// </summary>
        private ActionInfo action;

        /// <summary>
        /// Объект транзакции, в рамках которого будет проходить обработка запроса.
        /// </summary>
        private ITransactionEntry transaction;

        /// <summary>
        /// Объект, содержащий коллекции фильтров для получения строк из таблиц БД и объект для проверки прав.
        /// </summary>
        private IObjectContainer container;

        /// <summary>
        /// Backing list for AdditionalActions, created on first read.
        /// </summary>
        IList<Action> _additionalActions;

        #endregion

        #region IProcessor Members

        public IProcessor ParentProcessor
        {
            // Always null, because the constructor keeps no reference to the parent it receives.
            get { return null; }
        }

        public ITransactionEntry Transaction
        {
            get { return transaction; }
            // Stored for callers only; ProcessRequest does not read it and passes a null
            // transaction instead.
            set { transaction = value; }
        }

        public IObjectContainer Container
        {
            get { return container; }
            set { container = value; }
        }

        public ActionInfo Action
        {
            get { return action; }
            set { action = value; }
        }

        public IList<Action> AdditionalActions
        {
            get {
                // Lazy creation means readers never see null, even if nothing has been added yet.
                if (_additionalActions == null)
                {
                    _additionalActions = new List<Action>();
                }
                return _additionalActions;
            }
            private set { _additionalActions = value; }
        }
        #endregion

        #region Конструктор.
        // Конструктор
        public LockingProcessor(IProcessor parentProcessor)
        {
        }
        #endregion

        public virtual void ProcessRequest(RequestInfo request)
        {
            XmlReader node = request.RequestXml;

            string nodeName = node.LocalName;

            string objectIDAttr = node.GetAttribute("objectID");

            // A missing or empty objectID ends processing silently, and nothing is sent to the
            // data receiver.
            if ((objectIDAttr == null) || (objectIDAttr == string.Empty))
            {
                return;
            }

            long objectID = CommonUtils.ConvertToLong(objectIDAttr);

            string objectTypeAttr = node.GetAttribute("objectType");

            if ((objectTypeAttr == null) || (objectTypeAttr == string.Empty))
            {
                return;
            }

            // The objectType text is resolved to an entity through the repository of the current
            // action's entity.
            IEntity entity = Action.Entity.Repository.GetEntity(objectTypeAttr);

            // Only an element named LOCK locks; any other element name releases the lock. The
            // user's ID is converted to a Guid, and null is passed as the transaction.
            if (nodeName == "LOCK")
            {
                Lock(Container.DataManager, objectID, entity, GuidHelper.GetGuid(request.User.ID), request, null);
            }
            else
            {
                Unlock(Container.DataManager, objectID, entity, GuidHelper.GetGuid(request.User.ID), request, null);
            }
        }

        public static bool IsMyLock(IDataManagerEx dataManager, CompoundKey objectGuid, IUserData user,
            IServerEntity entity, ITransactionEntry transaction)
        {
            if (entity == null)
            {
                return false;
            }

            if (!entity.IsLockable)
            {
                return false;
            }

            // A key with more than one part returns false without querying the data manager.
            if (objectGuid.Length > 1)
            {
                return false;
            }

            decimal objectId = CommonUtils.ConvertToLong(objectGuid);
            decimal userId = user.ID;

            // Whether the lock belongs to this user is decided entirely by the data manager within
            // the given transaction.
            bool result = dataManager.IsMyLock(objectId, userId, entity, transaction);

            return result;
        }

        public static bool Lock(IDataManagerEx dataManager, CompoundKey objectGuid, IServerEntity entity,
            IUserData user, RequestInfo request, IRightChecker right, ITransactionEntry transaction)
        {
            if (entity == null)
            {
                return false;
            }

            // Composite keys are refused: the key must have exactly one part.
            if (objectGuid.Length != 1)
            {
                return false;
            }

            ActionInfo action = new ActionInfo("LOCK", entity, objectGuid);

            // The right argument is dereferenced without a null check, so callers must supply a
            // checker. Rights are tested for a LOCK action built from the entity and key.
            if (right.HasRights(action, user, transaction))
            {
                return Lock(dataManager, CommonUtils.ConvertToLong(action.ObjectID), action.Entity,
                    GuidHelper.GetGuid(user.ID), request, transaction);
            }
            else
            {
                log.WarnFormat("Lock: !HasRights, id {0}, action {1}", (long)objectGuid, action);
                return false;
            }
        }

        private static bool Lock(IDataManagerEx dataManager, long objectGuid, IEntity entity, Guid userGuid,
            RequestInfo request, ITransactionEntry transaction)
        {
            if (entity == null)
            {
                log.Error("Lock: entity == null");
                return false;
            }

            if (!entity.IsLockable)
            {
                log.ErrorFormat("Lock: !entity.IsLockable, entity {0}, id {1}", entity.Name, objectGuid);
                return false;
            }

            // For an entity named DOCUMENTFILE, locking proceeds only when GetNewFileID returns
            // the id that was passed in. Otherwise the method returns false with no log entry and
            // no report to the request.
            if (entity.Name == "DOCUMENTFILE")
            {
                var newID = dataManager.GetNewFileID(objectGuid, null, dataManager.RepositoryManager.CurrentRepository);
                if (newID != objectGuid)
                    return false;
            }

            decimal objectID = (decimal)GuidHelper.GetSearchValue(objectGuid);
            decimal myUserID = (decimal)GuidHelper.GetSearchValue(userGuid);

            // This bool is both the return value and the basis of the result sent to the receiver.
            bool result = dataManager.Lock(objectID, myUserID, transaction);
            if (request != null)
            {
                Dictionary<CompoundKey, ILightData> data = new Dictionary<CompoundKey, ILightData>();

                LockingResult lockResult;

                if (result)
                {
                    lockResult = new LockingResult(LockingResult.LockResults.Success);
                }
                else
                {
                    // Every failed lock is reported as OtherLockExists, whatever the data
                    // manager's reason.
                    lockResult = new LockingResult(LockingResult.LockResults.OtherLockExists);
                    log.ErrorFormat("Lock: entity {0}, id {1}, userid {2}", entity.Name, objectID, myUserID);
                }

                // The map holds one entry keyed by the converted objectID and is delivered under
                // request.ID.
                data.Add((CompoundKey)objectID, lockResult);

                request.DataReceiver.TakeDataLight(request.ID, data);
            }

            return result;
        }

        public static bool Unlock(IDataManagerEx dataManager, long objectGuid, IEntity entity, Guid userGuid,
            RequestInfo request, ITransactionEntry transaction)
        {
            if (entity == null)
            {
                return false;
            }

            if (!entity.IsLockable)
            {
                return false;
            }

            decimal objectID = (decimal)GuidHelper.GetSearchValue(objectGuid);
            decimal myUserID = (decimal)GuidHelper.GetSearchValue(userGuid);

            bool result = dataManager.Unlock(objectID, myUserID, transaction);
            if (request != null)
            {
                Dictionary<CompoundKey, ILightData> data = new Dictionary<CompoundKey, ILightData>();

                LockingResult lockResult;

                if (result)
                {
                    lockResult = new LockingResult(LockingResult.LockResults.Success);
                }
                else
                {
                    // Failed unlocks are also reported as OtherLockExists, but unlike Lock nothing
                    // is logged.
                    lockResult = new LockingResult(LockingResult.LockResults.OtherLockExists);
                }

                data.Add((CompoundKey)objectID, lockResult);

                request.DataReceiver.TakeDataLight(request.ID, data);
            }

            return result;
        }

        public static bool UnlockAll(IDataManagerEx dataManager, Guid userGuid)
        {
            // Releases every lock held by the user, with no entity check, no transaction and no
            // report to a receiver.
            decimal myUserID = (decimal)GuidHelper.GetSearchValue(userGuid);

            return dataManager.UnlockAll(myUserID);
        }

        public static bool Unlock(IDataManagerEx dataManager, CompoundKey objectGuid, IEntity entity, Guid userGuid,
            RequestInfo request, ITransactionEntry transaction)
        {
            // Converts the compound key to long by an explicit cast, then reuses the long overload
            // with its checks and reporting.
            return Unlock(dataManager, (long)objectGuid, entity, userGuid, request, transaction);
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
