/*
 * Handles one create step of a batch. Parse looks the entity up in the repository, decides whether
 * it is created as an object or as a many-to-many row, and runs ReplaceMacros on the member
 * values. Prepare sets the versioned flag for objects and registers the operation under its type
 * name. Execute runs ReplaceFutures on the members and then sends one of three create requests.
 * Parse must run before Prepare and Execute, because both read the entity and flags it sets;
 * Prepare must run before Execute, which checks the versioned flag first.
 */
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using log4net;
using MethodBase = System.Reflection.MethodBase;

namespace TalbeVia.Server.Processing.Batches
{
    internal class CreateProcessor : BatchProcessor
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly CreateOperation _createOp;
        private IServerEntity _entity;
        /// <summary>
        /// True for successors of OBJECT, and also for non-object entities with one model key whose
        /// root entity's database key auto-increments. It picks the request type in Execute and
        /// decides whether Prepare registers FutureResult or null.
        /// </summary>
        private bool _isObject;
        private bool _isVersioned;

        public CreateProcessor(CreateOperation createOp, IBatchContext context)
            : base(createOp, context)
        {
            _createOp = createOp;
        }

        public override CompoundKey Execute()
        {
            // ReplaceFutures runs on the members before any branch, so all three requests receive
            // the same processed member set.
            ReplaceFutures(_createOp.Members);
            if (_isVersioned)
            {
                var request = new CreateVersionedObjectRequest(_entity.Name, Container, User, _createOp.Members, _createOp.OperationTypeName);
                request.Execute(Container, base.SmartLogger(_createOp.OperationTypeName));
                return request.Response.ConvertToLong();
            }
            if (_isObject)
            {
                var request = new CreateObjectRequest(_entity.Name, Container, User, _createOp.Members, _createOp.OperationTypeName);
                request.Execute(Container, base.SmartLogger(_createOp.OperationTypeName));
                return request.Response.ConvertToLong();
            }
            // Neither flag is set, so the entity is created as a many-to-many row. Its key is
            // built from the members by ExtractKey rather than read from a response.
            var query2ManyReqest = new CreateMany2ManyRequest(_entity.Name, Container, User, _createOp.Members);
            query2ManyReqest.Execute(Container, GetLogger());
            var compoundKey = ExtractKey(_createOp.Members, _entity, _createOp);
            return compoundKey;
        }

        public override IBatchProcessor Parse(ICollection<LockItem> lockItems)
        {
            _entity = Context.Container.DataManager.RepositoryManager.GetEntity(_createOp.EntityName);
            if (_entity == null)
            {
                throw new LoggedArgumentNullException(log, "Entity [{0}] is not found in repository", _createOp.EntityName);
            }

            _isObject = _entity.IsSuccessorOf("OBJECT");
            if (!_isObject)
            {
                // check model AutoIncrement is required for atuo generated Many2MAny
                if (_entity.ModelKeys.Count == 1)
                {
                    var keyToCheck = _entity;
                    // Follows the first parent at each level until it reaches an entity with no
                    // parents. For example, A's first parent is B, and B's first parent is C,
                    // which has no parents; keyToCheck ends as C, and C's single database key
                    // decides the flag.
                    while (keyToCheck.Parents != null && keyToCheck.Parents.Count != 0)
                    {
                        for (int i = 0; i < keyToCheck.Parents.Count; i++)
                        {
                            keyToCheck = keyToCheck.Parents[i];
                            break;
                        }

                    }
                    _isObject = keyToCheck.SingleDatabaseKey.IsAutoIncrement;
                }
            }
            
            ReplaceMacros(_createOp.Members);
            return null;
        }

        public override void Prepare()
        {
            if (_isObject)
            {
                _isVersioned = UpdateVersionedObjectRequest.IsNeedCallQuery(_entity);
                Context.RegisterFutureOperation(_createOp.OperationTypeName, FutureResult);
            }
            else
            {
                // Non-object creates are still registered under their type name, but with null in
                // place of FutureResult.
                Context.RegisterFutureOperation(_createOp.OperationTypeName, null);    
            }
        }
    }
}
