/*
 * Exposes a native memory pointer that callers release through Dispose.
 */
using System;

namespace JalneTro.Core.Print
{
    public interface IMemory : IDisposable
    {
        System.IntPtr IntPtr { get; }
    }
}
