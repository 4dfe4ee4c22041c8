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
        TaskStateError,
        DocumentDeleted,
        OperationForbidden,
        DocumentExistInFolder,
        HasActiveInstruction,
        ReportNotNeeded,
        // те же причины под именами, которыми их называет сервер
        DOCUMENT_ARCHIVED = ArchivedDocument,
        DOCUMENT_MOVED_IN_ARCHIVE = ArchivedDocument,
        DocumentMovedToArchive = ArchivedDocument,
        InArchive = ArchivedDocument,
        DOCUMENT_LOGICALY_REMOVED = LogicalDeleting,
        DocumentLogicalDeleted = LogicalDeleting,
        DOCUMENT_DELETED = DocumentDeleted,
        DocumentIsDeleted = DocumentDeleted,
        WasDeleted = DocumentDeleted,
        HAS_ACTIVE_INSTRUCTION = HasActiveInstruction,
        TaskIsSignedOrReady = TaskStateError,
        TaskIsUsedByOtherObject = TaskInstructionConstraintConflict,
        TypesNotMatch = InstructionTypeNotMatch,
        MessageExistsInDestinationBranch = InstructionExistsInBranch,
        MessageExistsInDestinationForlder = InstructionExistsInFolder,
        ReferentialIntegrity = ConstraintConflict,
        /// <summary>
        /// Объект в состоянии, в котором операция невозможна (например, поручение уже не активно).
        /// </summary>
        IncorrectState = ReportNotNeeded + 1
    }
}
