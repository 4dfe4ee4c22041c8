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
        // причины под именами, которыми их называет сервер (имя уходит клиенту текстом)
        DOCUMENT_ARCHIVED,
        DOCUMENT_MOVED_IN_ARCHIVE,
        DocumentMovedToArchive,
        InArchive,
        DOCUMENT_LOGICALY_REMOVED,
        DocumentLogicalDeleted,
        DOCUMENT_DELETED,
        DocumentIsDeleted,
        WasDeleted,
        HAS_ACTIVE_INSTRUCTION,
        TaskIsSignedOrReady,
        TaskIsUsedByOtherObject,
        TypesNotMatch,
        MessageExistsInDestinationBranch,
        MessageExistsInDestinationForlder,
        ReferentialIntegrity,
        /// <summary>
        /// Объект в состоянии, в котором операция невозможна (например, поручение уже не активно).
        /// </summary>
        IncorrectState,
        /// <summary>
        /// У записи есть дочерние записи, поэтому ее нельзя удалить.
        /// </summary>
        HasChildren
    }
}
