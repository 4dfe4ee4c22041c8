/*
 * Deletes an object identified by a compound key. Execute finds the entity by name, and an
 * LDMAILVERSION entity is passed on to DeleteMailVersionRequest instead. Otherwise the i-th model
 * key of the entity is matched with the i-th part of the compound key in a single DeleteQuery. For
 * a DEPUTY entity, the removed deputy is notified before the transaction is committed.
 */
using System;
using TalbeVia.Server.DataLayer;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    ///     Запрос удаления объекта по его ключам
    /// </summary>
    public class DeleteMultikeyObjectRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Key parts are positional: part i belongs to ModelKeys[i] of the entity, so their order
        /// must follow the entity's model keys.
        /// </summary>
        private readonly CompoundKey _objectID;
        private readonly String _entityName;

        public DeleteMultikeyObjectRequest(String objectType, CompoundKey objectID, IObjectContainer container, IUserData user, string operationTypeName)
            : base(container, user, operationTypeName, null)
        {
            _entityName = objectType;
            _objectID = objectID;
        }

        public override
            void Execute()
        {
            IServerEntity objectEntity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(_entityName);
            if (objectEntity == null)
                throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта типа {0}", _entityName);
            IRequest translated = TranslateRequest(objectEntity, _objectID);
            if (null != translated)
            {
                log.DebugFormat("Execute. Transfer to {0}", translated.GetType());
                // Control passes to the translated request; this request deletes nothing itself.
                Container.BusinessRequestManager.ReturnTransferToRequest(this, translated);
            }
            else
            {
                using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
                {
                    DeleteQuery deleteQuery = new DeleteQuery(objectEntity);
                    deleteQuery.SetHints(Hints);
                    for (int i = 0; i < objectEntity.ModelKeys.Count; i++)
                    {
                        IServerAttribute keyAttribute = objectEntity.ModelKeys[i];
                        deleteQuery.AddAttribute(keyAttribute, this._objectID.At(i));
                    }
                    SimpleDataLoader.DeleteData(Container.DataManager, deleteQuery, User);

                    // Uses an exact, case-sensitive comparison, unlike the case-insensitive check
                    // in TranslateRequest.
                    if (String.Equals(_entityName,ObjectTypes.DEPUTY.ToString()))
                    {
                        log.DebugFormat("Посылаем уведомление снятому заместителю.");
                        long deputyID = 0;
                        // Finds the key part at the position of the model key named ID. With keys
                        // [X, ID] and key (5, 42), deputyID becomes 42. If no key is named ID, it
                        // stays 0.
                        for (int i = 0; i < objectEntity.ModelKeys.Count; i++)
                        {
                            IAttribute keyAttribute = objectEntity.ModelKeys[i];
                            if (String.Equals(keyAttribute.Name, AttributeNames.ID.ToString()))
                            {
                                deputyID = _objectID.At(i);
                                break;
                            }
                        }
                        // Runs inside the transaction, after the delete and before the commit.
                        DeputyNotificationHelper.Notify(deputyID, User, DateTime.MinValue, DateTime.MinValue, 
                            DeputyNotificationHelper.NotificationAction.Delete, Container);
                    }
                    Container.DataManager.CommitTransaction(transaction);
                }
            }
        }

        private IRequest TranslateRequest(IServerEntity entity, CompoundKey objectId)
        {
            // The name is compared ordinally and case-insensitively. Any other entity returns null
            // and is deleted by this request.
            if (StringComparer.OrdinalIgnoreCase.Compare(entity.Name, ObjectTypes.LDMAILVERSION.ToString()) == 0)
                return new DeleteMailVersionRequest(objectId, Container, User, OperTypeName);
            return null;
        }
    }
}
