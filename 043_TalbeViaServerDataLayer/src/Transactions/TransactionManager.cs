/*
 * Tracks, for each thread, the current database context and transaction entry, and hands out
 * connection and transaction scopes built on them. SetContext and SetTransaction return the value
 * they replace, so it can be passed back to RestoreContext or RestoreTransaction when a nested
 * scope ends. CreateDatabaseScope reuses the thread's connection when one exists and otherwise
 * opens one that the new scope owns. CreateTransaction picks joining, new or suppressed behaviour
 * by mode. DatabaseAccessor does the actual open, commit, rollback and close on whatever context
 * it is given.
 */
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer.PrivateInterfaces;
using System;
using System.Data;
using System.Transactions;
using TransactionScope = System.Transactions.TransactionScope;

namespace TalbeVia.Server.DataLayer.Transactions
{
    internal static class TransactionManager
    {
        #region IDatabaseTransactionManager Members

        public sealed class DatabaseAccessor : IDatabaseTransactionManager
        {
            #region IDatabaseTransactionManager Members

            public void OpenConnection(DatabaseContext context)
            {
             // This only creates the connection and stores it on the context; whether it is
             // already open depends on DataBaseConnection.CreateConnection.
             IDbConnection conn =  DataBaseConnection.CreateConnection();
                context.Connection = conn;
            }

            public void CloseConnection(DatabaseContext context)
            {
                // A context that never received a connection is left alone, and a connection that
                // is already closed is not closed a second time.
                if (context.Connection == null)
                    return;
                if (context.Connection.State != ConnectionState.Closed)
                {
                    context.Connection.Close();
                }
            }

            public void OpenTransaction(DatabaseContext context)
            {
                OpenConnection(context);
                // The transaction is stored on the context so that CreateCommand enlists every
                // later command in it.
                context.Transaction = context.Connection.BeginTransaction();
            }

            public void CommitTransaction(DatabaseContext context)
            {
                // Commit and rollback both close the connection afterwards, so the context cannot
                // be used for further work.
                if ( context.Transaction != null )
                    context.Transaction.Commit();
                CloseConnection(context);
            }

            public void RollbackTransaction(DatabaseContext context)
            {
                if (context.Transaction != null)
                    context.Transaction.Rollback();
                CloseConnection(context);
            }

            #endregion
        }

        #endregion
        // is current execution within a transaction?
        public static bool IsInsideTransaction
        {
            // This is false for a context that only has a connection and no database transaction.
            get { return currentContext != null && currentContext.Transaction != null; }
        }

        public static DatabaseContext CurrentContext
        {
            get { return currentContext; }
        }

        public static DatabaseContext SetContext(DatabaseContext context)
        {
            // Passing null clears the thread's context, and the previous context is returned so
            // that it can be restored later.
            DatabaseContext prev = currentContext;
            currentContext = context;
            return prev;
        }
        public static void RestoreContext(DatabaseContext context)
        {
            currentContext = context;
        }

        // current active transaction
        public static TransactionEntry CurrentTransaction
        {
            get { return currentTransaction; }
        }

        public static IDatabaseTransactionManager DbConnection
        {
            get { return dbConnection; }
        }

        public static TransactionEntry SetTransaction(TransactionEntry transaction)
        {
            TransactionEntry prev = currentTransaction;
            currentTransaction = transaction;
            return prev;
        }

        public static void RestoreTransaction(TransactionEntry transaction)
        {
            currentTransaction = transaction;
        }

        // Create new transaction according with specified mode
        public static ITransactionEntry CreateTransaction(TransactionOptions mode)
        {
            // For example, Required inside an active transaction returns a TransactionEntry that
            // shares its context, while RequiredNew opens a separate connection and transaction.
            switch (mode)
            {
                case TransactionOptions.Required:
                    return RequiredTrasaction();
                case TransactionOptions.RequiredNew:
                    return NewTransaction();
                case TransactionOptions.Suppressed:
                    return SuppressedTransaction();
                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
        }

        public static IDatabaseConnectionScope CreateDatabaseScope()
        {
            // Reuse applies when the thread's context already has a connection, and in that case
            // the returned scope does not own it.
            if (currentContext != null && CurrentContext.Connection != null)
            {
                return new PassThroughScope(CurrentContext);
            }
            else
            {
                // Otherwise a fresh context is opened here, and the DatabaseConnectionScope closes
                // it on Dispose.
                DatabaseContext context = new DatabaseContext();

                DbConnection.OpenConnection(context);

                return new DatabaseConnectionScope(context);
            }
        }

        public static ITransactionalDatabaseConnectionScope CreateTransactionalScope()
        {
            // Required either joins the current transaction or starts a new one, so the result is
            // transactional in both cases.
            return (ITransactionalDatabaseConnectionScope) CreateTransaction(TransactionOptions.Required);
        }

        ///  <summary>
        ///   Create transaction that suppresses current current transaction if any.
        ///  </summary>
        ///  <returns>New TransactionEntry object without any database transaction object. </returns>
        private static ITransactionEntry SuppressedTransaction()
        {
            return new SuppressedScope();
        }
        /// <summary>
        /// This instance is shared by all threads; it has no fields and acts only on the context
        /// passed to each call.
        /// </summary>
        private static IDatabaseTransactionManager dbConnection = new DatabaseAccessor();
        /// <summary>
        /// Because of ThreadStatic, each thread keeps its own context and starts with null.
        /// </summary>
        [ThreadStatic]
        private static DatabaseContext currentContext = null;
        [ThreadStatic]
        private static TransactionEntry currentTransaction = null;

        private static ITransactionEntry NewTransaction()
        {
            DatabaseContext context = new DatabaseContext();
            DbConnection.OpenTransaction(context);
            return new DatabaseTransactionEntry(context);
        }

        private static ITransactionEntry RequiredTrasaction()
        {
            // Joining requires both a database transaction on the current context and a current
            // TransactionEntry; if either is missing, a new transaction is started.
            if (IsInsideTransaction && CurrentTransaction != null)
            {
                // inherit from parent transaction and current connection
                DatabaseContext context = CurrentContext;
                // The entry shares the parent's context, so its commands run on the same
                // connection and transaction.
                return new TransactionEntry(context);
            }
            else
            {
                // create new transaction
                return NewTransaction();
            }
        }
    }

}
