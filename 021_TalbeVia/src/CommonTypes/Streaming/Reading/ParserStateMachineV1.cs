/*
 * Tracks a stream parser's position in a nested structure of names, data sets, tables, headers and
 * rows. Shift maps each action and the current state to the next state. Callers feed each parsed
 * token to Shift, and any pair without a transition is ignored, leaving the state and events
 * untouched. Each transition raises OnLeaveState with the state being left, then updates the
 * state, then raises OnEnterState with the new state, all on the caller's thread. Subscriptions
 * are updated without locks, and IsFinal reports when the end has been reached.
 */
using System;

namespace TalbeVia.CommonTypes.Streaming.Reading
{
    /*
 * 
 *           *----->  Initialized ----------> *
 *           |                                |
 *           |                                v
 *           .-----  NameReading <--------    Ended 
 *           |                       |        ^
 *           v                       |        |
 *          NameCompleted ----------- 
 *           .
 *           .      ...
 *           |
 *           v
 *         DataSetReading <-----------------*
 *           |                              |
 *           v                              |
 *         DataTableReading              DataSetCompleted
 *           |                              ^
 *           \<------------------------\    |
 *           |                         |    |
 *           v                         |    |
 *         HeaderReading               |    |
 *           |         |               |    | 
 *           |         v               |    |
 *           |  HeaderCompleted        |    |
 *           v                         |    |
 *         RowsReading                 |    |
 *           | ^   |                   |    |
 *           | \---|---v               |    |
 *           |    RowCompleted |       |    |
 *           |        |       |        |    |
 *           v        |       |        v    |
 *         DataTableCompleted------------  |
 *           ^                            \ |
 *           |                             \|
 *            ------------------------------
 * 
 * */

    /// <summary>
    ///   State machine that controls the order of fetching Data Set's names,
    ///   tables, rows. It also provides events of state change.
    /// </summary>
    internal class ParserStateMachineV1
    {
        /// <summary>
        /// No constructor assigns this field, so it starts at the enum's default value,
        /// Initialized, which is the first member of States.
        /// </summary>
        private States currentState;

        /// <summary>
        /// Handlers for OnLeaveState; each transition invokes them with the state being left, just
        /// before currentState changes.
        /// </summary>
        private EventHandler<StateEventArgs> preChange;
        /// <summary>
        /// Handlers for OnEnterState; each transition invokes them with the new state, just after
        /// currentState changes.
        /// </summary>
        private EventHandler<StateEventArgs> postChange;

        public States CurrentState
        {
            get { return currentState; }
        }

        public bool IsFinal
        {
            get
            {
                // Only Ended counts as final; no action has a transition out of it, so further
                // Shift calls change nothing and raise no events.
                var cs = currentState;

                return (cs == States.Ended);
            }
        }


        /// <summary>
        /// Subscribing uses a compare-and-swap loop instead of a lock: the combined delegate is
        /// written only if the field still holds the delegate read at the start of the pass;
        /// otherwise another thread changed it, and the loop rebuilds from the newer value.
        /// </summary>
        public event EventHandler<StateEventArgs> OnLeaveState
        {
            add
            {
                EventHandler<StateEventArgs> old, current;

                do
                {
                    old = preChange;
                    var @delegate = (EventHandler<StateEventArgs>) Delegate.Combine(old, value);
                    // CompareExchange returns the value it found in the field; if that is not old,
                    // no write happened and the loop tries again.
                    current = System.Threading.Interlocked.CompareExchange(ref preChange, @delegate, old);
                } while (current != old);
            }

            // Removing uses the same retry loop; Delegate.Remove returns the list unchanged when
            // value was never added, so removing an unknown handler leaves the subscriptions as
            // they were.
            remove
            {
                EventHandler<StateEventArgs> old, current;

                do
                {
                    old = preChange;
                    var @delegate = (EventHandler<StateEventArgs>) Delegate.Remove(old, value);
                    current = System.Threading.Interlocked.CompareExchange(ref preChange, @delegate, old);
                } while (current != old);
            }
        }

        /// <summary>
        /// The same lock-free scheme as OnLeaveState, applied to the handlers raised after a
        /// transition.
        /// </summary>
        public event EventHandler<StateEventArgs> OnEnterState
        {
            add
            {
                EventHandler<StateEventArgs> old, current;

                do
                {
                    old = postChange;
                    var @delegate = (EventHandler<StateEventArgs>) Delegate.Combine(old, value);
                    current = System.Threading.Interlocked.CompareExchange(ref postChange, @delegate, old);
                } while (current != old);
            }

            remove
            {
                EventHandler<StateEventArgs> old, current;

                do
                {
                    old = postChange;
                    var @delegate = (EventHandler<StateEventArgs>) Delegate.Remove(old, value);
                    current = System.Threading.Interlocked.CompareExchange(ref postChange, @delegate, old);
                } while (current != old);
            }
        }

        /// <summary>
        /// Looks up the action first and then the current state; any pair not listed below falls
        /// out of the inner switch with no state change and no events, for example DataRow while in
        /// DataTableReading.
        /// </summary>
        public void Shift(Actions action)
        {
            // Trace for one named data set with one table, a header and one row: Name, EndTag,
            // DataSet, DataTable, TableHeader, EndTag, DataRow, EndTag, EndTag, EndTag, EndTag
            // moves from Initialized through NameReading, NameCompleted, DataSetReading,
            // DataTableReading, HeaderReading, HeaderCompleted, RowsReading, RowCompleted,
            // DataTableCompleted, DataSetCompleted, and ends at Ended.
            switch (action)
            {
                // EndTag closes whatever is open: a reading state moves to its completed state,
                // and a completed state moves out to the completion of the enclosing level, or to
                // Ended at the top.
                case Actions.EndTag:
                    switch (currentState)
                    {
                        case States.Initialized:
                            // The leave event fires before the assignment, so a handler still sees
                            // the old CurrentState; if a handler throws, the state stays
                            // unchanged.
                            if (preChange != null) preChange(this, new StateEventArgs(States.Initialized));
                            currentState = States.Ended;
                            // The enter event fires after the assignment, so an exception thrown
                            // here leaves the new state in place.
                            if (postChange != null) postChange(this, new StateEventArgs(States.Ended));
                            break;

                        case States.NameCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.NameCompleted));
                            currentState = States.Ended;
                            if (postChange != null) postChange(this, new StateEventArgs(States.Ended));
                            break;

                        case States.NameReading:
                            if (preChange != null) preChange(this, new StateEventArgs(States.NameReading));
                            currentState = States.NameCompleted;
                            if (postChange != null) postChange(this, new StateEventArgs(States.NameCompleted));
                            break;

                        case States.DataSetReading:
                            if (preChange != null) preChange(this, new StateEventArgs(States.DataSetReading));
                            currentState = States.DataSetCompleted;
                            if (postChange != null) postChange(this, new StateEventArgs(States.DataSetCompleted));
                            break;

                        // A table closed before any header goes straight to DataTableCompleted.
                        case States.DataTableReading:
                            if (preChange != null) preChange(this, new StateEventArgs(States.DataTableReading));
                            currentState = States.DataTableCompleted;
                            if (postChange != null) postChange(this, new StateEventArgs(States.DataTableCompleted));
                            break;

                        // EndTag after a completed table closes the data set as well; a DataTable
                        // action here would open another table instead.
                        case States.DataTableCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.DataTableCompleted));
                            currentState = States.DataSetCompleted;
                            if (postChange != null) postChange(this, new StateEventArgs(States.DataSetCompleted));
                            break;

                        // From DataSetCompleted, EndTag finishes the stream, while a Name action
                        // starts a new name instead.
                        case States.DataSetCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.DataSetCompleted));
                            currentState = States.Ended;
                            if (postChange != null) postChange(this, new StateEventArgs(States.Ended));
                            break;

                        case States.HeaderReading:
                            if (preChange != null) preChange(this, new StateEventArgs(States.HeaderReading));
                            currentState = States.HeaderCompleted;
                            if (postChange != null) postChange(this, new StateEventArgs(States.HeaderCompleted));
                            break;

                        // A header followed directly by EndTag, with no rows, completes the table.
                        case States.HeaderCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.HeaderCompleted));
                            currentState = States.DataTableCompleted;
                            if (postChange != null) postChange(this, new StateEventArgs(States.DataTableCompleted));
                            break;

                        // EndTag here closes one row; a second EndTag, from RowCompleted, closes
                        // the table.
                        case States.RowsReading:
                            if (preChange != null) preChange(this, new StateEventArgs(States.RowsReading));
                            currentState = States.RowCompleted;
                            if (postChange != null) postChange(this, new StateEventArgs(States.RowCompleted));
                            break;

                        case States.RowCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.RowCompleted));
                            currentState = States.DataTableCompleted;
                            if (postChange != null) postChange(this, new StateEventArgs(States.DataTableCompleted));
                            break;
                    }
                    break;

                // Names are accepted at the start, after a previous name, or after a completed
                // data set; each time the machine re-enters NameReading.
                case Actions.Name:
                    switch (currentState)
                    {
                        case States.Initialized:
                            if (preChange != null) preChange(this, new StateEventArgs(States.Initialized));
                            currentState = States.NameReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.NameReading));
                            break;

                        case States.NameCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.NameCompleted));
                            currentState = States.NameReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.NameReading));
                            break;

                        case States.DataSetCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.DataSetCompleted));
                            currentState = States.NameReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.NameReading));
                            break;
                    }
                    break;

                // A data set can open only from Initialized or NameCompleted, so after
                // DataSetCompleted a Name action must come first.
                case Actions.DataSet:
                    switch (currentState)
                    {
                        case States.Initialized:
                            if (preChange != null) preChange(this, new StateEventArgs(States.Initialized));
                            currentState = States.DataSetReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.DataSetReading));
                            break;

                        case States.NameCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.NameCompleted));
                            currentState = States.DataSetReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.DataSetReading));
                            break;
                    }
                    break;

                // DataTable opens the first table of a data set, or the next table after a
                // completed one.
                case Actions.DataTable:
                    switch (currentState)
                    {
                        case States.DataSetReading:
                            if (preChange != null) preChange(this, new StateEventArgs(States.DataSetReading));
                            currentState = States.DataTableReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.DataTableReading));
                            break;
          
                        case States.DataTableCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.DataTableCompleted));
                            currentState = States.DataTableReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.DataTableReading));
                            break;
                    }
                    break;

                // A header is accepted only as the first element of a table that is open.
                case Actions.TableHeader:
                    switch (currentState)
                    {
                        case States.DataTableReading:
                            if (preChange != null) preChange(this, new StateEventArgs(States.DataTableReading));
                            currentState = States.HeaderReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.HeaderReading));
                            break;
                    }
                    break;

                // Rows need a completed header: DataRow after HeaderCompleted opens the first row,
                // and DataRow after RowCompleted opens the next one.
                case Actions.DataRow:
                    switch (currentState)
                    {
                        case States.HeaderCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.HeaderCompleted));
                            currentState = States.RowsReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.RowsReading));
                            break;

                        case States.RowCompleted:
                            if (preChange != null) preChange(this, new StateEventArgs(States.RowCompleted));
                            currentState = States.RowsReading;
                            if (postChange != null) postChange(this, new StateEventArgs(States.RowsReading));
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// A new instance is built for every event; for OnLeaveState, State holds the old state,
        /// and for OnEnterState, the new one. The field is public and writable, but changing it
        /// does not affect currentState.
        /// </summary>
        public class StateEventArgs : EventArgs
        {
            public States State;

            public StateEventArgs(States state)
            {
                State = state;
            }
        }
    

        /// <summary>
        /// Declaration order matters: Initialized is first, so it is the zero value that
        /// currentState starts with.
        /// </summary>
        public enum States
        {
            Initialized, NameReading, NameCompleted, DataSetReading, DataTableReading, HeaderReading,
            HeaderCompleted, RowsReading, RowCompleted, DataTableCompleted, DataSetCompleted, Ended
        }

        /// <summary>
        /// Inputs to Shift, each naming the kind of token the parser has met; EndTag closes the
        /// innermost open element.
        /// </summary>
        public enum Actions
        {
            EndTag, Name, DataSet, DataTable, TableHeader, DataRow
        }
    }
}
