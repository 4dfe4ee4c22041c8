/*
 * Mutable record describing a locally held file: its hash, size, last access time and whether it
 * is complete.
 */
using System;

namespace TalbeVia.Client.Offline
{
    public class LocalFileInfo
    {
        /// <summary>
        /// A file created with the parameterless constructor is marked incomplete.
        /// </summary>
        public LocalFileInfo()
        {
            IsComplete = false;
        }

        public LocalFileInfo(byte[] hash, long size, DateTime lastAccessTime, bool isComplete)
        {
            Hash = hash;
            Size = size;
            LastAccessTime = lastAccessTime;
            IsComplete = isComplete;
        }
        public byte[] Hash { get; set; }
        public long Size { get; set; }
        public DateTime LastAccessTime { get; set; }
        public bool IsComplete { get; set; }
    }
}
