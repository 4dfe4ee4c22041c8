/*
 * Holds unmanaged buffers keyed by their native pointer. Alloc returns the raw address as the key,
 * and Dispose frees every buffer and then empties the collection.
 */
using System;
using System.Collections.ObjectModel;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils {
    public sealed class UnmanagedBufferCollection : KeyedCollection<IntPtr, UnmanagedBuffer>, IDisposable {
        protected override IntPtr GetKeyForItem(UnmanagedBuffer item) {
            return item.DangerousGetHandle();
        }

        public IntPtr Alloc(int size) {
            var buffer = new UnmanagedBuffer(size);
            Add(buffer);
            return GetKeyForItem(buffer);
        }

        public void Dispose() {
            foreach (var buffer in this)
                buffer.Dispose();

            Clear();
        }
    }
}
