/*
 * Serializable fault that carries per-chunk hash records, set once through its constructor.
 */
using System;

namespace TalbeVia.Offline.Common.Faults
{
    [Serializable]
    public class AASFileIntegrityFault : AASBaseFault
    {
        public AASFileIntegrityFault(FileChunkInfo[] hashes)
        {
            // The array reference is stored as given; callers that change it later also change
            // what the fault reports.
            Hashes = hashes;
        }

        public FileChunkInfo[] Hashes { get; private set; }
    }
}
