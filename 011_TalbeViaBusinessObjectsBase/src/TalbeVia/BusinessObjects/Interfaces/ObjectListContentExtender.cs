using System.Data;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public static class ObjectListContentExtender
    {
        /// <summary>
        /// Содержимое списка; null, если список не отдает содержимое.
        /// </summary>
        public static DataTable GetContent(this IObjectList list)
        {
            return list._GetContent();
        }
    }
}
