/*
 * Data contract that carries selected object ids (Int64) and an IsMultiple flag, serialized with
 * the ids first and the flag second.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
    [DataContract]
    public class VocabularySelectionInfo
    {
        [DataMember(Order = 1)]
        public IList<Int64> SelectedObjectsIds { get; private set; }

        [DataMember(Order = 2)]
        public bool IsMultiple { get; private set; }

        public VocabularySelectionInfo(bool isMultiple, IList<Int64> selectedObjectsIds)
        {
            // Stores the given list itself, so a null argument leaves SelectedObjectsIds null.
            SelectedObjectsIds = selectedObjectsIds;
            IsMultiple = isMultiple;
        }

        public VocabularySelectionInfo(bool isMultiple)
        {
            IsMultiple = isMultiple;
            // Starts with an empty list, so this constructor never leaves SelectedObjectsIds null.
            SelectedObjectsIds = new List<Int64>();
        }
    }
}
