/*
 * Tracks how deeply a card is nested in each of its operations, keeping one counter per Methods
 * value, and reports idle/busy transitions. EnterMethod and LeaveMethod, or the scope returned by
 * OpenScope, are meant to be paired. The first entry from a fully idle state raises LeavingIdle,
 * and the last exit back to all zeros raises EnterIdle. The derived flags read these counters to
 * decide whether initialization and refresh may run.
 */
using System;
using System.Linq;

namespace TalbeVia.SmartControls
{
    public class FlexibleCardState
    {
        public enum Methods
        {
            DisplayData,
            AcceptingChanges,
            Saving,
            Changing,
            Callback,
            Disposing,
            /// <summary>
            /// Last only sizes the counter array and is not itself tracked.
            /// </summary>
            Last
        }

        /// <summary>
        /// Set while an idle event is being raised, so enter or leave calls made by a handler do
        /// not raise the events again.
        /// </summary>
        private bool _handlingIdle;
        private readonly int[] _states = new int[(int)Methods.Last];

        public event EventHandler EnterIdle;
        public event EventHandler LeavingIdle;

        public bool IsIdle
        {
            get
            {
                foreach (var state in _states)
                {
                    if (state > 0)
                        return false;
                }
                return true;
            }

        }

        public bool IsInitializeEventEnabled
        {
            // True only at the outermost DisplayData level (count exactly 1) and not during
            // saving.
            get { return Count(Methods.DisplayData) == 1 && !Inside(Methods.Saving); }
        }

        public bool IsCardRefreshEnabled
        {
            get
            {
                // Allows a refresh only while at most one Changing call is open and no other
                // method is active. For example, Changing at 1 with every other counter at 0 gives
                // true.
                return IdleExcept(Methods.Changing)
                    && Count(Methods.Changing) <= 1
                    && !Inside(Methods.Disposing);
            }
        }

        public bool InitializePending { get; set; }

        public bool Inside(Methods method)
        {
            return Count(method) > 0;
        }

        public void EnterMethod(Methods method, bool once)
        {
            // With once set, a repeated entry is ignored and does not raise the count.
            if (once && Inside(method))
                return;
            // The event is raised before the increment, so IsIdle is true there only when every
            // counter is still zero.
            if (_states[(int)method] == 0)
                OnLeaveIdle();
            _states[(int)method]++;
        }

        private void OnLeaveIdle()
        {
            if (_handlingIdle)
                return;

            try
            {
                _handlingIdle = true;
                var handler = LeavingIdle;
                if (handler != null && IsIdle)
                    handler(this, EventArgs.Empty);
            }
            finally
            {
                _handlingIdle = false;
            }
        }

        public void LeaveMethod(Methods method)
        {
            // Leaving a method that was not entered is ignored, so the counts never go negative.
            if (Inside(method))
            {
                var calls = --_states[(int)method];
                if (calls == 0)
                    OnEnterIdle();
            }
        }

        public IDisposable OpenScope(Methods method)
        {
            return new MethodScope(this, method);
        }

        private void OnEnterIdle()
        {
            if (_handlingIdle)
                return;

            try
            {
                _handlingIdle = true;
                var handler = EnterIdle;
                if (handler != null && IsIdle)
                    handler(this, EventArgs.Empty);
            }
            finally
            {
                _handlingIdle = false;
            }
        }

        internal int Count(Methods method)
        {
            return _states[(int)method];
        }

        private bool IdleExcept(params Methods[] except)
        {
            for (int i = 0; i < _states.Length; i++)
                if (!except.Contains((Methods)i) && _states[i] > 0)
                    return false;
            return true;
        }

        private class MethodScope : IDisposable
        {
            private FlexibleCardState _parent;
            private Methods _method;
            public MethodScope(FlexibleCardState parent, Methods method)
            {
                _parent = parent;
                _method = method;
                // Enters with once set to false, so nested scopes each add a level, which Dispose
                // then removes.
                _parent.EnterMethod(method,false);
            }

            public void Dispose()
            {
                _parent.LeaveMethod(_method);
            }
        }
    }
}
