/*
 * A transaction entry that commits or rolls back the database transaction of its context. The base
 * class, by contrast, only marks itself done and passes rollbacks to its parent.
 */
using System.Reflection;

using log4net;

using TalbeVia.Server.DataLayer.Transactions;


namespace TalbeVia.Server.DataLayer.Transactions
{
	sealed class DatabaseTransactionEntry : TransactionEntry
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private bool IsFailed { get; set; }

		public DatabaseTransactionEntry(DatabaseContext context): base(context)
		{
		}

		public override void Rollback()
		{
			if (IsCompleted)
			{
				// A rollback after a failed one is ignored, so several nested entries can each
				// roll back up to this one. A rollback after a successful commit throws.
				if (IsFailed) return;
				throw CreateCompletedException();
			}

			IsCompleted = true;
			IsFailed = true;
			DbConnection.RollbackTransaction(CurrentContext);
			log.DebugFormat("Транзакция {0} отменена успешно", ID);
		}

		public override void Complete()
		{
			if (IsCompleted) throw CreateCompletedException();

			// The commit runs before IsCompleted is set, so if it throws the entry stays open and
			// Dispose rolls it back.
			DbConnection.CommitTransaction(CurrentContext);

			IsCompleted = true;
			log.DebugFormat("Транзакция {0} завершена успешно", ID);
		}
	}
}
