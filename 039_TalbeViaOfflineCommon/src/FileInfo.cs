/*
 * Serializable file descriptor compared by value: two instances are equal when their sizes match
 * and their hash bytes match byte for byte, through CryptographyHelper.HashesAreEqual.
 */
using System;

namespace TalbeVia.Offline.Common
{
    [Serializable]
    public class FileInfo
    {
        public long Size { get; set; }

        public byte[] Hash { get; set; }

        /// <summary>
        /// Checks run from cheapest to costliest: null, same reference, type, Size, then the
        /// byte-wise hash comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (object.ReferenceEquals(this, obj))
                return true;

            FileInfo fileInfo = obj as FileInfo;
            if (fileInfo == null)
                return false;

            if (this.Size != fileInfo.Size)
                return false;

            return Helpers.CryptographyHelper.HashesAreEqual(this.Hash, fileInfo.Hash);
        }

        /// <summary>
        /// Equal objects have equal Size and equal Hash contents, or both null hashes, so they
        /// always yield the same code.
        /// </summary>
        public override int GetHashCode()
        {
            int sizeHashCode = this.Size.GetHashCode();
            int hashHashCode = 0;
            if (this.Hash != null)
            {
                for (int i = 0; i < this.Hash.Length; i++)
                {
                    // Example: Hash {1, 2} gives 1*137+2 = 139; with Size 10, 10 ^ 139 = 129. Long
                    // hashes wrap on overflow unless checked arithmetic is on.
                    hashHashCode = hashHashCode * 137 + this.Hash[i];
                }
            }
            else
            {
                // A null Hash gets -1, distinct from an empty array, which leaves 0.
                hashHashCode = -1;
            }
            return (sizeHashCode ^ hashHashCode);
        }
    }
}
