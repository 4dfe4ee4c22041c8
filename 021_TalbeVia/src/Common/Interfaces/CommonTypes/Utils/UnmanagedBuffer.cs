/*
 * A SafeBuffer over memory from Marshal.AllocHGlobal, which is freed with FreeHGlobal when the
 * handle is released. It can be created empty and allocated once later through Alloc, and ToArray
 * copies bytes starting at offset zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils {
    public sealed class UnmanagedBuffer : SafeBuffer {
        public UnmanagedBuffer(int size = 0)
            : base(true) {
            // A size of zero or less leaves the handle invalid, so Alloc can still be called
            // later.
            if (size > 0) {
                Alloc(size);
            }
        }

        protected override bool ReleaseHandle() {
            Marshal.FreeHGlobal(handle);
            return true;
        }

        public void Alloc(int size) {
            if (size <= 0)
                throw new ArgumentOutOfRangeException("size", size, "Size should be positive");
            if (!IsInvalid)
                throw new
                    InvalidOperationException("Memory already allocated, use ReAlloc instead");

            SetHandle(Marshal.AllocHGlobal(size));
            // Initialize records the byte length that ByteLength and the ReadArray bounds checks
            // rely on.
            Initialize((ulong) size);
        }

        public byte[] ToArray(int head = -1) {
            var length = checked((int) ByteLength);

            // On a 10-byte buffer, head -1 copies all 10 bytes and head 4 copies the first 4,
            // while head 0 or 11 throws.
            var max = (head == -1) ? length : head;
            if (max <= 0 || max > length)
                throw new ArgumentOutOfRangeException("head", head, "Length is " + length);

            var ret = new byte[max];
            ReadArray(0, ret, 0, max);

            return ret;
        }
    }
}
