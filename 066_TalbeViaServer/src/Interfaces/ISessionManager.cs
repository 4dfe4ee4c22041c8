/*
 * Declares a disposable registry of sessions keyed by Guid, with add, lookup, close, periodic
 * state checks and timestamp saving.
 */
using System;
using System.IdentityModel.Selectors;

namespace TalbeVia.Server.Interfaces
{
    public interface ISessionManager : IDisposable
    {
        ISession Add(ISession newSession);
        ISession GetSession(Guid sessionGuid);
        bool Close(Guid sessionGuid);
        void CheckSessionStates();
        void SaveSessionStamps();
    }
}
