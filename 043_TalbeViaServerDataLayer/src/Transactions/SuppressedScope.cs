using System;

namespace TalbeVia.Server.DataLayer.Transactions
{
    /// <summary>
    /// Scope that suppresses the current transaction: inside it the thread has an empty context and
    /// no current transaction, so a Required transaction opened there starts its own. Dispose puts
    /// the previous context and transaction back. There is nothing to commit or undo here, so
    /// Complete and Rollback change nothing.
    /// </summary>
    internal sealed class SuppressedScope : ScopeBase, ITransactionEntry
    {
        private readonly TransactionEntry _suppressed;

        public SuppressedScope() : base(new DatabaseContext())
        {
            ID = Guid.NewGuid();
            _suppressed = TransactionManager.SetTransaction(null);
        }

        public Guid ID { get; set; }

        public void Complete()
        {
        }

        public void Rollback()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            TransactionManager.RestoreTransaction(_suppressed);
        }
    }
}
