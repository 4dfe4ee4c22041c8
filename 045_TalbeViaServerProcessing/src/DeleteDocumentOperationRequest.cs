/*
 * Deletes a documented operation (a DOCOPERATION record) and then renumbers the remaining
 * operations of the same document and operation type. Execute takes a lock on the object ID and
 * opens a transaction, then runs three steps in a fixed order. GetParametersToReorder reads
 * OperTypeID and DocID into fields; this must come first, because the row is gone after
 * DeleteDocOperation removes it. ReorderDocOperations then calls the reorderDocumentOperations
 * repository method with those fields and stores its return value as the Response. The transaction
 * is committed only after all three steps succeed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Entities;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.CommonTypes.Utils;
using log4net;
using System.Reflection;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Запрос на удаление документированной операции
    /// </summary>
    public class DeleteDocumentOperationRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ID of the documented operation being deleted. It serves as the lock key, the read filter
        /// and the delete key.
        /// </summary>
        private readonly long _objectId;

        /// <summary>
        /// Set by GetParametersToReorder. If no row is found, it keeps its default of 0, and the
        /// reorder call then receives 0.
        /// </summary>
        private int _operType;

        /// <summary>
        /// Set together with _operType from the same row. It also stays 0 when the operation row is
        /// not found.
        /// </summary>
        private int _documentId;

        #region .ctor
        /// <summary>
        /// создает запрос, использовать паттерну фабрика.
        /// </summary>
        /// <param name="container">контейнер объектового уровня</param>
        /// <param name="user">пользователь</param>
        /// <param name="operationTypeName">название операции, создавшей объект</param>
        /// <param name="objectID">идентификатор объекта</param>
        public DeleteDocumentOperationRequest(IObjectContainer container, IUserData user, string operationTypeName, long objectID)
            : base(container, user, operationTypeName, objectID)
        {
            _objectId = objectID;
        }
        #endregion


        /// <summary>
        /// Производит удаление документированной операции
        /// </summary>
        public override void Execute()
        {
            var reposiotory = Container.DataManager.RepositoryManager.CurrentRepository;
            var entity = reposiotory.GetEntity("DOCOPERATION");
            // An unknown entity fails before any lock is taken or transaction opened.
            if (entity == null)
            {
                throw new LoggedException("Не удалось определить репозиторную сущность для объекта типа DOCOPERATION", log);
            }

            var client = Container.DataManager.LockService;
            // The lock is held across the whole transaction, including the commit.
            using (client.LockIfFirst(_objectId))
            {
                using (var transaction = Container.DataManager.CreateTransaction())
                {
                    GetParametersToReorder(entity, transaction);
                    DeleteDocOperation(entity, transaction);
                    // The reorder call receives no transaction argument; only the read and the
                    // delete are passed the transaction.
                    ReorderDocOperations(entity);

                    // If any step throws, this line is skipped and the using block disposes the
                    // uncommitted transaction.
                    Container.DataManager.CommitTransaction(transaction);
                }
            }
        }

        /// <summary>
        /// Удаление операции над документом.
        /// </summary>
        /// <param name="entity">сущность документированной операции</param>
        /// <param name="transaction">текущая транзакция</param>
        private void DeleteDocOperation(IServerEntity entity, ITransactionEntry transaction)
        {
            // When DOCOPERATION inherits from OBJECT, the delete is redirected to the OBJECT
            // entity, and the object is first locked inside the transaction. A non-inheriting
            // entity is deleted directly without that lock.
            if (entity.IsSuccessorOf("OBJECT"))
            {
                log.InfoFormat("DeleteObjectRequest. Наследник объекта {0} заменен на OBJECT", entity.Name);
                entity = Container.DataManager.RepositoryManager.GetEntity("OBJECT");
                Request.ObjectLock(Container.DataManager, _objectId, entity, User, transaction);
            }


            // The delete is keyed by the entity's single model key with the Trusted hint, inside
            // the caller's transaction.
            var query = new DeleteQuery(entity);
            query.AddAttribute(entity.SingleModelKey, _objectId);
            query.Hints.Trusted();
            SimpleDataLoader.DeleteData(Container.DataManager, query, transaction, User);
        }

        /// <summary>
        /// Метод производит пересчет оставшихся документированных операций
        /// </summary>
        private void ReorderDocOperations(IServerEntity entity)
        {
            // Both values come from the fields filled by GetParametersToReorder before the delete.
            var arguments = new Dictionary<string, object>
            {
                { "pDocumentID", _documentId },
                { "pOperTypeID", _operType }
            };
            var query = new CallQuery(entity.Methods["reorderDocumentOperations"], arguments);

            // The method's return value becomes the request's result.
            Response = SimpleDataLoader.CallMethod(Container.DataManager, query, User).ReturnValue;
        }

        /// <summary>
        /// Получает параметры документированной операции необходимыме для перерасчета
        /// </summary>
        /// <param name="entity">сущность информации о связи документированной операции в БД</param>
        /// <param name="transaction">текущая транзакция</param>
        private void GetParametersToReorder(IServerEntity entity, ITransactionEntry transaction)
        {
            // The read runs inside the transaction, before the delete, so the row is still
            // visible.
            var query = new ReadQuery(entity);
            query.AddAttribute("OperTypeID");
            query.AddAttribute("DocID");

            IConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("ID"), _objectId, false, false);
            query.AddConstraint(constraint);

            DataTable paramsTable = null;

            // Any read failure is rethrown as a ProcessingException that carries the object ID and
            // the original exception.
            try
            {
                paramsTable = SimpleDataLoader.GetData(Container.DataManager, query, transaction).DataTable;
            }
            catch(Exception ex)
            {
                throw new ProcessingException(log, ex,
                    "Возникли ошибки при чтении данных о ДПО {0}", _objectId);
            }

            // Only the first row is used. A null or empty result leaves both fields at their
            // previous values without an error.
            if (paramsTable != null && paramsTable.Rows.Count != 0)
            {
                _operType = ParseResult(paramsTable.Rows[0]["OperTypeID"]);
                _documentId = ParseResult(paramsTable.Rows[0]["DocID"]);
            }
        }

        /// <summary>
        /// Преобразовывает результат из DataTable в int
        /// </summary>
        /// <param name="value">значение для преобразования</param>
        /// <returns>возвращает целочисленное значение</returns>
        private int ParseResult(object value)
        {
            // A null or whitespace-only value throws instead of silently becoming 0.
            if (value.IsNullValue(ValueCompareOptions.TreatWhitespaceAsNull))
            {
                throw new ProcessingException(String.Format("Возникли ошибки при чтении данных о ДПО {0}", _objectId), log);
            }

            return value.ConvertTo<int>();
        }

    }
}
