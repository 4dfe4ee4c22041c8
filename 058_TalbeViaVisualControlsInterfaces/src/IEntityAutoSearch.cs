using System;
using System.Collections.Generic;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Provides properties for working with entity or entities autosearch
	/// </summary>
    public interface IEntityAutoSearch : IAutoSearch
    {
        /// <summary>
        /// List of entity's name which will be shown in popup window
        /// </summary>
        IList<String> EntityNames
        {
            get;
            set;
        }

        /// <summary>
        /// List of entites which shouldn't be in results list because they are already have been chosen
        /// </summary>
        List<KeyValuePair<Guid, String>> ExceptItems
        {
            // Each pair is an id and a display text; matching ids are left out of the results.
            get;
            set;
        }
    }
}
