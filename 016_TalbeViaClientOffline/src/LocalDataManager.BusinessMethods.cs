/*
 * Implements the offline document, operation, filter, report and instruction methods of
 * LocalDataManager; some read or change _localStorage directly, and most build an IRequest and
 * register it through SynchronizedRegistrationRequest. The usual path for a changing call is to
 * read the object header from _localStorage, take the last update time through
 * LocalDataManagerHelper.GetLastUpdateTime, collect negative IDs as temporary BusinessObjectKey
 * entries, build the request and register it with RequestSubType.Serialized and the key of the
 * affected object. The report, export and XML registration methods only register their request and
 * return null or 0. The instruction methods share one sequence: the ID comes from the first row of
 * the Instructions table, key lists come from CollectInstructionTempIds, and an ObjectDataRequest
 * for INSTRUCTION with GroupOsn is attached to the request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Client.CommonTypes.DataClasses;
using TalbeVia.Client.Core.DataLayer;
using TalbeVia.Client.Offline.Collections;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Tools.Helpers;
using TalbeVia.Offline.Tools.Requests;
using IDataManager = TalbeVia.BusinessObjects.Interfaces.Data.IDataManager;
using TalbeVia.Repository;
using log4net;
using FileData = TalbeVia.BusinessObjects.Interfaces.FileData;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Класс реализует доступ к данным в локальном хранилище
    /// </summary>
    public partial class LocalDataManager : ILocalDataManager, IDataManager, IDisposable
    {
        #region Client Methods

        /// <summary>
        /// Returns true for any objectID without touching local storage or registering a request;
        /// UnlockObject below does the same, so lock and unlock calls always report success.
        /// </summary>
        public bool LockObject(Guid objectID)
        {
            return true;
        }

        public bool UnlockObject(Guid objectID)
        {
            return true;
        }

        /// <summary>
        /// Реализует перемещение документа в другое дело. 
        /// Операция допустима только для незарегистрированных документов.
        /// </summary>
        /// <param name="documentID">Идентификатор документа, находящегося в локальном хранилище</param>
        /// <param name="journalID">Идентификатор дела, находящегося в локальном хранилище, куда наодимся перемещать документ</param>
        public void MoveDocument(long documentID, long journalID, string regNumber, int seqNumber, bool renumber)
        {
            log.InfoFormat("MoveDocument: documentID {0}, journalID {1}", documentID, journalID);

            BusinessObjectKey[] tempKeys = null;

            // пытаемся найти документ в локальном хранилище
            var docHeader = _localStorage.GetObjectHeader(documentID);
            // The header supplies the entity name used for the query, the temporary key, the last
            // update time and the request key, so a missing header stops the move before anything
            // is changed or registered.
            if (docHeader == null)
            {
                throw new LocalDataException($"Документ {documentID} не найден в локальном хранилище.", log);
            }

            // Only a negative documentID fills tempKeys, which goes in the third argument of
            // SynchronizedRegistrationRequest; for other IDs that argument stays null.
            if (documentID < 0)
            {
                tempKeys = new[]
                {
                    new BusinessObjectKey(docHeader.EntityName, documentID), 
                };
            }

            // выполняем поиск документа в ЛХД
            var dco = LocalDataManagerHelper.CreateConstraintByKey(docHeader.EntityName, ConstraintOperations.Equal,
                documentID, _repository);
            // The GroupAll members are loaded so that the row includes JournalID, the journal the
            // document belongs to before the move.
            string[] members = LocalDataManagerHelper.GetGroupMembers(docHeader.EntityName, GroupAttributes.GroupAll, _repository, true);
            DataSet dataSet = _localStorage.GetObjectList(docHeader.EntityName, members, dco, -1, 1);
            DataRow dataRow = LocalDataManagerHelper.GetObjectAttributes(dataSet);
            // If no row comes back, only a warning is logged: the journal lists stay as they are,
            // but the move request below is still built and registered.
            if (dataRow == null)
            {
                log.WarnFormat(string.Format("Документ с идентификатором <{0}> не найден в локальном хранилище",
                    documentID));
            }
            else
            {
                Guid oldJournalID = CommonUtils.ConvertTo<Guid>(dataRow["JournalID"]);

                // The document is removed from the old journal's DOCUMENTS list before it is added
                // to the new one; if both journals are the same, the delete-then-add order leaves
                // it listed there.
                _localStorage.DeleteFromList((CompoundKey)oldJournalID, "JOURNAL", "DOCUMENTS", new CompoundKey[] { (CompoundKey)documentID });
                _localStorage.AddToList((CompoundKey)journalID, "JOURNAL", "DOCUMENTS", new CompoundKey[] { (CompoundKey)documentID });
            }

            // Taken from the header and sent in the request together with the register number,
            // sequence number and renumber flag.
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(docHeader);

            // создаем запрос и сохраняем его в локальном хранилище
            IRequest request = new MoveDocumentRequest(CommonUtils.ConvertTo<int>(documentID), CommonUtils.ConvertTo<int>(journalID),
                regNumber, seqNumber, renumber,
                lastUpdateTime);

            // Both IDs are converted to int for the request; the document's own key goes last,
            // alongside RequestSubType.Serialized.
            this.SynchronizedRegistrationRequest(request, null, tempKeys, null, false, RequestSubType.Serialized, new BusinessObjectKey(docHeader.EntityName, CommonUtils.ConvertTo<CompoundKey>(documentID)));

            log.Debug("MoveDocument, return");

        }

        /// <summary>
        /// Метод отслеживает время изменения объекта.
        /// </summary>
        /// <param name="objectID">ID объекта</param>
        /// <param name="objectKeyAttributeName">Ключевой атрибут объекта</param>
        /// <param name="lastCheck">Время предыдущего обращения клиента к серверу.</param>
        /// <param name="entityName"></param>
        /// <param name="lastEditAttributeName"></param>
        /// <param name="createAttributeName"></param>
        /// <returns>время последнего редактирования либо создания объекта, смотря что из них больше</returns>
        public DateTime DateTimeObjectChanged(Guid objectID, string objectKeyAttributeName, DateTime lastCheck, string entityName, string lastEditAttributeName, string createAttributeName)
        {
            // получим данные, по которым определится время последнего редактирования 
            var dco = LocalDataManagerHelper.CreateConstraint(entityName, ConstraintOperations.Equal,
                objectKeyAttributeName, objectID, _repository);
            // ServerLastUpdateTime is read in addition to the two attributes the caller names, and
            // the row is indexed by that name below.
            string[] members = { createAttributeName, lastEditAttributeName, "ServerLastUpdateTime" };
            DataSet dataSet = _localStorage.GetObjectList(entityName, members, dco, -1, 1);
            int objectsCount = LocalDataManagerHelper.GetObjectsCount(dataSet);

            // Exactly one matching row is required; none or several both raise LocalDataException,
            // and the second message includes the count.
            if (objectsCount == 0)
            {
                throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище", objectID), log);
            }
            else if (objectsCount > 1)
            {
                throw new LocalDataException(string.Format("Найдено <{0}> объектов с идентификатором <{1}> в локальном хранилище", objectsCount, objectID), log);
            }

            DataRow dataRow = LocalDataManagerHelper.GetObjectAttributes(dataSet);

            // Each time starts at DateTime.MinValue; a DBNull value keeps it there, and text that
            // does not parse also gives MinValue because TryParse sets its out argument to that on
            // failure.
            DateTime createTime = DateTime.MinValue;
            if (dataRow[createAttributeName] != DBNull.Value)
            {
                DateTime.TryParse(dataRow[createAttributeName].ToString(), out createTime);
            }
            DateTime editTime = DateTime.MinValue;
            if (dataRow[lastEditAttributeName] != DBNull.Value)
            {
                DateTime.TryParse(dataRow[lastEditAttributeName].ToString(), out editTime);
            }
            DateTime serverLastUpdateTime = DateTime.MinValue;
            if (dataRow["ServerLastUpdateTime"] != DBNull.Value)
            {
                DateTime.TryParse(dataRow["ServerLastUpdateTime"].ToString(), out serverLastUpdateTime);
            }

            // Returns the latest of the three times, and createTime wins only when it is strictly
            // greater than both others. Example: create 10:00, edit 12:00, server 11:00 gives
            // 12:00; create 12:00, edit 12:00 falls through to the edit/server comparison and
            // still gives 12:00. If all three are missing, the result is DateTime.MinValue.
            if (createTime > editTime && createTime > serverLastUpdateTime)
            {
                return createTime;
            }
            return editTime > serverLastUpdateTime ? editTime : serverLastUpdateTime;
        }

        /// <summary>
        /// Осуществляет поиск имен по заддной части имени (локально).
        /// </summary>
        /// <param name="nameSubstring"></param>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        public DataSet FindNamesBySubstring(string nameSubstring, string fieldType)
        {
            // Maps the caller's fieldType to the ObjectType values allowed in the result; Receiver
            // admits seven kinds of names, ReportReceiver and TaskAuthor admit only User, and
            // Accessible admits User and GroupUser.
            var типыПолей =
                new Dictionary<string, string[]>
                {
                    {"Receiver", new []{"User", "Role", "Department", "Organization", "Citizen", "GroupUser", "SendingGroupOrgPartner"}},
                    {"ReportReceiver", new []{"User"}},
                    {"TaskAuthor", new []{"User"}},
                    {"Accessible", new []{"User", "GroupUser"}},
                };

            // Names are searched in the NAMES child of the NAMESLIST entity, and its Name and
            // ObjectType attributes build the two constraints.
            IEntity namesListEntity = _repository.GetEntity("NAMESLIST");
            IChild namesEntity = namesListEntity.GetChild("NAMES");
            // The pattern is the substring with % appended, so this is a prefix match: Iva becomes
            // Iva%. A null substring yields just %, which matches every name.
            var nameConstraint = new AttributeConstraint(ConstraintOperations.Like,
                namesEntity.Entity.GetAttribute("Name"),
                nameSubstring + "%", false, false) as IConstraint;
            // A fieldType that is not in the dictionary gives an empty array as the operand of the
            // In constraint.
            var типПоляOperand = типыПолей.ContainsKey(fieldType) ? типыПолей[fieldType] : new string[0];
            var objectTypeConstraint = new AttributeConstraint(ConstraintOperations.In,
                namesEntity.Entity.GetAttribute("ObjectType"),
                типПоляOperand, false, false) as IConstraint;
            // Both conditions are joined with And, so a row must match the name prefix and also
            // have one of the allowed object types.
            var groupConstraint = new GroupConstraint(ConstraintGroups.And);
            groupConstraint.AddSubConstraint(nameConstraint);
            groupConstraint.AddSubConstraint(objectTypeConstraint);

            // The returned columns are the GroupAll members of the VOCABULARY entity.
            string[] members = LocalDataManagerHelper.GetGroupMembers("VOCABULARY", GroupAttributes.GroupAll, _repository, true);

            // Any failure of the storage call is rethrown as LocalDataException, with the original
            // exception passed as the inner exception along with log.
            try
            {
                return _localStorage.GetNamedList(0, "NAMESLIST", "NAMES", groupConstraint, members);
            }
            catch (Exception ex)
            {
                throw new LocalDataException("Ошибка поиска имен по заддной части имени", ex, log);
            }
        }

        /// <summary>
        /// Registers a NewDocumentOperationRequest for the document and always returns 0, so no
        /// operation ID is produced locally.
        /// </summary>
        public long NewDocumentOperation(long objectID, long DocID, long SubOperID, string OperTypeName, long MailID,
            int StateID, string Notes, string Comments, int ordNum, int Error, string Text, long MemberID)
        {
            // Collects keys only for IDs below -1; when the list stays empty, null is passed on in
            // its place.
            IList<BusinessObjectKey> tempKeys = new List<BusinessObjectKey>();

            // establish doc key
            ObjectHeader docHeader = _localStorage.GetObjectHeader(DocID);
            // The document header is required in every case, because its entity name and last
            // update time feed the request and its key.
            if (docHeader == null)
            {
                throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", DocID), log);
            }
            // Only IDs below -1 are collected, so -1 and non-negative IDs are skipped. Example:
            // DocID -5, objectID 7, MailID -3 gives two keys, one for the document and one for the
            // mail.
            if (DocID < -1)
            {
                tempKeys.Add(new BusinessObjectKey(docHeader.EntityName, DocID));
            }

            // establish oper key
            ObjectHeader operHeader;
            // The operation's header is read only when objectID is below -1, to get its entity
            // name for the key; other values are not checked against storage.
            if (objectID < -1)
            {
                operHeader = _localStorage.GetObjectHeader(objectID);
                if (operHeader == null)
                {
                    throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", objectID), log);
                }
                tempKeys.Add(new BusinessObjectKey(operHeader.EntityName, objectID));
            }

            // establish mail key
            ObjectHeader mailHeader;
            // The mail follows the same rule: it is looked up and added only when MailID is below
            // -1, and a missing header raises LocalDataException.
            if (MailID < -1)
            {
                mailHeader = _localStorage.GetObjectHeader(MailID);
                if (mailHeader == null)
                {
                    throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", MailID), log);
                }
                tempKeys.Add(new BusinessObjectKey(mailHeader.EntityName, MailID));
            }

            // The timestamp comes from the document header, not from the operation or the mail.
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(docHeader);
            IRequest request = new NewDocumentOperationRequest(objectID, DocID, SubOperID, OperTypeName, MailID,
                StateID, Notes, Comments, ordNum, Error, Text, MemberID, lastUpdateTime);
            SynchronizedRegistrationRequest(request, null, tempKeys.Count > 0 ? tempKeys.ToArray() : null, null, false, RequestSubType.Serialized, new BusinessObjectKey(docHeader.EntityName, CommonUtils.ConvertTo<CompoundKey>(DocID)));
            return 0;
        }

        /// <summary>
        /// Returns null and registers nothing, so the signature, files and operation data are not
        /// stored locally.
        /// </summary>
        public string SaveDocumentSign(string operTypeName, long objectID, byte[] operESign,
            Dictionary<long, byte[]> files, bool markOper, IDictionary<OperationAttribute, object> operationData,
            IDictionary<DocOperationAttribute, object> docOperationData)
        {
            return null;
        }

        /// <summary>
        /// Registers the order map with the single-argument overload, passing no temporary keys or
        /// object key.
        /// </summary>
        public void UpdateInstructionsOrder(IDictionary<long, int> instrWithOrders)
        {
            IRequest request = new UpdateInstructionsOrderRequest(instrWithOrders);
            SynchronizedRegistrationRequest(request);
        }

        #endregion

        #region Business Methods

        /// <summary>
        /// Does nothing here.
        /// </summary>
        public void SwitchToOfflineMode()
        {
        }

        /// <summary>
        /// This method and the export, report and XML registration methods below only register
        /// their request and then return a fixed value, null here.
        /// </summary>
        public string ExportDocumentToXml(Guid documentID, XmlExportOptions options)
        {
            IRequest request = new ExportDocumentToXmlRequest(documentID, options);
            SynchronizedRegistrationRequest(request);

            return null;
        }


        public string ExportVocabularyElementsToXml(string objectType, IEnumerable<Guid> objectIDs, XmlExportOptions options)
        {
            IRequest request = new ExportVocabularyToXmlRequest(objectType, objectIDs, options);
            SynchronizedRegistrationRequest(request);

            return null;
        }

        /// <summary>
        /// Returns 0 instead of a registration result; the XML and the target journal go only into
        /// the request.
        /// </summary>
        public int RegisterDocumentFromXml(string xml, long journalId)
        {
            IRequest request = new RegisterDocumentFromXmlRequest(xml, journalId);
            SynchronizedRegistrationRequest(request);

            return 0;
        }

        public DataRow[] GetReports(int operTypeID)
        {
            IRequest request = new GetReportsRequest(operTypeID);
            SynchronizedRegistrationRequest(request);

            return null;
        }

        /// <summary>
        /// All six selection arguments go into the request unchanged, and the returned table is
        /// null.
        /// </summary>
        public DataTable GetParameterValuesList(int reportID, int paramNum, string tableName, string infoField,
            string keyField, string parentField)
        {
            IRequest request = new GetParameterValuesListRequest(reportID, paramNum, tableName, infoField, keyField,
                parentField);
            SynchronizedRegistrationRequest(request);

            return null;
        }

        public DataRow[] GetReportsLanguages()
        {
            IRequest request = new GetReportLanguagesRequest();
            SynchronizedRegistrationRequest(request);

            return null;
        }


        /// <summary>
        /// Reads the local clock; no request is registered.
        /// </summary>
        public DateTimeOffset GetServerTime()
        {
            return DateTimeOffset.Now;
        }

        public IReportParametersRuntime GetReportParameters(int reportID, string languagePrefix)
        {
            IRequest request = new GetReportParametersRequest(reportID, languagePrefix);
            SynchronizedRegistrationRequest(request);

            return null;
        }

        /// <summary>
        /// The cast to ReportParameters throws InvalidCastException if rp is a different
        /// IReportParameters implementation.
        /// </summary>
        public string CreateReport(int id, IReportParameters rp)
        {
            IRequest request = new CreateReportRequest(id, (ReportParameters) rp);
            SynchronizedRegistrationRequest(request);

            return null;
        }

        /// <summary>
        /// The last update time is looked up by filterID in _localStorage; the ID is converted to
        /// int for the request, and the key uses the fixed entity name FILTER.
        /// </summary>
        public void DeleteFilterParameters(Guid filterID)
        {
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(filterID, _localStorage);
            IRequest request = new DeleteFilterParametersRequest(CommonUtils.ConvertTo<int>(filterID), lastUpdateTime);
            SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized, new BusinessObjectKey("FILTER", CommonUtils.ConvertTo<CompoundKey>(filterID)));
        }


        /// <summary>
        /// The Guid is converted to long for the header lookup; a missing header raises
        /// LocalDataException before anything is registered, and otherwise the method returns true
        /// once the request is registered.
        /// </summary>
        public bool DeleteCascadeInstruction(Guid objectID)
        {
            // получение заголовка
            ObjectHeader headerInstr = _localStorage.GetObjectHeader(CommonUtils.ConvertToLong(objectID));

            if (headerInstr == null)
            {
                throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в ЛХД", objectID), log);
            }

            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(headerInstr);

            var request = new DeleteCascadeInstructionRequest(CommonUtils.ConvertTo<int>(objectID), lastUpdateTime);

            // Asks for the instruction's GroupOsn attributes to be returned with the request; the
            // instruction methods below build the same descriptor.
            ObjectDataRequest obj = new ObjectDataRequest();
            obj.ID = CommonUtils.ConvertTo<int>(objectID);
            obj.ObjectType = "INSTRUCTION";
            // выгрузим указанные атрибуты
            obj.Group = GroupAttributes.GroupOsn;

            request.ObjectsToReturn = new[] { obj };

            this.SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized, new BusinessObjectKey(headerInstr.EntityName, CommonUtils.ConvertTo<CompoundKey>(objectID)));

            return true;
        }

        /// <summary>
        /// Операция вида (Create/Edit): регистрация/изменение поручения.
        /// </summary>
        public OperMailResult OperInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType,
            InstructionEditTypeOptions instructionEditTypeOptions)
        {

            // The instruction ID is read from F_ID of the first row, so the Instructions table
            // needs at least one row; with an empty table, Rows[0] throws.
            var tablе = instructionDataSet.Instructions;
            Guid id = CommonUtils.ConvertTo<Guid>(tablе.Rows[0]["F_ID"]);
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(id, _localStorage);

            // собрать id временных объектов
            IList<BusinessObjectKey> tempKeys;
            IList<BusinessObjectKey> tempKeysToPassOper;
            // Fills two key lists from the data set; each one is turned into an array below only
            // when it is not null, and null is passed otherwise.
            CollectInstructionTempIds(instructionDataSet, out tempKeys, out tempKeysToPassOper);

            var obj = new ObjectDataRequest();
            obj.ID = (CompoundKey)id;
            obj.Members = null;
            obj.ObjectType = "INSTRUCTION";
            obj.Group = GroupAttributes.GroupOsn;

            // The request carries the edit type, its options, the last update time and the return
            // descriptor.
            IRequest request = new OperInstructionRequest(instructionDataSet, instructionEditType, instructionEditTypeOptions, lastUpdateTime, new[] { obj });
            // Here the first key list goes in the second argument and the pass-on list in the
            // third, unlike MoveDocument, which uses only the third.
            SynchronizedRegistrationRequest(
                request,
              tempKeys == null ? null : tempKeys.ToArray(),
              tempKeysToPassOper == null ? null : tempKeysToPassOper.ToArray(),
              null, false, RequestSubType.Serialized, new BusinessObjectKey("INSTRUCTION", CommonUtils.ConvertTo<CompoundKey>(id)));

            // The OperMailResult is a new empty object, and nothing from the request fills it.
            return new OperMailResult();
        }

        /// <summary>
        /// Операция пересылает проект поручения в почтовый клиент
        /// </summary>
        public void SendInstructionProjectToMailClient(InstructionDataSet instructionDataSet)
        {

            // Follows the same steps as OperInstruction, but builds a
            // SendInstructionProjectToMailClientRequest and returns nothing.
            var tablе = instructionDataSet.Instructions;
            Guid id = CommonUtils.ConvertTo<Guid>(tablе.Rows[0]["F_ID"]);
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(id, _localStorage);

            // собрать id временных объектов
            IList<BusinessObjectKey> tempKeys;
            IList<BusinessObjectKey> tempKeysToPassOper;
            CollectInstructionTempIds(instructionDataSet, out tempKeys, out tempKeysToPassOper);

            var obj = new ObjectDataRequest();
            obj.ID = (CompoundKey)id;
            obj.Members = null;
            obj.ObjectType = "INSTRUCTION";
            obj.Group = GroupAttributes.GroupOsn;

            IRequest request = new SendInstructionProjectToMailClientRequest(instructionDataSet, lastUpdateTime, new[] { obj });
            SynchronizedRegistrationRequest(
                request,
                tempKeys == null ? null : tempKeys.ToArray(),
                tempKeysToPassOper == null ? null : tempKeysToPassOper.ToArray(),
              null, false, RequestSubType.Serialized, new BusinessObjectKey("INSTRUCTION", CommonUtils.ConvertTo<CompoundKey>(id)));
        }

        /// <summary>
        /// Операция асинхронной отправки. 
        /// Поручение автоматически переводится в состояние "Подготовленное".
        /// </summary>
        public void SendInstruction(InstructionDataSet instructionDataSet, bool sync, Callback<SendMailResult> callback)
        {
            // The lambda defers the call to the synchronous overload below, and RunBusinessMethod
            // receives the sync flag and the callback typed for SendMailResult.
            var method = new LocalStorageMethodCall<SendMailResult>(() => SendInstruction(instructionDataSet));
            RunBusinessMethod(sync, method, callback);
        }

        /// <summary>
        /// Операция асинхронной отправки. (Create/Edit)
        /// </summary>
        public void SendInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType, bool sync, Callback<SendMailResult> callback)
        {
            // The same wrapping is used for the overload that also carries instructionEditType.
            var method = new LocalStorageMethodCall<SendMailResult>(() => SendInstruction(instructionDataSet, instructionEditType));
            RunBusinessMethod(sync, method, callback);
        }

        /// <summary>
        /// Операция асинхронной отправки.
        /// Поручение автоматически переводится в состояние "Подготовленное".
        /// </summary>
        public SendMailResult SendInstruction(InstructionDataSet instructionDataSet)
        {
            // The preparation matches OperInstruction; only the request type differs.
            var tablе = instructionDataSet.Instructions;
            Guid id = CommonUtils.ConvertTo<Guid>(tablе.Rows[0]["F_ID"]);
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(id, _localStorage);

            // собрать id временных объектов
            IList<BusinessObjectKey> tempKeys;
            IList<BusinessObjectKey> tempKeysToPassOper;
            CollectInstructionTempIds(instructionDataSet, out tempKeys, out tempKeysToPassOper);

            var obj = new ObjectDataRequest();
            obj.ID = (CompoundKey)id;
            obj.Members = null;
            obj.ObjectType = "INSTRUCTION";
            obj.Group = GroupAttributes.GroupOsn;

            IRequest request = new SendInstructionRequest(instructionDataSet, lastUpdateTime, new[] { obj });
            SynchronizedRegistrationRequest(
                request,
                tempKeys == null ? null : tempKeys.ToArray(),
                tempKeysToPassOper == null ? null : tempKeysToPassOper.ToArray(),
              null, false, RequestSubType.Serialized, new BusinessObjectKey("INSTRUCTION", CommonUtils.ConvertTo<CompoundKey>(id)));
            // Returns a new empty SendMailResult whatever was registered.
            return new SendMailResult();
        }

        /// <summary>
        /// Операция асинхронной отправки. (Create/Edit)
        /// </summary>
        public SendMailResult SendInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType)
        {
            var tablе = instructionDataSet.Instructions;
            Guid id = CommonUtils.ConvertTo<Guid>(tablе.Rows[0]["F_ID"]);
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(id, _localStorage);

            // собрать id временных объектов
            IList<BusinessObjectKey> tempKeys;
            IList<BusinessObjectKey> tempKeysToPassOper;
            CollectInstructionTempIds(instructionDataSet, out tempKeys, out tempKeysToPassOper);

            var obj = new ObjectDataRequest();
            obj.ID = (CompoundKey)id;
            obj.Members = null;
            obj.ObjectType = "INSTRUCTION";
            obj.Group = GroupAttributes.GroupOsn;

            // The edit type goes into the SendInstructionRequest constructor; everything else
            // matches the overload above.
            IRequest request = new SendInstructionRequest(instructionDataSet, instructionEditType, lastUpdateTime, new[] { obj });
            SynchronizedRegistrationRequest(
                request,
                tempKeys == null ? null : tempKeys.ToArray(),
                tempKeysToPassOper == null ? null : tempKeysToPassOper.ToArray(),
              null, false, RequestSubType.Serialized, new BusinessObjectKey("INSTRUCTION", CommonUtils.ConvertTo<CompoundKey>(id)));

            return new SendMailResult();
        }

        /// <summary>
        /// Операция асинхронной сохранения с признаком отправки. (Create/Edit)
        /// </summary>
        public SaveMailResult SaveInstruction(InstructionDataSet instructionDataSet, InstructionEditType instructionEditType)
        {
            // Prepares the ID, timestamp, key lists and return descriptor as OperInstruction does,
            // then registers a SaveInstructionRequest carrying the edit type.
            var tablе = instructionDataSet.Instructions;
            Guid id = CommonUtils.ConvertTo<Guid>(tablе.Rows[0]["F_ID"]);
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(id, _localStorage);

            // собрать id временных объектов
            IList<BusinessObjectKey> tempKeys;
            IList<BusinessObjectKey> tempKeysToPassOper;
            CollectInstructionTempIds(instructionDataSet, out tempKeys, out tempKeysToPassOper);

            var obj = new ObjectDataRequest();
            obj.ID = (CompoundKey)id;
            obj.Members = null;
            obj.ObjectType = "INSTRUCTION";
            obj.Group = GroupAttributes.GroupOsn;

            IRequest request = new SaveInstructionRequest(instructionDataSet, instructionEditType, lastUpdateTime, new[] { obj });
            SynchronizedRegistrationRequest(
              request,
              tempKeys == null ? null : tempKeys.ToArray(),
              tempKeysToPassOper == null ? null : tempKeysToPassOper.ToArray(),
              null, false, RequestSubType.Serialized, new BusinessObjectKey("INSTRUCTION", CommonUtils.ConvertTo<CompoundKey>(id)));

            // Returns a new empty SaveMailResult.
            return new SaveMailResult();
        }
        #endregion
    }
}
