namespace TalbeVia.SmartControls.VocabularyControl
{
    /// <summary>
    /// Strategy that narrows a vocabulary tree by a grouping attribute.
    /// </summary>
    public interface IVocabularyFilterStrategy
    {
        /// <summary>
        /// Attribute the vocabulary rows are grouped by.
        /// </summary>
        string GroupedAttribute { get; }
    }
}
