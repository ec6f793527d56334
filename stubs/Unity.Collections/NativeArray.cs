// Stand-in for Unity.Collections: NativeArray<T> over a managed buffer that all copies of the struct
// share (job structs receive copies and write through them), the Allocator enum and the job safety
// attributes. Disposing an array that is already freed throws, as the engine's safety checks do.
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid,
        None,
        Temp,
        TempJob,
        Persistent
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] buffer;

        public NativeArray(int length, Allocator allocator)
        {
            buffer = new T[length];
        }

        public bool IsCreated => buffer != null;

        public int Length => buffer?.Length ?? 0;

        public T this[int index]
        {
            get => Buffer[index];
            set => Buffer[index] = value;
        }

        private T[] Buffer => buffer ?? throw new ObjectDisposedException(nameof(NativeArray<T>), "The NativeArray has been deallocated or was never created.");

        public void CopyTo(NativeArray<T> array)
        {
            if (array.Length != Length)
                throw new ArgumentException("source and destination length must be the same");
            Array.Copy(Buffer, array.Buffer, Length);
        }

        public T[] ToArray() => (T[])Buffer.Clone();

        public void Dispose()
        {
            _ = Buffer;
            buffer = null;
        }
    }
}

namespace Unity.Collections
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class WriteOnlyAttribute : Attribute { }
}
