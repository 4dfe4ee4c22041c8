/*
 * Updates the attributes of one repository object, found either by its ID or by entity name, with
 * the key values carried in the member map. Execute resolves the entity and checks action rights,
 * and it may hand the work to a more specific request through TranslateRequest. Otherwise it takes
 * a lock, runs Update inside a transaction, sends a deputy notification for DEPUTY date changes
 * and commits. Update builds the key filter and the write query, and UpdateWithLock wraps it in a
 * per-user lock in the data layer. GetEntity supplies the entity to Execute and to both rights
 * checks.
 */
#region
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
#endregion

namespace TalbeVia.Server.Processing {
    ///<summary>
    ///Создает обновление объекта в БД. 
    ///</summary>
    public sealed class UpdateObjectRequest : WriteRequest {
        static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region Fields
        /// <summary>
        /// Passed on unchanged to translated requests.
        /// </summary>
        private string _operationTypeName;
        /// <summary>
        /// Stays 0 in the entity-name constructor. Execute may fill it from the key member in
        /// _members.
        /// </summary>
        private long _objectID;
        private readonly IDictionary<string, object> _members;
        /// <summary>
        /// Null selects ID mode: the entity is found from the object ID, and the single model key
        /// forms the filter.
        /// </summary>
        private readonly string _entityName;
        /// <summary>
        /// Set only by TranslateRequest, for a ReadDate-only instruction update. It steers Execute
        /// away from UpdateWithLock.
        /// </summary>
        private bool _disableLock;
        #endregion

        #region Constructors
        public UpdateObjectRequest(
            IObjectContainer container,
            IUserData user,
            string operationTypeName,
            long objectID,
            IDictionary<string, object> members)
            : base(container, user, operationTypeName, objectID) {
            _operationTypeName = operationTypeName;
            _objectID = objectID;
            _members = members;
        }

        /// <summary>
        /// Entity-name mode: the base gets -1 as its object ID while _objectID stays 0. Unless the
        /// entity is lockable, Update then takes every model key from the members.
        /// </summary>
        public UpdateObjectRequest(
            IObjectContainer container,
            IUserData user,
            string operationTypeName,
            string entityName,
            IDictionary<string, object> members)
            : base(container, user, operationTypeName, -1) {
            _operationTypeName = operationTypeName;
            _entityName = entityName;
            _members = members;
        }

        public UpdateObjectRequest(
            IObjectContainer container, 
            IUserData user, 
            string operationTypeName, 
            long objectID, 
            IDictionary<string, object> members, 
            IAttributeConstraint[] constraints)
            : base(container, user, operationTypeName, objectID) {
            _operationTypeName = operationTypeName;
            _objectID = objectID;
            _members = members;

            // All passed constraints are joined with And. An empty array gives a group with no
            // subconstraints, and a null array fails in the foreach.
            var constr = new GroupConstraint(ConstraintGroups.And);
            foreach (var attrConstraint in constraints) {
                constr.AddSubConstraint(attrConstraint);
            }
            base.constraint = constr;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Метод, реализующий основную логику обработки запроса.
        /// </summary>
		public override void Execute() {
			var entity = GetEntity();

			if (entity == null) {
				throw new ProcessingException(log,
					"Не удалось определить репозиторную сущность для объекта с ID = {0}", _objectID
				);
			}
			log.DebugFormat("Тип сущности = [{0}] для объекта ID={1}", entity.Name, _objectID);

		    // The entity check and the rights check run before the try, so their exceptions reach
		    // the caller without being wrapped in ProcessingException.
		    if (!HasActionRights()) throw new AccessDeniedException("Недостаточно прав", log);
            ActionOperTypeCacheItem actionOperTypeItem = GetActionOperTypeItem();
            // OperTypeName is replaced only when the cached action item is marked to be saved to
            // the log.
            if (actionOperTypeItem != null && actionOperTypeItem.SaveToLog) {
                OperTypeName = actionOperTypeItem.OperTypeName;
            }

			// TranslateRequest must run before the lock choice below. For a ReadDate-only
			// instruction update it sets _disableLock instead of returning a request.
			var translatedRequest = TranslateRequest(entity);
			if (translatedRequest != null) {
				log.DebugFormat(
					"UpdateObjectRequest. Транслирован в запрос типа {0}, id={1}",
					translatedRequest.GetType().Name, _objectID
				);
				// Control passes to the translated request; nothing is locked or written here.
				Container.BusinessRequestManager.ReturnTransferToRequest(this, translatedRequest);
				return;
			}

			try {
				var lockClient = Container.DataManager.LockService;
				using (var transaction = Container.DataManager.CreateTransaction()) {
					// Lockable entities and ID-mode requests take the per-user lock path unless
					// locking was disabled.
					if ((entity.IsLockable || _entityName == null) && !_disableLock) {
						// When _objectID is 0, the ID is read from the member under the entity's
						// single key. For example, key ID with value "42" gives 42. Without that
						// member, the update stops with an exception.
						if (_objectID == 0) {
							object objectID;
							if (_members.TryGetValue(entity.SingleModelKey.Name, out objectID)) {
								_objectID = objectID.ConvertToLong();
							}
							else {
								throw new ProcessingException(log, "Не найден ключ `{0}` сущности `{1}`", entity.SingleModelKey,
															  entity);
							}
						}
						using (lockClient.LockIfFirst(_objectID, LockType.Exclusive))
							UpdateWithLock(entity, transaction);
					}
					else {
						// Other cases take an exclusive lock when a positive ID is known and a
						// shared one otherwise. In entity-name mode _objectID is 0, so the lock is
						// shared.
						var lockType = LockType.Shared;
						if (_objectID > 0) lockType = LockType.Exclusive;
						using (lockClient.LockIfFirst(_objectID, lockType))
							Update(entity, transaction);
					}
					
					/// Заместитель
					if (entity.Name == "DEPUTY" && (_members.ContainsKey("BeginDate") || _members.ContainsKey("EndDate"))) {
						// Without an ID the update is committed here and no notification is sent.
						if (!_members.ContainsKey("ID")) {
							log.WarnFormat("В коллекции параметров отсутствует ID сотрудника назначаемого заместителем.");
							Container.DataManager.CommitTransaction(transaction);
							return;
						}
						/// Посылаем уведомления
						log.DebugFormat("Посылаем уведомление назначенному заместителю.");
						// A missing BeginDate or EndDate is passed as DateTime.MinValue. The
						// notification goes out before the commit below.
						DeputyNotificationHelper.Notify(_members["ID"].ConvertToLong(), User,
						                                _members.ContainsKey("BeginDate")
						                                	? _members["BeginDate"].ConvertTo<DateTime>()
						                                	: DateTime.MinValue,
						                                _members.ContainsKey("EndDate")
						                                	? _members["EndDate"].ConvertTo<DateTime>()
						                                	: DateTime.MinValue, DeputyNotificationHelper.NotificationAction.Update,
						                                Container);
					}
					
						// Reached on every path except the early DEPUTY return, which commits on
						// its own.
						Container.DataManager.CommitTransaction(transaction);
				}
			}
			catch (LoggedException) {
				// Already-logged errors get one extra line with the object ID and are rethrown
				// unchanged. All other exceptions are wrapped.
				log.ErrorFormat("Ошибка при обновлении объекта с ID={0}", _objectID);
				throw;
			}
			catch (Exception e) {
				throw new ProcessingException(log, e, 
					"Возникли ошибки при обновлении реквизитов объекта с ID = {0}, запрос UpdateObjectRequest", _objectID);
			}
		}

        /// <summary>
        /// The data-layer lock is taken only if the user did not hold it already, and it is
        /// released only in that case, so a lock held before the call is kept. A failed unlock
        /// throws after the update has run, so Execute leaves before its commit.
        /// </summary>
        private void UpdateWithLock(IServerEntity entity, ITransactionEntry transaction) {
            bool wasLockedBefore = Container.DataManager.IsMyLock(_objectID, User.ID, entity, transaction);
            if (!wasLockedBefore && !Container.DataManager.Lock(_objectID, User.ID, transaction)) {
                throw new LockException(log,
                    "Пользователь с ID = {0} не смог заблокировать объект с ID = {1}", User.ID, _objectID
                );
            }
			Update(entity, transaction);
            if (!wasLockedBefore && !Container.DataManager.Unlock(_objectID, User.ID, transaction)) {
                throw new LockException(log,
                    "Пользователь с ID = {0} не смог снять блокировку с объекта с ID = {1}", User.ID, _objectID
                );
            }
        }

        /// <summary>
        /// Builds the key filter. For lockable entities or in ID mode, the single model key is
        /// bound to _objectID. Otherwise every model key must be present in _members: keys A and B
        /// need both members, and a missing one throws.
        /// </summary>
        private void Update(IServerEntity entity, ITransactionEntry transaction) {
            var constraintMembers = new Dictionary<string, object>();

            if (entity.IsLockable || _entityName == null) {
                constraintMembers.Add(entity.SingleModelKey.Name, _objectID);
            }
            else {
                object value;
                foreach (var key in entity.ModelKeys) {
                    if (_members.TryGetValue(key.Name, out value)) {
                        constraintMembers.Add(key.Name, value);
                    }
                    else {
                        throw new ProcessingException(log, "Не найден ключ `{0}` сущности `{1}`", key, entity);
                    }
                }
            }

            using (var requestContext = new RequestContext()) {
                var writeQuery = new WriteQuery(entity, entity.RootJoin.Table, null, requestContext);

                // The context gets the base-class ObjectID set by the constructor, not the ID that
                // Execute may have read from the members.
                requestContext.Variables.Add("ObjectID", ObjectID);
                // _members supplies the written values and constraintMembers the row filter. The
                // hints are copied afterwards.
                BuildUpdateQuery(writeQuery, _members, constraintMembers);
                writeQuery.SetHints(Hints);

                SimpleDataLoader.UpdateData(Container.DataManager, writeQuery, transaction, User);
            }
        }

        private IServerEntity GetEntity() {
            if (_entityName == null) {
                // ID mode resolves the entity type from the object ID; otherwise the entity is
                // looked up by name.
                return GetObjectType(_objectID);
            }
            return Container.DataManager.RepositoryManager.GetEntity(_entityName);
        }


        ///<summary>
        ///Транслирует запрос в другой, более приспособленный для данного случая.
        ///</summary>
        ///<returns>null, если транслирование невозможно. Иначе - созданный запрос.</returns>
        private Request TranslateRequest(IServerEntity entity) {
            // DOCUMENTFILE is delegated to UpdateDocumentFileEditPathRequest's translator, and any
            // successor of ABSTRACTINSTRUCTIONFOLDER goes to UpdateInstructionFolderRequest.
            if (entity.Name == "DOCUMENTFILE") {
                return UpdateDocumentFileEditPathRequest.TranslateRequest(Container, User, _operationTypeName, _objectID, _members);
            }
            if (entity.IsSuccessorOf("ABSTRACTINSTRUCTIONFOLDER")) {
                return new UpdateInstructionFolderRequest(Container, User, _objectID, _members);
            }

			// True only for an instruction update whose sole member is ReadDate and when no
			// operation type name is set. A map holding only ReadDate qualifies; a map with
			// ReadDate and StateID does not.
			var relativeToDueReadAction =
				entity.IsSuccessorOf("INSTRUCTION") &&	// уменьшили выборку
				_members.Count == 1	&& _members.ContainsKey("ReadDate") &&
				OperTypeName == null;

			if (relativeToDueReadAction) {
				log.Info("Instruction: update ReadDate without lock");
				// No request is returned here; the flag alone makes Execute skip UpdateWithLock.
				_disableLock = true;
				return null;
			}

        	return null;
        }

        /// <summary>
        /// Returns null when the entity needs no action-rights check. Otherwise it looks up the
        /// UPDATE action, with StateID taken from the members or 0 when absent.
        /// </summary>
        protected ActionOperTypeCacheItem GetActionOperTypeItem()
        {
            var entity = GetEntity();
            if (!Container.DataManager.ActionRightsProvider.IsNeedToCheck(entity)) return null;
            int stateID = 0;
            if (_members.ContainsKey("StateID")) stateID = _members["StateID"].ConvertTo<int>();
            return Container.DataManager.ActionRightsProvider.GetActionOperTypeItem(entity, ObjectID.Value,
                                                                                         "UPDATE",
                                                                                         stateID);
        }

		/// <summary>
		/// Returns true without asking when the entity needs no check. Otherwise it asks about the
		/// same UPDATE action and StateID as GetActionOperTypeItem, for the current user.
		/// </summary>
		protected bool HasActionRights(){
		    var entity = GetEntity();
            if (!Container.DataManager.ActionRightsProvider.IsNeedToCheck(entity)) return true;
            int stateID = 0;
            if (_members.ContainsKey("StateID")) stateID = _members["StateID"].ConvertTo<int>();
		    bool result = Container.DataManager.ActionRightsProvider.HasActionRights(entity,
                                                                               ObjectID.Value,
                                                                               "UPDATE",
                                                                               stateID, User);
		    return result;
		}

    	#endregion
    }
}
