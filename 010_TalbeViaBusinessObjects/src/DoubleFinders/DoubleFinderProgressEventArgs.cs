/*
 * Event data that carries one progress number from a double-finding run to its listeners; only the
 * constructor sets it.
 */
using System;

namespace TalbeVia.BusinessObjects.DoubleFinders
{
    public class DoubleFinderProgressEventArgs : EventArgs
    {
        public DoubleFinderProgressEventArgs(int currentProgress)
        {
            this.CurrentProgress = currentProgress;
        }

        public int CurrentProgress { get; private set; }
    }
}
