/*
 * Re-points INSTRUCTIONSHEAF links of the CoWorker and ParentChildInstruction types from an old
 * instruction ID to a new one. Execute first reads every such link in which the old ID is the
 * parent or the child, and returns early when there are none. It then builds one update for each
 * side on which the old ID was found. All updates run together in a single transaction, which is
 * completed only after every update has returned.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using TalbeVia.Repository;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public sealed class UpdateInstructionCoWorkerSheafsRequest : WriteRequest
    {
        private readonly long _oldInstructionID;
        private readonly long _newInstructionID;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UpdateInstructionCoWorkerSheafsRequest(IObjectContainer container, IUserData user, long oldInstructionID, long newInstructionID)
            : base(container, user)
        {
            _oldInstructionID = oldInstructionID;
            _newInstructionID = newInstructionID;
        }

        public override void Execute()
        {
            log.DebugFormat("oldInstructionID {0} newInstructionID {1}", _oldInstructionID, _newInstructionID);
            var dataManager = Container.DataManager;
            var entity = dataManager.RepositoryManager.GetEntity("INSTRUCTIONSHEAF");
            var parentRef = entity.GetReference("ParentID");
            var childRef = entity.GetReference("ChildID");
            var sheafTypeRef = entity.GetReference("INSTRUCTIONSHEAFTYPE");

            // The same sheaf-type filter is repeated in both write queries, so links of other
            // sheaf types are never touched. ChildID and ParentID are loaded so the loop below can
            // tell which side matched.
            var query = new ReadQuery(entity,
                new GroupConstraint(ConstraintGroups.And,
                     AttributeConstraint.In(sheafTypeRef, new[] { (int)SheafType.CoWorker, (int)SheafType.ParentChildInstruction }),
                     new GroupConstraint(ConstraintGroups.Or,
                          AttributeConstraint.Equal(parentRef, _oldInstructionID),
                          AttributeConstraint.Equal(childRef, _oldInstructionID))));
            query.AddAttribute(childRef);
            query.AddAttribute(parentRef);
            var table = SimpleDataLoader.GetData(dataManager, query, User).DataTable;

            // With no links, nothing is written and no transaction is opened.
            if (table.Rows.Count == 0)
            {
                log.Debug("Связок у поручения нет");
                return;
            }

            // Every side on which the old instruction appears has its links rewritten.
            var isChild = false;
            var isParent = false;
            // One row can set both flags. With old ID 7 and rows (parent 5, child 7) and (parent
            // 7, child 9), both isChild and isParent become true and two updates are built.
            foreach (DataRow row in table.Rows)
            {
                isChild |= row.AsLong(childRef.Name) == _oldInstructionID;
                isParent |= row.AsLong(parentRef.Name) == _oldInstructionID;
            }
            var queries = new List<WriteQuery>();
            WriteQuery wq;
            IDictionary<string, object> members;
            // Where the old instruction is the child, links holding it as ChildID get the new
            // ID. Where it is the parent, its ParentID links are rewritten.
            if (isChild)
            {
                log.Debug("Повтор поручения на соисполнителя");
                wq = new WriteQuery(entity,
                    new GroupConstraint(ConstraintGroups.And,
                         AttributeConstraint.In(sheafTypeRef, new[] { (int)SheafType.CoWorker, (int)SheafType.ParentChildInstruction }),
                         AttributeConstraint.Equal(childRef, _oldInstructionID)));
                // The update matches on the old ChildID and writes the new one, so rewritten rows
                // no longer match its constraint.
                members = new Dictionary<string, object> { { childRef.Name, _newInstructionID } };
                wq.Hints.UpdateKeys = true;
                BuildUpdateQuery(wq, members);
                queries.Add(wq);
            }
            // The child update is queued first. A row linking the old ID to itself is therefore
            // caught by both updates in turn and ends with the new ID on both sides.
            if (isParent)
            {
                log.Debug("Повтор головного поручения");
                wq = new WriteQuery(entity,
                    new GroupConstraint(ConstraintGroups.And,
                         AttributeConstraint.In(sheafTypeRef, new[] { (int)SheafType.CoWorker, (int)SheafType.ParentChildInstruction }),
                         AttributeConstraint.Equal(parentRef, _oldInstructionID)));
                members = new Dictionary<string, object> { { parentRef.Name, _newInstructionID } };
                wq.Hints.UpdateKeys = true;
                BuildUpdateQuery(wq, members);
                queries.Add(wq);
            }
            // The queries are built before the transaction opens. If an update throws, Complete()
            // is not reached.
            using (var transaction = dataManager.CreateTransaction())
            {
                foreach (var q in queries)
                    SimpleDataLoader.UpdateData(dataManager, q, User);
                transaction.Complete();
            }
        }
    }
}
