/*
 * A callback that receives the current time and returns a bool, which WatchDogInterceptor's timer
 * sets when it acts.
 */
using System;

namespace TalbeVia.Server.Subsystem32
{
    public interface ITimerCallback
    {
        bool OnTimer(DateTime now);
    }
}
