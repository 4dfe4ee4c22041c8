/*
 * Extension methods that tie work to a form's closing: disposing an object, running an Action, or
 * running an Action<object> that receives the form. The first two return an IStoppableAction: Stop
 * cancels the pending work and Force runs it at once, and each returns true only while the work is
 * still pending. Their holders hook FormClosed through FormClosedSubscription and drop that
 * subscription once they have run or been stopped. The Action<object> variant hooks Closed
 * directly and returns nothing.
 */
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase.Providers;
using TalbeVia.GuiBase.Subscribers;

namespace System.Windows.Forms
{
    public static class FormHelpers
    {
        #region DisposeOnClose

        /// <summary>
        /// Shared result for a form that is already disposed: the work has already run, so Stop and
        /// Force have nothing left to do and return false.
        /// </summary>
        static readonly IStoppableAction _completed = new CompletedHolder();

        sealed class CompletedHolder : IStoppableAction
        {
            public bool Stop() { return false; }

            public bool Force() { return false; }
        }

        public static IStoppableAction DisposeOnClose(this Form form, IDisposable disposable)
        {
            // A null disposable yields null. With a null form there is nothing to wait for, so
            // disposal happens at once and null is returned. An already disposed form also
            // disposes at once but returns the completed holder.
            if (disposable == null) { return null; }

            if (form == null)
            {
                disposable.Dispose();
                return null;
            }

            if (form.IsDisposed)
            {
                disposable.Dispose();
                return _completed;
            }

            return new DisposeHolder(form, disposable);
        }

        sealed class DisposeHolder : IStoppableAction, IDisposable
        {
            IDisposable _disposable;
            readonly FormClosedSubscription _subs;

            public DisposeHolder(Form form, IDisposable disposable)
            {
                _disposable = disposable;
                _subs = new FormClosedSubscription(form, OnFormClose);

                // If the form implements IDisposableStorage, the holder is also handed to it
                // through Put.
                IDisposableStorage storage = form as IDisposableStorage;
                if (storage != null) { storage.Put(this); }
            }

            void OnFormClose(object sender, FormClosedEventArgs e)
            {
                Do(); 
            }

            /// <summary>
            /// Cancels without disposing: it clears the target and unhooks FormClosed. A later
            /// call, or a call after Force or after closing, finds null and returns false.
            /// </summary>
            public bool Stop()
            {
                if (_disposable == null) { return false; }
                _disposable = null;
                _subs.Dispose();
                return true;
            }

            public bool Force()
            {
                if (_disposable == null) { return false; }
                Do(); 
                return true;
            }

            void Do()
            {
                // The field is cleared before disposing, so that Stop and Force report false
                // afterwards.
                var current = _disposable;
                _disposable = null;
                current.SafeDispose();
                _subs.Dispose();
            }

            public void Dispose()
            {
                Do();
            }
        }
        #endregion

        #region ExecuteOnClose

        public static IStoppableAction ExecuteOnClose(this Form form, Action action)
        {
            if (action == null) { return null; }

            if (form == null)
            {
                action();
                return null;
            }

            if (form.IsDisposed)
            {
                action();
                return _completed;
            }

            return new ActionHolder(form, action);
        }

        sealed class ActionHolder : IStoppableAction, IDisposable
        {
            Action _action;
            readonly FormClosedSubscription _subs;

            public ActionHolder(Form form, Action action)
            {
                _action = action;
                _subs = new FormClosedSubscription(form, OnFormClose);

                IDisposableStorage storage = form as IDisposableStorage;
                if (storage != null) { storage.Put(this); }
            }

            void OnFormClose(object sender, FormClosedEventArgs e)
            {
                Do();
            }

            public bool Stop()
            {
                if (_action == null) { return false; }
                _action = null;
                _subs.Dispose();
                return true;
            }

            public bool Force()
            {
                if (_action == null) { return false; }
                Do(); 
                return true;
            }

            void Do()
            {
                // The null check turns later calls into no-ops. The field is cleared and the
                // subscription dropped before the call, so if the action throws, the holder is
                // still finished and unhooked.
                if (_action == null) { return; }
                var current = _action;
                _action = null;
                _subs.Dispose();
                current();
            }

            public void Dispose()
            {
                Do();
            }
        }

        #endregion

        #region ExecuteOnClose(handler)

        public static void ExecuteOnClose(this Form form, Action<object> handler)
        {
            CloseHandler.CreateCloseHandler(form, handler);
        }

        /// <summary>
        /// The instance stays reachable only through the delegate registered on the form's Closed
        /// event. No reference goes back to the caller, so this variant cannot be stopped.
        /// </summary>
        sealed class CloseHandler
        {
            Action<object> _handler;

            public static CloseHandler CreateCloseHandler(Form form, Action<object> handler)
            {
                return new CloseHandler(form, handler);
            }

            CloseHandler(Form form, Action<object> handler)
            {
                _handler = handler;
                // For an already disposed form, the handler runs at once and no subscription is
                // made.
                if (form.IsDisposed)
                {
                    Invoke(form);
                    return;
                }

                form.Closed += Form_Closed;
            }

            void Form_Closed(object sender, EventArgs e)
            {
                var form = sender.Cast<Form>();
                // Unhooks itself before invoking, so the form no longer references this instance.
                form.Closed -= Form_Closed;
                Invoke(form);
            }

            void Invoke(Form sender)
            {
                // Clearing _handler first means the handler runs at most once; a null handler is
                // skipped.
                var handler = _handler;
                _handler = null;

                if (handler != null) { handler(sender); }
            }
        }

        #endregion
    }
}
