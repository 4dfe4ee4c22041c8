namespace TalbeVia.Server.DataLayer.PrivateInterfaces
{
    /// <summary>
    /// A transaction that also owns the connection its commands run on.
    /// </summary>
    public interface ITransactionalDatabaseConnectionScope : ITransactionEntry, IDatabaseConnectionScope
    {
    }
}
