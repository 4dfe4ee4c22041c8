/*
 * A serializable holder that pairs a numeric status with a hash byte array.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    [Serializable]
    public class ExtractedFileData
    {
        public ExtractedFileData(long status, byte[] hash)
        {
            Status = status;
            Hash = hash;
        }

        public long Status { get; set; }

        /// <summary>
        /// Stores the array reference it is given, not a copy.
        /// </summary>
        public byte[] Hash { get; set; }

    }
}
