/*
 * Represents a nested transaction scope on a DatabaseContext and keeps TransactionManager's
 * current transaction in step with it. The constructor makes this entry current and keeps the
 * previous one as Parent. Dispose restores Parent as current and rolls back if neither Complete
 * nor Rollback ran. Rollback here walks up through every Parent, so failing a nested scope rolls
 * back the outer ones too. Complete only marks this level done.
 */
using System;
using System.Reflection;

using log4net;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer.PrivateInterfaces;
using TalbeVia.Server.DataLayer.Transactions;

namespace TalbeVia.Server.DataLayer
{
	internal class TransactionEntry : ScopeBase, ITransactionEntry, ITransactionalDatabaseConnectionScope
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public TransactionEntry Parent { get; private set; }

		protected bool IsCompleted { get; set; }

		public TransactionEntry(DatabaseContext context): base(context)
		{
			ID = Guid.NewGuid();
			Parent = TransactionManager.SetTransaction(this);
			log.DebugFormat("Создана транзакция {0}, родительская {1}", ID, Parent);
		}

		public Guid ID { get; set; }

		public virtual void Complete()
		{
			// A second Complete throws. Rollback in this class does not check IsCompleted, so it
			// may follow Complete.
			if (IsCompleted) throw CreateCompletedException();

			IsCompleted = true;
			log.DebugFormat("Вложенная транзакция {0} завершена", ID);
		}

		public virtual void Rollback()
		{
			IsCompleted = true;
			if (Parent != null)
			{
				Parent.Rollback();
			}
			log.DebugFormat("Вложенная транзакция {0} отменена", ID);
		}

		public override void Dispose()
		{
			base.Dispose();

			// Parent is restored before the rollback, so it is current again while the rollback
			// runs up the chain.
			TransactionManager.RestoreTransaction(Parent);

			if (!IsCompleted)
			{
				Rollback ();
			}
		}

		#region ITransactionalDatabaseConnectionScope Members

		System.Data.IDbConnection IDatabaseConnectionScope.Connection
		{
			// Connection and command creation both delegate to CurrentContext.
			get { return CurrentContext.Connection; }
		}


		System.Data.IDbCommand IDatabaseConnectionScope.CreateCommand()
		{
			return CurrentContext.CreateCommand();
		}

		#endregion ITransactionalDatabaseConnectionScope Members

		public override string ToString()
		{
			return ID.ToString();
		}

		protected Exception CreateCompletedException()
		{
			string eMes = String.Format ("Транзакция {0} уже завершена", ID);

			return new ServerException(eMes, log);
		}
	}
}
