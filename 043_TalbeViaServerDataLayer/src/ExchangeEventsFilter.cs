/*
 * Queues an exchange event by calling OBJECT.AddChangeEvent after a create, update, delete or
 * create-method call on an entity derived from OBJECT. The event carries the affected object's ID
 * and a command code. Non-delete requests first run down the base filter through a
 * DataReceiverWrapper, so the written key or call result can be read back afterwards. Deletes take
 * the ID from the query's own attributes and queue the event before the base filter runs. The
 * transactional and non-transactional overloads share this logic and pass the transaction along,
 * so the event call runs in it when one is given.
 */
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;

namespace TalbeVia.Server.DataLayer
{
    using Repository.Interfaces;
    using Server.Repository.Interfaces;
    using Server.Repository.Constraints;

    /// <summary>
    /// Добавляет событие обмена в очередь, вызывая метод OBJECT.AddChangeEvent.
    /// </summary>
    sealed class ExchangeEventsFilter : EmptyDataRequestFilter
    {
        private const int CreateCommand = 1;
        private const int UpdateCommand = 2;
        private const int DeleteCommand = 3;

        public override void ProcessRequest(DataRequest request, IServerDataReceiver receiver,
            long requestID)
        {
            log.DebugFormat("ProcessRequest {0}", request);

            // Rejected requests go to the base filter unchanged, with the caller's receiver and no
            // wrapper.
            if (!AcceptRequest(request))
            {
                base.ProcessRequest(request, receiver, requestID);
                log.Debug("ProcessRequest, return");
                return;
            }

            // A delete needs no result data because its ID is in the query attributes, so the
            // event is queued before the base filter processes the delete.
            if (request.Action == DataRequest.DELETE)
            {
                AddChangeEvent(request, null);
                base.ProcessRequest(request, receiver, requestID);
            }
            else
            {
                // The wrapper captures what the base filter returns, and AddChangeEvent reads the
                // new key or call result from its LightData.
                var targetReceiver = new DataReceiverWrapper(receiver);
                base.ProcessRequest(request, targetReceiver, requestID);
                AddChangeEvent(request, targetReceiver);
            }

            log.Debug("ProcessRequest, wrapped, return");
        }

        public override void ProcessRequest(ITransactionEntry transaction, DataRequest request,
            IServerDataReceiver receiver, long requestID)
        {
            log.DebugFormat("ProcessRequest {0}", request);

            if (!AcceptRequest(request))
            {
                base.ProcessRequest(transaction, request, receiver, requestID);
                log.Debug("ProcessRequest, return");
                return;
            }

            if (request.Action == DataRequest.DELETE)
            {
                AddChangeEvent(transaction, request, null);
                base.ProcessRequest(transaction, request, receiver, requestID);
            }
            else
            {
                var targetReceiver = new DataReceiverWrapper(receiver);
                base.ProcessRequest(transaction, request, targetReceiver, requestID);
                AddChangeEvent(transaction, request, targetReceiver);
            }

            log.Debug("ProcessRequest, wrapped, return");
        }

        /// <summary>
        /// Accepts only when enabled and the query's entity derives from OBJECT; a CALL is further
        /// limited to methods named like the CREATE action constant, and every other action, such
        /// as READ, is rejected.
        /// </summary>
        private bool AcceptRequest(DataRequest request)
        {
            if (!_enabled || request == null || request.Query == null)
                return false;

            switch (request.Action)
            {
                case DataRequest.CREATE:
                case DataRequest.UPDATE:
                case DataRequest.DELETE:
                    var entity = request.Query.Entity;
                    var baseEntity = entity.Repository.GetEntity("OBJECT");
                    return entity.IsSuccessorOf(baseEntity);

                case DataRequest.CALL:
                    entity = request.Query.Entity;
                    baseEntity = entity.Repository.GetEntity("OBJECT");
                    if (!entity.IsSuccessorOf(baseEntity))
                        return false;

                    var query = (CallQuery)request.Query;
                    return query.Method.Name == DataRequest.CREATE;

                default:
                    log.DebugFormat("AcceptRequest. {0} wrong action, skip", request);
                    return false;
            }
        }

        /// <summary>
        /// Добавить событие обмена при успешной записи
        /// </summary>
        private void AddChangeEvent(DataRequest request, DataReceiverWrapper wrapper)
        {
            AddChangeEvent(null, request, wrapper);
        }

        /// <summary>
        /// Добавить событие обмена при успешной записи, в транзакции, если она задана
        /// </summary>
        private void AddChangeEvent(ITransactionEntry transaction, DataRequest request, DataReceiverWrapper wrapper)
        {
            // On the first accepted request this reads the ExchangeSystem option, which can switch
            // the filter off for all later requests.
            if (!GetEnabled(request))
                return;

            long entryKey = 0;
            int command;
            // Command codes sent to AddChangeEvent: 1 for create, 2 for update, 3 for delete.
            if (request.Action == DataRequest.CREATE)
                command = 1;
            else if (request.Action == DataRequest.UPDATE)
            {
                // A result of 0 from GetUpdateCommand means no event is queued for this update.
                command = GetUpdateCommand(request);
                if (command == 0)
                    return;
            }
            else if (request.Action == DataRequest.DELETE)
            {
                command = 3;
                var query = (IDeleteQuery)request.Query;
                var name = query.Entity.SingleModelKey.Name;
                // A delete without the key attribute, or with a key that is not positive, queues
                // nothing; a key of 42 gives entryKey 42 with command 3.
                if (!query.Attributes.Contains(name))
                    return;

                long id = CommonUtils.ConvertToLong(query.Attributes[name].Value);
                if (id > 0)
                    entryKey = id;
                else
                    return;
            }
            else if (request.Action == DataRequest.CALL)
            {
                var query = (CallQuery)request.Query;
                object result;
                // A positive key argument marks the call as changing an existing object (command
                // 2); a key of 0 gives a creation (command 1).
                query.Arguments.TryGetValue(query.Entity.SingleModelKey.Name, out result);
                long id = CommonUtils.ConvertToLong(result);
                command = id > 0 ? 2 : 1;

                // When the call result is not translated to an ID, the ID is the return value of
                // the first CallResult; otherwise entryKey stays 0 and is taken from the LightData
                // keys below.
                if (!query.Hints.TranslateCallResultToID)
                {
                    var data = (CallResult)wrapper.LightData.Values.First();
                    entryKey = (long)data.ReturnValue;
                }
            }
            else
            {
                log.Error("AddChangeEvent: неожиданный action: " + request.Action);
                return;
            }

            // Only non-delete paths reach here with entryKey 0, so the wrapper is set; empty
            // LightData or a zero first key means nothing was written and no event is queued.
            if (entryKey == 0)
            {
                var data = wrapper.LightData;
                if (data == null || data.Count == 0)
                {
                    log.Debug("AddChangeEvent, empty LightData, return");
                    return;
                }
                var key = data.Keys.First();
                entryKey = (long)key;
                if (entryKey == 0)
                    return;
            }

            AddChangeEvent(transaction, entryKey, command, request.userData, request.Query.Entity.Repository);
            log.Debug("AddChangeEvent, called, return");
        }

        /// <summary>
        /// Entities not derived from INSTRUCTION, and INSTRUCTION updates that leave out
        /// INSTRUCTIONSTATE, are plain updates (2). Setting INSTRUCTIONSTATE to 2 is reported as a
        /// creation (1). Any other state, such as 5, returns 0, which suppresses the event.
        /// </summary>
        private static int GetUpdateCommand(DataRequest request)
        {
            var entity = request.Query.Entity;
            var instuctionEntity = entity.Repository.GetEntity("INSTRUCTION");
            if (!entity.IsSuccessorOf(instuctionEntity))
                return 2;
            var query = (IWriteQuery)request.Query;
            if (!query.Attributes.Contains("INSTRUCTIONSTATE"))
                return 2;

            int state = CommonUtils.ConvertTo<int>(query.Attributes["INSTRUCTIONSTATE"].Value);
            if (state != 2)
                return 0;
            return 1;
        }

        /// <summary>
        /// Добавляет событие обмена, вызывая метод OBJECT.AddChangeEvent, в транзакции, если она задана
        /// </summary>
        private void AddChangeEvent(ITransactionEntry transaction, long objectID, int command, IUserData user, IRepository repository)
        {
            // The event call runs with the original request's user data through the base
            // implementation, not this filter's overrides, so it is never filtered again.
            log.InfoFormat("AddChangeEvent: id {0}, command {1}", objectID, command);
            IMethod method = repository.GetEntity("OBJECT").Methods["AddChangeEvent"];
            var args = new Dictionary<string, object>
            {
                {"ID", objectID},
                {"CommandID", command},
            };
            var query = new CallQuery(method, args);
            var request = new DataRequest(DataRequest.CALL, query);
            request.userData = user;
            var receiver = new SyncDataCollector();
            if (transaction == null)
                base.ProcessRequest(request, receiver, 0);
            else
                base.ProcessRequest(transaction, request, receiver, 0);
            // Single throws unless the call produced exactly one result entry.
            var result = (CallResult)receiver.DataLight.Values.Single();
            var id = (long)result.ReturnValue;
        }

        /// <summary>
        /// Set once Configure has run, so the OPTION lookup happens at most once per filter
        /// instance unless Configure throws first.
        /// </summary>
        private bool _configured;
        /// <summary>
        /// Starts from the ExchangeEventsEnabled app setting, which defaults to true; when false,
        /// AcceptRequest rejects everything and Configure is never reached.
        /// </summary>
        private bool _enabled = AppSettingsHelper.GetAppSettingsBool("ExchangeEventsEnabled", true);
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool GetEnabled(DataRequest request)
        {
            if (!_configured)
            {
                Configure(request.Query.Entity.Repository);
            }
            return _enabled;
        }

        /// <summary>
        /// Включаем в зависимости от настройки ExchangeSystem
        /// </summary>
        private void Configure(IServerRepository repository)
        {
            log.Info("Configure");
            var optionValue = GetOption("ExchangeSystem", repository);
            // The option text is converted with false as the fallback, so this result replaces the
            // app setting value.
            _enabled = CommonUtils.ConvertToBool(optionValue, false);
            log.Info(_enabled ? "enabled" : "disabled");
            _configured = true;
        }

        /// <summary>
        /// Returns the Value of the first OPTION row whose Name equals the given name, converted to
        /// string, or null when no row matches.
        /// </summary>
        private string GetOption(string name, IServerRepository repository)
        {
            const string optionName = "OPTION";
            var optionEntity = repository.GetEntity(optionName);
            var query = new ReadQuery(optionEntity,
                AttributeConstraint.Equal(optionEntity.GetAttribute("Name"), name));
            // Важно! В запросе только одно свойство (нет ссылочного типа).
            var attr = optionEntity.GetAttribute("Value");
            query.AddAttribute(attr);
            System.Data.DataTable table = GetData(query);
            if (table.Rows.Count == 0)
                return null;
            else
            {
                var value = table.Rows[0][attr.Name];
                log.DebugFormat("GetOption(`{0}`): `{1}`", name, value);
                return CommonUtils.ConvertTo<string>(value);
            }
        }

        /// <summary>
        /// Получение данных из БД встроенным образом по запросу
        /// </summary>
        /// <param name="query">запрос чтения</param>
        private System.Data.DataTable GetData(ReadQuery query)
        {
            // The read runs as the server account through the base filter and is collected
            // synchronously into a DataTable.
            var request = new DataRequest(DataRequest.READ, query, (System.Data.DataSet)null)
            {
                userData = UserData.ServerAccount,
            };
            var receiver = new SyncDataCollector();
            base.ProcessRequest(request, receiver, 0);
            return receiver.DataTable;
        }
    }
}
