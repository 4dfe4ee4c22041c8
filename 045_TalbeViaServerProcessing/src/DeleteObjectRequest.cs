/*
 * Deletes a single object by ID, dispatching to specialised delete requests where the entity needs
 * them. Execute looks up the declared entity, checks the DELETE action right, then tries
 * TranslateRequest. For successors of OBJECT it refines the type from the stored object, rechecks
 * rights, and tries translation again. If no translation applies, it takes a lock-service lock,
 * opens a transaction, reads the object's keys, and deletes either through the base OBJECT entity
 * or by all keys of the entity. A referential integrity error on a vocabulary entity is turned
 * into an OperationDeniedException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.DataProvider.Interface.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    ///     Запрос удаления объекта
    /// </summary>
    public sealed class DeleteObjectRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Kept separately because only the document operation and project folder translations pass
        /// it on.
        /// </summary>
        private readonly string operationTypeName;
        private readonly long objectID;
        private readonly string objectType;

        public DeleteObjectRequest(IObjectContainer container, IUserData user, 
            string operationTypeName, string objectType, long objectID)
            : base(container, user, operationTypeName, objectID)
        {
            this.operationTypeName = operationTypeName;
            this.objectType = objectType;
            this.objectID = objectID;
        }

        /// <summary>
        /// When no operation name was given, it is looked up lazily from the DELETE action of the
        /// object's entity, using -1 when ObjectID has no value. The result is stored only when the
        /// item is marked SaveToLog; otherwise the lookup repeats on each read and the empty value
        /// is returned.
        /// </summary>
        public override string OperTypeName
        {
            get
            {
                if (String.IsNullOrEmpty(base.OperTypeName))
                {
                    var operTypeItem = Container.DataManager.ActionRightsProvider.GetActionOperTypeItem(
                        Request.GetObjectEntity(Container.DataManager, ObjectID.HasValue ? ObjectID.Value : -1L), "DELETE");
                    if (operTypeItem != null && operTypeItem.SaveToLog)
                        base.OperTypeName = operTypeItem.OperTypeName;
                }
                return base.OperTypeName;
            }
        }

        public override
            void Execute()
        {
            IServerEntity deleteEntity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(objectType);
            if (deleteEntity == null)
                throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта типа {0}", objectType);
            
            // Rights are checked only for entities the provider marks for checking. The same check
            // runs again if the type is refined below.
            if (Container.DataManager.ActionRightsProvider.IsNeedToCheck(deleteEntity)
                && !Container.DataManager.ActionRightsProvider.HasActionRights(deleteEntity.Name, "DELETE", User))
            {
                log.DebugFormat("Недостаточно прав на удаление {0}", deleteEntity.Name);
                throw new AccessDeniedException("Недостаточно прав", log);
            }

            // First dispatch on the declared type, so a task or document is handed over before the
            // stored object is consulted.
            Request request = TranslateRequest(deleteEntity);
            if (null != request)
            {
                log.DebugFormat("DeleteObjectRequest. Транслирован в запрос типа {0}, id={1}", request.GetType().Name, objectID);
                Container.BusinessRequestManager.ReturnTransferToRequest(this, request);
                return;
            }

            if (deleteEntity.IsSuccessorOf(ObjectTypes.OBJECT.ToString()))
            {
                // Looks up the type under which the object is actually stored.
                var unclearedEntity = Request.TryGetObjectEntity(Container.DataManager, objectID);
                // Only a stored type that differs from the declared one matters. A more specific
                // successor replaces the declared type, and rights are checked again. A declared
                // type more specific than the stored one is kept. Types unrelated in either
                // direction deny the request. If no stored type is found, deletion continues with
                // the declared entity and a warning.
                if (unclearedEntity != null && deleteEntity.Name != unclearedEntity.Name)
                {
                    if (unclearedEntity.IsSuccessorOf(deleteEntity))
                    {
                        log.WarnFormat("DeleteObjectRequest. Тип сущности {0} заменен на {1}, id={2}", deleteEntity.Name, unclearedEntity.Name, objectID);
                        deleteEntity = unclearedEntity;
                        if (Container.DataManager.ActionRightsProvider.IsNeedToCheck(deleteEntity)
                            && !Container.DataManager.ActionRightsProvider.HasActionRights(deleteEntity.Name, "DELETE", User))
                        {
                            log.DebugFormat("Недостаточно прав на удаление {0}", deleteEntity.Name);
                            throw new AccessDeniedException("Недостаточно прав", log);
                        }
                    }
                    else if (!deleteEntity.IsSuccessorOf(unclearedEntity))
                        throw new OperationDeniedException(log, "DeleteObjectRequest. Указанная сущность {0} и уточненная {1} не связаны друг с другом", deleteEntity.Name, unclearedEntity.Name);
                }
                else if (unclearedEntity == null)
                    log.WarnFormat("DeleteObjectRequest. Для объекта type={0}, id={1} не удалось подтвердить тип", deleteEntity.Name, objectID);
            }

            // Second dispatch, because the refined type may map to a specialised request that the
            // declared parent type did not.
            request = TranslateRequest(deleteEntity);
            if (null != request)
            {
                log.DebugFormat("DeleteObjectRequest. Транслирован в запрос типа {0}, id={1}", request.GetType().Name, objectID);
                Container.BusinessRequestManager.ReturnTransferToRequest(this, request);
                return;
            }
            var lockServiceClient = Container.DataManager.LockService;
            // The lock and the transaction share one scope; both are released when the block ends,
            // whether after commit or on an exception.
            using (lockServiceClient.LockIfFirst(objectID))
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                Dictionary<IServerAttribute, Object> extraKeys;
                // A missing or inaccessible row is not treated as an error: the transaction is
                // completed and the method returns without deleting.
                if (!this.QueryObjectKeys(deleteEntity, transaction, out extraKeys))
                {
                    log.InfoFormat("DeleteObjectRequest. Object {0}.{1} is not found or not accessible",
                        deleteEntity, objectID);
                    transaction.Complete();
                    return;
                }

                // Successors of OBJECT are deleted through the base OBJECT entity by its single
                // model key. The keys read above are discarded, and the object is first locked
                // within the transaction.
                if (deleteEntity.IsSuccessorOf(ObjectTypes.OBJECT.ToString()))
                {
                    log.InfoFormat("DeleteObjectRequest. Наследник объекта {0} заменен на OBJECT", deleteEntity.Name);
                    deleteEntity = Container.DataManager.GetEntity(ObjectTypes.OBJECT.ToString());
                    extraKeys = null;
                    Request.ObjectLock(Container.DataManager, objectID, deleteEntity, User, transaction);
                }

                var deleteQuery = new DeleteQuery(deleteEntity);
                deleteQuery.Hints.Trusted();
                // Other entities are deleted by every key read from the row. The single model key
                // is used only when no keys were collected.
                if (extraKeys != null && extraKeys.Count > 0)
                {
                    foreach (var keyEntry in extraKeys)
                    {
                        deleteQuery.AddAttribute(keyEntry.Key, keyEntry.Value);
                    }
                }
                else
                {
                    deleteQuery.AddAttribute(deleteEntity.SingleModelKey, objectID);
                }

                try
                {
                    SimpleDataLoader.DeleteData(Container.DataManager, deleteQuery, User);
                }
                catch (Exception ex)
                {
                    // WrapVocabularyException either throws its own exception or returns false, so
                    // every other failure is rethrown with its original stack.
                    if (!WrapVocabularyException(ex))
                        throw;
                }
                Container.DataManager.CommitTransaction(transaction);
            }
        }


        /// <summary>
        /// Looks up the entity from the declared objectType, not the refined one. Only for
        /// vocabulary successors does a referential integrity violation become an
        /// OperationDeniedException with Reason ReferentialIntegrity; every other case returns
        /// false.
        /// </summary>
        private bool WrapVocabularyException(Exception exception)
        {
            var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(objectType);
            if (!entity.IsSuccessorOf(ObjectTypes.VOCABULARY.ToString()))
                return false;

            if (exception is ReferentialIntegrityViolationException)
            {
                log.ErrorFormat("DeleteObjectRequest. Ошибка удаления. Тип сущности {0}: {1}", entity.Name, exception);
                throw new OperationDeniedException(log,
                    "Элемент справочника не может быть удален, на него ссылаются документы или поручения.") { Reason = OperationDeniedReason.ReferentialIntegrity.ToString() };
            }
            return false;
        }

        /// <summary>
        /// Reads the row whose single model key equals objectID, selecting all key attributes of
        /// the entity, within the caller's transaction. Returns false with null keys when nothing
        /// is found; otherwise maps each key attribute to the column of the same name in the first
        /// row.
        /// </summary>
        private bool QueryObjectKeys(IServerEntity entity,
            ITransactionEntry transaction, out Dictionary<IServerAttribute, Object> extraKeys)
        {
            extraKeys = null;
            var keyQuery = new ReadQuery(entity, AttributeConstraint.Equal(entity.SingleModelKey, objectID));
            foreach (var key in entity.Keys)
                keyQuery.AddAttribute(key);
            var entry = SimpleDataLoader.GetData(Container.DataManager, keyQuery, transaction).DataTable;
            if (DataSetTools.IsEmpty(entry))
            {
                return false;
            }
            var row = entry.Rows[0];
            extraKeys = new Dictionary<IServerAttribute, object>();
            foreach (var modelKey in entity.Keys)
            {
                extraKeys[modelKey] = row[modelKey.Name];
            }
            return true;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. Task and document subtypes match
        /// by inheritance; the rest match only by exact entity name. Null means the entity is
        /// deleted by this request. Only the document operation and project folder requests also
        /// receive the operation type name.
        /// </summary>
        private Request TranslateRequest(IServerEntity entity)
        {
            if (entity.IsSuccessorOf(ObjectTypes.TASK.ToString()))
            {
                return new DeleteTaskRequest(Container, User, objectID);
            }

            if (entity.IsSuccessorOf(ObjectTypes.DOCUMENT.ToString()))
            {
                return new DeleteDocumentRequest(Container, User, objectID);
            }

            if (entity.Name == ObjectTypes.INSTRUCTION.ToString())
            {
                return new DeleteCascadeInstructionRequest(Container, User, objectID);
            }

            if (entity.Name == ObjectTypes.DOCUMENTFILE.ToString())
            {
                return new DeleteFileRequest(Container, User, objectID);
            }

            if (entity.Name == ObjectTypes.VERSION.ToString())
            {
                return new DeleteVersionRequest(Container, User, objectID);
            }

            if (entity.Name == ObjectTypes.ABSTRACTINSTRUCTIONFOLDER.ToString() ||
                entity.Name == ObjectTypes.INSTRUCTIONFOLDER.ToString())
            {
                return new DeleteInstructionFolderRequest(Container, User, objectID);
            }

            if (entity.Name == ObjectTypes.FILTER.ToString())
            {
                return new DeleteFilterRequest(Container, User, objectID);
            }

            if (entity.Name == ObjectTypes.DOCOPERATION.ToString())
            {
                return new DeleteDocumentOperationRequest(Container, User, operationTypeName, objectID);
            }

            if (entity.Name == ObjectTypes.DOCUMENTPROJECTFOLDER.ToString())
            {
                return new DeleteDocumentFolderRequest(Container, User, operationTypeName, objectID);
            }
            
            return null;
        }
    }
}
