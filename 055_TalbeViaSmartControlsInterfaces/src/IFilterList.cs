/*
 * A disposable filter list that raises cancel and delete events and reports its applied filter by
 * Guid.
 */
using System;
using TalbeVia.CommonTypes;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IFilterList : IDisposable
    {
        event EventHandler FilterCancelEvent;
        event EventHandler FilterDeleteEvent;
        Guid AppliedFilterID { get; }
    }
}
