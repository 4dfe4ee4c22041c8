/*
 * Marks an existing document operation as signed, all in one transaction. It creates a new
 * MARKOPERSIGNED operation tied to the marked operation and stores the supplied signature against
 * that new operation. It then updates the marked DOCOPERATION row to point at the new operation,
 * with state 3 and the current time, and signs each supplied file under the new operation. Every
 * step reports failure as false, and Execute returns on the first false, so CommitTransaction runs
 * only when all steps succeed; the steps must keep this order because later ones need the ID the
 * first one produces.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class MarkOperationSignedRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Name of the OPERTYPE row that is looked up to get the type name for the new operation.
        /// </summary>
        private const string MarkOperationSignedType = "MARKOPERSIGNED";
        /// <summary>
        /// Value written to the State column of the marked DOCOPERATION row.
        /// </summary>
        public const int OperationMarkedState = 3;

        private readonly long _markedOperID;
        private readonly byte[] _subOperSignature;
        /// <summary>
        /// File IDs mapped to their signature bytes; null means no files are signed.
        /// </summary>
        private readonly Dictionary<long, byte[]> _files;

        private IDictionary<OperationAttribute, object> _operationData;
        private IDictionary<DocOperationAttribute, object> _docOperationData;

        public MarkOperationSignedRequest(IObjectContainer container, IUserData user,
            long markedOperID, byte[] subOperSignature, Dictionary<long, byte[]> files, IDictionary<OperationAttribute, object> operationData,
            IDictionary<DocOperationAttribute, object> docOperationData)
            : base(container, user, null, null)
        {
            _markedOperID = markedOperID;
            _subOperSignature = subOperSignature;
            _files = files;
            _docOperationData = docOperationData;
            _operationData = operationData;
        }

        ///<summary>
        /// Пометка операции как подписанной
        /// Создаем подпись на операцию, помечаем операцию и подписываем файлы
        ///</summary>
        public override void Execute()
        {
            // All steps share this transaction; returning early leaves it uncommitted when the
            // using block disposes it.
            using (var tran = Container.DataManager.CreateTransaction())
            {
                long newOperId;
                //Создаем операцию MARKOPERSIGNED
                if (!CreateMarkSignedOperation(out newOperId, tran))
                    return;

                //Создаем подпись операции
                if (!SignDocumentRequest.CreateNewSignObject(Container.DataManager, newOperId.GetGuid(), _subOperSignature, tran))
                    return;

                //пометка операции как подписанной
                if (!SetOperationMarked(newOperId, tran))
                    return;

                //подписываем файлы
                if ((_files != null) && (!SignFiles(newOperId, tran)))
                    return;

                // Reached only after every step returned true, which includes the case where
                // _files is null or empty.
                Container.DataManager.CommitTransaction(tran);
            }
        }

        /// <summary>
        /// Signs each file with its own signature bytes and links it to the new operation's GUID.
        /// Stops at the first failure and returns false; an empty dictionary returns true. Files
        /// signed before a failure use the caller's transaction, so they are not committed either.
        /// </summary>
        private bool SignFiles(long operId, ITransactionEntry transaction)
        {
            foreach (var fileID in _files)
            {
                if (!SignDocumentRequest.CreateNewSign(Container.DataManager, User, fileID.Key, fileID.Value, operId.GetGuid(), transaction))
                {
                    log.ErrorFormat("Ошибка подписи файла {0} операцией {1}.", fileID.Key, operId.GetGuid());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Установка пометки операции как подписанной(State) и указателя на подпись операции
        /// </summary>
        private bool SetOperationMarked(long substOperId, ITransactionEntry transaction)
        {
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;

            const string DocOperEntityName = "DOCOPERATION";
            var docOperEntity = repository.GetEntity(DocOperEntityName);
            // Targets only the row whose ID equals the marked operation, not the newly created
            // one.
            var docOperIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, docOperEntity.GetAttribute("ID"), _markedOperID, true);
            var query = new WriteQuery(docOperEntity, docOperIDConstraint);

            //ID операции подписи
            var attribute = docOperEntity.GetAttribute("SubstOperationID");
            // Links the marked operation to the MARKOPERSIGNED operation created first, so this
            // step depends on newOperId from CreateMarkSignedOperation.
            query.AddAttribute(attribute, substOperId);

            //State 
            attribute = docOperEntity.GetAttribute("State");
            query.AddAttribute(attribute, OperationMarkedState);

            //SignDate
            attribute = docOperEntity.GetAttribute("SignDate");
            // Uses the server's local clock time.
            query.AddAttribute(attribute, DateTime.Now);

            // Exceptions from the update are logged and turned into false so Execute skips the
            // commit; an update that returns false also yields false.
            try
            {
                if (SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User))
                {
                    log.ErrorFormat("Обновление DocOperation {0} прошло успешно. SubstOperationID={1}.", _markedOperID, substOperId);
                    return true;
                }

            }
            catch (Exception e)
            {
                log.ErrorFormat("Ошибка при обновлении поля SubstOperationID в LDDocOpearation. {0}", e.Message);
            }
            return false;
        }

        /// <summary>
        /// Finds the OPERTYPE row whose Name is MARKOPERSIGNED, reads that name back, and creates a
        /// new operation of that type with the marked operation as its related ID. On success
        /// newOperId holds the new operation's GUID converted to a long. Otherwise it stays 0 and
        /// false is returned.
        /// </summary>
        private bool CreateMarkSignedOperation(out long newOperId, ITransactionEntry transaction)
        {
            newOperId = 0;
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            const string entityName = "OPERTYPE";
            var opetTypeEntity = repository.GetEntity(entityName);
            var nameMember = opetTypeEntity.GetAttribute("Name");
            var memberConstraint = new AttributeConstraint(ConstraintOperations.Equal, nameMember, MarkOperationSignedType, true);
            var query = new ReadQuery(opetTypeEntity, memberConstraint);
            var member = opetTypeEntity.GetAttribute("Name");
            query.AddAttribute(member);

            // This read runs outside the try block, so errors while loading the type name
            // propagate to the caller instead of returning false.
            var dataCollector = SimpleDataLoader.GetData(Container.DataManager, query, transaction);
            var operTypeName = dataCollector.Item("Name").ConvertTo<string>();

            try
            {
                System.Guid operID;
                if (SignDocumentRequest.CreateNewOperationObject(Container.DataManager, User, operTypeName, _markedOperID, out operID, transaction))
                {
                    newOperId = operID.ConvertToLong();
                    log.InfoFormat("Операция MARKOPERSIGNED создана успешно. ID={0}", newOperId.ToString());
                    return true;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Ошибка при создании операции MARKOPERSIGNED. {0}", e.Message);
            }
            return false;
        }
    }
}
