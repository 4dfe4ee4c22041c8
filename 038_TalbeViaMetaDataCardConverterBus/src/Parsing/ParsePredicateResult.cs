namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Parsing
{
    /// <summary>
    /// Результат разбора условия, который не необходимо сохранять в словаре условий.
    /// </summary>
    internal class ParsePredicateResult
    {
        /// <summary>
        /// Рзультат разбора успешный.
        /// </summary>
        public bool IsSuccessfull { get; set; }

        /// <summary>
        /// Условие в разборанном виде.
        /// </summary>
        public Predicate Predicate { get; set; }
    }
}
