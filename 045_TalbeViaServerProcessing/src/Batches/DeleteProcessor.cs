/*
 * Handles one delete step of a batch. Parse checks that the entity exists and that the members
 * name at least one model key, and copies the members into a case-insensitive dictionary before
 * expanding macros. For OBJECT successors, Parse also wraps the ID in a merged future; when that
 * ID already has a value, Parse takes exclusive locks and sets FutureResult. Execute deletes
 * either the object by its ID or a many-to-many row by its members, then registers the operation
 * under its type name. Parse must run first, because Execute reads the flag and the ID it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using log4net;
using MethodBase = System.Reflection.MethodBase;

namespace TalbeVia.Server.Processing.Batches
{
    internal class DeleteProcessor : BatchProcessor
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly DeleteOperation _deleteOp;
        private bool _isObject;

        public DeleteProcessor(DeleteOperation deleteOp, IBatchContext context)
            : base(deleteOp, context)
        {
            _deleteOp = deleteOp;
        }

        /// <summary>
        /// Holds the object's ID as a future. A future found in the members is added as is, and a
        /// plain value is wrapped in a FutureSimpleValue.
        /// </summary>
        private FutureMergedValue<CompoundKey> objectId = new FutureMergedValue<CompoundKey>();

        public override IBatchProcessor Parse(ICollection<LockItem> lockItems)
        {
            var entity = Container.DataManager.RepositoryManager.GetEntity(_deleteOp.EntityName);
            if (entity == null)
            {
                throw new LoggedArgumentOutOfRangeException(log, "Enity [{0}] is not found in the repository", _deleteOp.EntityName);
            }
            if (_deleteOp.Members == null || _deleteOp.Members.Count == 0)
            {
                throw new LoggedArgumentNullException(log, "Members are required for delete", _deleteOp.EntityName);
            }
            // Copying the members into an OrdinalIgnoreCase dictionary lets the key check below
            // and the later "ID" lookup match names in any case, such as "id" or "Id".
            var cloned = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            cloned.AddAll(_deleteOp.Members);
            _deleteOp.Members = cloned;
            // One matching model key is enough here, whereas UpdateProcessor requires every model
            // key.
            if (!entity.ModelKeys.Any(k => _deleteOp.Members.ContainsKey(((TalbeVia.Repository.IMember)k).Name)))
            {
                throw new OperationDeniedException(log, "At least one key should be present in DeleteOperation attributes");
            }

            _isObject = entity.IsSuccessorOf("OBJECT");

            ReplaceMacros(_deleteOp.Members);

            if (_isObject)
            {
                var val = _deleteOp.Members["ID"];
                var futureVal = val as IFutureValue<CompoundKey>;
                if (futureVal != null)
                {
                    objectId.Add(futureVal);
                }
                else
                {
                    objectId.Add(new FutureSimpleValue<CompoundKey>(val.ConvertToLong()));
                }
                // Locks and FutureResult are set only when the ID is already known. If the ID is
                // still pending, Parse adds no locks, and Execute calls objectId.Get() later.
                if (objectId.HasValue)
                {
                    var id = (long)objectId.Get();
                    lockItems.Add(new LockItem(LockType.Exclusive, id));
                    FutureResult.Set(id);
                    AddExtralocks(entity, id, lockItems);
                }
            }
            return null;
        }

        /// <summary>
        /// Deleting a DOCUMENTFILE or VERSION also locks, exclusively, the document found for that
        /// ID through Request.GetDocumentByFileID.
        /// </summary>
        private void AddExtralocks(TalbeVia.Server.Repository.Interfaces.IServerEntity entity, long id, ICollection<LockItem> lockItems)
        {
            if (entity.Name == "DOCUMENTFILE" || entity.Name == "VERSION")
            {
                var docId = Request.GetDocumentByFileID(id, Container.DataManager);
                lockItems.Add(new LockItem(LockType.Exclusive, docId));    
            }
        }

        public override CompoundKey Execute()
        {
            if (_isObject)
            {
                var id = (long)objectId.Get();
                log.InfoFormat("Execute. Delete object id={0}", id);
                var objectRequest = new DeleteObjectRequest(Container, User, _deleteOp.OperationTypeName, _deleteOp.EntityName, id);
                objectRequest.Execute(Container, GetLogger());
                // Object deletes register the deleted ID and return it as the key. Many-to-many
                // deletes register null and return key 0.
                Context.RegisterOperation(_deleteOp.OperationTypeName, id);
                return (CompoundKey)id;
            }
            var query2ManyReqest = new DeleteMany2ManyRequest(_deleteOp.EntityName, Container, User, _deleteOp.Members);
            query2ManyReqest.Execute(Container, GetLogger());

            Context.RegisterOperation(_deleteOp.OperationTypeName, null);
            return (CompoundKey)0L;
        }
    }
}
