/*
 * Receives events from an async operation service: method-call and list-operation results, plus a
 * private Action callback to post.
 */
using System;

using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;

namespace TalbeVia.SmartControls.AsyncLoad
{
    public interface IAsyncEventSink
    {
        void FireMethodEvent(IAsyncOperationService sender, CallMethodEventArgs args);
        void FireListEvent(IAsyncOperationService sender, ListOperationEventArgs args);
        void PostPrivateEvent(IAsyncOperationService sender, Action callback);
    }
}
