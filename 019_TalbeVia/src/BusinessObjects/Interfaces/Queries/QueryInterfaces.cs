/*
 * Query criteria form a tree walked by a visitor: IQueryCriteria.Visit calls back into an
 * IQueryWalker for each node, with begin and end calls framing NOT and group nodes. IQueryFactory
 * parses text with arguments or a constraint into criteria, starts a fluent builder over a list,
 * and selects members from a builder.
 */
using TalbeVia.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces.Queries
{
    public interface IQueryCriteria
    {
        void Visit(IQueryWalker visitor);
    }

    public interface IQueryFactory
    {
        IQueryCriteria Parse(string query, params object[] args);
        IQueryCriteria Parse(IConstraint constraint);
        TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries.IQueryBuilder Where(IObjectList list);
        IAttributeSelector SelectMembers(TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries.IQueryBuilder builder, string[] members);
    }

    public interface IQueryWalker
    {
        void VisitAttribute(AttributeCriteria criteria);
        void BeginNot(NotCriteria criteria);
        void EndNot(NotCriteria criteria);
        void BeginGroup(GroupCriteria criteria);
        /// <summary>
        /// ContinueGroup is the only middle callback among the begin and end pairs; NOT has no such
        /// counterpart.
        /// </summary>
        void ContinueGroup(GroupCriteria criteria);
        void EndGroup(GroupCriteria criteria);
        void VisitConstraint(ConstraintCriteria criteria);
    }
}
