namespace TalbeVia.Server.Constants
{
    /// <summary>
    /// These names are the keys of InstructionMaps.ChildToTypes, matched ignoring case; a new name
    /// resolves to a type only once it is added there.
    /// </summary>
    public static class InstructionBoxNames
    {
        public const string CONTROLDISABLED = "CONTROLDISABLED"; //на неконтроль
        public const string DRAFTS = "DRAFTS"; //черновики
        public const string EXECUTIONCONTROL = "EXECUTIONCONTROL"; //исполнительская дисциплина
        public const string EXECUTIONCONTROLARCHIVE = "EXECUTIONCONTROLARCHIVE"; //исполнительская дисциплина в архиве
        public const string INBOX = "INBOX"; //входящие
        public const string INBOXARCHIVE = "INBOXARCHIVE"; //входящие в архиве
        public const string SENTITEMS = "SENTITEMS"; //исходящие
        public const string SENTITEMSARCHIVE = "SENTITEMSARCHIVE"; //исходящие в архиве
        public const string UNDERCONTROL = "UNDERCONTROL"; //поручения на контроле
        public const string INITIATED = "INITIATED";
        public const string INITIATEDARCHIVE = "INITIATEDARCHIVE";
    }
}
