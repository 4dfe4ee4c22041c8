/*
 * Gives callers the connection and command creation of a DatabaseContext that something else owns.
 * Its own members add no opening or closing, so the owning scope controls the connection's
 * lifetime.
 */
using TalbeVia.Server.DataLayer.PrivateInterfaces;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace TalbeVia.Server.DataLayer.Transactions
{
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Base class is sealed.")]
    internal class PassThroughScope : ScopeBase, IDatabaseConnectionScope
    {
        public PassThroughScope(DatabaseContext newContext) : base(newContext)
        {
        }


        #region IDatabaseConnectionScope Members

        public IDbConnection Connection
        {
            get { return CurrentContext.Connection; }
        }

        /// <summary>
        /// Each command carries the context's transaction, so work done through a nested scope runs
        /// inside that same transaction.
        /// </summary>
        public IDbCommand CreateCommand()
        {
            return CurrentContext.CreateCommand();
        }
        #endregion
    }

}
