/*
 * Builds create and update write queries by handing them to a private WriteRequest subclass that
 * is never executed. Each call makes a fresh preparer from the shared container and a null user.
 */
namespace TalbeVia.Server.Processing
{
    using System.Collections.Generic;

    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces.Plugins;
    using TalbeVia.Server.Processing.Handlers;

    using Common = TalbeVia.Common;

    public class QueryBuilder : IQueryBuilder
    {
        /// <summary>
        /// Lets the builder reuse WriteRequest's query-building methods. Execute throws, so a
        /// preparer can only prepare queries and never run as a request.
        /// </summary>
        private sealed class WriteRequestPreparer : WriteRequest
        {
            public WriteRequestPreparer(IObjectContainer container, IUserData user) : base(container, user)
            {
            }

            public override void Execute()
            {
                throw new System.NotSupportedException();
            }
        }

        private readonly IObjectContainer _container;

        public QueryBuilder(IObjectContainer container)
        {
            _container = container;
        }

        public void BuildCreateQuery(
            IWriteQuery query, 
            IDictionary<string, object> strAttributes, 
            IDictionary<string, object> reqAttributes, 
            ICollection<string> trustedAttributes)
        {
            // A new preparer is made per call, so calls keep no state between them beyond the
            // container.
            var preparer = new WriteRequestPreparer(_container, null);
            // The query must actually be a WriteQuery, or the cast throws InvalidCastException.
            // The entity is read from the query itself.
            preparer.BuildCreateQuery((WriteQuery)query, query.Entity, strAttributes, reqAttributes, trustedAttributes);
        }

        public void BuildUpdateQuery(
            IWriteQuery query, 
            IDictionary<string, object> strAttributes, 
            IDictionary<string, object> reqAttributes, 
            ICollection<string> trustedAttributes)
        {
            var preparer = new WriteRequestPreparer(_container, null);
            // Unlike the create path, no entity is passed here.
            preparer.BuildUpdateQuery((WriteQuery)query, strAttributes, reqAttributes, trustedAttributes);
        }
    }
}
