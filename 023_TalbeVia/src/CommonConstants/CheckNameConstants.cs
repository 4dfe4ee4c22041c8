/*
 * Groups four string constants under check names; each value is spelled exactly like its constant
 * name.
 */
namespace TalbeVia.CommonConstants
{
    public static class CheckNameConstants
    {
        public const string Receiver = "Receiver";
        public const string ReportReceiver = "ReportReceiver";
        public const string TaskAuthor = "TaskAuthor";
        public const string Accessible = "Accessible";
    }
}
