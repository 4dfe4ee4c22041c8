namespace TalbeVia.Server.Processing.BusinessRequest
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;

    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Exceptions;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.DataLayer.Interfaces.Locks;
    using TalbeVia.Server.Repository.Constraints;
    using TalbeVia.Server.Repository.Interfaces;
    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.DataProvider.Interface;
    using TalbeVia.Server.Repository;

    /// <summary>
    /// Запрос к бизнес-логике: обновление объекта версионного справочника
    /// </summary>
    public class UpdateVersionedObjectRequest : WriteRequest
    {
        /// <summary>
        /// The _entity.
        /// </summary>
        private IServerEntity _entity;

        /// <summary>
        /// The _parameters.
        /// </summary>
        private IDictionary<string, object> _parameters;

        /// <summary>
        /// The _entity name.
        /// </summary>
        private string _entityName;

        /// <summary>
        /// The _version.
        /// </summary>
        private VersionOption _version;

        /// <summary>
        /// Логгер.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Имя метода репозитория.
        /// </summary>
        private const string MethodName = "CREATE";

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="container">
        /// The container.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="operTypeName">
        /// The oper Type Name.
        /// </param>
        /// <param name="objectID">
        /// The object Id.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="version">
        /// </param>
        public UpdateVersionedObjectRequest(IObjectContainer container, IUserData user, string operTypeName, long objectID, IDictionary<string, object> parameters, VersionOption version)
            : base(container, user, operTypeName, objectID)
        {
            _parameters = parameters;
            _version = version;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="container">
        /// The container.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="operTypeName">
        /// The oper Type Name.
        /// </param>
        /// <param name="objectType">
        /// The object Type.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="version">
        /// </param>
        public UpdateVersionedObjectRequest(IObjectContainer container, IUserData user, string operTypeName, string objectType, IDictionary<string, object> parameters, VersionOption version)
            : base(container, user, operTypeName, -1)
        {
            _entityName = objectType;
            _parameters = parameters;
            _version = version;
        }

        #region Public methods

        /// <summary>
        /// The execute.
        /// </summary>
        public override void Execute()
        {
            var entity = this.GetEntity();
            if (entity == null)
            {
                throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта с ID = {0}", ObjectID ?? 0);
            }

            // This reads the _entity field directly, so it must run after GetEntity has filled it.
            if (!HasActionRights())
            {
                throw new AccessDeniedException("Недостаточно прав", log);
            }

            var actionOperTypeItem = GetActionOperTypeItem();
            // OperTypeName is replaced before any sub-request is built, so they all carry the
            // action's operation type.
            if (actionOperTypeItem != null && actionOperTypeItem.SaveToLog)
            {
                OperTypeName = actionOperTypeItem.OperTypeName;
            }

            // Entities without a CREATE method are handed to a plain UpdateObjectRequest, with no
            // lock or transaction here.
            if (!IsNeedCallQuery(entity))
            {
                // Необходимости в вызове хранимки нет, обновляем стандартным запросом
                Request request;
                if (_entityName == null)
                {
                    // _entityName is null only with the ID constructor, so ObjectID has a value
                    // here.
                    request = new UpdateObjectRequest(Container, User, OperTypeName, ObjectID.Value, _parameters);
                    request.Hints.Import(this.Hints);
                    log.DebugFormat("UpdateVersionedObjectRequest. Транслирован в запрос типа {0}, id={1}", request.GetType().Name, ObjectID ?? 0);
                }
                else
                {
                    request = new UpdateObjectRequest(Container, User, OperTypeName, _entityName, _parameters);
                    request.Hints.Import(this.Hints);
                    log.DebugFormat("UpdateVersionedObjectRequest. Транслирован в запрос типа {0}, entityName={1}", request.GetType().Name, _entityName);
                }

                this.Container.BusinessRequestManager.ReturnTransferToRequest(this, request);
            }
            else
            {
                var dataManager = Container.DataManager;
                LockType lType = LockType.None;
                IDictionary<string, object> keys = null;
                // A write lock and explicit keys are set up only for a positive ObjectID.
                // Otherwise the lock type stays None and keys stay null.
                if (ObjectID != null && ObjectID > 0)
                {
                    long realID = ObjectID.Value; 
                    keys = new Dictionary<string, object>();
                    keys[entity.SingleModelKey.Name] = realID;
                    lType = LockType.Exclusive;
                }

                ILockServiceClient client = dataManager.LockService;
                // The lock is taken before the transaction and disposed after it. The procedure
                // call and the follow-up update both run under it.
                using (client.LockIfFirst(ObjectID ?? 0, lType))
                {
                    using (var transaction = dataManager.CreateTransaction())
                    {
                        IDictionary<string, object> extra;
                        // The version option selects between the NEWVERSION and UPDATE actions.
                        // NEWVERSION still yields NewVersion "-" when the option disallows
                        // versions.
                        var callQuery = CreateCallQuery(entity, Container.DataManager, this._parameters, keys, this._version == VersionOption.NewVersion ? "NEWVERSION" : "UPDATE", out extra);
                        if (callQuery == null)
                        {
                            log.Debug("Не удалось построить запрос.");
                            return;
                        }

                        var callResult = SimpleDataLoader.CallMethod(Container.DataManager, callQuery, User);
                        Response = callResult.ReturnValue;

                        // дополнительный апдейт нового объекта, если нужно
                        if (extra != null)
                        {
                            // The follow-up update targets the ID returned by the procedure, not
                            // ObjectID. When a new version is created, the extra fields land on
                            // that version.
                            var Id = CommonUtils.ConvertToLong(Response);
                            log.DebugFormat("Execute. Extra-update  id={0}", Id);
                            var request = new UpdateObjectRequest(this.Container, this.User, OperTypeName, Id, extra);
                            IRequestExtender.Execute(request, this);
                        }

                        // This is reached only when the call and the follow-up update both succeed
                        // without throwing. An exception skips Complete.
                        transaction.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// The is need call query.
        /// </summary>
        /// <param name="entity">
        /// The entity.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool IsNeedCallQuery(IServerEntity entity)
        {
            return entity.Methods.ContainsKey(MethodName);
        }

        /// <summary>
        /// The create call query.
        /// </summary>
        /// <param name="entity">
        /// The entity.
        /// </param>
        /// <param name="dataManager">
        /// The data manager.
        /// </param>
        /// <param name="attributes">
        /// The attributes.
        /// </param>
        /// <param name="reqAtributes">
        /// The req atributes.
        /// </param>
        /// <param name="action">
        /// The action.
        /// </param>
        /// <param name="unusedAttributes">
        /// The unused attributes.
        /// </param>
        /// <returns>
        /// The <see cref="CallQuery"/>.
        /// </returns>
        public static CallQuery CreateCallQuery(IServerEntity entity, IDataManagerEx dataManager, IDictionary<string, object> attributes, IDictionary<string, object> reqAtributes, string action, out IDictionary<string, object> unusedAttributes)
        {
            // Для свойств, которые вызов хранимки не требует - проставляем в БД их значения через доп. update
            var copy = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // The copy matches keys case-insensitively and takes the Adds below, so the caller's
            // dictionary is never modified.
            copy.AddAll(attributes);
            attributes = copy;
            unusedAttributes = null;

            var method = entity.Methods[MethodName];
            var extraUpdate = new List<IServerAttribute>(); // список свойств, в которых нужно будет проставить значения дополнительным update

            // Первый проход: собираем свойства, которые есть в Parameters у CREATE и которых нет в запросе
            foreach (var p in method.Parameters)
            {
                // Parameters already supplied by the request need no value from elsewhere.
                if (attributes.ContainsKey(p.Name))
                    continue;

                // Only parameters that map to an entity attribute are collected. Others are left
                // out of the call.
                var propertyExceptDefault = entity.GetAttribute(p.Name);
                if (propertyExceptDefault != null)
                {
                    extraUpdate.Add(propertyExceptDefault);
                }
            }

            // Второй проход: собираем свойства запроса, которых нет в параметрах метода
            foreach (var kvp in attributes)
            {
                // Request keys the procedure does not take go to the follow-up update.
                // "operationID" is excluded, so it is never written there.
                if (method.GetParameter(kvp.Key) == null && kvp.Key != "operationID")
                {
                    if (unusedAttributes == null)
                        unusedAttributes = new Dictionary<string, object>();

                    unusedAttributes.Add(kvp);
                }
            }

            var key = entity.SingleModelKey.Name;

            // Execute passes only NEWVERSION or UPDATE, so this branch is taken only by other
            // callers of this public method. Missing parameters get their creation expression or
            // null, and the key is always passed as null.
            if (action == MethodName)
            {
                foreach (var property in extraUpdate)
                {
                    var expr = property.ExprForCreation;
                    attributes.Add(property.Name, string.IsNullOrEmpty(expr) ? null : expr);
                }

                attributes[key] = null;
            }
            else if (extraUpdate.Count > 0)
            {
                object id;
                // The key is taken from the request attributes first, then from the keys built by
                // Execute. When Execute builds no keys (the ID is not positive), the key must be
                // in the attributes or this throws.
                if (attributes.ContainsKey(key))
                {
                    id = attributes[key];
                }
                else if (reqAtributes != null && reqAtributes.ContainsKey(key))
                {
                    id = reqAtributes[key];
                }
                else
                {
                    throw new ProcessingException(log, "Ключ {0} не передан в атрибутах запроса", key);
                }

                var readQuery = new ReadQuery(entity, AttributeConstraint.Equal(entity.SingleModelKey, id));
                extraUpdate.ForEach(a => readQuery.AddAttribute(a));

                DataTable tbl = SimpleDataLoader.GetData(dataManager, readQuery).DataTable;

                // Only the first row is used. Zero rows throws rather than passing nulls to the
                // procedure.
                if (tbl.Rows.Count == 0)
                {
                    throw new ProcessingException(log, "Не удалось получить данные объекта, entity={0}, id=[{1}].", entity, id);
                }

                foreach (var property in extraUpdate)
                {
                    attributes.Add(property.Name, tbl.Rows[0][property.Name]);
                }
            }

            var defaultAllow = GetAllowVocabularyVersionsOption(dataManager);
            var hasNewVersion = defaultAllow && action == "NEWVERSION";

            // The value is "+" only when the AllowVocabularyVersions option is "+" and the action
            // is NEWVERSION; otherwise it is "-". Dictionary.Add throws if the request already
            // holds a "NewVersion" key.
            attributes.Add("NewVersion", hasNewVersion ? "+" : "-");

            return new CallQuery(method, attributes);
        }

        /// <summary>
        /// The get allow vocabulary versions option.
        /// </summary>
        /// <param name="dataManager">
        /// The data manager.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private static bool GetAllowVocabularyVersionsOption(IDataManagerEx dataManager)
        {
            var tableName = "OPTION";
            var optionParams = new[] { "Name", "Value" };

            var entity = dataManager.RepositoryManager.CurrentRepository.GetEntity(tableName);
            var query = new ReadQuery(entity, AttributeConstraint.Equal(entity.GetAttribute("Name"), "AllowVocabularyVersions"));
            optionParams.ToList().ForEach(a => query.AddAttribute(a));
            var tbl = SimpleDataLoader.GetData(dataManager, query).DataTable;
            // A missing option row means versions are not allowed.
            if (tbl.Rows.Count == 0)
            {
                log.Debug("Не удалось получить настройку \"AllowVocabularyVersions\", возвращаем false.");
                return false;
            }

            // Only the exact string "+" enables versions.
            return tbl.Rows[0]["Value"].ToString() == "+";
        }

        #endregion

        /// <summary>
        /// The get entity.
        /// </summary>
        /// <returns>
        /// The <see cref="IServerEntity"/>.
        /// </returns>
        private IServerEntity GetEntity()
        {
            if (_entity == null)
            {
                // The entity is resolved once and cached. With an entity name it comes from the
                // repository; otherwise it comes from the object's ID.
                _entity = _entityName == null ? this.GetObjectType(ObjectID.Value) : Container.DataManager.RepositoryManager.GetEntity(_entityName);
            }

            return _entity;
        }
        /// <summary>
        /// The get action oper type item.
        /// </summary>
        /// <returns>
        /// The <see cref="ActionOperTypeCacheItem"/>.
        /// </returns>
        protected ActionOperTypeCacheItem GetActionOperTypeItem()
        {
            var entity = GetEntity();
            if (!Container.DataManager.ActionRightsProvider.IsNeedToCheck(entity))
            {
                return null;
            }
            // When StateID is absent, 0 is passed as the state.
            int stateId = 0;
            if (_parameters.ContainsKey("StateID"))
            {
                stateId = _parameters["StateID"].ConvertTo<int>();
            }

            return Container.DataManager.ActionRightsProvider.GetActionOperTypeItem(entity, this.ObjectID.Value, "UPDATE", stateId);
        }

        /// <summary>
        /// The has action rights.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected bool HasActionRights()
        {            
            if (!Container.DataManager.ActionRightsProvider.IsNeedToCheck(_entity))
            {
                return true;
            }

            // When StateID is absent, 0 is passed as the state.
            int stateId = 0;
            if (_parameters.ContainsKey("StateID"))
            {
                stateId = _parameters["StateID"].ConvertTo<int>();
            }

            return Container.DataManager.ActionRightsProvider.HasActionRights(_entity, this.ObjectID.Value, "UPDATE", stateId, User);
        }

    }
}
