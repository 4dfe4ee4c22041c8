/*
 * Makes a new database context current in the transaction manager for the scope's lifetime, then
 * restores the previous one on dispose, so scopes must end in reverse order.
 */
using System;
using TalbeVia.Server.DataLayer.PrivateInterfaces;

namespace TalbeVia.Server.DataLayer.Transactions
{
    internal class ScopeBase : IDisposable
    {
        protected static IDatabaseTransactionManager DbConnection
        {
            get { return TransactionManager.DbConnection; }
        }

        private DatabaseContext PreviousContext { get; set; }
        public DatabaseContext CurrentContext { get; private set; }
        public ScopeBase(DatabaseContext newContext)
        {
            CurrentContext = newContext;
            // The replaced context is kept for Dispose to restore.
            PreviousContext = TransactionManager.SetContext(CurrentContext);
        }

        public virtual void Dispose()
        {
            TransactionManager.RestoreContext(PreviousContext);
        }
    }
}
