/*
 * Deletes link-entity rows that match a set of attribute values. Execute looks up the entity named
 * by objectType and turns each name/value pair of members into a condition of one DeleteQuery
 * carrying this request's hints. It refuses the request unless at least one of the named
 * attributes is a database or model primary key, then deletes and commits.
 */
using System.Reflection;
using System.Collections.Generic;
using TalbeVia.Server.DataLayer;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    ///     Запрос удаления объекта связи по значениям его атрибутов,
    /// среди которых должен быть хотя бы один ключевой
    /// </summary>
    public class DeleteMany2ManyRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps attribute name to value. Each entry becomes one condition of the delete query.
        /// </summary>
        private readonly IDictionary<string, object> _members;
        private string objectType;

        public DeleteMany2ManyRequest(string objectType, IObjectContainer container, IUserData user, IDictionary<string, object> members)
            : base(container, user, null, null)
        {
            _members = members;
            this.objectType = objectType;
        }

        public override
            void Execute()
        {
            var repository = Container.DataManager.RepositoryManager;
            IServerEntity objectEntity = repository.CurrentRepository.GetEntity(objectType);
            if (objectEntity == null)
                throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта типа {0}", objectType);
            using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
            {
                DeleteQuery deleteQuery = new DeleteQuery(objectEntity);
                deleteQuery.SetHints(Hints);
                bool hasKey = false;
                foreach (KeyValuePair<string, object> member in _members)
                {
                    IServerAttribute attribute = objectEntity.GetAttribute(member.Key);
                    // One key attribute among the pairs is enough; the other pairs may be plain
                    // attributes, for example a key combined with a non-key value.
                    if (attribute.DatabasePrimaryKey || attribute.ModelPrimaryKey)
                        hasKey = true;
                    deleteQuery.AddAttribute(attribute, member.Value);
                }
                // The check runs after the loop but before DeleteData, so a request without any
                // key attribute deletes nothing.
                if (!hasKey)
                    throw new OperationDeniedException("There are no model or database key in the request", log);
                SimpleDataLoader.DeleteData(Container.DataManager, deleteQuery, User);
                Container.DataManager.CommitTransaction(transaction);
            }
        }
    }
}
