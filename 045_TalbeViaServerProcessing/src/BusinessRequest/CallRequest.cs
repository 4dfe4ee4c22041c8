/*
 * Runs a named method of a repository entity for the current user. Execute resolves the method
 * through GetMethod, which finds the entity and method in the current repository and refuses any
 * method whose Usage is not MemberUsage.AllData. It then hands the method and the argument
 * dictionary to ExecuteMethod, which wraps them in a CallQuery, runs it through
 * SimpleDataLoader.CallMethod and stores the converted CallMethodResult as Response.
 */
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer;
using log4net;
using System.Collections.Generic;
using System.Reflection;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public sealed class CallRequest : Request
    {
        private readonly string _entityName;
        private readonly string _methodName;
        private readonly IDictionary<string, object> _arguments;

        public CallRequest(string entityName, string methodName, IDictionary<string, object> arguments, IObjectContainer container,
            IUserData user)
            : base(container, user)
        {
            _entityName = entityName;
            _methodName = methodName;
            _arguments = arguments;
        }

        public override void Execute()
        {
            IObjectContainer container = this.Container;
            IMethod method = GetMethod(_entityName, _methodName, container.DataManager);
            Response = ExecuteMethod(method, _arguments, this.Container.DataManager, this.User);
        }

        /// <summary>
        /// Static and internal, so it needs no CallRequest instance; the raw CallResult from the
        /// loader is turned into a CallMethodResult before it is returned.
        /// </summary>
        internal static CallMethodResult ExecuteMethod(IMethod method, IDictionary<string, object> dictionary,
            IDataManagerEx dataManager, IUserData userData)
        {
            CallQuery query = new CallQuery(method, dictionary);
            CallResult callRes = SimpleDataLoader.CallMethod(dataManager, query, userData);
            CallMethodResult res = callRes.ToMethodResult();
            return res;
        }

        /// <summary>
        /// Three checks run in order: a missing entity raises RepositoryException, a missing method
        /// raises RepositoryException, and a found method whose Usage is anything but AllData
        /// raises AccessDeniedException naming owner and method. Only a method that passes all
        /// three is returned.
        /// </summary>
        internal static IMethod GetMethod(string entityName, string methodName, IDataManagerEx dataManager)
        {
            var rep = dataManager.RepositoryManager.CurrentRepository;
            var entity = rep.GetEntity(entityName);
            if (entity == null)
            {
                throw new RepositoryException(log, "Не найдена сущность `{0}`", entityName);
            }
            IMethod method = entity.GetMethod(methodName);
            if (method == null)
            {
                throw new RepositoryException(log, "У сущности `{0}` не найден метод `{1}`", entity, methodName);
            }
            if (method.Usage != MemberUsage.AllData)
            {
                throw new Common.Interfaces.Exceptions.AccessDeniedException(log, "{0}.{1}", method.Owner, method);
            }
            return method;
        }
        /// <summary>
        /// Shared logger handed to the exceptions that GetMethod throws.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
