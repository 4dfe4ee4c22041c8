/*
 * Soft-deletes one instruction: instead of removing it, Execute sets its INSTRUCTIONSTATE to the
 * Deleted value through an UpdateInstructionRequest. The work runs under a lock on the instruction
 * ID taken with LockIfFirst. The transaction is opened after the lock is taken, so the commit
 * happens while the lock is still held.
 */
using System.Collections.Generic;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.DataLayer.Versions;
using InstructionState = TalbeVia.BusinessObjects.InstructionState;
namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// A request to delete an instruction (update the instruction state to removed )
    /// </summary>
    public class DeleteInstructionRequest : WriteRequest
    {
        private readonly long _instructionID;
        public DeleteInstructionRequest(IObjectContainer container, DataLayer.IUserData user,
            string operTypeName, long instructionID)
            : base(container, user, operTypeName, instructionID)
        {

            _instructionID = instructionID;

        }
        public override void Execute()
        {
            DataLayer.Interfaces.Locks.ILockServiceClient lockService = this.Container.DataManager.LockService;       
            // The lock is released when this block ends, which is after the inner transaction has
            // been disposed.
            using (lockService.LockIfFirst(_instructionID))
            {
                using (var transaction = this.Container.DataManager.CreateTransaction())
                {
                    var updateRequestParams = new Dictionary<string, object>();
                    updateRequestParams.Add("INSTRUCTIONSTATE", (int) InstructionState.Deleted);
                    var updateReq = new UpdateInstructionRequest(Container, User, _instructionID, updateRequestParams);
                    updateReq.Execute(this);
                    this.Container.DataManager.CommitTransaction(transaction);
                }
            }
        }
    }
}
