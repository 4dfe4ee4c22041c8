/*
 * Lists instruction and message states as a plain enum, numbered implicitly from zero in
 * declaration order.
 */
namespace TalbeVia.CommonConstants
{
    /// <summary>
    /// Состояние поручения (сообщения)
    /// </summary>
    public enum MailState
    {
        /// <summary>
        /// Values follow position, so inserting or reordering members renumbers every member after
        /// them.
        /// </summary>
        New,
        AWAITING_APPROVING,
        AWAITING_EXECUTION,
        Active,
        Answered,
        Completed,
        CompletedBaDead,
        CompletedBaDone,
        CompletedBaNotDone,
        Confirmed,
        ConfirmingCleanup,
        CurrentVersion,
        Deleted,
        Done,
        Draft,
        Executed,
        FULFILLED,
        /// <summary>
        /// INWORK and InWork, like NEW and New, are distinct members that differ only in letter
        /// case.
        /// </summary>
        INWORK,
        InProgress,
        InWork,
        MOVEDTOFOLDER,
        NEW,
        NotActive,
        OnConfirm,
        PASSED,
        Proj,
        Project,
        Recalled,
        Registered,
        Rejected,
        Revoked,
        SO_EXECUTOR_AWAITS_RESULT,
        Sending,
        StartExecution,
        TASK_NOTSIGNED,
        TASK_SIGNED,
        UndefinedSend,
    }
}
