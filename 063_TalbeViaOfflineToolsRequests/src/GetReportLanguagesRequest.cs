/*
 * Stateless request that, on Execute, asks the data manager for the report languages available
 * under the given session and returns that result.
 */
using System;
using TalbeVia.CommonTypes.Client;
using TalbeVia.Offline.Common;


namespace TalbeVia.Offline.Tools.Requests
{
    /// <summary>
    /// Запрос на получение списка языков отчетов
    /// </summary>
    public class GetReportLanguagesRequest : IRequest
    {
        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.GetReportLanguages(sessionId);
        }

        #endregion
    }
}
