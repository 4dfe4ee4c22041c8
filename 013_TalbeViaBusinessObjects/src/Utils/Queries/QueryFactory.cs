/*
 * Turns query text or repository constraint trees into IQueryCriteria, and creates query builders
 * and member selectors over object lists. Text goes to ExpressionParser. Constraints are converted
 * recursively by ParseConstraint, which maps attribute, not and group constraints to the matching
 * criteria types and drops branches that yield nothing.
 */
using System.Collections.Generic;
using System.Linq;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Repository;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using log4net;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    public class QueryFactory : IQueryFactory
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region IQueryFactory Members

        public IQueryCriteria Parse(string query, params object[] args)
        {
            // Null or empty text gives null instead of an empty parse.
            if (string.IsNullOrEmpty(query))
                return null;

            ExpressionParser parser = new ExpressionParser(query, args);
            return parser.Parse();
        }

        public IQueryCriteria Parse(IConstraint constraint)
        {
            return ParseConstraint(constraint);
        }

        public IQueryBuilder Where(IObjectList list)
        {
            return new QueryBuilder(list);
        }

        public IAttributeSelector SelectMembers(IQueryBuilder builder, string[] members)
        {
            return new AttributeSelector(builder, members);
        }

        #endregion

        #region Parse constraint

        /// <summary>
        /// Returns null for a null constraint and for any branch that converts to nothing, so every
        /// caller must handle a null result.
        /// </summary>
        public static IQueryCriteria ParseConstraint(TalbeVia.Repository.IConstraint constraint)
        {
            if (constraint == null)
                return null;
        
            AttributeConstraint attrib = constraint as AttributeConstraint;
            if (attrib != null)
                return new AttributeCriteria(attrib.AttributeName, attrib.Operation, attrib.Value);
        
            NotConstraint not = constraint as NotConstraint;
            if (not != null)
            {
                IConstraint subConstraint = not.SubConstraint;
                // A Not whose inner constraint converts to null becomes null itself, so the
                // negation is dropped rather than wrapped around nothing.
                IQueryCriteria criteria = ParseConstraint(subConstraint);
                if (criteria == null)
                    return null;
                return new NotCriteria(criteria);
            }
        
            GroupConstraint group = constraint as GroupConstraint;
            if (group != null)
            {
                //NEW RULE: AVOID GROUP CONTAINING 0 OR 1 ELEMENT
                List<IQueryCriteria> conditions = new List<IQueryCriteria>();
                foreach (IConstraint subConstraint in group.SubConstraints)
                {
                    IQueryCriteria criteria = ParseConstraint(subConstraint);
                    if (criteria != null)
                        conditions.Add(criteria);
                }
                // For example, a group of three sub-constraints where one converts to null gives a
                // two-element GroupCriteria. If only one survives, it is returned unwrapped. If
                // none survive, the group becomes null, which an enclosing group then skips.
                if (conditions.Count > 1)
                {
                    return new GroupCriteria(group.GroupType, conditions.ToArray());
                }
                else if (conditions.Count == 1)
                {
                    return conditions[0];
                }
                else
                {
                    return null;
                }
            }

            // Any other constraint type raises a QueryException that carries the unsupported type.
            throw new QueryException(log, "Не поддерживаемый тип ограничения: {0}", constraint.GetType());
        }

        #endregion
    }
}
