/*
 * Builds one delete query from the attributes of an XML request element and runs it through the
 * data manager. The constructors read each attribute of the reader's current element into a
 * DeleteQuery for the processor's entity. GetAttributeValue turns each string into a value typed
 * by the attribute's data type. For a DELETE action the query is then checked, and a query with no
 * attributes and no parent query is dropped to null. The Execute overloads and
 * PrepareExecuteParent/ExecuteParent wrap the query in a DataRequest that carries the user. They
 * pass it to the data manager with a wrapping receiver and block until that receiver is completed
 * or canceled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using log4net;


using TalbeVia.Server.DataLayer;
using TalbeVia.Repository;
using TalbeVia.Server.Repository;

using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.CommonTypes.Utils;
using System.Collections;
using System.Globalization;
using System.Threading;
using TalbeVia.CommonTypes;
using TalbeVia.Server.Repository.Interfaces;
using ReferenceAttribute = TalbeVia.Server.Repository.ReferenceAttribute;

namespace TalbeVia.Server.Processing.Deleting
{
    /// <summary>
    /// Holds at most one DeleteQuery; once it is null every execution path logs and returns without
    /// calling the data manager.
    /// </summary>
    class DeleteRequest
    {
        /// <summary>
        /// Set with `as` by the public constructors, so it is null when the given processor is not
        /// a DeletingProcessor.
        /// </summary>
        protected DeletingProcessor processor;
        protected DeleteQuery _query;
        /// <summary>
        /// Passed to CheckAttributeForDeleteQuery; it stays null when the three-argument
        /// constructor is used.
        /// </summary>
        protected IDictionary reqAtritutes;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private IDataManagerEx dataManager;
        /// <summary>
        /// Запрос
        /// </summary>
        public DeleteQuery Query
        {
            get { return _query; }
        }

        /// <summary>
        /// True when countAttributes finds more than one attribute in the query, its parent query
        /// or any query reached through ParentSeqQueries.
        /// </summary>
        public bool IsChanged
        {
            get { return countAttributes(_query); }
        }
        /// <summary>
        /// Менеджер данных
        /// </summary>
        public IDataManagerEx DataManager
        {
            get { return dataManager; }
        }
        /// <summary>
        /// Счетает количество атрибутов в запросе
        /// </summary>
        /// <param name="q"></param>
        /// <returns></returns>
        private bool countAttributes(DeleteQuery q)
        {
            if (q != null)
            {
                // The threshold is more than one, so a query holding exactly one attribute does
                // not count as changed.
                if (q.Attributes != null && q.Attributes.Count > 1)
                {
                    return true;
                }
                // The parent query is checked only at this one level; it is not recursed into.
                if (q.ParentQuery != null && q.ParentQuery.Attributes != null && q.ParentQuery.Attributes.Count > 1)
                {
                    return true;
                }
                if (q.ParentSeqQueries != null)
                {
                    foreach (IModifyingQuery2 child in q.ParentSeqQueries)
                    {
                        // Direct cast: a child that is not a DeleteQuery throws
                        // InvalidCastException instead of being skipped.
                        DeleteQuery deleteChild = (DeleteQuery)child;
                        // Recursion means any descendant with more than one attribute makes the
                        // whole result true.
                        if (countAttributes(deleteChild))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public DeleteRequest(XmlReader request, IProcessor processor, IDataManagerEx dataManager)
        {
            this.dataManager = dataManager;
            log.Debug("Конструктор, вход");
            this.processor = processor as DeletingProcessor;
            // Uses the processor parameter rather than the cast field, so the entity is still
            // found when the processor is not a DeletingProcessor.
            WriteRequestConst(request, processor.Action.Entity);
            log.Debug("Конструктор, выход");
        }
        public DeleteRequest(XmlReader request, IProcessor processor, IDictionary ReqAtritutes, IDataManagerEx dataManager)
        {
            log.Debug("Конструктор, вход");
            this.processor = processor as DeletingProcessor;
            reqAtritutes = ReqAtritutes;
            this.dataManager = dataManager;
            WriteRequestConst(request, processor.Action.Entity);
            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Leaves _query null, so Execute and PrepareExecuteParent return early unless
        /// WriteRequestConst is called afterwards.
        /// </summary>
        protected DeleteRequest(IDataManagerEx dataManager)
        {
            this.dataManager = dataManager;
        }

        /// <summary>
        /// Посылаем запросы базе данных
        /// </summary>
        /// <param name="request"></param>
        /// <param name="entity"></param>
        protected void WriteRequestConst(XmlReader request, IServerEntity entity)
        {
            log.Debug("Метод WriteRequestConst, вход");

            // A fresh query replaces any earlier one on every call.
            _query = new DeleteQuery(entity);

            // AddAtributes ends with the reader back on the element, which lets the next line read
            // the element's action attribute.
            AddAtributes(request, _query);
            string action = request.GetAttribute("action");
            if (action == "DELETE")
            {
                // The DELETE checks run only for that action and receive reqAtritutes, which may
                // be null.
                _query.CheckAttributeForDeleteQuery(reqAtritutes);

                _query.CheckForDep();
            }
            // A request without usable attributes or a parent query becomes null, so later calls
            // do nothing for it.
            if (_query.Attributes.Count == 0 && _query.ParentQuery == null)
            {
                _query = null;
            }
            log.Debug("Метод WriteRequestConst, выход");
        }

        /// <summary>
        ///  Добавление атрибутов 
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="query"></param>
        public virtual void AddAtributes(XmlReader reader, DeleteQuery query)
        {
            log.Debug("Метод AddAtributes, вход");

            // Only attributes of the reader's current node are read; child elements are not
            // visited.
            if (reader.HasAttributes)
            {
                log.DebugFormat("Attributes of [{0}]", reader.Name);

                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    reader.MoveToAttribute(i);
                    log.DebugFormat("{0} = {1}", reader.Name, reader.Value);
                    // The action attribute names the operation and is not treated as data.
                    if (reader.Name == "action")
                        continue;

                    // ищем атрибут в этой сущности или родительских
                    IServerAttribute atribute = query.GetAttribute(reader.Name);
                    // An unknown attribute name is logged and skipped rather than failing the
                    // request.
                    if (atribute == null)
                    {
                        log.Warn("Ни одна из сущностей запроса не содержит атрибут: " + reader.Name);
                        continue;
                    }

                    // A null result means the value was rejected or failed to convert, so the
                    // attribute is left out; DBNull.Value is still added.
                    object obj = GetAttributeValue(atribute, reader.Value);
                    if (obj != null)
                    {
                        // присваеваем значение атрибуту
                        query.AddAttribute(atribute, obj);
                    }          
                }

                // Returns the reader from the last attribute to its element so callers can read
                // element attributes again.
                reader.MoveToElement();
            }
            log.Debug("Метод AddAtributes, выход");
        }

        /// <summary>
        /// Returns a typed value, DBNull.Value for an empty string on most types, or null to tell
        /// AddAtributes to skip the attribute.
        /// </summary>
        private object GetAttributeValue(IAttribute attribute, string value)
        {
            if (value == null)
            {
                return null;
            }

            // Any parse or conversion exception below is caught and logged, and null is returned.
            try
            {
                // все идентификаторы в БД храняться как int, приходят теперь как Guid и перед выполнением запроса будем прееобразовывать 
                if (attribute.ModelPrimaryKey || attribute is ReferenceAttribute)
                {
                    // Key and reference attributes are handled only when their type is Int: the
                    // text is read by GetGuid and converted with ConvertToInt, and any other type
                    // is skipped.
                    switch (attribute.Type)
                    {
                        case DataTypes.Int:
                            if (!string.IsNullOrEmpty(value))
                            {
                                int VAL = value.GetGuid().ConvertToInt();
                                return VAL;
                            }
                            return DBNull.Value;
                        default:
                            log.Warn("Не добавляем в запрос атрибут:" + attribute.Name + " т.к. не нашли тип атрибута");
                            return null;
                    }
                }

                switch (attribute.Type)
                {
                    case DataTypes.Bool:
                        if (!string.IsNullOrEmpty(value))
                        {
                            // The text is parsed as an integer and kept only if it is a key of
                            // EnumValues, e.g. "1" returns 1 when EnumValues contains 1. Text such
                            // as "true" throws, and the catch turns that into null.
                            int booldata = int.Parse(value);
                            if (attribute.EnumValues.ContainsKey(booldata))
                            {
                                return booldata;
                            }
                            return null;
                        }
                        return DBNull.Value;
                    case DataTypes.Int:
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Parsed with the current culture; non-numeric text ends in the catch
                            // and the attribute is skipped.
                            int V = int.Parse(value);
                            return V;
                        }
                        return DBNull.Value;

                    case DataTypes.Double:
                        if (!string.IsNullOrEmpty(value))
                        {
                            // The last non-digit character is treated as the decimal separator and
                            // replaced by the current culture's separator before parsing.
                            CultureInfo ci = Thread.CurrentThread.CurrentCulture;

                            int ii = value.Length - 1;
                            string S = "0123456789";

                            string s = "";
                            // Index 0 is never examined, so a leading sign is not taken as the
                            // separator: "-3" leaves s empty and parses as -3.
                            for (; ii > 0; ii--)
                                if (!S.Contains(value.Substring(ii, 1)))
                                {
                                    s = value.Substring(ii, 1);
                                    break;
                                }

                            string s2 = "";
                            if (s != "")
                            {
                                // Replace swaps every occurrence, e.g. "12.5" under a culture
                                // using "," becomes "12,5" and parses to 12.5.
                                s2 = value.Replace(s, ci.NumberFormat.NumberDecimalSeparator);
                            }
                            else
                            {
                                s2 = value;
                            }

                            // Without a provider, double.Parse uses the current culture, which
                            // matches the separator substituted above; thousands separators and
                            // exponents are not allowed.
                            double r = double.Parse(s2, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint);
                            return r;
                        }
                        return DBNull.Value;


                    case DataTypes.Entity:
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Entity values stay as a Guid, unlike key and reference attributes,
                            // which are converted to int.
                            Guid guid = value.GetGuid();
                            return guid;
                        }
                        return DBNull.Value;

                    case DataTypes.Array:
                    case DataTypes.BINARY:
                        if (!String.IsNullOrEmpty(value))
                        {
                            // Binary data arrives as Base64; invalid Base64 throws and is caught
                            // below.
                            byte[] array = Convert.FromBase64String(value);
                            return array;
                        }
                        // Unlike most types, an empty binary value is skipped rather than sent as
                        // DBNull.Value.
                        log.Warn("Не добавляем в запрос атрибут :" + attribute.Name + " = пустое значение");
                        return null;

                    case DataTypes.Password:
                    case DataTypes.String:
                    case DataTypes.File:
                        {
                            // Text types are returned unchanged, so an empty string stays an empty
                            // string and not DBNull.Value.
                            return value;
                        }

                    case DataTypes.Date:
                    case DataTypes.DateTime:
                    case DataTypes.Time:
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Text-to-date conversion is done entirely by
                            // CommonUtils.StringToDate.
                            DateTime date = CommonUtils.StringToDate(value);
                            return date;
                        }
                        return DBNull.Value;


                    case DataTypes.Unknown:
                        log.Warn("Не добавляем в запрос атрибут :" + attribute.Name + "со значением неизвестного типа");
                        return null;

                    default:
                        log.Warn("Не добавляем в запрос атрибут:" + attribute.Name + " т.к. не нашли тип атрибута");
                        return null;
                }
            }
            catch
            {
                log.Warn("Не добавляем в запрос атрибут :" + attribute.Name + "т.к. ему пытаются присвоить значение не его типа ");
            }

            // Reached only after the catch above.
            return null;
        }

        /// <summary>
        /// Выполняем запрос
        /// </summary>
        /// <param name="requestInfo"></param>
        /// <param name="transaction"></param>
        public void Execute(RequestInfo requestInfo, ITransactionEntry transaction)
        {
            // This overload runs inside the caller's transaction and, unlike the other one,
            // accepts only DELETE.
            if (_query == null)
            {
                log.Warn("Пустой запрос - не будем выполнять!!!");
                return;
            }
            log.DebugFormat("Метод Execute(), вход _query.Entity.Name =[{0}]", _query.Entity.Name);
            if (_query.Entity.Abstract)
            {
                log.Error("Запрашивается абстрактная сущность '" + _query.Entity.Name + "'  - запрос не обслуживается");
                return;
            }

            // The action is read from requestInfo.RequestXml at its current position, not from the
            // reader the query was built from.
            XmlReader request = requestInfo.RequestXml;
            string type = request.GetAttribute("action");
            if (type != null)
            {
                string typeDoc;

                if (type == "DELETE")
                {
                    typeDoc = "DELETE";

                }
                else
                {
                    log.Error("Такой тип действия не поддерживается '" + type);

                    return;
                }

                DataRequest dataRequest = new DataRequest(typeDoc, _query);
                dataRequest.userData = requestInfo.User;

                DeleteRequestDataReceiver transactionReceiver = new DeleteRequestDataReceiver(requestInfo.DataReceiver);

                // The transaction is passed through, so the delete joins the caller's transaction.
                this.DataManager.ProcessRequest(transaction, dataRequest, transactionReceiver, requestInfo.ID);

                // Blocks until the receiver is completed or canceled; no empty-data check follows
                // here.
                transactionReceiver.Wait();
                return;
            }
            // Reached only when the request has no action attribute, because every other branch
            // returns.
            log.Debug("Метод Execute(), выход _query.Entity.Name ='" + _query.Entity.Name + "'");
        }
        public void Execute(RequestInfo requestInfo)
        {
            if (_query == null)
            {
                log.Warn("Пустой запрос  - не будем выполнять!!!");
                return;
            }
            log.DebugFormat("Метод Execute(), вход _query.Entity.Name =[{0}]", _query.Entity.Name);

            if (_query.Entity.Abstract)
            {
                log.Error("Запрашивается абстрактная сущность '" + _query.Entity.Name + "'  - запрос не обслуживается");
                return;
            }
            XmlReader request = requestInfo.RequestXml;

            string type = request.GetAttribute("action");
            if (type != null)
            {
                string typeDoc;
                // Accepts CREATE, UPDATE and DELETE, passing the action name unchanged as the
                // request type.
                if (type == "CREATE")
                {
                    typeDoc = "CREATE";

                }
                else if (type == "UPDATE")
                {
                    typeDoc = "UPDATE";
                }
                else if (type == "DELETE")
                {
                    typeDoc = "DELETE";

                }
                else
                {
                    log.Error("Такой тип действия не поддерживается '" + type);

                    return;
                }


                DataRequest dataRequest = new DataRequest(typeDoc, _query);
                dataRequest.userData = requestInfo.User;

                DeleteRequestDataReceiver transactionReceiver = new DeleteRequestDataReceiver(requestInfo.DataReceiver);

                // Runs without a transaction entry, unlike the overload above.
                this.DataManager.ProcessRequest(dataRequest, transactionReceiver, requestInfo.ID);

                transactionReceiver.Wait();


                // IsEmptyData stays true unless TakeDataLight was called, so a cancel or a
                // completion with no data raises a ServerException.
                if (transactionReceiver.IsEmptyData)
                {
                    throw new TalbeVia.Common.Interfaces.Exceptions.ServerException(
                           log,
                           "Запрос не выполнен. Завершен с ошибками.");
                }
                return;
            }
            // Reached only when the action attribute is missing.
            log.DebugFormat("Метод Execute(), выход _query.Entity.Name = [{0}]", _query.Entity.Name);
        }

        public DataRequest PrepareExecuteParent(RequestInfo requestInfo)
        {
            // Returns null for a null query, an abstract entity, a missing action or an
            // unsupported action; otherwise it returns a DataRequest that has not been sent.
            if (_query == null)
            {
                log.Warn("Пустой запрос  - не будем выполнять!!!");
                return null;
            }
            log.DebugFormat("Метод PrepareExecuteParent(), вход _query.Entity.Name = [{0}]", _query.Entity.Name);

            if (_query.Entity.Abstract)
            {
                log.Error("Запрашивается абстрактная сущность '" + _query.Entity.Name + "'  - запрос не обслуживается");
                return null;
            }
            XmlReader request = requestInfo.RequestXml;

            string type = request.GetAttribute("action");
            if (type != null)
            {
                string typeDoc;
                if (type == "CREATE")
                {
                    typeDoc = "CREATE";

                }
                else if (type == "UPDATE")
                {
                    typeDoc = "UPDATE";
                }
                else if (type == "DELETE")
                {
                    typeDoc = "DELETE";

                }
                else
                {
                    log.Error("Такой тип действия не поддерживается '" + type);

                    return null;
                }

                DataRequest dataRequest = new DataRequest(typeDoc, _query);
                dataRequest.userData = requestInfo.User;
                log.DebugFormat("Метод PrepareExecuteParent(), выход _query.Entity.Name = [{0}]", _query.Entity.Name);
                return dataRequest;
            }
            return null;
        }

        /// <summary>
        /// Sends a request built by PrepareExecuteParent and waits for it; it neither checks
        /// request for null nor checks for empty data.
        /// </summary>
        public void ExecuteParent(DataRequest request, RequestInfo requestInfo)
        {
            DeleteRequestDataReceiver transactionReceiver = new DeleteRequestDataReceiver(requestInfo.DataReceiver);
            this.DataManager.ProcessRequest(request, transactionReceiver, requestInfo.ID);

            transactionReceiver.Wait();
        }

        /// <summary>
        /// Получает данные
        /// </summary>
        private class DeleteRequestDataReceiver : IServerDataReceiver
        {
            /// <summary>
            /// Only TakeCount is forwarded here; the other callbacks are handled locally.
            /// </summary>
            private IServerDataReceiver originReceiver;
            /// <summary>
            /// Starts as Guid.Empty and is replaced by the first key that TakeDataLight receives.
            /// </summary>
            private CompoundKey ID;

            /// <summary>
            /// Completed and Canceled both mark this event complete, and Wait waits on it.
            /// </summary>
            private readonly LazyEvent completed = new LazyEvent();

            /// <summary>
            /// Cleared by the first TakeDataLight call and never set back.
            /// </summary>
            private bool dataIsEmpty = true;


            public DeleteRequestDataReceiver(IServerDataReceiver originReceiver)
            {
                log.Debug("Конструктор, вход");
                this.originReceiver = originReceiver;
                ID = Guid.Empty;
                log.Debug("Конструктор, выход");
            }

            public CompoundKey GuidObj { get { log.Debug("Свойство GuidObj, get"); return ID; } }
            public bool IsEmptyData
            {
                get
                {
                    log.Debug("Свойство QueryIsFall, get");
                    return dataIsEmpty;
                }
            }

            public void Wait()
            {
                completed.WaitForComplete();
            }

            public int TakeCount(long requestID, string dataSetName, string tableName, int count)
            {
                log.Debug("Метод TakeCount, вход");
                log.Debug("Метод TakeCount, выход");
                return originReceiver.TakeCount(requestID, dataSetName, tableName, count);
            }

            /// <summary>
            /// Completion and cancellation both release Wait, so callers can tell a failed request
            /// apart only through IsEmptyData.
            /// </summary>
            public void Completed(long requestID)
            {
                completed.Complete();
            }


            public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
            {
                // Only the first key is kept; the loop breaks after one pair.
                foreach (var pair in data)
                {
                    ID = pair.Key;
                    break;
                }
                // Set even when the dictionary is empty, so a call with no pairs still counts as
                // data received.
                dataIsEmpty = false;
            }

            public void Canceled(long requestID)
            {
                completed.Complete();
            }

            public void RequestAccepted(System.Guid requestGuid, long requestID)
            {
            }


            /// <summary>
            /// No writer is supplied to the data layer.
            /// </summary>
            public TalbeVia.Server.DataLayer.Interfaces.Data.IDataWriter GetDataWriter(long requestID)
            {
                return null;
            }
        }
    }
}
