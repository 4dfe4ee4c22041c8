/*
 * Reads the DataTable behind a list when the list also implements IObjectListContent; any other
 * list, or a null list, yields null instead of throwing.
 */
using System.Data;
using TalbeVia.BusinessObjects.Data;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects.Interfaces
{
    internal static class IObjectListExtenderUtils
    {
        public static DataTable _GetContent(IObjectList list)
        {
            var content = list as IObjectListContent;

            return content == null
                           ? null
                           : content.Content;
        }
    }
}
