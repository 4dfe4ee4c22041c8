using System;
using System.Collections.Generic;
using System.Data;

namespace TalbeVia.Common.ServerExtensibility
{
    /// <summary>
    /// Транзакция, открытая для модуля расширения: завершается CompleteTransaction или
    /// RollbackTransaction до Dispose.
    /// </summary>
    public interface IDbContext : IDisposable
    {
        void CompleteTransaction();
        void RollbackTransaction();
    }

    /// <summary>
    /// Доступ модулей расширения сервера к данным: создание, удаление и чтение объектов по имени
    /// сущности.
    /// </summary>
    public interface IDataManager
    {
        IDisposable CreateConnectionScope();
        IDbContext CreateTransactionScope();
        long CreateObject(Guid sessionID, string entityName, IDictionary<string, object> members);
        void DeleteObject(Guid sessionID, string entityName, IDictionary<string, object> members);
        DataSet GetObjectList(Guid sessionID, string entityName, string constraint, int skip, int count, params string[] members);
    }
}
