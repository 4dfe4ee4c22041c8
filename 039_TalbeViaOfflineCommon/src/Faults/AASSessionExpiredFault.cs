/*
 * Sealed session fault that takes its Message from the exception through AASSessionFault.
 */
using System;

namespace TalbeVia.Offline.Common.Faults
{
    [Serializable]
    public sealed class AASSessionExpiredFault : AASSessionFault
    {
        public AASSessionExpiredFault(Exception ex) : base(ex)
        {
        }
    }
}
