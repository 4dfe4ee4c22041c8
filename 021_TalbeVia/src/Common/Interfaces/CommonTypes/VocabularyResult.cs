/*
 * Holds the outcome of a pick from a vocabulary: the chosen objects plus a type string. Both are
 * set once in the constructor, are read-only afterwards, and serialize as data members in a fixed
 * order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
    /// <summary>
    /// Результат выбора из справочника
    /// </summary>
    [DataContract]
    public class VocabularyResult
    {
        [DataMember(Order = 1)]
        public IList<VocabularyObject> SelectedObjects { get; private set; }

        /// <summary>
        /// Тип результата
        /// </summary>
        [DataMember(Order = 2)]
        public string SelectedType { get; private set; }

        /// <summary>
        /// Keeps the list reference exactly as passed, with no null check and no copy.
        /// </summary>
        public VocabularyResult(IList<VocabularyObject> selectedObjects, string selectedType)
        {
            SelectedObjects = selectedObjects;
            SelectedType = selectedType;
        }
    }
}
