/*
 * Presents a call to a server method, with its named arguments, as a query, so it can pass through
 * the same query interfaces as entity queries. The owning entity comes from the method's owner and
 * there is no child. Constraints are refused with NotSupportedException. Each instance carries its
 * own hints and request context. The two IQueryInternal members are explicit auto-properties that
 * can be reached only through that interface.
 */
using System.Collections.Generic;
using System.Data;
using TalbeVia.Common.Base.BaseTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.BaseTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.PrivateInterfaces;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    internal class CallListResult : ILightData
    {
        public IList<long> List;
    }

    public sealed class CallQuery : ICallQuery, IQueryInternal, IQuery
    {
        readonly IRequestContext _requestContext;

        public CallQuery(IMethod method, IDictionary<string, object> arguments, IRequestContext requestContext)
        {
            Method = method;
            Arguments = arguments;
            _requestContext = requestContext;
         }

        /// <summary>
        /// When no context is passed in, each query gets a new RequestContext.
        /// </summary>
        public CallQuery(IMethod method, IDictionary<string, object> arguments) : this(method, arguments, new RequestContext())
        {
        }

        public IMethod Method { get; private set; }

        public IDictionary<string, object> Arguments { get; private set; }

        readonly IQueryHints _hints = new QueryHints();
        #region Implementation of IQuery

        /// <summary>
        /// The explicit cast throws InvalidCastException when Method does not implement IMember.
        /// </summary>
        public IServerEntity Entity { get { return ((IMember)Method).Owner.Cast<IServerEntity>(); } }
        public IServerChild Child { get { return null; } }

        /// <summary>
        /// A call query cannot be narrowed, so adding a constraint always throws.
        /// </summary>
        public void AddConstraint(IConstraint additionalConstraint)
        {
            throw new System.NotSupportedException();
        }

        public IConstraint Constraint
        {
            get { throw new System.NotSupportedException(); }
        }

        public IQueryHints Hints { get { return _hints; } }

        public IRequestContext RequestContext
        {
            get { return _requestContext; }
        }

        #endregion

        #region Implementation of IQueryInternal

        bool IQueryInternal.OnlyBuildCommand
        {
            get;
            set;
        }

        IDbCommand IQueryInternal.Command
        {
            get;
            set;
        }
        #endregion
    }
}
