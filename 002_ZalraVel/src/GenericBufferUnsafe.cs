using System;
using System.Runtime.InteropServices;

namespace ZalraVel
{
    /// <summary>
    /// Block of unmanaged memory that never moves, so a driver can keep a raw pointer into it
    /// across callbacks. The memory is freed when the buffer is collected.
    /// </summary>
    public sealed class GenericBufferUnsafe
    {
        private readonly IntPtr memory;

        /// <summary>
        /// Number of elements the buffer holds.
        /// </summary>
        public int Length { get; }

        private GenericBufferUnsafe(int count, int elementSize)
        {
            Length = count;
            memory = Marshal.AllocHGlobal(count * elementSize);
        }

        ~GenericBufferUnsafe()
        {
            Marshal.FreeHGlobal(memory);
        }

        public static GenericBufferUnsafe Create(int count, int elementSize)
        {
            return new GenericBufferUnsafe(count, elementSize);
        }

        public static unsafe explicit operator void*(GenericBufferUnsafe buffer)
        {
            return (void*)buffer.memory;
        }
    }
}
