/*
 * Marks as deleted every instruction linked to a given instruction through INSTRUCTIONSHEAF rows
 * whose type is 1, all inside one transaction. Execute first calls GetReportsIdTable, which reads
 * the ChildID column of the sheaf rows that match the filter built by
 * CreateReportSheafsConstraint. It then runs one UpdateInstructionRequest per row, setting
 * INSTRUCTIONSTATE to the Deleted value. DeletedReportID records the child being processed, and
 * DeletedReportValue exposes it as a future value.
 */
using System.Collections.Generic;
using System.Data;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Versions;
using TalbeVia.Server.Repository.Constraints;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using InstructionState = TalbeVia.BusinessObjects.InstructionState;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class DeleteInstructionReportsRequest : WriteRequest
    {
        private readonly long _instructionID;

        public DeleteInstructionReportsRequest(IObjectContainer container, DataLayer.IUserData user,
            string operTypeName, long instructionID)
            : base(container, user, operTypeName, instructionID)
        {
            _instructionID = instructionID;
        }

        /// <summary>
        /// Holds the ID of the last child passed to an update. It stays null if no sheaf row
        /// matched. For example, with rows for children 7 and 9 it ends as 9.
        /// </summary>
        public long? DeletedReportID { get; set; }

        public IFutureValue<long> DeletedReportValue
        {
            get
            {
                // Both delegates read the property when they are evaluated, not when the getter
                // runs, so the future reflects whatever Execute has assigned by then.
                return new FutureDelegateValueT<long>(() => DeletedReportID.HasValue, () => DeletedReportID.Value);
            }
        }

        public override void Execute()
        {
            using (var transaction = this.Container.DataManager.CreateTransaction())
            {
                // get all the instructions in the report type sheafs
                DataTable dtReportIds = GetReportsIdTable(_instructionID);
                // One parameter dictionary is built before the loop and handed to every update
                // request.
                var updateRequestParams = new Dictionary<string, object>();
                updateRequestParams.Add("INSTRUCTIONSTATE", (int)InstructionState.Deleted);
                foreach (DataRow kitem in dtReportIds.Rows)
                {
                    var reportId = kitem.AsLong("ChildID");
                    // This is set before the update runs, so if an update throws, the property
                    // names the child whose update failed.
                    DeletedReportID = reportId;
                    // execute the delete request
                    var deleteReq = new UpdateInstructionRequest(Container, User, reportId,
                        updateRequestParams);
                    deleteReq.Execute(this);
                }
                // The commit comes only after every child has been updated. With an empty table it
                // still commits, with no changes. An exception in any update skips the commit.
                this.Container.DataManager.CommitTransaction(transaction);
            }
        }

        private DataTable GetReportsIdTable(long originalInstructionID)
        {
            var entity = RepositoryManager.GetEntity(Container.DataManager,"INSTRUCTIONSHEAF");
            var attr = RepositoryManager.GetAttribute(Container.DataManager, "INSTRUCTIONSHEAF", "ChildID");
            var attrs = new List<IAttributeEntry<Repository.Interfaces.IServerAttribute>>();
            attrs.Add(new AttributeEntry<Repository.Interfaces.IServerAttribute>(attr));
            IConstraint c = CreateReportSheafsConstraint(originalInstructionID);
            var query = new ReadQuery(entity, attrs, c);
            return SimpleDataLoader.GetData(this.Container.DataManager, query).DataTable;
        }

        private GroupConstraint CreateReportSheafsConstraint(long instructionID)
        {
            IAttribute parentIdAttr = RepositoryManager.GetAttribute(Container.DataManager, "INSTRUCTIONSHEAF", "ParentID");
            IConstraint parentIdFilter = new AttributeConstraint(ConstraintOperations.Equal, parentIdAttr, instructionID, true, true);
            IAttribute reportTypeAttr = RepositoryManager.GetAttribute(Container.DataManager, "INSTRUCTIONSHEAF",
                "INSTRUCTIONSHEAFTYPE");
            IConstraint reportTypeFilter = new AttributeConstraint(ConstraintOperations.Equal, reportTypeAttr, 1, true, true);
            // Both filters must hold: ParentID equals the given instruction and
            // INSTRUCTIONSHEAFTYPE equals 1.
            return new GroupConstraint(ConstraintGroups.And, parentIdFilter, reportTypeFilter);
        }
    }
}
