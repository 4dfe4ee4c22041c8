/*
 * Handles a client request to sign a document and its linked objects. It reads the document,
 * operation type and base64 operation signature from the root element of the request XML, then
 * collects the nested OBJECTESIGN elements into a map from object ID to signature bytes. Inside
 * one transaction it checks those objects against VERSION rows of the document and reuses or
 * creates an operation record. It then stores the operation signature, updates, adds and locks the
 * signature of each linked object, and writes or updates the document-operation record. All
 * persistence goes through static SignDocumentRequest methods. SignFactory gives an entity a
 * processor that the base factory accepts for it or one of its ancestors, and otherwise a
 * SignDocumentProcessor.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.Sign
{
    /// <summary>
    /// Points to the nested Activator, whose CreateProcessorInstance returns a new
    /// SignDocumentProcessor built with the parent it is given.
    /// </summary>
    [ProcessorActivatorAttribute(typeof(SignDocumentProcessor.Activator))]
    public sealed class SignDocumentProcessor : IProcessor
    {
        #region Константы
        /// <summary>
        /// Значения атрибута состояния подписи, которые соответствуют
        /// правильной графической подписи
        /// </summary>
        public const string SignStateOk = "+";

        public const string SignState3 = "3";

        /// <summary>
        /// Наименование атрибута в XML , содержащего подпись объекта-операции
        /// </summary>
        public const string OBJECTESIGN = "OBJECTESIGN";

        /// <summary>
        /// Наименование поля Object в V_Sign
        /// </summary>
        public const string ObjectEnt = "Object";

        #region Объекты и атрибуты

        #region Объект OPERATION & OPERTYPE

        /// <summary>
        /// Объект "OPERATION"
        /// </summary>
        public const string OperationObject = "OPERATION";

        /// <summary>
        /// Id Операции
        /// </summary>
        public const string ID = "DatabaseID";

        #endregion Объект OPERATION

        #region Объект DOCOPERATION

        public const string DOCOPERATION = "DOCOPERATION";
        /// <summary>
        /// Name of the VERSION attribute that GetFilesInfo compares with the document's search
        /// value.
        /// </summary>
        public const string DocID = "DocumentID";
        public const string ObjectESign = "OBJECTESIGN";

        #endregion Объект DOCOPERATION

        /// <summary>
        /// Дата выполнения операции
        /// </summary>
        public const string StartDateTime = "StartDateTime";

        public const string USER = "USER";

        public const string Operation = "Operation";

        public const string Sign = "Sign";

        /// <summary>
        /// Поле со значениями графических подписей.
        /// </summary>
        public const string SignState = "SignState";

        /// <summary>
        /// OperationType для подписи документа
        /// </summary>
        public const string OPERATIONSTATE = "OPERATIONSTATE";
        public const string OPERATIONTYPE = "OPERATIONTYPE";
        public const string OPERATIONESIGN = "OPERATIONESIGN";

        public const string OBJECT = "OBJECT";

        #region Объект OBJSIGN
        public const string ObjSign = "Sign";
        public const string ObjEntity = "OBJECT";

        public const string State = "State";
        public const string StateLock = "4";
        #endregion

        #region Объект VERSION
        /// <summary>
        /// Entity name that GetFilesInfo looks up to read the linked file rows.
        /// </summary>
        public const string LinkedFile = "VERSION";
        #endregion Объект VERSION
        #endregion Объекты и атрибуты

        #region Объект SIGN

        #region Атрибуты LDSIGN
        public const string DocumID = "DocID";
        public const string OperTypeID = "OperTypeID";
        public const string UserID = "Visor";
        public const string StateID = "State";
        public const string PerformDateTime = "SignDate";
        public const string OrdNum = "OrdNum";
        #endregion Атрибуты LDSIGN

        #endregion Объект SIGN

        #region Объект OPERATION

        #region Атрибуты LDOPERATION
        public const string OperationID = "OperationID";
        public const string SubstOperationID = "SubstOperationID";
        public const string OperationTypeID = "OperTypeID";
        public const string OperationESign = "OperationESign";
        public const string CreateDateTime = "CreateDateTime";
        public const string LastEditDateTime = "LastEditDateTime";
        public const string ObjectType = "ObjectType";
        #endregion Атрибуты LDOPERATION
        #endregion Объект OPERATION
        #endregion Константы

        /// <summary>
        /// Backing field of Container; it must be set before ProcessRequest, which calls
        /// businessLogic.DataManager.CreateTransaction directly.
        /// </summary>
        private IObjectContainer businessLogic;
        /// <summary>
        /// Assigned first thing in ProcessRequest; the wrapper methods read requestData.User, so
        /// they are only valid after that assignment.
        /// </summary>
        protected RequestInfo requestData;
        /// <summary>
        /// Backing field of Transaction; ProcessRequest stores the transaction it opens here, and
        /// the field keeps that reference after the using block has disposed it.
        /// </summary>
        private ITransactionEntry transact;

        private ActionInfo action;

        private IList<System.Action> _additionalActions;

        /// <summary>
        /// Подписи связанных объектов по их идентификаторам
        /// </summary>
        private Dictionary<int, byte[]> files = new Dictionary<int, byte[]>();

        public const string CREATESESSION = "CREATESESSION";

        /// <summary>
        /// Конструктор для процессора SignDocumentProcessor
        /// </summary>
        /// <param name="parentProcessor">Родительский процессор</param>
        public SignDocumentProcessor(IProcessor parentProcessor)
        {
            // The parentProcessor argument is not stored, so ParentProcessor returns null for
            // every instance.
            log.Debug("Конструктор, вход");
            log.Debug("Конструктор, выход");
        } // SignDocumentProcessor()

        public ActionInfo Action
        {
            get { return action; }
            set { action = value; }
        }

        public IProcessor ParentProcessor
        {
            get
            {
                return null;
            }
        } // ParentProcessor

        public ITransactionEntry Transaction
        {
            get
            {
                return transact;
            }
            set
            {
                transact = value;
            }
        }

        public IObjectContainer Container
        {
            get
            {
                return businessLogic;
            }
            set
            {
                businessLogic = value;
            }
        }

        public IList<System.Action> AdditionalActions
        {
            get
            {
                // Created on first read, so callers can add actions without checking for null.
                if (_additionalActions == null)
                {
                    _additionalActions = new List<System.Action>();
                }

                return _additionalActions;
            }
            private set
            {
                _additionalActions = value;
            }
        }

        /// <summary>
        /// Метод, обрабатывающий запрос клиента.
        /// Всё, что делается в теле метода, выполняется в одной транзакции.
        /// </summary>
        public void ProcessRequest(Server.RequestInfo request)
        {
            log.Debug("Метод ProcessRequest, вход");

            // Stored before any helper runs, because the wrappers below take the user from
            // requestData.
            requestData = request;

            // Считываем данные, пришедшие от клиента
            XmlReader reader = request.RequestXml;

            // ID объекта
            string docID = reader.GetAttribute("objectID");
            // A missing objectID, objectType, operationID or operationESign ends the request here,
            // before any transaction is opened and without sending an answer.
            if (string.IsNullOrEmpty(docID))
                return;
            // The Guid form is kept for GetFilesInfo and SendAnswer, while the int form keys the
            // operation and document-operation lookups.
            Guid objectGuid = GuidHelper.GetGuid(docID);
            int objectID = CommonUtils.ConvertTo<int>(objectGuid);

            // Тип объекта. Он типизирован в qualif, но процессоры работают с IEntity, так что приходится принимать
            // в виде строкового представления
            string objType = reader.GetAttribute("objectType");
            // Only presence is checked. An absent or empty objectType ends the request before the
            // linked objects are read.
            if (string.IsNullOrEmpty(objType))
                return;

            // ID операции
            string operation = reader.GetAttribute("operationID");
            if (string.IsNullOrEmpty(operation))
                return;

            // Numeric operation-type key; it is turned into a type name inside the transaction
            // before any lookup.
            int operationID = CommonUtils.ConvertTo<int>(operation);

            // Подпись введённой операции
            string operationESign = reader.GetAttribute("operationESign");
            if (string.IsNullOrEmpty(operationESign))
                return;

            // Invalid base64 throws FormatException here, outside the transaction, and this method
            // does not catch it.
            byte[] byteOperationESign = Convert.FromBase64String(operationESign);

            // Примечание к операции
            string operationNotes = reader.GetAttribute("operationNotes");

            // Получаем связанные объекты
            if (!GetLinkedObject(request))
            {
                // The root attributes are all read before this call because GetLinkedObject
                // advances the same reader past them. A false result ends the request silently
                // with no answer.
                return;
            }

            // Запускаем транзакцию
            using (ITransactionEntry transact = businessLogic.DataManager.CreateTransaction())
            {
                Transaction = transact;
                // Every failure below throws, which leaves the using block before
                // transact.Complete() is reached.
                if (!GetFilesInfo(objectGuid, request.User.SessionID))
                {
                    throw new ProcessingException(log, "Не удалось получить информацию о файлах документа");
                }

                // This local hides the OperationID constant. Both branches below assign it before
                // it is used.
                Guid OperationID;

                string operTypeName = Container.DataManager.OperationTypes.GetOperTypeName(operationID);
                // A result of -1 or less means no operation exists. A non-negative result is the
                // key of the operation to reuse.
                long operExists = OperationExists(transact, objectID, operTypeName, request.User.SessionID);

                if (operExists > -1)
                {
                    // The long key is converted so the signature steps can take the same Guid type
                    // as in the create branch.
                    OperationID = CommonUtils.ConvertTo<Guid>(operExists);

                    if (!UpdateOperation(transact, operTypeName, objectID, operExists))
                    {
                        throw new ProcessingException(log, "Не удалось выполнить объект-операцию с описанием выполняемой над документом операции");
                    }

                }
                else
                {
                    // The create path receives the document key as a long converted from the Guid,
                    // not the int objectID used by the update path.
                    if (!CreateNewOperationObject(transact, operTypeName, CommonUtils.ConvertToLong(objectGuid), out OperationID))
                    {
                        throw new ProcessingException(log, "Не удалось создать объект-операцию с описанием выполняемой над документом операции");
                    }
                }

                // The operation signature is stored once per request, against whichever operation
                // was reused or created above.
                if (!CreateNewSignObject(transact, OperationID, byteOperationESign, request.User.SessionID))
                {
                    throw new ProcessingException(log, "Не удалось создать объект-подпись операции");
                }

                // For each linked object, the order is: update existing signatures, add the new
                // signature with that object's hash, then set the locked state. An empty map skips
                // the loop entirely.
                foreach (KeyValuePair<int, byte[]> file in files)
                {
                    int objID = file.Key;
                    byte[] logicHash = file.Value;

                    if (!UpdateSign(transact, objID, operTypeName, request.User.SessionID))
                    {
                        throw new ProcessingException(log, "Не удалось обновить подписи");
                    }

                    if (!CreateNewSign(transact, objID, logicHash, OperationID, request.User))
                    {
                        throw new ProcessingException(log, "Не удалось создать экземпляр объекта-подписи объекта");
                    }
                    if (!SetFileLockedState(transact, objID, request.User.SessionID))
                    {
                        throw new ProcessingException(log, "Не удалось создать установить состояние (StateID) файла в значение 4 (блокировка от замещения)");
                    }
                }

                bool docOperResult = false;

                // The document-operation record is updated if one exists for this document and
                // operation type, and inserted otherwise.
                if (DocOperExists(transact, objectID, operTypeName, request.User.SessionID))
                {
                    docOperResult = UpdateDocOper(transact, objectID, OperationID, operTypeName, operationNotes, request.User.SessionID);
                }
                else
                {
                    docOperResult = InsertDocOper(transact, objectID, OperationID, operTypeName, operationNotes, request.User.SessionID);
                }

                if (!docOperResult)
                {
                    throw new ProcessingException(log, "Не удалось сделать запись в LDDOCOPERATION");
                }

                // Reached only when every step succeeded. The answer after the block is therefore
                // sent only on this path, always with isSuccessful set to true.
                transact.Complete();
            } // using (ITransactionEntry transact ...)

            // Отправляем ответ об успешной подписи документов
            SendAnswer(objectGuid, request, true);

        } // ProcessRequest()

        /// <summary>
        /// This and the following wrappers forward to SignDocumentRequest with
        /// Container.DataManager and the given transaction. Their sessionID argument is not passed
        /// on.
        /// </summary>
        private bool DocOperExists(ITransactionEntry transaction, int documNum, string operTypeName, decimal sessionID)
        {
            return (SignDocumentRequest.DocOperExists(Container.DataManager, requestData.User, documNum, operTypeName, transaction));

        }

        private bool UpdateDocOper(ITransactionEntry transaction, int documNum, Guid operID, string operTypeName, string notes, decimal sessionID)
        {
            return (SignDocumentRequest.UpdateDocOper(Container.DataManager, requestData.User, documNum, operID, operTypeName, notes, transaction));
        }

        private bool InsertDocOper(ITransactionEntry transaction, int documNum, Guid operID, string operTypeName, string notes, decimal sessionID)
        {
            // Unlike the update, the insert also receives the whole Container.
            return (SignDocumentRequest.InsertDocOper(Container.DataManager, requestData.User, documNum, operID, operTypeName, notes, transaction, Container));
        }

        private bool SetFileLockedState(ITransactionEntry transaction, int objID, decimal sessionID)
        {
            // Only the object key and the transaction are passed; no user data goes to this call.
            return (SignDocumentRequest.SetFileLockedState(Container.DataManager, objID, transaction));

        }

        /// <summary>
        /// Метод изменяет у записи LDSIGN данные
        /// </summary>
        private bool UpdateSign(ITransactionEntry transaction, int objID, string operTypeName, decimal sessionID)
        {
            // ProcessRequest calls this for an object before CreateNewSign for the same object.
            return (SignDocumentRequest.UpdateSign(Container.DataManager, requestData.User, objID, operTypeName, transaction));

        }

        /// <summary>
        /// Метод используется для добавления подписей
        /// </summary>
        /// <param name="transaction">Транзакция</param>
        /// <param name="objID">Основной ключ объекта</param>
        /// <param name="sign">Подпись</param>
        /// <param name="Oper">ID операции</param>
        /// <param name="user">Данные о пользователе</param>
        private bool CreateNewSign(ITransactionEntry transaction, int objID, byte[] sign, Guid Oper, IUserData user)
        {
            // The user is passed in explicitly. In ProcessRequest it is request.User, the same
            // object that requestData.User reads.
            return (SignDocumentRequest.CreateNewSign(Container.DataManager, user, objID, sign, Oper, transaction));
        }

        /// <summary>
        /// Метод, создающий на сервере объект-подпись операции
        /// </summary>
        /// <param name="OperationID">ID операции</param>
        /// <param name="body">Подпись операции</param>
        private bool CreateNewSignObject(ITransactionEntry transaction, Guid OperationID, byte[] body, decimal sessionID)
        {
            // Receives the operation key and the raw signature bytes, but no user.
            return (SignDocumentRequest.CreateNewSignObject(Container.DataManager, OperationID, body, transaction));
        }

        private bool CreateNewOperationObject(ITransactionEntry transaction, string operationTypeName, long objectID, out Guid OperationID)
        {
            // The out Guid is filled by the static method. ProcessRequest uses it only when the
            // call returns true.
            return (SignDocumentRequest.CreateNewOperationObject(Container.DataManager, requestData.User, operationTypeName, objectID, out OperationID, transaction));
        }

        private long OperationExists(ITransactionEntry transaction, int documNum, string operTypeName, decimal sessionID)
        {
            // Only the user ID is passed here, unlike the other lookups, which take the whole user
            // object.
            return (SignDocumentRequest.OperationExists(Container.DataManager, requestData.User.ID, documNum, operTypeName, transaction));
        }

        private bool UpdateOperation(ITransactionEntry transaction, string operationTypeName, long objectID, long operationID)
        {
            // The operationID here is the non-negative key returned by OperationExists.
            return (SignDocumentRequest.UpdateOperation(Container.DataManager, requestData.User, operationTypeName, objectID, operationID, transaction));
        }

        /// <summary>
        /// Метод читает идентификаторы связанных объектов,
        /// запоминает их в словарь
        /// </summary>
        /// <param name="request">Запрос клиента</param>
        private bool GetLinkedObject(RequestInfo request)
        {
            // The request reader must be an XmlRestrictedReader. With any other reader the cast
            // yields null, and the next line throws outside the try block.
            XmlRestrictedReader reader = request.RequestXml as XmlRestrictedReader;
            int changeFixedDepth = reader.FixedDepth;
            // The old FixedDepth is saved and the current depth is applied while scanning. It is
            // restored only on the normal exit at the end, not on the early returns or the catch.
            reader.FixedDepth = request.RequestXml.Depth;

            try
            {
                // Reads every following node, and only elements named OBJECTESIGN are used, at any
                // depth.
                while (reader.Read())
                {
                    XmlNodeType nType = reader.NodeType;
                    if (nType == XmlNodeType.Element)
                    {
                        if (reader.Name == OBJECTESIGN)
                        {
                            string docID = reader.GetAttribute("objectID");
                            // One OBJECTESIGN element without objectID or objectESign makes the
                            // whole call fail, even if others were already stored.
                            if (docID == null || docID == string.Empty)
                                return false;
                            string logicHash = reader.GetAttribute("objectESign");
                            if (logicHash == null || logicHash == string.Empty)
                                return false;
                            // The linked ID is converted straight from the string, while the root
                            // objectID goes through GuidHelper first.
                            int objectID = CommonUtils.ConvertTo<int>(docID);
                            // Bad base64 or a failed conversion is caught below, logged, and
                            // reported as false.
                            byte[] byteLogicHash = Convert.FromBase64String(logicHash);
                            // Duplicate IDs keep the first signature. Two elements with
                            // objectID="7" store only the hash from the first one.
                            if (!files.ContainsKey(objectID))
                            {
                                files.Add(objectID, byteLogicHash);
                            }
                        }
                    }
                } // while (reader.Read())
            } // try
            catch
            {
                // The exception itself is not logged, only this message.
                log.Error("Ошибка при чтении информации о связанных объектах");
                return false;
            }

            reader.FixedDepth = changeFixedDepth;

            return true;
        }

        private bool GetFilesInfo(Guid objectGuid, decimal sessionID)
        {
            // With no linked objects there is nothing to check, so the method returns true without
            // querying.
            if (files.Count > 0)
            {
                // The document key is compared with VERSION's DocumentID attribute in the same
                // search-value form that SendAnswer uses.
                decimal documID = (decimal)GuidHelper.GetSearchValue(objectGuid);

                // Получаем запись
                IServerEntity linkedFileEnt = DataLayerExtensions.GetEntity(Container.DataManager.RepositoryManager, LinkedFile);
                if (linkedFileEnt == null) return false;

                ReadQuery linkedFileQuery = new ReadQuery(linkedFileEnt);

                // The IDs are combined with OR and then ANDed with the document condition. For IDs
                // 5 and 9 this gives (key = 5 OR key = 9) AND DocumentID = documID.
                GroupConstraint linkedKeysConstraint = new GroupConstraint(ConstraintGroups.Or);
                foreach (KeyValuePair<int, byte[]> linkedFileKey in files)
                {
                    int linkedFileID = linkedFileKey.Key;
                    // The key attribute is added to the query once for each linked ID, not once in
                    // total.
                    linkedFileQuery.AddAttribute(linkedFileEnt.SingleDatabaseKey);
                    IAttribute linkedKeyAttr = linkedFileEnt.GetAttribute(linkedFileEnt.SingleDatabaseKey.Name);
                    AttributeConstraint linkedKeyConstraint = new AttributeConstraint(ConstraintOperations.Equal, linkedKeyAttr, linkedFileID);
                    linkedKeysConstraint.AddSubConstraint(linkedKeyConstraint);
                }

                GroupConstraint linkedFileConstraint = new GroupConstraint(ConstraintGroups.And);
                linkedFileConstraint.AddSubConstraint(linkedKeysConstraint);

                IAttribute documIDAttr = linkedFileEnt.GetAttribute(DocID);
                AttributeConstraint documIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, documIDAttr, documID);
                linkedFileConstraint.AddSubConstraint(documIDConstraint);

                linkedFileQuery.AddConstraint(linkedFileConstraint);

                DataTable dataTable = null;

                try
                {
                    dataTable = SimpleDataLoader.GetData(Container.DataManager, linkedFileQuery).DataTable;
                    log.DebugFormat("Получено записей: {0}", dataTable.Rows.Count);

                }
                catch (Exception ex)
                {
                    // A failed load is logged and returns false, which makes ProcessRequest throw.
                    dataTable = null;
                    log.Error("Не построена таблица для связанных объектов", ex);
                    return false;
                }

                // Every linked ID must match one VERSION row of this document. For example, three
                // IDs with two rows returned gives false.
                if (dataTable.Rows.Count != files.Count)
                    return false;

                return true;
            }
            else
            {
                return true;
            }
        }

        private void SendAnswer(Guid objectGuid, RequestInfo request, bool isSuccessful)
        {
            // The decimal key goes into a CompoundKey-keyed dictionary, which compiles only
            // through a conversion that CompoundKey defines.
            decimal number = (decimal)GuidHelper.GetSearchValue(objectGuid);
            Dictionary<CompoundKey, ILightData> answer = new Dictionary<CompoundKey, ILightData>();

            // Success maps to LockResults.Success, and failure maps to OtherLockExists.
            LockingResult lr = isSuccessful ? new LockingResult(LockingResult.LockResults.Success) : new LockingResult(LockingResult.LockResults.OtherLockExists);

            answer.Add(number, lr);
            // The single-entry answer is delivered under the request's own ID.
            request.DataReceiver.TakeDataLight(request.ID, answer);

        }

        /// <summary>
        /// Активатор процессора для документа.
        /// </summary>
        private class Activator : IProcessorActivator
        {
            /// <summary>
            /// The processorClass argument is ignored. Each call builds a new processor for the
            /// given parent.
            /// </summary>
            IProcessor IProcessorActivator.CreateProcessorInstance(Type processorClass, IProcessor parent)
            {
                return new SignDocumentProcessor(parent);
            } // CreateProcessorInstance()
        } // Activator

        private static readonly log4net.ILog log
           = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    } // SignDocumentProcessor

    public class SignFactory : ProcessorFactory
    {
        /// <summary>
        /// Конструктор для SignFactory
        /// </summary>
        public SignFactory()
        {
            log.Debug("Конструктор, вход");
            log.Debug("Конструктор, выход");
        } // SignFactory()

        /// <summary>
        /// Метод AcceptObject
        /// </summary>
        public override bool AcceptObject(IServerEntity entity)
        {
            log.Debug("Метод AcceptObject, вход");
            // Entities the base factory accepts are taken first. After that, any non-null,
            // non-abstract entity is accepted.
            if (base.AcceptObject(entity))
            {
                return true;
            }

            if (entity == null)
            {
                log.Error("Метод AcceptObject: входной параметр 'entity' не определен.");
                log.Debug("Метод AcceptObject, выход");
                return false;
            }

            log.Debug("Метод AcceptObject: тип объекта '" + entity.Name + "'");
            if (entity.Abstract)
            {
                log.Error("Метод AcceptObject: запрошен абстрактный тип объекта '" + entity.Name + "'");
                log.Debug("Метод AcceptObject, выход");
                return false;
            }

            log.Debug("Метод AcceptObject, выход");
            return true;
        } // AcceptObject()


        public override IProcessor CreateProcessor(IServerEntity entity, IProcessor parentProcessor)
        {
            log.Debug("Метод CreateProcessor, вход");
            IProcessor result = null;
            // An entity the base factory accepts gets the base processor directly, without walking
            // its parents.
            if (base.AcceptObject(entity))
            {
                result = base.CreateProcessor(entity, parentProcessor);
            }
            else
            {
                if (entity == null)
                {
                    log.Error("Метод CreateProcessor: входной параметр 'entity' не определен.");
                    log.Debug("Метод CreateProcessor, выход");
                    return null;
                }

                log.Debug("Метод CreateProcessor: тип объекта '" + entity.Name + "'");
                if (entity.Parents != null)
                {
                    // Each direct parent is tried in order, and the first accepted ancestor wins.
                    // With parents [A, B], the whole chain above A is searched before B.
                    foreach (IServerEntity parent in entity.Parents)
                    {
                        IServerEntity currentEntity = parent;
                        // The loop ends after the ancestor whose Parents is null has also been
                        // passed to base.AcceptObject.
                        while (currentEntity != null)
                        {
                            if (base.AcceptObject(currentEntity))
                            {
                                result = base.CreateProcessor(currentEntity, parentProcessor);
                                break;
                            }

                            // Above the direct parents, only the first parent of each ancestor is
                            // followed.
                            currentEntity = currentEntity.Parents != null ? currentEntity.Parents[0] : null;
                        }

                        if (result != null)
                            break;
                    }

                    if (result == null)
                        result = new SignDocumentProcessor(parentProcessor);
                }
                else
                {
                    // An entity with no parents gets a SignDocumentProcessor directly. If a chain
                    // was walked and no ancestor was accepted, a SignDocumentProcessor is created too.
                    result = new SignDocumentProcessor(parentProcessor);
                }
            }

            log.Debug("Метод CreateProcessor(string), выход");
            return result;
        }

        private static log4net.ILog log
            = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    } // SignFactory
}
