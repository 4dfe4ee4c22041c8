using System;
using System.Collections.Generic;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Provides properties for working with vocab or vocabs autosearch
    /// </summary>
    public interface IVocabularyAutoSearch : IAutoSearch
    {
        /// <summary>
        /// List of vocab's names which will be have autosearch objects
        /// </summary>
        IList<String> VocabularyNames
        {
            // Names of the vocabularies the search runs over.
            get;
            set;
        }
    }
}
