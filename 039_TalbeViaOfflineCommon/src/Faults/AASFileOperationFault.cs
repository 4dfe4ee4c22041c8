/*
 * Serializable fault type built from an exception, adding no data of its own.
 */
using System;

namespace TalbeVia.Offline.Common.Faults
{
    [Serializable]
    public class AASFileOperationFault : AASBaseFault
    {
        public AASFileOperationFault(Exception ex)
        {
        }
    }
}
