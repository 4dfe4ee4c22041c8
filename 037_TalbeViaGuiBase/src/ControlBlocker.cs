using System;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Utility for blocking access to button or other form controls while operation is in progress
    /// </summary>
    public sealed class ControlBlocker : IControlBlocker
	{
        /// <summary>
        /// Interface of block object. Disposing it will reset the blocking.
        /// </summary>
	    public interface IScope : IDisposable
	    {
	        /// <summary>
	        /// Returns false when this block is currently not active (for example, because it was created
	        /// when another block was still active with a different underlying <see cref="ControlBlocker"/>
	        /// </summary>
	        bool Enabled { get; }
	    }

	    /// <summary>
	    /// A block takes the owner's lock only when the owner is free; otherwise it stays inactive
	    /// and its Dispose does nothing, so nested scopes never release the outer lock early.
	    /// </summary>
	    private sealed class Block : IScope
	    {
            private ControlBlocker _owner;
            private readonly Control _control;
            private bool _locked;
	        private bool _controlDisabled;

            public Block(ControlBlocker owner, Control control)
	        {
                _owner = owner;
                _control = control;

	            // Nested scope: leaves _locked false, so Enabled reports false and Dispose is a
	            // no-op.
	            if (owner.Locked)
	            {
                    return;
	            }

                _owner._locked = true;
                _locked = true;

                // Only a control that was enabled at entry is disabled, so Dispose never
                // re-enables a control that something else had disabled.
                if (_control != null && _control.Enabled)
                {
                    _control.Enabled = false; 
                    _controlDisabled = true;
                }
	        }

	        public void Dispose()
	        {
	            if (!_locked)
	            {
	                return;
	            }

	            // The lock is released before the control is re-enabled, so queued actions run
	            // while the control is still disabled.
	            _owner.ReleaseLock();

	            if (_controlDisabled)
	            {
	                _control.Enabled = true;
	            }
	        }

	        public bool Enabled
	        {
	            get { return _locked; }
	        }
	    }

        /// <summary>
        /// If true, idle state event will be handled to release actions. If false, this can only be done explicitly.
        /// </summary>
	    private readonly bool _honorIdle;
        private bool _locked;
        private ActionCollection _actions;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="honorIdle"></param>
        public ControlBlocker(bool honorIdle)
		{
			_honorIdle = honorIdle;
		}

        /// <summary>
        /// List of actions which should be executed once there is no block
        /// </summary>
        private ActionCollection Actions
        {
            // The collection is created on first use only, so a blocker that never queues anything
            // has nothing to dispose or notify.
            get { return _actions ?? (_actions = new ActionCollection(this, _honorIdle)); }
        }

		public bool Locked
		{
			get { return _locked; }
		}

        /// <summary>
        /// Blocker implementation which does nothing. <see cref="Locked"/> is set to True all the time.
        /// </summary>
        public static IControlBlocker NoBlocker
        {
            get { return _noBlocker;}
        }
        private static readonly IControlBlocker _noBlocker = new ControlNoBlocker();

        /// <summary>
        /// Reports Locked as true, yet hands out scopes that are always Enabled and runs foreground
        /// actions at once; background and keyed actions are dropped.
        /// </summary>
        private sealed class ControlNoBlocker : IControlBlocker
        {
            void IDisposable.Dispose()
            {}

            public bool Locked
            {
                get { return true; }
            }

            public IScope Scope()
            {
                return new NoBlock();
            }

            public IScope EventScope(object sender)
            {
                return new NoBlock();
            }

            public IScope Scope(Control linkedControl)
            {
                return new NoBlock();
            }

            public void WhenFree(Action action, bool background)
            {
                if (!background && action != null)
                {
                    action();
                }
            }

            public void Delayed(TimeSpan delay, Action action, bool background)
            {
                if (!background && action != null)
                {
                    action();
                }
            }

            public void KeyedAction(string key, TimeSpan delay, Action action)
            {
            }

            class NoBlock : IScope
            {
                public void Dispose() { }
                public bool Enabled { get { return true; } }
            }
        }

        /// <summary>
		/// Starts a block operation
		/// </summary>
		/// <returns></returns>
		public IScope Scope()
		{
		    // No linked control, so this scope only sets the lock flag and disables nothing.
		    return new Block(this, null);
		}

        /// <summary>
        /// Starts a block operation, but can retrieve a linked control from the event, so it can avoid double activation.
        /// This function takes the sender and pretends it is a control - if it is not, it behaves exactly the same way as
        /// normal scope.
        /// </summary>
        /// <returns></returns>
        public IScope EventScope(object sender)
        {
            // A sender that is not a Control becomes null, which gives the same behaviour as
            // Scope().
            return new Block(this, sender as Control);
        }

		/// <summary>
		/// Starts a block operation, with option of pointing to the a control that will be disabled during the block
		/// </summary>
		/// <param name="linkedControl"></param>
		/// <returns></returns>
		public IScope Scope(Control linkedControl)
		{
		    return new Block(this, linkedControl);
		}

        /// <summary>
        /// Function will be executed as soon as the block operation is finished. If block is not active, action is executed immediately.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="background">If true, action is treated as background operation, which is dropped in some circumstances (e.g. when other action operations are
        /// already queued)</param>
        public void WhenFree(Action action, bool background)
		{
            Actions.Push(action, background);
		}

        public void Delayed(TimeSpan delay, Action action, bool background)
        {
            Actions.PushDelayed(delay, action, background);
        }

        public void KeyedAction(string key, TimeSpan delay, Action action)
        {
            Actions.PushKeyed(key, delay, action);
        }

        public void Dispose()
        {
            if (_actions != null)
            {
                _actions.Dispose();
            }
        }

        /// <summary>
        /// Called only from an active Block's Dispose; clearing the flag first lets queued actions
        /// see the blocker as free.
        /// </summary>
        private void ReleaseLock()
		{
			_locked = false;
            if (_actions != null)
            {
                _actions.OnFree();   
            }
		}

        /// <summary>
        /// Notifie the blocking that there is a possibility to execute the background operations.
        /// </summary>
		public void OnIdle()
		{
            // Idle work is skipped while a block is active; it is picked up again when the lock is
            // released.
            if (_actions != null && !_locked)
            {
                _actions.OnIdle();
            }
		}
	}

    /// <summary>
    /// Extender for <see cref="IControlBlocker"/> with some extra variants of methods. 
    /// </summary>
    public static class IControlBlockerExtender
    {
        public static void WhenFree(this IControlBlocker blocker, Action action)
        {
            // The short form queues the action as a background action, which can be dropped.
            blocker.WhenFree(action, true);
        }

        public static void Delayed(this IControlBlocker blocker, TimeSpan delay, Action action)
        {
            blocker.Delayed(delay, action, true);            
        }
    }
}
