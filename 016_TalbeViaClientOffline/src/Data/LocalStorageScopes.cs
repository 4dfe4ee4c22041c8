/*
 * Hands out open SQLite connections through a pool and scopes their use on the current thread.
 * DbConnectionFactory is the pool's factory. TransactionScope keeps a thread-static chain of open
 * scopes: the outermost one for a pool takes a connection and begins the real transaction, and
 * nested ones for the same pool share it. ConnectionScope borrows the innermost transaction's
 * connection when it belongs to the same pool, and otherwise takes its own from the pool. A
 * scope's Connection is only usable between its construction and its Dispose, after which a pooled
 * connection goes back to the pool.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Открытые подключения к БД локального хранилища для пула подключений.
    /// </summary>
    internal class DbConnectionFactory : IPoolableObjectFactory<DbConnection>
    {
        private readonly string _connectionString;

        public DbConnectionFactory(string connectionString)
        {
            _connectionString = connectionString;
        }

        public DbConnection Create()
        {
            // The connection is opened before it is handed to the pool, so Valid can later reject
            // it simply by checking that it is still open.
            var connection = new SQLiteConnection(_connectionString);
            connection.Open();
            return connection;
        }

        public bool Valid(DbConnection obj)
        {
            return obj.State == ConnectionState.Open;
        }

        public void Destroy(DbConnection obj)
        {
            obj.Dispose();
        }
    }

    /// <summary>
    /// Подключение из пула на время области; по ее окончании возвращается в пул. Внутри открытой в
    /// этом потоке транзакции область берет подключение транзакции, чтобы видеть ее изменения.
    /// </summary>
    internal class ConnectionScope : IConnectionScope
    {
        private readonly ObjectPool<DbConnection> _pool;
        private readonly bool _ownsConnection;

        public ConnectionScope(ObjectPool<DbConnection> pool)
        {
            _pool = pool;
            var ambient = TransactionScope.Current;
            // Only the innermost TransactionScope of this thread is compared; sharing its
            // connection lets reads here see that transaction's uncommitted writes.
            if (ambient != null && ambient.Pool == pool)
            {
                Connection = ambient.Connection;
            }
            else
            {
                Connection = pool.Get();
                // A borrowed transaction connection is left unowned so that Dispose does not
                // return it to the pool while the transaction still uses it.
                _ownsConnection = true;
            }
        }

        public DbConnection Connection { get; private set; }

        public void Dispose()
        {
            if (_ownsConnection && Connection != null)
                _pool.Return(Connection);
            // Clearing Connection makes a second Dispose do nothing, so the connection is never
            // returned twice.
            Connection = null;
        }
    }

    /// <summary>
    /// Транзакция на подключении из пула. Без <see cref="Complete"/> при освобождении откатывается.
    /// Область, открытая внутри другой в том же потоке, входит во внешнюю транзакцию: фиксирует ее
    /// внешняя область, а незавершенная внутренняя помечает внешнюю к откату.
    /// </summary>
    internal class TransactionScope : ITransactionScope
    {
        /// <summary>
        /// ThreadStatic gives each thread its own chain, so transactions on different threads never
        /// join each other.
        /// </summary>
        [ThreadStatic]
        private static TransactionScope _current;

        private readonly TransactionScope _outer;
        private readonly DbTransaction _transaction;
        private bool _completed;
        private bool _rollbackOnly;
        private bool _disposed;

        public TransactionScope(ObjectPool<DbConnection> pool)
        {
            Pool = pool;
            if (_current != null && _current.Pool == pool)
            {
                _outer = _current;
                // A nested scope starts no DbTransaction; its _transaction stays null and it
                // commits nothing itself.
                Connection = _outer.Connection;
            }
            else
            {
                Connection = pool.Get();
                try
                {
                    _transaction = Connection.BeginTransaction();
                }
                catch
                {
                    // If BeginTransaction throws, the connection goes back to the pool before the
                    // rethrow, and _current is not yet changed.
                    pool.Return(Connection);
                    throw;
                }
            }
            _previous = _current;
            _current = this;
        }

        private readonly TransactionScope _previous;

        internal static TransactionScope Current
        {
            get { return _current; }
        }

        internal ObjectPool<DbConnection> Pool { get; private set; }

        public DbConnection Connection { get; private set; }

        public void Complete()
        {
            _completed = true;
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            // Restoring the previous scope first lets the next scope opened on this thread see the
            // correct outer transaction.
            _current = _previous;

            if (_outer != null)
            {
                if (!_completed)
                    _outer._rollbackOnly = true;
                return;
            }

            try
            {
                if (_completed && !_rollbackOnly)
                    _transaction.Commit();
                else
                    _transaction.Rollback();
            }
            finally
            {
                _transaction.Dispose();
                // The finally block returns the connection even when Commit or Rollback throws.
                Pool.Return(Connection);
            }
        }
    }
}
