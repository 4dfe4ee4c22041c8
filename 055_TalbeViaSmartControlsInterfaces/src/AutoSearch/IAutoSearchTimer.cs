/*
 * Timer contract: Start takes a delay, an integer timestamp and an int callback; Stop ends it.
 */
using System;

namespace TalbeVia.SmartControls.Interfaces.AutoSearch
{
    public interface IAutoSearchTimer
    {
        void Start(TimeSpan delay, int timestamp, Action<int> callback);
        void Stop();
    }
}
