/*
 * Adds a null-safe test for whether an auto-search result list holds any item.
 */
namespace TalbeVia.SmartControls.AutoSearch
{
    using System.Collections.Generic;
    using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;

    public static class SearchExtensions
    {
        public static bool HasValues(this IList<IAutoSearchItem> list)
        {
            return list != null && list.Count > 0;
        }
    }
}
