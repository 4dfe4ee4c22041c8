/*
 * Acts as the last link of a chain of data request filters, handing data requests and transaction
 * rollback to the database connection given to its constructor. It refuses to be given a successor
 * filter. Transactions are created through TransactionManager and committed by the transaction
 * entry itself, while rollback goes to the connection. The request path therefore runs from the
 * chain into ProcessRequest, which picks the transactional or plain call on the connection
 * depending on whether a transaction is present. Each delegating method writes entry and exit
 * debug records through one static logger shared by all instances.
 */
using System;
using System.Reflection;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Transactions;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Фильтр запросов данных к БД
    /// </summary>
    internal sealed class DatabaseDataRequestFilter : IDataRequestFilter, IDataManager, IDataSource
    {
        #region IDataSource
        /// <summary>
        /// Соединение с СУБД
        /// </summary>
        private IDataSource dbConnection;

        /// <summary>
        /// Соединение с СУБД
        /// </summary>
        private IDataSource DataBaseConnection
        {
            // Each read is logged. The backing field is assigned only in the constructor, so every
            // delegated call in this class reaches the same connection object.
            get
            {
                log.Debug("Свойство DataBaseConnection, get");
                return dbConnection;
            }
        }
        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="dataBaseConnection">Соединение с БД</param>
        public DatabaseDataRequestFilter(DataBaseConnection dataBaseConnection)
        {
            log.Debug("Конструктор, вход");
            // The concrete connection is kept only as IDataSource, and the constructor does no
            // null check. A null argument is stored as is, and no error is raised at this point.
            dbConnection = dataBaseConnection;
            log.Debug("Конструктор, выход");
        }

        #endregion

        #region IDataRequestFilter Members

        /// <summary>
        /// Следующий фильтр запросов в цепочке
        /// </summary>
        public IDataRequestFilter NextFilter
        {
            get
            {
                // Always null, because nothing can follow this filter in the chain.
                return null;
            }

            set
            {
                // Assigning null is silently accepted, so code that clears the link still works.
                // Any non-null filter raises ServerException, which keeps this filter at the end
                // of the chain.
                if (value != null)
                    throw new TalbeVia.Common.Interfaces.Exceptions.ServerException("Попытка поставить DatabaseDataRequestFilter не последним в списке фильтров запросов!", log);
            }
        }

        #region Заглушки

        /// <summary>
        /// Создать Сессию на сервере
        /// </summary>
        public long CreateSession(long userID, long realUserID, Guid sessionGuid, Version clientVersion, TalbeVia.CommonTypes.ClientType clientType)
        {
            throw new NotImplementedException("Метод не реализован");
        }
        /// <summary>
        /// Закрытие сессии
        /// </summary>
        public void CloseSession(long sessionID)
        {
            throw new NotImplementedException("Метод не реализован");
        }
        /// <summary>
        /// Блокировка объекта
        /// </summary>
        public bool Lock(decimal objectID, decimal userID, ITransactionEntry transaction)
        {
            return false;
        }

        /// <summary>
        /// Разблокировка объекта
        /// </summary>
        public bool Unlock(decimal objectID, decimal userID, ITransactionEntry transaction)
        {
            return false;
        }

        /// <summary>
        /// Разблокировка объектов
        /// </summary>
        public bool UnlockAll(decimal userID)
        {
            return false;
        }
        /// <summary>
        /// Проверка статуса пользователя
        /// </summary>
        public bool CheckUserStatus(decimal sessionID, decimal userID, decimal userPhID)
        {
            return false;
        }

        /// <summary>
        /// Проверка операции
        /// </summary>
        public bool CheckOper(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction)
        {
            return false;
        }
        /// <summary>
        /// Проверка операции
        /// </summary>
        public bool CheckRightEx(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction)
        {
            return false;
        }

        /// <summary>
        /// Проверка прав на файл по id
        /// </summary>
        public bool CheckFileRight(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction)
        {
            return false;
        }
        /// <summary>
        /// создать транзакцию
        /// </summary>
        public ITransactionEntry CreateTransaction()
        {
            log.Debug("Метод CreateTransaction(), вход");
            // The entry is created with the Required option. This same entry is what callers later
            // pass to ProcessRequest, CommitTransaction or RollbackTransaction.
            ITransactionEntry retValue = TransactionManager.CreateTransaction(TransactionOptions.Required);
            log.Debug("Метод CreateTransaction(), выход");

            return retValue;
        }
        #endregion
        #endregion

        #region IDataManager
        /// <summary>
        /// Создает чтение
        /// </summary>
        /// <param name="entity">Сущность</param>
        /// <param name="constraint">Constraints</param>
        /// <returns></returns>
        public IReadQuery CreateReadQuery(TalbeVia.Repository.IEntity entity, TalbeVia.Repository.IConstraint constraint)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Проверка пароля
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool CheckPassword(string login, string password)
        {
            throw new NotImplementedException();
        }
        #region DataBase Transaction

        /// <summary>
        /// завершить транзакцию
        /// </summary>
        public void CommitTransaction(ITransactionEntry transaction)
        {
            log.Debug("Метод CommitTransaction(TransactionEntry), вход");
            // The null check comes before the cast below. A non-null entry that does not implement
            // ITransactional would instead fail there with InvalidCastException, which is not
            // logged here.
            if (transaction == null)
            {
                log.Error("Передан неверный дескриптор транзакции!");
                log.Debug("Метод CommitTransaction(TransactionEntry), выход с исключением");
                throw new TalbeVia.Common.Interfaces.Exceptions.ServerException("Передан неверный дескриптор транзакции!", log);
            }
            ((ITransactional)transaction).Complete();
            log.Debug("Метод CommitTransaction(TransactionEntry), выход");
        }

        /// <summary>
        /// Обработать запрос
        /// </summary>
        public void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            log.Debug("Метод ProcessRequest(TransactionEntry, RequestInfo), вход");
            // A null transaction means "run without a transaction". For example,
            // ProcessRequest(null, req, rcv, 7) ends up as DataBaseConnection.ProcessRequest(req,
            // rcv, 7). On that path the exit record below is not written, because the plain
            // overload logs its own entry and exit.
            if (transaction == null)
            {
                log.Debug("Метод ProcessRequest(TransactionEntry, RequestInfo), нет транзакции, трансфер на обычный метод.");
                ProcessRequest(request, receiver, requestID);
                return;
            }
            // The transaction, request, receiver and requestID are passed unchanged. How results
            // reach the receiver is decided by the connection.
            DataBaseConnection.ProcessRequest(transaction, request, receiver, requestID);
            log.Debug("Метод ProcessRequest(TransactionEntry, RequestInfo), выход");
        }

        /// <summary>
        /// Откатить транзакцию
        /// </summary>
        public void RollbackTransaction(ITransactionEntry transaction)
        {
            log.Debug("Метод RollbackTransaction(TransactionEntry), вход");
            // Unlike CommitTransaction there is no null check here, so whatever entry is passed
            // goes straight to the connection, which decides how to handle it.
            DataBaseConnection.RollbackTransaction(transaction);
            log.Debug("Метод RollbackTransaction(TransactionEntry), выход");
        }

        #endregion

        /// <summary>
        /// Обработать запрос
        /// </summary>
        public void ProcessRequest(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            log.Debug("Метод ProcessRequest(RequestInfo), вход");
            // The non-transactional path passes the request, receiver and requestID unchanged to
            // the connection. The transactional overload also lands here when it is given a null
            // transaction.
            DataBaseConnection.ProcessRequest(request, receiver, requestID);
            log.Debug("Метод ProcessRequest(RequestInfo), выход");
        }
        #endregion


        #region Логгер
        /// <summary>
        /// Логгер
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

    }
}
