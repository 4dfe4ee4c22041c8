/*
 * Handles one update step of a batch. Parse checks the entity and members, copies the members into
 * a case-insensitive dictionary, requires every model key among them and expands macros. For
 * OBJECT successors, Parse also decides whether the versioned path is needed, registers
 * FutureResult under the operation's type name and tries to lock the object ID. Execute runs
 * ReplaceFutures on the members and sends a versioned update, a plain object update or a
 * non-object update. It returns an ID from the response or the members, or a key built by
 * ExtractKey. Parse must run before Execute, which reads the entity and flags it sets.
 */
using System;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer.Requests;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;
using MethodBase = System.Reflection.MethodBase;

namespace TalbeVia.Server.Processing.Batches
{
    internal class UpdateProcessor : BatchProcessor
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly UpdateOperation _updateOp;
        private IServerEntity _entity;
        private bool _isObject;
        /// <summary>
        /// Set only for OBJECT successors. When true, TryResolveObjectID leaves FutureResult unset,
        /// and Execute returns the ID converted from the versioned request's response.
        /// </summary>
        private bool _isVersioned;

        public UpdateProcessor(UpdateOperation updateOp, IBatchContext context)
            : base(updateOp, context)
        {
            _updateOp = updateOp;
        }

        public override CompoundKey Execute()
        {
            ReplaceFutures(_updateOp.Members);
            if (_isVersioned)
            {
                var request = new UpdateVersionedObjectRequest(Container, User, _updateOp.OperationTypeName, _entity.Name, _updateOp.Members, _updateOp.Version);
                request.Execute(Container, base.SmartLogger(_updateOp.OperationTypeName));
                return (request.Response).ConvertToLong();
            }
            if (_isObject)
            {
                // The ID is read from the members after ReplaceFutures has run on them and is
                // returned as is; the request's response is not consulted.
                long id = _updateOp.Members["ID"].ConvertToLong();
                var updateObjectRequest = new UpdateObjectRequest(Container, User, _updateOp.OperationTypeName, _entity.Name, _updateOp.Members);
                updateObjectRequest.Execute(Container, base.SmartLogger(_updateOp.OperationTypeName));
                return id;
            }
            // Non-object entities use the same UpdateObjectRequest but with the default logger,
            // and their key comes from the members via ExtractKey.
            var updateRequest = new UpdateObjectRequest(Container, User, _updateOp.OperationTypeName, _entity.Name, _updateOp.Members);
            updateRequest.Execute(Container, GetLogger());
            return ExtractKey(_updateOp.Members, _entity, _updateOp);
        }

        public override IBatchProcessor Parse(ICollection<LockItem> lockItems)
        {
            _entity = Context.Container.DataManager.RepositoryManager.GetEntity(_updateOp.EntityName);
            if (_entity == null)
            {
                throw new LoggedArgumentNullException(log, "Entity [{0}] is not found in repository", _updateOp.EntityName);   
            }
            if (_updateOp.Members == null || _updateOp.Members.Count == 0)
            {
                throw new LoggedArgumentNullException(log, "Members are required for update", _updateOp.EntityName);
            }

            // The OrdinalIgnoreCase copy makes the model-key check and the "ID" lookups match
            // member names in any case.
            var cloned = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            cloned.AddAll(_updateOp.Members);
            _updateOp.Members = cloned;
            // Every model key must be present. With keys A and B, members holding only A are
            // denied, and the exception names B.
            foreach (var key in _entity.ModelKeys)
            {
                if (!_updateOp.Members.ContainsKey(((TalbeVia.Repository.IMember)key).Name))
                {
                    throw new OperationDeniedException(log, "Key {0} is not found in updated attributes", key);
                }
            }
            _isObject = _entity.IsSuccessorOf("OBJECT");
            ReplaceMacros(_updateOp.Members);
            if (_isObject)
            {
                _isVersioned = UpdateVersionedObjectRequest.IsNeedCallQuery(_entity);
                // Registration happens before TryResolveObjectID, so the future is in the context
                // even when the ID is pending or the object is versioned and FutureResult stays
                // unset.
                Context.RegisterFutureOperation(_updateOp.OperationTypeName, FutureResult);
                TryResolveObjectID(lockItems);
            }
            return null;
        }

        /// <summary>
        /// Locks the ID exclusively once it is known. A plain value such as 42 gives a lock on 42
        /// and, unless the object is versioned, sets FutureResult to 42. A future that has no value
        /// yet is skipped, and no lock is added.
        /// </summary>
        private void TryResolveObjectID(ICollection<LockItem> lockItems)
        {
            var val = _updateOp.Members["ID"];
            var futureVal = val as IFutureValue<CompoundKey>;
            if (futureVal != null)
            {
                if (futureVal.HasValue)
                {
                    var id = (long)futureVal.Get();
                    lockItems.Add(new LockItem(LockType.Exclusive, id));
                    if (!_isVersioned)
                    {
                        FutureResult.Set(id);    
                    }
                }
            }
            else
            {
                var id = val.ConvertToLong();
                lockItems.Add(new LockItem(LockType.Exclusive, id));
                if (!_isVersioned)
                {
                    FutureResult.Set(id);
                }
            }
        }
    }
}
