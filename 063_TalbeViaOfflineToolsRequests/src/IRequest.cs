/*
 * Commands execute against an IDataManager within a session, returning RequestResult.
 */
using System;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public interface IRequest
    {
        RequestResult Execute(Guid sessionId, IDataManager dataManager);
    }
}
