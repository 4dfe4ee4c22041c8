/*
 * Holds a filter XML string and passes it to CustomFilterManager, either to read its scheme or to
 * build a query for a given object list; ToString returns the stored XML unchanged.
 */
#region using

using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.BusinessObjects.Utils.CustomFilter;

#endregion

namespace TalbeVia.BusinessObjects
{
    public class CustomFilter : Common.Client.Interfaces.BusinessObjectInterfaces.ICustomFilter
    {
        private string ValueXml { get; set; }

        /// <summary>
        /// Private, so outside code has to supply the XML through the public constructor.
        /// </summary>
        private CustomFilter()
        {
        }

        public CustomFilter(string filterXml)
        {
            ValueXml = filterXml;
        }

        public CustomFilterScheme GetFilterScheme()
        {
            return CustomFilterManager.GetFilterScheme(ValueXml);
        }

        public IQueryBuilder GetQuery(Interfaces.IObjectList list)
        {
            return CustomFilterManager.StringToFilter(list, ValueXml);
        }

        public override string ToString()
        {
            return ValueXml;
        }
    }
}
