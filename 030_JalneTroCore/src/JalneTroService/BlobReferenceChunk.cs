using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.JalneTroService
{
    /// <summary>
    /// Blob content under a key, which BlobSwapper can move to a file to free memory; reading the
    /// content brings it back.
    /// </summary>
    [Serializable]
    public class BlobReferenceChunk : BlobReference
    {
        private readonly string _key;
        private string _swapFile;

        public BlobReferenceChunk(string key)
        {
            _key = key;
            BlobSwapper.Register(this);
        }

        public override byte[] Content
        {
            get
            {
                lock (this)
                {
                    if (content == null && _swapFile != null)
                    {
                        content = File.ReadAllBytes(_swapFile);
                        File.Delete(_swapFile);
                        _swapFile = null;
                    }
                    return content;
                }
            }
            set
            {
                lock (this)
                {
                    content = value;
                    if (_swapFile != null)
                    {
                        File.Delete(_swapFile);
                        _swapFile = null;
                    }
                }
            }
        }

        public override bool HasContent()
        {
            var data = Content;
            return data != null && data.LongLength > 0L;
        }

        /// <summary>
        /// Writes the content to a file of folder and drops it from memory; a chunk without content
        /// stays as it is.
        /// </summary>
        internal void SwapOut(string folder)
        {
            lock (this)
            {
                if (content == null)
                {
                    return;
                }
                var file = Path.Combine(folder, _key + "_" + Guid.NewGuid().ToString("N") + ".blob");
                File.WriteAllBytes(file, content);
                _swapFile = file;
                content = null;
            }
        }
    }

    /// <summary>
    /// Moves the content of every living BlobReferenceChunk to files in the temp folder.
    /// </summary>
    public static class BlobSwapper
    {
        private static readonly List<WeakReference<BlobReferenceChunk>> s_chunks = new List<WeakReference<BlobReferenceChunk>>();

        internal static void Register(BlobReferenceChunk chunk)
        {
            lock (s_chunks)
            {
                s_chunks.Add(new WeakReference<BlobReferenceChunk>(chunk));
            }
        }

        /// <summary>
        /// After swapping, flushMemory runs a full garbage collection (waiting for finalizers when
        /// asked), and setProcessWorkingSize trims the process working set on Windows.
        /// </summary>
        public static void SwapOut(bool flushMemory, bool waitForPendingFinalizers, bool setProcessWorkingSize)
        {
            var folder = Path.Combine(Path.GetTempPath(), "JalneTro", "BlobSwap");
            Directory.CreateDirectory(folder);
            lock (s_chunks)
            {
                s_chunks.RemoveAll(x => !x.TryGetTarget(out _));
                foreach (var reference in s_chunks)
                {
                    if (reference.TryGetTarget(out var chunk))
                    {
                        chunk.SwapOut(folder);
                    }
                }
            }

            if (flushMemory)
            {
                GC.Collect();
                if (waitForPendingFinalizers)
                {
                    GC.WaitForPendingFinalizers();
                }
            }

            if (setProcessWorkingSize && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
            }
        }

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);
    }
}
