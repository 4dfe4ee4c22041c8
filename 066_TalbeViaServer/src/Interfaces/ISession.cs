using System;

using TalbeVia.CommonTypes.Authorization;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.Server.Interfaces
{
    /// <summary>
    /// User session on the server, holding its requests and its access and delete times.
    /// </summary>
    public interface ISession
    {
        long DatabaseID { get; }
        Guid ID { get; }
        IUserData UserData { get; }
        DateTime LastAccessTime { get; }
        DateTime DeleteTime { get; }
        /// <summary>
        /// Nullable: these stay null when no deputy period is set for the session.
        /// </summary>
        DateTime? StartDeputyTime { get; }
        DateTime? EndDeputyTime { get; }

        object ExecuteRequest(Processing.IRequest request);
        /// <summary>
        /// Runs XML requests; the returned request can be looked up again by its ID.
        /// </summary>
        IServerRequest ExecuteRequest(System.Xml.XmlReader requestXml, bool fullResponce, Guid requestGuid, DataLayer.Interfaces.IRequestContext context);
        IServerRequest GetRequestByID(long requestID);

        bool IsValid();
        bool IsClosed();
        void UpdateAccessTime();
        /// <summary>
        /// checkValidity controls whether the session's validity is checked while its requests are
        /// cleared.
        /// </summary>
        void ClearRequests(bool checkValidity);
        void CancelRequest(long requestID);
        /// <summary>
        /// Проверяет время сохранения в БД
        /// </summary>
        bool ShouldSaveTimestamp(DateTime nextSaveTime);
        /// <summary>
        /// Восстановить время последнего доступа
        /// При этом удалится инфо о времени последнего сохранения в БД признак того, что 
        /// необходимо чтобы активность сеанса была сохранена в БД 
        /// </summary>
        void RestoreAccessTime(DateTime accessTime);

        void Close();
    }
}
