/*
 * Holds the connection and optional transaction that a scope works on, and builds commands bound
 * to both with the shared SQL timeout.
 */
using System.Data;

namespace TalbeVia.Server.DataLayer.Transactions
{
    internal sealed class DatabaseContext
    {
        public IDbConnection Connection { get; set; }
        public IDbTransaction Transaction { get; set; }

        public IDbCommand CreateCommand()
        {
            
            // If no connection has been assigned yet, the method returns null instead of throwing,
            // so callers must check the result.
            if(Connection == null)
            {
                return null;
            }
            IDbCommand res = Connection.CreateCommand();
            res.CommandTimeout = DataBaseConnection.SqlTimeout;
            res.Transaction = Transaction;
            return res;
        }
    }
}
