/*
 * Internal event data that hands a CorrespondentFilter to handlers; the filter is fixed at
 * construction.
 */
using TalbeVia.BusinessObjects;

namespace TalbeVia.SmartControls
{
    internal class CorrespondentFilterEventArgs : System.EventArgs
    {
        internal CorrespondentFilterEventArgs(CorrespondentFilter filter)
        {
            this.Filter = filter;
        }

        /// <summary>
        /// Only the constructor sets this, so handlers get the filter but cannot replace it.
        /// </summary>
        public CorrespondentFilter Filter { get; private set; }
    }
}
