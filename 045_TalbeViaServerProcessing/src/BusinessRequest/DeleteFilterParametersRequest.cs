/*
 * Deletes every FILTERPARAMETER row whose FilterID equals the given filter ID, after checking that
 * the current repository defines that entity. The base request is given no operation name and no
 * object ID.
 */
using System.Reflection;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer;
using TalbeVia.CommonTypes.Exceptions;
using log4net;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    ///     Запрос удаления всех параметров фильтра по идентификатору фильтра
    /// </summary>
    public class DeleteFilterParametersRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly int filterID;

        public DeleteFilterParametersRequest(IObjectContainer container, IUserData user, int FilterID)
            : base(container, user, null, null)
        {
            filterID = FilterID;
        }

        public override
            void Execute()
        {
            string objectTypeString = ObjectTypes.FILTERPARAMETER.ToString();
            IServerEntity entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(objectTypeString);
            if (entity == null)
                throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта типа {0}", ObjectTypes.FILTERPARAMETER.ToString());
            using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
            {
                DeleteQuery deleteQuery = new DeleteQuery(entity);
                // FilterID is the only condition, so all parameters of that filter are removed at
                // once rather than a single parameter.
                deleteQuery.AddAttribute(entity.GetAttribute("FilterID"), filterID);
                SimpleDataLoader.DeleteData(Container.DataManager, deleteQuery, User);
                Container.DataManager.CommitTransaction(transaction);
            }
        }
    }
}
