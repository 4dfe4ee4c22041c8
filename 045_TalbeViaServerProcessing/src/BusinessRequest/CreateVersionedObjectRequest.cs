/*
 * Creates an object of the named entity, choosing between a plain create and a stored call.
 * Execute resolves the entity through GetEntity, which looks it up once and caches it in _entity,
 * and checks the CREATE right when the rights provider requires a check for that entity. When
 * UpdateVersionedObjectRequest.IsNeedCallQuery returns false, the work goes to a
 * CreateObjectRequest through the request manager. Otherwise a CallQuery is built and run inside a
 * transaction, and its return value becomes Response. If CreateCallQuery also returns extra
 * properties, an UpdateObjectRequest writes them to the new object before the transaction is
 * completed.
 */
using System.Collections.Generic;
using log4net;
using System.Reflection;

using TalbeVia.Server.Core.DefaultClasses;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.CommonConstants;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	/// <summary>
	/// Запрос создания объекта
	/// </summary>
	public class CreateVersionedObjectRequest : WriteRequest
	{
        /// <summary>
        /// Cached entity for _entityName, filled by the first GetEntity call that finds one and
        /// reused after that.
        /// </summary>
        private IServerEntity _entity;

        /// <summary>
        /// Property values of the new object, passed unchanged to either the delegated
        /// CreateObjectRequest or CreateCallQuery.
        /// </summary>
        private IDictionary<string, object> _parameters;

        private string _entityName;

        /// <summary>
        /// Конструктор - создает объект запроса
        /// </summary>
        /// <param name="objectType">Тип создаваемого класса</param>
        /// <param name="container">Контейнер-посредник</param>
        /// <param name="user">Пользователь</param>
        /// <param name="parameters">Значения свойств нового объекта</param>
        public CreateVersionedObjectRequest(string objectType, IObjectContainer container, IUserData user, IDictionary<string, object> parameters)
			: base(container, user)
		{
            _entityName = objectType;
            _parameters = parameters;
		}

        /// <summary>
        /// Конструктор - создает объект запроса
        /// </summary>
        /// <param name="objectType">Тип создаваемого класса</param>
        /// <param name="container">Контейнер-посредник</param>
        /// <param name="user">Пользователь</param>
        /// <param name="parameters">Значения свойств нового объекта</param>
        /// <param name="operTypeName">Название типа операции создания объекта</param>
        public CreateVersionedObjectRequest(string objectType, IObjectContainer container, IUserData user, IDictionary<string, object> parameters, string operTypeName)
            : base(container, user)
        {
            _entityName = objectType;
            _parameters = parameters;
            // OperTypeName is forwarded to the delegated create request and to the extra update;
            // the first constructor does not assign it.
            OperTypeName = operTypeName;
        }

		/// <summary>
		/// обработка запроса, придназначено для перекрытия
		/// </summary>
        /// <remarks>Метод может выкинуть исключение</remarks>
		public override void Execute()
		{
            var entity = GetEntity();
            
            if (entity == null)
            {
                // GetEntity gives null when _entityName is null or the repository lookup returns
                // null, and creation cannot go on without an entity.
                throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта с EntityName = {0}", _entityName);
            }
            
            // Проверка прав выполнения
            if (Container.DataManager.ActionRightsProvider.IsNeedToCheck(entity) &&
                !Container.DataManager.ActionRightsProvider.HasActionRights(entity.Name, "CREATE", User))
            {
                // Reached only when the provider requires a check for this entity and the user
                // lacks the CREATE action right; entities that need no check pass straight on.
                log.DebugFormat("Недостаточно прав на создание объекта {0}", entity.Name);
                throw new AccessDeniedException("Недостаточно прав на создание объекта", log);
            }

            if (!UpdateVersionedObjectRequest.IsNeedCallQuery(entity))
            {
                // The replacement request gets the same entity name, parameters and operation
                // type, plus a copy of this request's hints, and is handed to
                // ReturnTransferToRequest; this request then returns without writing any data
                // itself.
                var tmp = new CreateObjectRequest(_entityName, Container, User, _parameters, OperTypeName);
                tmp.Hints.Import(Hints);
                log.DebugFormat("CreateVersionedObjectRequest. Транслирован в запрос типа {0}, entityName={1}", tmp.GetType().Name, _entityName);
                Container.BusinessRequestManager.ReturnTransferToRequest(this, tmp);
                return;
            }

            // Set by CreateCallQuery; a non-null value causes a second write to the object the
            // call created.
            IDictionary<string, object> extraUpdateProperties;

            using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
            {
                CallQuery query = UpdateVersionedObjectRequest.CreateCallQuery(entity, Container.DataManager, _parameters, null, "CREATE", out extraUpdateProperties);
                if (query == null)
                {
                    // A null query ends the request with Response unset, but the transaction is
                    // still completed.
                    log.Debug("Не удалось построить запрос.");
                    transaction.Complete();
                    return;
                }

                CallResult result = SimpleDataLoader.CallMethod(Container.DataManager, query, User);

                // The call's return value is the Response and, when an extra update follows, is
                // also read as the new object's id: a return value of 42 gives id 42 for the
                // update.
                Response = result.ReturnValue;

                if (extraUpdateProperties != null)
                {
                    long id = Response.ConvertToLong();
                    
                    log.DebugFormat("Execute. Extra-update  id={0}", id);
                    var tmp = new UpdateObjectRequest(Container, User, OperTypeName, id, extraUpdateProperties);
                    // Runs before transaction.Complete(), so if the update throws, the transaction
                    // is left uncompleted.
                    tmp.Execute(this);
                }
                
                transaction.Complete();
            }
		}

        private IServerEntity GetEntity()
        {
            // A null name skips the repository lookup and gives null; a failed lookup leaves the
            // cache empty, so the next call tries again.
            if (_entity == null && _entityName != null)
            {
                _entity = Container.DataManager.RepositoryManager.GetEntity(_entityName);
            }
            return _entity;
        }

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
