/*
 * Lets a plugin complete, roll back or dispose the transaction entry it was given. Each call is
 * forwarded directly to that entry, and disposing the context disposes the entry.
 */
using System;
using TalbeVia.Common.ServerExtensibility;

namespace TalbeVia.Server.DataLayer.Plugins
{
    class DbContext : IDbContext
    {
        private readonly ITransactionEntry _transaction;

        public DbContext(ITransactionEntry transaction)
        {
            _transaction = transaction;
        }

        #region Implementation of IDbContext

        public void CompleteTransaction()
        {
            _transaction.Complete();
        }

        public void RollbackTransaction()
        {
            _transaction.Rollback();
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            _transaction.Dispose();
        }

        #endregion
    }
}
