/*
 * Wraps a block of unmanaged memory. The block is allocated with AllocHGlobal or
 * StringToHGlobalUni and can be filled from a size, a byte array, a string or a structure. It is
 * read back as a structure, raw bytes or a UTF-16 string. Dispose releases the block: a
 * structure's fields are destroyed first, and an assigned DisposeAction replaces the default
 * FreeHGlobal.
 */
using System;
using System.Runtime.InteropServices;

namespace TalbeVia.Security.Client
{
    class SafeIntPtr : IDisposable
    {
        public IntPtr IntPtr { get; private set; }
        public int Size { get; private set; }
        public Type Type { get; private set; }
        public Action<IntPtr> DisposeAction { get; set; }
        /// <summary>
        /// The default size is one pointer wide, for example 8 bytes in a 64-bit process.
        /// </summary>
        public SafeIntPtr()
            : this(IntPtr.Size)
        {
        }
        public SafeIntPtr(int size)
        {
            Size = size;
            IntPtr = Marshal.AllocHGlobal(Size);
            Type = null;
        }

        public SafeIntPtr(byte[] buffer)
            : this(buffer.Length)
        {
            Marshal.Copy(buffer, 0, IntPtr, buffer.Length);
        }

        public SafeIntPtr(string str)
        {
            IntPtr = Marshal.StringToHGlobalUni(str);
            // Size counts UTF-16 bytes and excludes the terminator, so "abc" gives 6.
            Size = str.Length * 2; 
            Type = null;
        }

        public SafeIntPtr(object structure, Type type)
            : this(Marshal.SizeOf(type))
        {
            // Recording the type lets Dispose call DestroyStructure, which frees the memory of
            // marshalled fields such as LPWStr strings before the block itself is freed.
            Type = type; 
            Marshal.StructureToPtr(structure, IntPtr, false);
        }

        public T ReadStruct<T>() where T : struct
        {
            return (T)Marshal.PtrToStructure(IntPtr, typeof(T));
        }

        public byte[] ReadBuffer(int size)
        {
            var buffer = new byte[size];
            Marshal.Copy(IntPtr, buffer, 0, size);
            return buffer;
        }

        public string ReadString()
        {
            return Marshal.PtrToStringUni(IntPtr);
        }

        public void Dispose()
        {
            if (Type != null)
            {
                Marshal.DestroyStructure(IntPtr, Type);
            }

            // When DisposeAction is set, it becomes responsible for releasing the pointer and
            // FreeHGlobal is skipped.
            if (DisposeAction != null)
            {
                DisposeAction(IntPtr);
                return;
            }
            Marshal.FreeHGlobal(IntPtr);
        }
    }
}
