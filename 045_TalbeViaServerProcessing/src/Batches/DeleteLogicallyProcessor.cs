/*
 * Marks one object as deleted logically inside a batch. Parse rejects entity names the repository
 * does not know and entities that do not derive from OBJECT. It then requests an exclusive lock on
 * the object ID and sets that ID as the step's future result, so later steps can refer to it
 * before Execute runs. Execute issues the logical delete request, logged under the operation type
 * name, and returns the same ID.
 */
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Processing.BusinessRequest;
using log4net;

namespace TalbeVia.Server.Processing.Batches
{
  internal class DeleteLogicallyProcessor : BatchProcessor
  {
    private readonly DeleteLogicallyOperation _deleteLogicallyOp;

    public DeleteLogicallyProcessor(DeleteLogicallyOperation deleteLogicallyOp, IBatchContext context)
    : base(deleteLogicallyOp, context)
    {
      _deleteLogicallyOp = deleteLogicallyOp;
    }

    public override IBatchProcessor Parse(ICollection<LockItem> lockItems)
    {
      IServerEntity entity = Container.DataManager.RepositoryManager.GetEntity(_deleteLogicallyOp.EntityName);
      if (entity == null)
      {
        // An unknown entity name fails during parsing, before any lock is requested.
        throw new LoggedArgumentOutOfRangeException(log, "Enity [{0}] is not found in the repository", _deleteLogicallyOp.EntityName);
      }

      if (!entity.IsSuccessorOf("OBJECT"))
      {
        throw new OperationDeniedException(log, "Only OBJECTs can be deleted logically. {0} is not an OBJECT successor",
          _deleteLogicallyOp.EntityName);
      }

      // The object itself is locked exclusively, not the entity.
      lockItems.Add(new LockItem(LockType.Exclusive, _deleteLogicallyOp.ObjectID));
      FutureResult.Set((CompoundKey)_deleteLogicallyOp.ObjectID);
      return null;
    }

    public override CompoundKey Execute()
    {
      var request = new DeleteObjectLogicalRequest(Container, User, _deleteLogicallyOp.OperationTypeName, _deleteLogicallyOp.EntityName, _deleteLogicallyOp.ObjectID);
      request.Execute(Container, SmartLogger(_deleteLogicallyOp.OperationTypeName));
      return (CompoundKey)_deleteLogicallyOp.ObjectID;
    }

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
