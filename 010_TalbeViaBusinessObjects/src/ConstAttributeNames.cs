namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Имена атрибутов сущностей репозитория, которые читает и заполняет бизнес-слой.
    /// </summary>
    public static class ConstAttributeNames
    {
        public const string CardID = "CardID";
        public const string ChildID = "ChildID";
        public const string ContainerID = "ContainerID";
        public const string InstructionSheafType = "INSTRUCTIONSHEAFTYPE";
        public const string JournalID = "JournalID";
        public const string ParentID = "ParentID";
    }
}
