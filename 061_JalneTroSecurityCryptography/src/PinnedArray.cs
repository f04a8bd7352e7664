/*
 * Keeps a byte array pinned so the garbage collector cannot move it, and on Dispose overwrites
 * every byte with zero before releasing the pin; GetCopy gives an independently pinned duplicate.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace JalneTro.Security.Cryptography
{
    public class PinnedArray : IDisposable
    {
        public byte[] Array { get; }
        private GCHandle pinnedObj;

        public PinnedArray(byte[] array)
        {
            Array = array;
            pinnedObj = GCHandle.Alloc(array, GCHandleType.Pinned);
        }

        public void Dispose()
        {
            for (int i = 0; i < Array.Length; i++)
                Array[i] = 0;
            pinnedObj.Free();
        }

        internal PinnedArray GetCopy()
        {
            return new PinnedArray(Array.ToArray());
        }
    }
}
