/*
 * Upper-case repository entity names that business objects bind to, kept as constants so callers
 * share one spelling.
 */
namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Имена сущностей репозитория, к которым привязаны объекты бизнес-слоя.
    /// </summary>
    public static class ConstEntityNames
    {
        public const string Card = "CARD";
        public const string DocumentProject = "DOCUMENTPROJECT";
        public const string FilterCondition = "FILTERCONDITION";
        public const string InstructionSheaf = "INSTRUCTIONSHEAF";
        /// <summary>
        /// Same string as ConstAttributeNames.InstructionSheafType, which names an attribute rather
        /// than an entity.
        /// </summary>
        public const string InstructionSheafType = "INSTRUCTIONSHEAFTYPE";
        public const string Journal = "JOURNAL";
        public const string RegisteredDocument = "REGISTEREDDOCUMENT";
    }
}
