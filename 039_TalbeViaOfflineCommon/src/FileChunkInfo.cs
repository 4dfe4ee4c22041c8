/*
 * Serializable record of one chunk: a size, an offset and its hash bytes.
 */
using System;

namespace TalbeVia.Offline.Common
{
    [Serializable]
    public class FileChunkInfo
    {
        public long Size { get; set; }
        public long Offset { get; set; }
        public byte[] Hash { get; set; }
    }
}
