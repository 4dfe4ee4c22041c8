/*
 * Declares contracts for a data source that opens and closes sessions, takes and releases object
 * locks per user and transaction, checks operation, object and file rights for a session, creates
 * transactions and builds read queries from an entity and a constraint. ICallQuery extends a query
 * with a repository method and its named arguments.
 */
using TalbeVia.Repository;

namespace TalbeVia.Server.DataLayer
{
    public interface ICallQuery : IQuery
    {
        TalbeVia.Repository.Interfaces.IMethod Method { get; }
        System.Collections.Generic.IDictionary<string, object> Arguments { get; }
    }

    public interface IDataManager : IDataSource
    {
        long CreateSession(long userID, long realUserID, System.Guid sessionGuid, System.Version clientVersion, TalbeVia.CommonTypes.ClientType clientType);
        /// <summary>
        /// Session IDs are long here but decimal in the rights checks and CheckUserStatus, so
        /// callers convert between the two.
        /// </summary>
        void CloseSession(long sessionID);
        bool Lock(decimal objectID, decimal userID, ITransactionEntry transaction);
        bool Unlock(decimal objectID, decimal userID, ITransactionEntry transaction);
        bool UnlockAll(decimal userID);
        bool CheckOper(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction);
        bool CheckRightEx(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction);
        bool CheckFileRight(string operTypeName, decimal sessionID, decimal objectID, ITransactionEntry transaction);
        ITransactionEntry CreateTransaction();
        IReadQuery CreateReadQuery(TalbeVia.Repository.IEntity entity, TalbeVia.Repository.IConstraint constraint);
        bool CheckUserStatus(decimal sessionID, decimal userID, decimal userPhID);
    }
}
