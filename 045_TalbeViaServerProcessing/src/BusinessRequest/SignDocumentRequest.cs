/*
 * Records the signing of a document and its files inside one exclusively locked database
 * transaction. Execute either reuses an open OPERATION row found through an instruction's receiver
 * or creates a new one. It then stores the operation-level signature in OPERATIONESIGN. For each
 * file it moves that user's earlier file signatures to state 3, inserts the new OBJECTESIGN row
 * and sets the file's OBJECT State to 4. Finally it updates or inserts the DOCOPERATION row and
 * commits. The static helpers each build one ReadQuery or WriteQuery against the current
 * repository and work on whatever transaction the caller passes.
 */
namespace TalbeVia.Server.Processing.BusinessRequest
{
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces.Locks;
    using TalbeVia.Server.Repository.Constraints;
    using log4net;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
    using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

    /// <summary>
    /// Instance state is set once in the constructor and used by Execute; the static helpers share
    /// only the constants and the logger, so they can be called from elsewhere with a caller's
    /// transaction.
    /// </summary>
    public sealed class SignDocumentRequest : WriteRequest
    {
        /// <summary>
        /// Entity name of the per-file signature rows; OBJECTESIGN further down carries the same
        /// string.
        /// </summary>
        public const string ObjectESign = "OBJECTESIGN";

        public const string DocID = "DocumentID";

        /// <summary>
        /// Entity name of the operation journal rows that CreateNewOperationObject inserts,
        /// UpdateOperation updates and OperationExists searches.
        /// </summary>
        public const string OperationObject = "OPERATION";

        /// <summary>
        /// Column name that CreateNewOperationObject hands to SimpleDataLoader.CreateData so the
        /// new key comes back through its out string.
        /// </summary>
        public const string ID = "DatabaseID";

        public const string StartDateTime = "StartDateTime";

        /// <summary>
        /// OperationExists matches only OPERATION rows where this attribute equals 1, while new
        /// rows get it from the attribute's creation expression.
        /// </summary>
        public const string OPERATIONSTATE = "OPERATIONSTATE";

        public const string OPERATIONTYPE = "OPERATIONTYPE";

        /// <summary>
        /// Entity name of the operation-level signature rows written by CreateNewSignObject and
        /// later moved to state 3 by UpdateSign.
        /// </summary>
        public const string OPERATIONESIGN = "OPERATIONESIGN";

        public const string OBJECT = "OBJECT";

        public const string Operation = "Operation";

        public const string Sign = "Sign";

        /// <summary>
        /// State column on both signature entities; inserts fill it from the creation expression,
        /// and UpdateSign overwrites it with SignState3 when a newer signature follows.
        /// </summary>
        public const string SignState = "SignState";

        public const string SignStateOk = "+";

        /// <summary>
        /// Written as a string literal into SignState by both updates in UpdateSign.
        /// </summary>
        public const string SignState3 = "3";

        public const string OBJECTESIGN = "OBJECTESIGN";

        public const string ObjectEnt = "Object";

        public const string USER = "USER";

        /// <summary>
        /// On insert PhysicalUserID comes from its creation expression, while UpdateSign selects
        /// prior rows by LogicalUserID equal to the caller's user.ID.
        /// </summary>
        public const string PhysicalUserID = "PhysicalUserID";

        public const string LogicalUserID = "LogicalUserID";

        public const string ObjSign = "Sign";

        public const string ObjEntity = "OBJECT";

        public const string State = "State";

        /// <summary>
        /// SetFileLockedState writes this string into OBJECT.State for every file signed in
        /// Execute.
        /// </summary>
        public const string StateLock = "4"; // состояние значит, файл заблокирован от замещения

        // атрибуты объекта-операции(DOCOPERATION)
        public const string DOCOPERATION = "DOCOPERATION";

        /// <summary>
        /// DocumID, OperTypeID and UserID are the three search criteria shared by DocOperExists and
        /// UpdateDocOper, so both must use the same attributes and encodings.
        /// </summary>
        public const string DocumID = "DocID";

        public const string OperTypeID = "OperTypeID";

        /// <summary>
        /// Name used as it stands for the DOCOPERATION column compared with user.ID.
        /// </summary>
        public const string UserID = "Visor";

        public const string StateID = "State";

        /// <summary>
        /// The attribute name "SignDate" is used on both OBJECTESIGN and DOCOPERATION, each time
        /// filled from the attribute's creation expression.
        /// </summary>
        public const string PerformDateTime = "SignDate";

        public const string OrdNum = "OrdNum";

        public const string OperationID = "OperationID";

        public const string SubstOperationID = "SubstOperationID";

        /// <summary>
        /// Same string as OperTypeID.
        /// </summary>
        public const string OperationTypeID = "OperTypeID";

        public const string Notes = "Notes";

        public const string OperationESign = "OperationESign";

        public const string CreateDateTime = "CreateDateTime";

        public const string LastEditDateTime = "LastEditDateTime";

        public const string ObjectType = "ObjectType";

        public const string CREATESESSION = "CREATESESSION";

        /// <summary>
        /// Private attribute names used only by the OPERATION helpers: ExecDateTime, VersionESign,
        /// MEMBER and SessionID when writing, UpdObject, ExecutorID and OperationTypeID when
        /// searching.
        /// </summary>
        private const string ExecDateTimeAttr = "ExecDateTime";

        private const string VersionESignAttr = "VersionESign";

        /// <summary>
        /// Fixed value written into VersionESign by both CreateNewOperationObject and
        /// UpdateOperation, so a created and a reused operation end up with the same value.
        /// </summary>
        private const string SignOperWithChilds = "65539";

        private const string UpdObjectAttr = "UpdObject";

        private const string ExecutorIDAttr = "ExecutorID";

        private const string OperationTypeIDAttr = "OperationTypeID";

        private const string MailIDAttr = "MailID";

        private const string MEMBER = "MEMBER";

        private const string SessionIDAttr = "SessionID";

        /// <summary>
        /// One logger for the declaring type, shared by Execute and every static helper.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // список обновляемых/закрываемых файлов
        private Dictionary<long, byte[]> files;

        // идентификатор документа
        private readonly long _objectId;

        /// <summary>
        /// Turned into an operation type ID through dataManager.OperationTypes by every helper that
        /// filters on or writes the operation type.
        /// </summary>
        private readonly string _operationTypeName;

        /// <summary>
        /// Signature of the operation itself, stored once in OPERATIONESIGN; per-file signatures
        /// come from the files dictionary instead.
        /// </summary>
        private byte[] operationESign;

        /// <summary>
        /// Only the InstructionID entry is read; a null dictionary or a missing key skips the
        /// search for an existing operation.
        /// </summary>
        private IDictionary<OperationAttribute, object> _operationData;

        /// <summary>
        /// Only the Notes entry is read, by UpdateOrInsertDocOper.
        /// </summary>
        private IDictionary<DocOperationAttribute, object> _docOperationData;

        /// <summary>
        /// Passes null and objectID to WriteRequest and keeps the dictionaries as the references
        /// given; nothing is checked here, so a null files dictionary fails only when Execute
        /// iterates it.
        /// </summary>
        public SignDocumentRequest(
            IObjectContainer container,
            IUserData user,
            string operationTypeName,
            long objectID,
            byte[] operationESign,
            Dictionary<long, byte[]> files, 
            IDictionary<OperationAttribute, object> operationData, 
            IDictionary<DocOperationAttribute, object> docOperationData)
            : base(container, user, null, objectID)
        {
            _operationTypeName = operationTypeName;
            _objectId = objectID;
            this.operationESign = operationESign;
            this.files = files;
            _docOperationData = docOperationData;
            _operationData = operationData;
        }

        /// <summary>
        /// Runs every write under one exclusive lock on the document and one transaction. Any
        /// helper that returns false is turned into a ProcessingException. CommitTransaction is the
        /// last statement, so any exception leaves both using blocks without it.
        /// </summary>
        public override void Execute()
        {
            // проверка на централизованную блокировку
            using (Container.DataManager.LockService.LockIfFirst(_objectId, LockType.Exclusive))
            {
                // This one transaction is passed to every helper so that all rows belong to the
                // same unit of work.
                using (var transaction = Container.DataManager.CreateTransaction())
                {
                    // -1 means there is no operation to reuse; it stays -1 when the operation data
                    // is null, has no InstructionID, or the ID is not positive.
                    long existedOperationId = -1;
                    if ((_operationData != null) && _operationData.ContainsKey(OperationAttribute.InstructionID))
                    {
                        // An instruction ID of 0 or below is treated as having no instruction.
                        var instructionId = _operationData[OperationAttribute.InstructionID].ConvertToLong();
                        if (instructionId > 0)
                        {
                            // The instruction's receiver becomes the ExecutorID that
                            // OperationExists matches when looking for a still-open operation.
                            var operationReceiverId = InstructionUtils.GetInstrictionReceiverID(
                                instructionId,
                                Container.DataManager,
                                User);

                            // Returns the largest matching OPERATION key, or -1 when there is
                            // none.
                            existedOperationId =
                                OperationExists(
                                    Container.DataManager,
                                    operationReceiverId,
                                    _objectId,
                                    _operationTypeName,
                                    transaction);
                        }
                    }

                    // This identifier links the operation signature, every file signature and the
                    // DOCOPERATION row.
                    Guid OperationID;
                    if (existedOperationId > -1)
                    {
                        // The long key is converted to a Guid, the same type the create branch
                        // produces, so later steps do not depend on which branch ran.
                        OperationID = existedOperationId.ConvertTo<Guid>();
                        if (
                            !UpdateOperation(Container.DataManager, User, _operationTypeName, _objectId, existedOperationId, transaction))
                        {
                            throw new CommonTypes.Exceptions.ProcessingException(log,
                                                                                 "Не удалось выполнить объект-операцию с описанием выполняемой над документом операции");
                        }
                    }
                    else
                    {
                        // No open operation was found, so a new OPERATION row is inserted and its
                        // key comes back through the out parameter.
                        if (
                            !CreateNewOperationObject(Container.DataManager, User, _operationTypeName, _objectId,
                                                      out OperationID, transaction))
                        {
                            throw new CommonTypes.Exceptions.ProcessingException(log,
                                                                                 "Не удалось создать объект-операцию с описанием выполняемой над документом операции");
                        }
                    }

                    // Written only after OperationID is known, because the operation-level
                    // signature row is linked by that ID.
                    if (!CreateNewSignObject(
                        Container.DataManager,
                        OperationID,
                        operationESign,
                        transaction))
                    {
                        throw new CommonTypes.Exceptions.ProcessingException("Не удалось создать объект-подпись операции", log);
                    }

                    // Each key is a file object ID and each value its signature bytes; an empty
                    // dictionary skips the loop, leaving only the operation and its signature
                    // written.
                    foreach (var file in files)
                    {
                        var idFile = file.Key;
                        var sign = file.Value;

                        // Earlier signatures by this user on the same file and operation type are
                        // moved to state 3 before the new row exists, so the update cannot catch
                        // the new signature.
                        if (!UpdateSign(
                            Container.DataManager,
                            User,
                            idFile,
                            _operationTypeName,
                            transaction))
                        {
                            throw new CommonTypes.Exceptions.ProcessingException("Не удалось обновить подписи", log);
                        }

                        // Adds the new file signature under the shared OperationID; its signer,
                        // state and date come from creation expressions.
                        if (!CreateNewSign(
                                Container.DataManager,
                                User,
                                idFile,
                                sign,
                                OperationID,
                                transaction))
                        {
                            throw new CommonTypes.Exceptions.ProcessingException("Не удалось создать экземпляр объекта-подписи объекта", log);
                        }

                        // Every file that received a signature gets OBJECT.State set to 4 in the
                        // same transaction.
                        if (
                            !SetFileLockedState(
                                Container.DataManager,
                                idFile,
                                transaction))
                        {
                            throw new CommonTypes.Exceptions.ProcessingException(
                                "Не удалось создать установить состояние (StateID) файла в значение 4 (блокировка от замещения)",
                                log);
                        }
                    }

                    // Runs last so the DOCOPERATION row points at the final OperationID of
                    // whichever branch ran.
                    UpdateOrInsertDocOper(Container, User, transaction, log, _objectId, _operationTypeName, OperationID, _docOperationData);

                    // Reached only when every helper above returned true and nothing threw.
                    Container.DataManager.CommitTransaction(transaction);
                }
            }
        }

        /// <summary>
        /// Picks update or insert through DocOperExists, using the same document, operation type
        /// and user, and reads only Notes from docOperationData. A false result from either branch
        /// becomes a ProcessingException. Example: when no row matches, InsertDocOper runs and
        /// returns true unless it throws.
        /// </summary>
        internal static void UpdateOrInsertDocOper(
            IObjectContainer container, 
            IUserData user,
            ITransactionEntry transaction,
            log4net.ILog log,
            long objectID,
            string operTypeName,
            Guid OperationID,
            IDictionary<DocOperationAttribute, object> docOperationData)
        {
            // Notes stays null when the dictionary is null or lacks the key; UpdateDocOper then
            // leaves the Notes column unwritten.
            var notes = (docOperationData != null) && docOperationData.ContainsKey(DocOperationAttribute.Notes)
                                 ? docOperationData[DocOperationAttribute.Notes].ConvertTo<string>()
                                 : null;

            //вставка в таблицу DOCOPERATION
            var docOperationCreated =
                DocOperExists(
                    container.DataManager,
                    user,
                    objectID,
                    operTypeName,
                    transaction)
                    ? UpdateDocOper(
                        container.DataManager,
                        user,
                        objectID,
                        OperationID,
                        operTypeName,
                        notes,
                        transaction)
                    : InsertDocOper(
                        container.DataManager,
                        user,
                        objectID,
                        OperationID,
                        operTypeName,
                        notes,
                        transaction,
                        container);

            // InsertDocOper either returns true or throws, so only a false from UpdateDocOper
            // reaches this throw.
            if (!docOperationCreated)
            {
                throw new CommonTypes.Exceptions.ProcessingException("Не удалось сделать запись в LDDOCOPERATION", log);
            }
        }

        /// <summary>
        /// Метод, устанавливающий состояние закрываемого файла в 4 (внутренняя блокировка от замещения)
        /// </summary>
        /// <param name="dataManager"></param>
        /// <param name="objID">objID - идентификатор объекта,
        /// состояние которого ставится на 4(защита от удаления), для документов - случайный номер(на данный момент)</param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static bool SetFileLockedState(
            IDataManagerEx dataManager,
            long objID,
            ITransactionEntry transaction)
        {
            // Sets OBJECT.State to StateLock on the row whose key equals objID. Returns
            // UpdateData's result, and logs then rethrows any exception.
            var repository = dataManager.RepositoryManager.CurrentRepository;

            var objectEntity = repository.GetEntity(ObjEntity);

            // ищем OBJECT
            var writeQuery = new WriteQuery(objectEntity, null);

            // подготавливаем атрибуты для запроса
            var attr = objectEntity.GetAttribute(State);
            writeQuery.AddAttribute(attr, SortModes.None, true, StateLock);

            // готовим критерий поиска
            var idAttr = objectEntity.GetAttribute(objectEntity.SingleDatabaseKey.Name);
            // The key attribute name comes from the entity's SingleDatabaseKey, and objID is
            // compared in its GetSQLString form.
            var condition = new AttributeConstraint(ConstraintOperations.Equal, idAttr, objID.GetSQLString(), false, false);
            writeQuery.AddConstraint(condition);

            try
            {
                // A false result falls through to return false, which Execute turns into its own
                // exception.
                if (SimpleDataLoader.UpdateData(
                        dataManager,
                        writeQuery,
                        transaction))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("Не удалось создать экземпляр объекта-подписи", e);
                throw;
            }

            return false;
        }

        /// <summary>
        /// Метод, обновляющий состояние объекта-подписи
        /// </summary>
        /// <param name="dataManager">Менеджер доступа к данным</param>
        /// <param name="user">Данные пользователя-исполнителя</param>
        /// <param name="objID">objID - идентификатор объекта(документа, файла)</param>
        /// <param name="operTypeName"></param>
        /// <param name="transaction">Ссылка на входящую транзакцию</param>
        /// <returns>Признак выполнения обновления</returns>
        public static bool UpdateSign(
            IDataManagerEx dataManager,
            IUserData user,
            long objID,
            string operTypeName,
            ITransactionEntry transaction)
        {
            // Works in three steps on the caller's transaction. It reads this user's OBJECTESIGN
            // rows for the file and operation type, sets SignState to 3 on exactly those rows,
            // then sets SignState to 3 on the OPERATIONESIGN rows whose Operation is among the
            // OperationESign values read. When no prior rows exist it returns true without
            // writing. A false from the first update returns false before the second runs.
            var repository = dataManager.RepositoryManager.CurrentRepository;
            var objSignEntity = repository.GetEntity(ObjectESign);

            // Ищем операции, подходящие под запрашиваемые критерии
            var readQery = new ReadQuery(objSignEntity, null);

            // Параметры для поиска
            // ...операцию
            var attr = objSignEntity.GetAttribute(OperationESign);
            // OperationESign and PhysicalUserID are read because the update below identifies each
            // prior row again by that pair.
            readQery.AddAttribute(attr);
            // ...ур.подписи
            attr = objSignEntity.GetAttribute(PhysicalUserID);
            readQery.AddAttribute(attr);
            // ...операция
            attr = objSignEntity.GetAttribute(Operation);
            readQery.AddAttribute(attr);
            // ...объект
            attr = objSignEntity.GetAttribute(OBJECT);
            readQery.AddAttribute(attr);

            // Критерии поиска
            var gc = new GroupConstraint(ConstraintGroups.And);

            // ...объект
            var attrObj = objSignEntity.GetAttribute(ObjectEnt);
            // The object ID is encoded with GuidHelper.ConvertToBinHex from its decimal string.
            var gcObj = new AttributeConstraint(
                ConstraintOperations.Equal,
                attrObj,
                GuidHelper.ConvertToBinHex(objID.ToString()));
            gc.AddSubConstraint(gcObj);

            // ...операция
            var attrObjOperTypeID = objSignEntity.GetAttribute(OperTypeID);
            // The type name is resolved to its ID, so only signatures made under the same
            // operation type are superseded.
            var gcObjOperTypeID = new AttributeConstraint(
                ConstraintOperations.Equal,
                attrObjOperTypeID,
                dataManager.OperationTypes.GetOperTypeID(operTypeName));
            gc.AddSubConstraint(gcObjOperTypeID);

            // ...юзер
            var userOper = objSignEntity.GetAttribute(LogicalUserID);
            // LogicalUserID must equal the caller's ID, so other users' signatures on the same
            // file are left as they are.
            var ucUserOper = new AttributeConstraint(
                ConstraintOperations.Equal,
                userOper,
                user.ID);
            gc.AddSubConstraint(ucUserOper);

            // вписываем в условия поиска
            readQery.AddConstraint(gc);

            DataTable dataTable;
            try
            {
                dataTable = SimpleDataLoader.GetData(
                    dataManager,
                    readQery,
                    transaction).DataTable;
                log.DebugFormat("Получено записей: {0}", dataTable.Rows.Count);
            }
            catch (Exception e)
            {
                dataTable = null;
                log.ErrorFormat("Не удалось прочесть данные {0}", e);
                throw;
            }

            // With nothing to supersede the method counts as successful.
            if (dataTable.Rows.Count < 1)
            {
                return true;
            }
            
            // есть операции, которые нужно обновить
            objSignEntity = repository.GetEntity(ObjectESign);
            var writeQuery = new WriteQuery(objSignEntity, null);

            var attribute = objSignEntity.GetAttribute(SignState);
            // SignState is the only column written, set to SignState3.
            writeQuery.AddAttribute(attribute, SortModes.None, true, SignState3);

            gc = new GroupConstraint(ConstraintGroups.And);

            // ...уникальный атрибут: объект
            var attrObj1 = objSignEntity.GetAttribute(ObjectEnt);
            // The object condition is repeated so that the pair conditions below apply only within
            // this file.
            var gcObj2 = new AttributeConstraint(
                ConstraintOperations.Equal,
                attrObj1,
                GuidHelper.ConvertToBinHex(objID.ToString()));
            gc.AddSubConstraint(gcObj2);

            // собираем условия

            // ...группа
            var orConstr = new GroupConstraint(ConstraintGroups.Or);
            // Builds Object = file AND (pair1 OR pair2 ...). Example: read rows (OperationESign
            // 10, PhysicalUserID 5) and (11, 7) give Object = file AND ((OperationESign 10 AND
            // PhysicalUserID 5) OR (OperationESign 11 AND PhysicalUserID 7)).
            GroupConstraint gcSign;
            // ...атрибуты операции и уровня подписи
            foreach (DataRow dataRow in dataTable.Rows)
            {
                gcSign = new GroupConstraint(ConstraintGroups.And);
                
                // AsLong reads this row's value; the row set is the same one the read query
                // returned.
                var attrSignOper = objSignEntity.GetAttribute(OperationESign);
                var gcSignOper = new AttributeConstraint(
                    ConstraintOperations.Equal, 
                    attrSignOper, 
                    dataRow.AsLong(OperationESign));
                gcSign.AddSubConstraint(gcSignOper);

                var attrSignUser = objSignEntity.GetAttribute(PhysicalUserID);
                var gcSignUser = new AttributeConstraint(
                    ConstraintOperations.Equal,
                    attrSignUser,
                    dataRow.AsLong(PhysicalUserID));
                gcSign.AddSubConstraint(gcSignUser);

                orConstr.AddSubConstraint(gcSign);
            }

            gc.AddSubConstraint(orConstr);

            writeQuery.AddConstraint(gc);

            try
            {
                // The user is passed to UpdateData here, which SetFileLockedState's call does not
                // do.
                if (
                    !SimpleDataLoader.UpdateData(
                        dataManager,
                        writeQuery,
                        transaction,
                        user))
                {
                    // Returning here skips the OPERATIONESIGN update entirely.
                    return false;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Не удалось обновить данные {0}", e);
                throw;
            }

            // обновляем ур.подписи операции
            var objs = new ArrayList();
            try
            {
                // The same OperationESign values are collected as strings to build the In
                // constraint below.
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    objs.Add(dataRow.AsString(OperationESign));
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Ошибка при чтении данных {0}", e);
                throw;
            }

            // The second update targets the operation-level signature rows and matches their
            // Operation column against the collected values.
            objSignEntity = repository.GetEntity(OPERATIONESIGN);
            writeQuery = new WriteQuery(objSignEntity, null);

            attribute = objSignEntity.GetAttribute(SignState);
            writeQuery.AddAttribute(attribute, SortModes.None, true, SignState3);

            var attrSignOperID = objSignEntity.GetAttribute(Operation);
            // One In condition covers every row read. Example: collected values "10" and "11"
            // update OPERATIONESIGN rows whose Operation is 10 or 11.
            var gcSignOperID = new AttributeConstraint(
                ConstraintOperations.In, 
                attrSignOperID, 
                objs);
            writeQuery.AddConstraint(gcSignOperID);

            // The method's overall result is the result of this last update.
            return SimpleDataLoader.UpdateData(
                        dataManager,
                        writeQuery,
                        transaction,
                        user);
        }

        /// <summary>
        /// Метод, создающий новый экземпляр объекта-подписи файла
        /// </summary>
        /// <param name="dataManager">Менеджер доступа к данным</param>
        /// <param name="user">Данные пользователя-исполнителя</param>
        /// <param name="objID">objID - идентификатор объекта(документа, файла), для которого создается вершина</param>
        /// <param name="sign">контрольная сумма объекта</param>
        /// <param name="Oper">Идентификатор операции для данного ЭП</param>
        /// <param name="transaction">Ссылка на входящую транзакцию</param>
        /// <returns>Признак выполнения операции</returns>
        public static bool CreateNewSign(
            IDataManagerEx dataManager,
            IUserData user,
            long objID,
            byte[] sign,
            Guid Oper,
            ITransactionEntry transaction)
        {
            // Inserts one OBJECTESIGN row linking file objID to operation Oper with the given
            // signature bytes. The signer, state and date come from their attributes' creation
            // expressions, not from the caller. Success means CreateData reported more than zero
            // created rows; exceptions are logged and rethrown.
            var signEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(ObjectESign);
            var writeQuery = new WriteQuery(signEntity, null);
            var attrRes = signEntity.GetAttribute(ObjectEnt);
            // The object ID and the operation Guid are both written in their GetSQLString form.
            writeQuery.AddAttribute(attrRes, SortModes.None, true, objID.GetSQLString());

            attrRes = signEntity.GetAttribute(Operation);
            writeQuery.AddAttribute(attrRes, SortModes.None, true, Oper.GetSQLString());

            attrRes = signEntity.GetAttribute(PhysicalUserID);
            // вызючаем AddTrustedAttribute
            // это сделано потому, что необходимо неявно забивать в этот атрибут userID
            // при каждой попытке вставки этой вершины для предотвращения некорректного ввода
            writeQuery.AddTrustedAttribute(attrRes, attrRes.ExprForCreation);

            // Сама подпись
            attrRes = signEntity.GetAttribute(ObjSign);
            // The signature byte array is passed as the attribute value.
            writeQuery.AddAttribute(attrRes, SortModes.None, true, sign);

            // Состояние цепочки
            attrRes = signEntity.GetAttribute(SignState);
            // вызючаем AddTrustedAttribute
            // это сделано потому, что необходимо неявно забивать в этот атрибут signState
            // при каждой попытке вставки этой вершины для предотвращения некорректного ввода
            // внутренние свойства класса SignObject являются защищенными                
            writeQuery.AddTrustedAttribute(attrRes, attrRes.ExprForCreation);

            attrRes = signEntity.GetAttribute(PerformDateTime);
            // вызючаем AddTrustedAttribute
            // это сделано потому, что необходимо неявно забивать в этот атрибут PerformDateTime
            // при каждой попытке вставки этой вершины для предотвращения некорректного ввода
            writeQuery.AddTrustedAttribute(attrRes, attrRes.ExprForCreation);

            try
            {
                if (SimpleDataLoader.CreateData(
                    dataManager,
                    writeQuery,
                    transaction,
                    user) > 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("Не удалось создать экземпляр объекта-подписи", e);
                throw;
            }

            return false;
        }

        /// <summary>
        /// Inserts one OPERATIONESIGN row for OperationID holding body as its signature. The Guid
        /// is written in GuidHelper.ConvertToBinHex form built from its string, and SignState comes
        /// from the creation expression. Returns the boolean from CreateData; exceptions are logged
        /// and rethrown.
        /// </summary>
        public static bool CreateNewSignObject(
            IDataManagerEx dataManager,
            Guid OperationID,
            byte[] body,
            ITransactionEntry transaction)
        {
            var signEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(OPERATIONESIGN);
            var writeQuery = new WriteQuery(signEntity, null);
            var attrRes = signEntity.GetAttribute(Operation);
            writeQuery.AddAttribute(
                attrRes,
                SortModes.None,
                true,
                GuidHelper.ConvertToBinHex(OperationID.ToString()));

            attrRes = signEntity.GetAttribute(ObjSign);
            writeQuery.AddAttribute(attrRes, SortModes.None, true, body);

            attrRes = signEntity.GetAttribute(SignState);
            // вызючаем AddTrustedAttribute
            // это сделано потому, что необходимо неявно забивать в этот атрибут signState
            // при каждой попытке вставки этой вершины для предотвращения некорректного ввода
            // внутренние свойства класса SignObject являются защищенными                
            writeQuery.AddTrustedAttribute(attrRes, attrRes.ExprForCreation);

            try
            {
                if (SimpleDataLoader.CreateData(
                    dataManager,
                    writeQuery,
                    transaction))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("Не удалось создать объект-подпись", e);
                throw;
            }

            return false;
        }

        /// <summary>
        /// Метод, создающий объект OPERATION
        /// </summary>
        /// <param name="dataManager">Менеджер доступа к данным</param>
        /// <param name="user"></param>
        /// <param name="operationTypeName"></param>
        /// <param name="objectID"></param>
        /// <param name="OperationID">ID объекта</param>
        /// <param name="transaction">Ссылка на входящую транзакцию</param>
        /// <returns>Признак выполнения операции</returns>
        public static bool CreateNewOperationObject(
            IDataManagerEx dataManager,
            IUserData user,
            string operationTypeName,
            long objectID,
            out Guid OperationID,
            ITransactionEntry transaction)
        {
            // Assigned first so the out parameter holds Guid.Empty on every path that returns
            // false or throws.
            OperationID = Guid.Empty;

            // Most columns come from their creation expressions; only OPERATIONTYPE, OBJECT and
            // VersionESign take values from this call.
            var OperObjectEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(OperationObject);
            var writeQuery = new WriteQuery(OperObjectEntity, null);

            // создаём уникальный номер, присваиваемый объекту OPERATION
            var attr = OperObjectEntity.SingleDatabaseKey;
            // The key is generated by its creation expression and read back after the insert
            // through the ID column.
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            // Время начала операции (пишем как доверенное, чтобы не зависеть от настроек OperationDispatcher,
            // т.е. не зависеть от конкретной операции)
            attr = OperObjectEntity.GetAttribute(StartDateTime);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            // Состояние операции
            attr = OperObjectEntity.GetAttribute(OPERATIONSTATE);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            // Время выполнения операции (реальное)
            attr = OperObjectEntity.GetAttribute(ExecDateTimeAttr);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            // Отдел
            attr = OperObjectEntity.GetAttribute(MEMBER);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            // пользователь, выполнивший операцию
            attr = OperObjectEntity.GetAttribute(USER);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            // сессия пользователя
            attr = OperObjectEntity.GetAttribute(SessionIDAttr);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            // тип операции(ADD, DEL, UPD, RES, CHECKIN, CHECKOUT, UNDOCO и т.д.)
            attr = OperObjectEntity.GetAttribute(OPERATIONTYPE);
            // The operation type name is resolved to its ID before being written.
            writeQuery.AddAttribute(attr, dataManager.OperationTypes.GetOperTypeID(operationTypeName));

            // документ, для которого выполняется подписание
            attr = OperObjectEntity.GetAttribute(OBJECT);
            // The document ID is written as the long passed in.
            writeQuery.AddAttribute(attr, objectID);

            // метод с дочерними операциями (VersionESign)
            attr = OperObjectEntity.GetAttribute(VersionESignAttr);
            // VersionESign gets the same fixed value that UpdateOperation writes.
            writeQuery.AddAttribute(attr, SortModes.None, true, SignOperWithChilds);

            try
            {
                string id;
                // CreateData returns the new key through id, and GetGuid converts it; a Guid.Empty
                // result counts as failure even if the insert itself succeeded.
                if (
                    SimpleDataLoader.CreateData(
                        dataManager,
                        writeQuery,
                        transaction,
                        ID,
                        user,
                        out id))
                {
                    OperationID = GuidHelper.GetGuid(id);
                    if (OperationID != Guid.Empty)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat(
                    "Не удалось создать объект-операцию: {0}",
                    e);
                throw;
            }

            return false;
        }

        /// <summary>
        /// Метод, обновляющий объект OPERATION
        /// </summary>
        /// <param name="dataManager">Менеджер доступа к данным</param>
        /// <param name="user"></param>
        /// <param name="operationTypeName"></param>
        /// <param name="docID"></param>
        /// <param name="operationID">ID объекта</param>
        /// <param name="transaction">Ссылка на входящую транзакцию</param>
        /// <returns>Признак выполнения операции</returns>
        public static bool UpdateOperation(
            IDataManagerEx dataManager,
            IUserData user,
            string operationTypeName,
            long docID,
            long operationID,
            ITransactionEntry transaction)
        {
            // Обновление записи в журнале работы с БД
            dataManager.SaveOperToLog(
                user.SessionID,
                operationID,
                2,
                operationTypeName,
                docID,
                null,
                null,
                transaction);

            // After the log call, updates only the OPERATION row whose key equals operationID. It
            // sets VersionESign to the same fixed value used on creation, USER to the caller, and
            // SessionID through its update expression. The log call runs first, so it has already
            // been made when the update returns false.
            var OperObjectEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(OperationObject);
            var writeQuery = new WriteQuery(OperObjectEntity, null);

            var attr = OperObjectEntity.GetAttribute(OPERATIONSTATE);

            attr = OperObjectEntity.GetAttribute(VersionESignAttr);
            writeQuery.AddAttribute(attr, SortModes.None, true, SignOperWithChilds);

            // проставляем идентификатор подписавшего пользователя
            attr = OperObjectEntity.GetAttribute(USER);
            // The trusted form writes user.ID directly into USER.
            writeQuery.AddTrustedAttribute(attr, user.ID);

            // если операция была открыта с механизмом сквозного версионирования и открыта от имени другого пользователя
            // то SessionID нужно обновить, указав, что операцию подписывает правильный пользователь
            // Это необходимо для механизма сквозного версионирования для того, чтобы в документах, которые были изменены указывался правильный исполнитель.
            attr = OperObjectEntity.GetAttribute(SessionIDAttr);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForUpdate);

            var idConstraint = new GroupConstraint(ConstraintGroups.And);
            attr = OperObjectEntity.SingleDatabaseKey;
            // operationID is compared as a long, the form OperationExists returned.
            var gc = new AttributeConstraint(ConstraintOperations.Equal, attr, operationID);
            idConstraint.AddSubConstraint(gc);
            writeQuery.AddConstraint(idConstraint);

            try
            {
                // A false result returns false, which Execute turns into a ProcessingException.
                if (SimpleDataLoader.UpdateData(
                        dataManager,
                        writeQuery,
                        transaction,
                        user))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("Не удалось обновить запись в OPERATION", e);
                throw;
            }

            return false;
        }

        /// <summary>
        /// Returns true when at least one DOCOPERATION row matches the document, the operation type
        /// and the user in the Visor column; only the key column is read. The document and type IDs
        /// are both encoded with GuidHelper.ConvertToBinHex from their decimal strings. Read errors
        /// are not caught here and propagate to the caller.
        /// </summary>
        public static bool DocOperExists(
            IDataManagerEx dataManager,
            IUserData user,
            long documNum,
            string operTypeName,
            ITransactionEntry transaction)
        {
            var entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(DOCOPERATION);
            var readQery = new ReadQuery(entity, null);

            var attr = entity.GetAttribute(entity.SingleDatabaseKey.Name);
            readQery.AddAttribute(attr);

            var gc = new GroupConstraint(ConstraintGroups.And);

            //1	документ
            attr = entity.GetAttribute(DocumID);
            var gcDoc = new AttributeConstraint(
                ConstraintOperations.Equal,
                attr,
                GuidHelper.ConvertToBinHex(documNum.ToString()));
            gc.AddSubConstraint(gcDoc);

            // тип операции
            var operTypeID = dataManager.OperationTypes.GetOperTypeID(operTypeName);
            attr = entity.GetAttribute(OperTypeID);
            var gcOperTypeID = new AttributeConstraint(
                ConstraintOperations.Equal,
                attr,
                GuidHelper.ConvertToBinHex(operTypeID.ToString()));
            gc.AddSubConstraint(gcOperTypeID);

            // ... юзер
            var userOper = entity.GetAttribute(UserID);
            var ucUserOper = new AttributeConstraint(
                ConstraintOperations.Equal,
                userOper,
                user.ID);
            gc.AddSubConstraint(ucUserOper);

            // вписываем в условия поиска
            readQery.AddConstraint(gc);

            DataTable dataTable = null;
            dataTable = SimpleDataLoader.GetData(
                                dataManager,
                                readQery,
                                transaction).DataTable;
            log.DebugFormat("Получено записей: {0}", dataTable.Rows.Count);

            // Zero rows means no existing entry, and UpdateOrInsertDocOper then inserts one.
            if (dataTable.Rows.Count < 1)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Looks for OPERATION rows with UpdObject equal to the document, OperationTypeID equal to
        /// the type, ExecutorID equal to memberID and OPERATIONSTATE equal to 1, and returns the
        /// key of the first row. Example: matching keys 98 and 120 give 120; no match gives -1,
        /// which Execute tests with &gt; -1.
        /// </summary>
        public static long OperationExists(
            IDataManagerEx dataManager,
            long memberID,
            long documNum,
            string operTypeName,
            ITransactionEntry transaction)
        {
            var entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(OperationObject);
            var readQery = new ReadQuery(entity, null);

            var databaseKey = entity.SingleDatabaseKey.Name;
            var attr = entity.GetAttribute(databaseKey);
            // The descending sort on the key makes Rows[0] the row with the highest key.
            readQery.AddAttribute(attr, SortModes.Descending, true);

            var gc = new GroupConstraint(ConstraintGroups.And);

            //1	документ
            attr = entity.GetAttribute(UpdObjectAttr);
            var gcDoc = new AttributeConstraint(
                ConstraintOperations.Equal,
                attr,
                GuidHelper.ConvertToBinHex(documNum.ToString()));
            gc.AddSubConstraint(gcDoc);

            // тип операции
            var operTypeID = dataManager.OperationTypes.GetOperTypeID(operTypeName);
            attr = entity.GetAttribute(OperationTypeIDAttr);
            var gcOperTypeID = new AttributeConstraint(
                ConstraintOperations.Equal,
                attr,
                GuidHelper.ConvertToBinHex(operTypeID.ToString()));
            gc.AddSubConstraint(gcOperTypeID);

            attr = entity.GetAttribute(ExecutorIDAttr);
            var gcMemberID = new AttributeConstraint(
                ConstraintOperations.Equal,
                attr,
                memberID);
            gc.AddSubConstraint(gcMemberID);

            //OPERATIONSTATE
            attr = entity.GetAttribute(OPERATIONSTATE);
            var gcOperationState = new AttributeConstraint(
                ConstraintOperations.Equal,
                attr,
                1);
            gc.AddSubConstraint(gcOperationState);

            // вписываем в условия поиска
            readQery.AddConstraint(gc);

            DataTable dataTable = null;
            dataTable = SimpleDataLoader.GetData(
                                dataManager,
                                readQery,
                                transaction).DataTable;
            log.DebugFormat("Получено записей: {0}", dataTable.Rows.Count);

            if (dataTable.Rows.Count < 1)
            {
                return -1;
            }

            // The key is read by the entity's key column name, the same name used for the sort.
            var value = dataTable.Rows[0][databaseKey];

            return value.ConvertTo<long>();
        }

        /// <summary>
        /// Метод, обновляющий объект DOCOPERATION
        /// </summary>
        /// <param name="dataManager">Менеджер доступа к данным</param>
        /// <param name="user"></param>
        /// <param name="documNum"></param>
        /// <param name="operID"></param>
        /// <param name="operTypeName"></param>
        /// <param name="transaction">Ссылка на входящую транзакцию</param>
        /// <returns>Признак выполнения операции</returns>
        public static bool UpdateDocOper(
            IDataManagerEx dataManager,
            IUserData user,
            int documNum,
            Guid operID,
            string operTypeName,
            ITransactionEntry transaction)
        {
            // The int document number widens to long, and passing null notes means the Notes
            // column is not written.
            return UpdateDocOper(dataManager, user, documNum, operID, operTypeName, null, transaction);
        }

        /// <summary>
        /// Метод, обновляющий объект DOCOPERATION
        /// </summary>
        /// <param name="dataManager">Менеджер доступа к данным</param>
        /// <param name="user"></param>
        /// <param name="documNum"></param>
        /// <param name="operID"></param>
        /// <param name="operTypeName"></param>
        /// <param name="notes">заметка</param>
        /// <param name="transaction">Ссылка на входящую транзакцию</param>
        /// <returns>Признак выполнения операции</returns>
        public static bool UpdateDocOper(
            IDataManagerEx dataManager,
            IUserData user,
            long documNum,
            Guid operID,
            string operTypeName,
            string notes,
            ITransactionEntry transaction)
        {
            // Updates DOCOPERATION rows that match the same three criteria as DocOperExists. It
            // sets OperationID and refills State, SignDate and SubstOperationID from their
            // creation expressions. Notes is written only when non-empty. Returns UpdateData's
            // result; exceptions are logged and rethrown.
            var entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(DOCOPERATION);

            // метод обнавления записи в БД
            var writeQuery = new WriteQuery(entity, null);

            // указываем ID операции
            var attr = entity.GetAttribute(OperationID);
            // The operation Guid is written in ConvertToBinHex form built from its string.
            writeQuery.AddAttribute(attr, SortModes.None, true, GuidHelper.ConvertToBinHex(operID.ToString()));

            // состояние документа
            attr = entity.GetAttribute(StateID);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            attr = entity.GetAttribute(PerformDateTime);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            // идентификатор замещающей операции
            attr = entity.GetAttribute(SubstOperationID);
            writeQuery.AddTrustedAttribute(attr, attr.ExprForCreation);

            // примечание
            if (!string.IsNullOrEmpty(notes))
            {
                // An empty or null note skips this, so an existing note is not overwritten with an
                // empty value.
                attr = entity.GetAttribute(Notes);
                writeQuery.AddAttribute(attr, notes);
            }

            // условие поиска
            var gc = new GroupConstraint(ConstraintGroups.And);

            // документ
            attr = entity.GetAttribute(DocumID);
            // These conditions must stay identical to DocOperExists, otherwise a row found there
            // would not be updated here.
            var gcDoc = new AttributeConstraint(
                ConstraintOperations.Equal,
                attr,
                GuidHelper.ConvertToBinHex(documNum.ToString()));
            gc.AddSubConstraint(gcDoc);

            // тип операции
            var operTypeID = dataManager.OperationTypes.GetOperTypeID(operTypeName);
            attr = entity.GetAttribute(OperTypeID);
            var gcOperTypeID = new AttributeConstraint(
                ConstraintOperations.Equal,
                attr,
                GuidHelper.ConvertToBinHex(operTypeID.ToString()));
            gc.AddSubConstraint(gcOperTypeID);

            // ... юзер
            var userOper = entity.GetAttribute(UserID);
            var ucUserOper = new AttributeConstraint(
                ConstraintOperations.Equal,
                userOper,
                user.ID);
            gc.AddSubConstraint(ucUserOper);

            writeQuery.AddConstraint(gc);

            try
            {
                // A false result returns false, and UpdateOrInsertDocOper turns that into a
                // ProcessingException.
                if (SimpleDataLoader.UpdateData(
                        dataManager,
                        writeQuery,
                        transaction))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("Не удалось обновить запись в DOCOPERATION", e);
                throw;
            }

            return false;
        }

        /// <summary>
        /// Метод, вставляющий в объект DOCOPERATION новую запись
        /// </summary>
        /// <param name="dataManager">Менеджер доступа к данным</param>
        /// <param name="user"></param>
        /// <param name="documNum"></param>
        /// <param name="operID"></param>
        /// <param name="operTypeName"></param>
        /// <param name="transaction">Ссылка на входящую транзакцию</param>
        /// <param name="container">Ссылка на контейнер</param>
        /// <returns>Признак выполнения операции</returns>
        public static bool InsertDocOper(
            IDataManagerEx dataManager,
            IUserData user,
            int documNum,
            Guid operID,
            string operTypeName,                       
            ITransactionEntry transaction,
            IObjectContainer container)            
        {
            // Passes string.Empty as notes, whereas the int UpdateDocOper overload passes null.
            return InsertDocOper(dataManager, user, documNum, operID, operTypeName, string.Empty, transaction, container);
        }

        /// <summary>
        /// Hands the insert to NewDocumentOperationRequest. The request is built with the document
        /// number, the operation ID converted by GuidHelper.ConvertToLong, the type name, the notes
        /// and user.ID, plus the literal -1, 2 and string.Empty arguments as shown. Returns true
        /// whenever Execute does not throw.
        /// </summary>
        public static bool InsertDocOper(
            IDataManagerEx dataManager,
            IUserData user,
            long documNum,
            Guid operID,
            string operTypeName,
            string notes,
            ITransactionEntry transaction,
            IObjectContainer container)
        {
            try
            {
                // A separate transaction is opened from dataManager around the request and
                // completed after the request runs.
                using (var internalTransaction = dataManager.CreateTransaction())
                {
                    var request = new NewDocumentOperationRequest(
                        container,
                        user,
                        -1,
                        documNum,
                        GuidHelper.ConvertToLong(operID),
                        -1,
                        operTypeName,
                        -1,
                        2,
                        notes,
                        string.Empty,
                        -1,
                        user.ID);

                    request.Execute();
                    // Complete is reached only when request.Execute returned normally.
                    internalTransaction.Complete();
                }
            }
            catch (Exception e)
            {
                // Logged and rethrown, so UpdateOrInsertDocOper and Execute see the original
                // exception and no commit happens.
                log.Error("Не удалось создать запись в DOCOPERATION", e);
                throw;
            }

            // Reaching this line means the request ran without throwing.
            return true;
        }
    }
}
