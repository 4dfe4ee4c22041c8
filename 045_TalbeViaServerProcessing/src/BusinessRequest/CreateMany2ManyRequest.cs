/*
 * Creates one record of the entity named by objectType from a dictionary of member values. Execute
 * resolves the entity in the current repository, builds a WriteQuery carrying the request's Hints
 * and fills it through BuildCreateQuery. It then runs SimpleDataLoader.CreateData in a new
 * transaction and commits that transaction after storing the result as Response.
 */
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.DataLayer;
using log4net;
using System.Collections.Generic;
using System.Reflection;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public sealed class CreateMany2ManyRequest : WriteRequest
    {
        private readonly IDictionary<string, object> _members;
        private readonly string _objectType;

        public CreateMany2ManyRequest(string objectType, IObjectContainer container,
            IUserData user, IDictionary<string, object> members) : base(container, user)
        {
            _members = members;
            _objectType = objectType;

        }
        public override void Execute()
        {
            var rep = Container.DataManager.RepositoryManager.CurrentRepository;
            var entity = rep.GetEntity(_objectType);
            // An unknown type name fails with ProcessingException before any transaction is
            // opened.
            if (entity == null)
            {
                throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта типа {0}", _objectType);
            }
            var entry = Container.DataManager.CreateTransaction();
            try
            {
                var query = new WriteQuery(entity, null);
                query.SetHints(Hints);
                BuildCreateQuery(query, entity, _members, null);
                query.SetHints(Hints);
                var res = SimpleDataLoader.CreateData(Container.DataManager, query, entry, User);
                Response = res;
                Container.DataManager.CommitTransaction(entry);
            }
            finally 
            {
                // The entry is disposed whether or not the commit was reached, so an exception
                // from BuildCreateQuery or CreateData leaves it uncommitted.
                if (entry != null)
                    entry.Dispose();
            }
        }
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
