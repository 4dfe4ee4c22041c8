/*
 * A scope that owns a connection opened just for it and closes that connection through
 * DbConnection when disposed.
 */
namespace TalbeVia.Server.DataLayer.Transactions
{
    internal class DatabaseConnectionScope : PassThroughScope
    {
        public DatabaseConnectionScope(DatabaseContext newContext) : base(newContext)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            DbConnection.CloseConnection(CurrentContext);
        }
    }
}
