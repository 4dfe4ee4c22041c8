/*
 * Base class for request filters arranged in a chain, where each filter holds a reference to the
 * next one. By default it forwards request processing, transaction creation, commit and rollback
 * to that next filter. Derived filters override the ProcessRequest overloads to act before or
 * after forwarding. The session, locking and rights members of IDataManager are implemented
 * explicitly and throw NotImplementedException, so a filter cannot serve them. NextFilter must be
 * set before any forwarding member is called.
 */
namespace TalbeVia.Server.DataLayer
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;

    using TalbeVia.CommonTypes;
    using TalbeVia.Server.Repository.Interfaces.Extensions;
    using TalbeVia.Repository;

    using log4net;

    internal abstract class EmptyDataRequestFilter : IDataRequestFilter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Target of every forwarded call; all forwarding members use it without a null check.
        /// </summary>
        private IDataRequestFilter _nextFilter;

        protected EmptyDataRequestFilter()
        {
            log.Debug("Конструктор");
        }

        public IDataRequestFilter NextFilter
        {
            get
            {
                return _nextFilter;
            }

            set
            {
                _nextFilter = value;
            }
        }

        long IDataManager.CreateSession(long userID, long realUserID, Guid sessionGuid, Version clientVersion, ClientType clientType)
        {
            // Through a filter, the session, lock, rights and read-query members of IDataManager
            // only throw.
            throw new NotImplementedException();
        }

        void IDataManager.CloseSession(long sessionID)
        {
            throw new NotImplementedException();
        }

        bool IDataManager.Lock(decimal objectID, decimal userID, ITransactionEntry transaction)
        {
            throw new NotImplementedException();
        }

        bool IDataManager.Unlock(decimal objectID, decimal userID, ITransactionEntry transaction)
        {
            throw new NotImplementedException();
        }

        bool IDataManager.UnlockAll(decimal userID)
        {
            throw new NotImplementedException();
        }

        bool IDataManager.CheckUserStatus(decimal sessionID, decimal userID, decimal userPhID)
        {
            throw new NotImplementedException();
        }

        bool IDataManager.CheckOper(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction)
        {
            throw new NotImplementedException();
        }

        bool IDataManager.CheckRightEx(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction)
        {
            throw new NotImplementedException();
        }

        bool IDataManager.CheckFileRight(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction)
        {
            throw new NotImplementedException();
        }

        ITransactionEntry IDataManager.CreateTransaction()
        {
            log.Debug("Метод CreateTransaction()");
            // Transaction creation is delegated down the chain, so the transaction comes from
            // whichever filter or source ends the chain.
            return _nextFilter.CreateTransaction();
        }

        IReadQuery IDataManager.CreateReadQuery(IEntity entity, IConstraint constraint)
        {
            throw new NotImplementedException();
        }

        public virtual void ProcessRequest(DataRequest request, TalbeVia.Server.DataLayer.Interfaces.IServerDataReceiver receiver, long requestID)
        {
            log.Debug("Метод ProcessRequest(DataRequest,IServerDataReceiver,long)");
            // The default leaves the request and receiver as they are; overrides call this to
            // continue down the chain.
            _nextFilter.ProcessRequest(request, receiver, requestID);
        }

        public virtual void ProcessRequest(ITransactionEntry transaction, DataRequest request, TalbeVia.Server.DataLayer.Interfaces.IServerDataReceiver receiver, long requestID)
        {
            log.Debug("Метод ProcessRequest(ITransactionEntry,DataRequest,IServerDataReceiver)");
            // Same forwarding for the transactional overload, passing the transaction on
            // unchanged.
            _nextFilter.ProcessRequest(transaction, request, receiver, requestID);
        }

        void IDataSource.CommitTransaction(ITransactionEntry transaction)
        {
            log.Debug("Метод CommitTransaction");
            // Commit and rollback go down the chain so that the filter which created the
            // transaction finishes it.
            _nextFilter.CommitTransaction(transaction);
        }

        void IDataSource.RollbackTransaction(ITransactionEntry transaction)
        {
            log.Debug("Метод RollbackTransaction");
            _nextFilter.RollbackTransaction(transaction);
        }
    }
}
