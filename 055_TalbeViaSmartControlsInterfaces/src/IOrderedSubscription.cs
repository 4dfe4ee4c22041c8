/*
 * A disposable subscription with a settable Handled flag and a read-only IsActive state.
 */
using System;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IOrderedSubscription : IDisposable
    {
        bool Handled { get; set; }
        bool IsActive { get; }
    }
}
