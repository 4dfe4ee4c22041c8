/*
 * Defines a serializable server exception whose constructors only forward to ServerException, and
 * a lock-guarded policy that decides when failing calls should trigger a restart. When no deadline
 * is pending, a bad call arms one and returns false. Later bad calls return false until the
 * deadline passes, then return true once and disarm it. A good call clears any pending deadline.
 * The wait comes from the "WaitToRestart32" app setting, defaulting to one minute.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.Server.DataLayer.x86
{
    [Serializable]
    public class System32Exception : ServerException
    {
        public System32Exception(string message, ILog log) : base(message, log)
        {
        }

        public System32Exception(ILog log, string format, params object[] args) : base(log, format, args)
        {
        }

        public System32Exception(
            ILog log, Exception innerException, string format, params object[] args) : base(log, innerException, format, args)
        {
        }

        public System32Exception(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        /// <summary>
        /// Used by serialization to rebuild the exception from stored data.
        /// </summary>
        protected System32Exception(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    internal class DelayedRestartPolicy: IFaultRecoverPolicy
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null means no restart is pending; otherwise it holds the time from which a bad call
        /// requests a restart.
        /// </summary>
        private DateTime? _restartTime = null;

        private readonly TimeSpan waitToRestartTime = AppSettingsHelper.GetAppSettingsTimeSpan("WaitToRestart32", TimeSpan.FromMinutes(1));

        /// <summary>
        /// Makes the check and update of _restartTime happen as one step across both methods.
        /// </summary>
        private readonly object _lockObject = new object();

        public DelayedRestartPolicy()
        {
            log.InfoFormat("TimePolicy. Wait before restart on fail: {0}", this.waitToRestartTime);
        }

        public void GoodCall()
        {
            lock (_lockObject)
            {
                log.DebugFormat("GoodCall", new object[] { });
                this._restartTime = null;
            }
        }

        public bool RestartOnBadCall()
        {
            lock (_lockObject)
            {
                // Example with the default wait: a bad call at time T arms T+1min; bad calls
                // before then return false, and the first at or after it returns true.
                if (this._restartTime != null)
                {
                    if (DateTime.Now >= this._restartTime)
                    {
                        log.Info("RestartOnBadCall. Request immediate restart");
                        this._restartTime = null;
                        return true;
                    }

                    return false;
                }

                // The first bad call never restarts; it only starts the wait.
                this._restartTime = DateTime.Now.Add(waitToRestartTime);

                log.DebugFormat("RestartOnBadCall. Register restart on {0:g}", this._restartTime);
                return false;
            }
        }
    }

}
