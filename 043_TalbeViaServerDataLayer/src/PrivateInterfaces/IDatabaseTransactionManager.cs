/*
 * Declares paired open and close calls for a connection, plus open, commit and rollback calls for
 * a transaction, each taking a DatabaseContext.
 */
using TalbeVia.Server.DataLayer.Transactions;

namespace TalbeVia.Server.DataLayer.PrivateInterfaces
{
    interface IDatabaseTransactionManager
    {
        void OpenConnection(DatabaseContext context);
        void CloseConnection(DatabaseContext context);

        void OpenTransaction(DatabaseContext context);
        void CommitTransaction(DatabaseContext context);
        void RollbackTransaction(DatabaseContext context);
    }
}
