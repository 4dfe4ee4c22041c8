/*
 * Adapts an asynchronous load that a subclass performs into the IAsyncLoadRequest contract. A
 * caller starts work through StartLoad, which passes Do a wrapped callback. When the subclass
 * invokes that callback, RegisterResult marks the request completed, records any error and raises
 * Canceled or Finished to subscribers before the caller's own callback runs. The completion flag
 * and error list are per-instance state read by IsCompleted, Errors and HasErrors.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.SmartControls.Facade;
using TalbeVia.SmartControls.Interfaces;
using log4net;

#endregion

namespace TalbeVia.SmartControls.AsyncLoad
{
    public abstract class AsyncLoadWrapper : IAsyncLoadRequest
    {
        /// <summary>
        /// Fixed at construction, so UID stays the same for this instance and differs between
        /// instances.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();
        /// <summary>
        /// Gains one entry per reported result that carries an Error and is never cleared.
        /// </summary>
        private readonly List<ErrorInfo> _errors = new List<ErrorInfo>();
        /// <summary>
        /// Static, so one logger named after AsyncLoadWrapper is shared by every subclass instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only in RegisterResult and never reset.
        /// </summary>
        private bool _completed;

        protected AsyncLoadWrapper()
        {
        }

        #region IAsyncLoadRequest Members

        public bool IsCompleted
        {
            get { return _completed; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { throw new NotImplementedException(); }
        }

        public object AsyncState
        {
            get { throw new NotImplementedException(); }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public Guid UID
        {
            get { return _id; }
        }

        public ErrorInfo[] Errors
        {
            // ToArray returns a new array, so callers cannot alter the internal list.
            get { return _errors.ToArray(); }
        }

        public virtual bool Executed
        {
            get { throw new NotImplementedException(); }
        }

        public event DataEventHandler DataReceived;

        public event LightDataEventHandler LightDataReceived;

        public event AsyncEventHandler PreFinished;

        public event AsyncEventHandler Finished;

        public event AsyncEventHandler Canceled;

        public virtual bool Execute()
        {
            throw new NotImplementedException();
        }

        public virtual bool SubscribeIfNotCompleted(AsyncEventHandler finished, AsyncEventHandler preFinished,
                                                    AsyncEventHandler canceled, DataEventHandler dataReceived,
                                                    LightDataEventHandler lightDataReceived)
        {
            throw new NotImplementedException();
        }

        public virtual bool WaitForComplete(TimeSpan timeout)
        {
            throw new NotImplementedException();
        }

        public bool HasErrors
        {
            get { return _errors.Count > 0; }
        }

        public IMultiKeyObject Target
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        public void StartLoad(EventHandler<AsyncLoadEventArgs> asyncCallback,
                              object asyncState)
        {
            // RegisterResult runs first so that IsCompleted, Errors and the Finished or Canceled
            // handlers already reflect the result when the caller's callback runs; asyncCallback
            // must be non-null.
            Do(
                (x, y) => { RegisterResult(y); asyncCallback(x, y); },
                asyncState);
        }

        /// <summary>
        /// Implementations start the load and later invoke asyncCallback with the outcome, whose
        /// Error decides which completion event fires.
        /// </summary>
        protected abstract void Do(EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        public static LoadResults GetLoadResult(AsyncLoadEventArgs args)
        {
            // Only Success is checked: Success false gives UnknownFailure whatever Error holds.
            if (!args.Success)
            {
                return LoadResults.UnknownFailure;
            }
            return LoadResults.Succeed;
        }

        protected void RegisterResult(AsyncLoadEventArgs args)
        {
            // Set before events fire so handlers already see IsCompleted as true.
            _completed = true;
            if (args.Error != null)
            {
                _errors.Add(new ErrorInfo(args.Error.Message, args.Error));
            }

            FireCompleteEvents(args);
        }

        private void FireCompleteEvents(AsyncLoadEventArgs args)
        {
            // Exceptions from handlers are logged as warnings and swallowed, so a throwing
            // subscriber does not stop StartLoad from calling the caller's callback.
            try
            {
                // Success is not consulted here: a result with Success false but no Error still
                // raises Finished.
                if (args.Error != null)
                {
                    if (Canceled != null)
                    {
                        Canceled(this, new AsyncEventArgs(this));
                    }
                }
                else
                {
                    if (Finished != null)
                    {
                        Finished(this, new AsyncEventArgs(this));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("ParseResult. Fire events failed", ex);
            }
        }
    }
}
