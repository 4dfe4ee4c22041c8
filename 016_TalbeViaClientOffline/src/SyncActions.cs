/*
 * Ten sync categories, numbered 0 to 9 in declaration order; this is the type of the action passed
 * to ISchedulerDataStorage.SetItem.
 */
namespace TalbeVia.Client.Offline
{
    public enum SyncActions
    {
        Repository,
        Vocabulary,
        DocumentFolder,
        Document,
        InstructionFolder,
        Instruction,
        File,
        SimpleObject,
        Journal,
        CurrentUser
    }
}
