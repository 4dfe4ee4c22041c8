/*
 * Extension overloads of Search that fill in one missing argument: an empty exclusion list when
 * only a maximum is given, or AutoSearchConfig.Default.MaxItems when only exclusions are given.
 * Both forward to the data source's three-argument Search.
 */
using System.Collections.Generic;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;

namespace TalbeVia.BusinessObjects
{
    public static class AutoSearchDataSourceExt
    {
        public static
            IList<IAutoSearchItem> Search(this IAutoSearchDataSource ds, string text, int maxItems)
        {
            return ds.Search(text, maxItems, new List<string>());
        }

        public static
            IList<IAutoSearchItem> Search(this IAutoSearchDataSource ds, string text, IList<string> exceptItems)
        {
            return ds.Search(text, AutoSearchConfig.Default.MaxItems, exceptItems);
        }
    }
}
