/*
 * Picks the processor that will run a batch operation by trying to cast the operation to each
 * known operation type in turn. On the first successful cast, it builds that type's processor from
 * the cast operation and the same batch context. An operation of any other type gets null back,
 * not an exception, so callers must handle a null processor.
 */
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.Metadata;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server.Processing.Batches
{
    /// <summary>
    /// Фабрика создания обработчиков операций
    /// </summary>
    public class DefaultProcessorFactory : IBatchProcessorFactory
    {
        #region IBatchProcessorFactory Members

        /// <summary>
        /// Возвращает обработчик, соответствующий переданному типу операции
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="context">Контекст пакетной обработки</param>
        /// <returns>Обработчик операции</returns>
        public IBatchProcessor CreateProcessor(BatchOperation operation, IBatchContext context)
        {
            // The "as" cast gives null for a null operation, so a null operation fails every check
            // and also ends in the final null return.
            var createOperation = operation as CreateOperation;
            if (createOperation != null)
            {
                return new CreateProcessor(createOperation, context);
            }
            var updateOperation = operation as UpdateOperation;
            if (updateOperation != null)
            {
                return new UpdateProcessor(updateOperation, context);
            }
            var methodOperation = operation as CallMethodOperation;
            if (methodOperation != null)
            {
                return new CallMethodProcessor(methodOperation, context);
            }
            var deleteOperation = operation as DeleteOperation;
            if (deleteOperation != null)
            {
                return new DeleteProcessor(deleteOperation, context);
            }
            // Checks run in this fixed order and the first match returns, so a type that passes
            // more than one cast gets the earliest processor.
            var deleteLogicallyOperation = operation as DeleteLogicallyOperation;
            if (deleteLogicallyOperation != null)
            {
                return new DeleteLogicallyProcessor(deleteLogicallyOperation, context);
            }
            var addFileOperation = operation as AddFileOperation;
            if (addFileOperation != null)
            {
                return new AddFileProcessor(addFileOperation, context);
            }
            var addVersionOperation = operation as AddVersionOperation;
            if (addVersionOperation != null)
            {
                return new AddVersionProcessor(addVersionOperation, context);
            }
            // This is the last type checked; anything that reaches the else branch is unsupported
            // and yields null.
            var registerDocumentOperation = operation as RegisterDocumentOperation;
            if (registerDocumentOperation != null)
            {
                return new RegisterDocumentProcessor(registerDocumentOperation, context);
            }
            else return null;
        }

        #endregion
    }
}
