/*
 * Carries the exception behind a reading failure to event handlers; the exception is fixed at
 * construction and exposed read-only.
 */
using System;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Reading
{
    [Serializable]
    public class FailureEventArgs : EventArgs
    {
        private readonly Exception _error;

        public FailureEventArgs(Exception error)
        {
            _error = error;
        }

        public Exception Error
        {
            get { return _error; }
        }
    }
}
