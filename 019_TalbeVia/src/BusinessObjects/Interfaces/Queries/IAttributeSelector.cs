/*
 * Row list returned by IQueryFactory.SelectMembers; Select yields the rows.
 */
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Interfaces.Queries
{
    public interface IAttributeSelector : IList<IDataRow>
    {
        IList<IDataRow> Select();
    }
}
