namespace TalbeVia.Common.Interfaces.Exceptions
{
    public enum OperationDeniedReason
    {
        /// <summary>
        /// Zero is the default for an uninitialised field, so a real denial should always set
        /// another reason.
        /// </summary>
        None,//Default value - Should never be happened
        ConstraintConflict,
        InstructionExistsInFolder,
        InstructionExistsInBranch,
        InstructionTypeNotMatch,
        ConsolidatedFolder,
        InstructionIsNotActive,
        LogicalDeleting,
        ArchivedDocument,
        OutOfService,
        TemporaryOutOfService,
        InstructionIsDone,
        TaskInstructionConstraintConflict,
        TaskStateError
    }
}
