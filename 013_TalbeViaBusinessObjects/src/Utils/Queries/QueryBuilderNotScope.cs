/*
 * Negates a nested restriction: each method that adds a condition, or closes a child scope, first
 * lets the base builder record it and then calls End() at once, so this scope holds one
 * restriction, which GetQuery wraps in NotCriteria.
 */
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Interfaces.Definitions;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using log4net;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    internal class QueryBuilderNotScope : QueryBuilder
    {
        public QueryBuilderNotScope(QueryBuilder parent) : base(parent) { }

        public override IQueryCriteria GetQuery()
        {
            IQueryCriteria query = base.GetQuery();

            // A null result from the base builder means nothing was placed inside this scope, and
            // a bare NOT has nothing to negate, so this throws.
            if (query == null)
                throw new QueryException(log, "У NOT запроса должно быть вложенное ограничение");

            return new NotCriteria(query);
        }

        public override IQueryBuilder Eq(string name, object value)
        {
            base.Eq(name, value);
            return End();
        }

        public override IQueryBuilder In(string name, params object[] value)
        {
            base.In(name, value);
            return End();
        }

        public override IQueryBuilder Like(string name, string pattern)
        {
            base.Like(name, pattern);
            return End();
        }

        public override IQueryBuilder Op(string name, string op, object value)
        {
            base.Op(name, op, value);
            return End();
        }

        protected override QueryBuilder CloseScope(QueryBuilder child)
        {
            base.CloseScope(child);
            // A nested group closing counts as the scope's single restriction, just like Eq, In,
            // Like or Op.
            return End();
        }

        /// <summary>
        /// Passed to QueryException when an empty NOT is rejected.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
