/*
 * Extension helpers for object lists: reading a list's backing DataTable, taking the first string
 * of a possibly null collection, and fetching an item either from the list or by loading it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Linq;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;

using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects.Interfaces
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506")]
    public static class IObjectListExtender
    {
        public static DataTable _GetContent(this IObjectList list)
        {
            var listContent = list as IObjectListContent;
            // Lists that do not implement IObjectListContent have no table, so null is returned
            // instead of throwing.
            return listContent == null ? null : listContent.Content;
        }

        internal static string _FirstOrDefault(this ICollection<string> collection)
        {
            // The null check matters because LINQ's FirstOrDefault throws on a null source.
            return collection == null || collection.Count == 0 ? null : collection.FirstOrDefault();
        }

        [SuppressMessage("Microsoft.Design", "CA1025:UseIntegralOrStringArgumentForIndexers")]
        public static IBusinessObject ForceGet(this IObjectList list, CompoundKey id, GroupAttributes loadMode)
        {
            var retVal = list[id];
            if (retVal == null)
            {
                // Items missing from the list are loaded with the list's item type and the
                // requested mode.
                retVal = Base.BusinessObject.GetInstance(id, list.ItemObjectType, loadMode);
            }
            else
            {
                // ATTRS_ALL skips EnsureMode. For any other mode the item must implement
                // ILoadable, or the cast throws.
                if (loadMode != GroupAttributes.ATTRS_ALL)
                    ((ILoadable)retVal).EnsureMode(loadMode);
            }
            return retVal;
        }
    }
}
