/*
 * Abstract serializable base for every fault type here, holding one settable Message string.
 */
using System;

namespace TalbeVia.Offline.Common.Faults
{
    [Serializable]
    public abstract class AASBaseFault
    {
        public string Message { get; set; }
    }
}
