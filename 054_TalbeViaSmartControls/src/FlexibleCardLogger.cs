/*
 * Adapts a log4net logger to the logging interface given to card plug-in code. The constructor
 * looks the logger up once by name, and each method passes its message, or its format and
 * arguments, unchanged to the log4net call of the same level.
 */
using log4net;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Log of a flexible card, handed to the card's plug-in code: writes to the log4net logger of
    /// the given name.
    /// </summary>
    internal sealed class FlexibleCardLogger : Common.Client.ApiInterfaces.ILog
    {
        private readonly ILog _log;

        public FlexibleCardLogger(string name)
        {
            // log4net returns one shared logger per name, so cards created with the same name
            // write through the same logger and its configured levels.
            _log = LogManager.GetLogger(name);
        }

        public void Debug(object message)
        {
            _log.Debug(message);
        }

        public void DebugFormat(string format, params object[] args)
        {
            _log.DebugFormat(format, args);
        }

        public void Error(object message)
        {
            _log.Error(message);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            _log.ErrorFormat(format, args);
        }

        public void Info(object message)
        {
            _log.Info(message);
        }

        public void InfoFormat(string format, params object[] args)
        {
            _log.InfoFormat(format, args);
        }

        public void Warn(object message)
        {
            _log.Warn(message);
        }

        public void WarnFormat(string format, params object[] args)
        {
            _log.WarnFormat(format, args);
        }
    }
}
