/*
 * Describes what a state-driven sync step asks for next: either a terminal action with a time for
 * the next run, or a continuation to a numbered state with new requests to create. The two static
 * factories are the only way to set the properties, since every setter is private.
 */
namespace TalbeVia.Client.Offline.Sync
{
    using System;

    public class ProcessResult
    {
        public static ProcessResult Complete(PostProcessAction action, DateTime nextRun)
        {
            // Only the six terminal actions are accepted here. Passing Continue or any other
            // action throws InvalidOperationException, so a terminal result never carries a next
            // state or request data.
            if ((((action == PostProcessAction.Complete) || (action == PostProcessAction.CompleteAndRemove)) || ((action == PostProcessAction.Fail) || (action == PostProcessAction.CompleteIfLast))) || ((action == PostProcessAction.FailIfLast) || (action == PostProcessAction.RemoveIfLast)))
            {
                return new ProcessResult { Action = action, NextState = 0, RequestData = null, NextRun = new DateTime?(nextRun) };
            }
            throw new InvalidOperationException("В фабричный метод класса ProcessResult был передан Action не являющийся завершающим действием");
        }

        /// <summary>
        /// Continuation results have no NextRun. `params` lets callers pass zero or more requests;
        /// with none, RequestData is an empty array, not null.
        /// </summary>
        public static ProcessResult Continue(int nextState, params CreateRequestData[] requests)
        {
            return new ProcessResult { Action = PostProcessAction.Continue, NextState = nextState, RequestData = requests, NextRun = null };
        }

        public PostProcessAction Action { get; private set; }

        public int NextState { get; private set; }

        public DateTime? NextRun { get; private set; }

        public CreateRequestData[] RequestData { get; private set; }
    }
}
