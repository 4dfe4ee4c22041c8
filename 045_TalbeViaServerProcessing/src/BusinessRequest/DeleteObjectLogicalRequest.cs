/*
 * Handles logical deletion of an object of a named type by looking up its repository entity,
 * mapping it to a type-specific logical-delete request and handing control to that request through
 * the container's business request manager. Types with no mapping are refused with an exception.
 */
using System.Reflection;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository;
using log4net;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public sealed class DeleteObjectLogicalRequest:WriteRequest
    {
        private readonly long _objectID;
        private readonly string _objectType;

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public DeleteObjectLogicalRequest(IObjectContainer container, IUserData user, string operationTypeName, string objectType, long objectID)
            : base(container, user, operationTypeName, objectID)
        {
            _objectType = objectType;
            _objectID = objectID;
        }

        public override void Execute()
        {
            // An unknown type stops processing here, before any translation is tried.
            var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(_objectType);
            if (entity == null)
                throw new ProcessingException(_log, "Не удалось определить репозиторную сущность для объекта типа {0}", _objectType);

            var deleteRequest = TranslateRequest(entity);
            if (deleteRequest != null)
            {
                _log.DebugFormat("DeleteObjectRequest. Транслирован в запрос типа {0}, id={1}", deleteRequest.GetType().Name, _objectID);
                // Control passes to the translated request, and this request does no deletion
                // itself.
                Container.BusinessRequestManager.ReturnTransferToRequest(this, deleteRequest);
                return;
            }
            throw new OperationDeniedException(_log, "Логическое удаление не поддерживается для [{0}]", _objectType);
        }

        private Request TranslateRequest(IServerEntity entity)
        {
            // Only entities descending from DOCUMENT have a mapping, so any other type yields null
            // and leads to the denial in Execute.
            if (entity.IsSuccessorOf("DOCUMENT"))
                return new DeleteDocumentLogicalRequest(Container, User, _objectID);
            return null;
        }
    }
}
