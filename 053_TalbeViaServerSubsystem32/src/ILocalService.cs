/*
 * Describes a disposable local service that exposes a WinForms application context, a settable
 * shutdown-request flag, and timer registration by returned id.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Server.DataLayer.Interfaces.x86;

namespace TalbeVia.Server.Subsystem32
{
    public interface ILocalService : IDorvaDor32, IDisposable
    {
        ApplicationContext Context { get; }
        bool IsAccessed { get; }
        bool ShutdownRequested { get; set; }

        long RegisterTimer(ITimerCallback target);
        void UnregisterTimer(long id);
    }
}
