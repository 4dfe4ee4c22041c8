/*
 * Filter producing a query builder for a given object list; the TypeConverter attribute routes
 * conversion through CustomFilterConverter.
 */
using System.ComponentModel;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;

namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
    [TypeConverter(typeof(CustomFilterConverter))]
    public interface ICustomFilter
    {
        IQueryBuilder GetQuery(IObjectList list);
    }
}
