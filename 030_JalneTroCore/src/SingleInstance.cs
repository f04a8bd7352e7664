using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;

namespace JalneTro.Core
{
    /// <summary>
    /// An application that takes the command lines of later started instances.
    /// </summary>
    public interface ISingleInstanceApp
    {
        Task<bool> SignalExternalCommandLineArgsAsync(IList<string> args);
    }

    /// <summary>
    /// Lets only one instance of the application run per user and session. The first instance
    /// holds a named mutex and listens on a named pipe; a later instance sends its command line
    /// (program path first) through the pipe and ends.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex s_mutex;
        private static string s_name;
        private static CancellationTokenSource s_listening;

        /// <summary>
        /// True for the first instance; a later instance hands its arguments on and gets false.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            s_name = GetName(uniqueName);
            s_mutex = new Mutex(true, s_name, out var firstInstance);
            if (firstInstance)
            {
                s_listening = new CancellationTokenSource();
                var token = s_listening.Token;
                new Thread(() => Listen(token)) { IsBackground = true, Name = "SingleInstance" }.Start();
            }
            else
            {
                SendArguments(Environment.GetCommandLineArgs());
            }

            return firstInstance;
        }

        /// <summary>
        /// True while the first instance holds the mutex (also from another process).
        /// </summary>
        public static bool IsMutexAlive()
        {
            if (s_name == null)
                return false;
            if (!Mutex.TryOpenExisting(s_name, out var mutex))
                return false;
            mutex.Dispose();
            return true;
        }

        /// <summary>
        /// Stops listening and releases the mutex, so a new instance can start.
        /// </summary>
        public static void Cleanup()
        {
            s_listening?.Cancel();
            if (s_mutex != null)
            {
                try
                {
                    s_mutex.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                    // not owned by this thread: closing frees it as well
                }
                s_mutex.Dispose();
                s_mutex = null;
            }
        }

        private static string GetName(string uniqueName)
        {
            var user = WindowsIdentity.GetCurrent()?.User?.Value ?? Environment.UserName;
            return $"{uniqueName}_{user}_{Process.GetCurrentProcess().SessionId}";
        }

        private static void SendArguments(IList<string> args)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", s_name, PipeDirection.Out))
                {
                    pipe.Connect(5000);
                    using (var writer = new StreamWriter(pipe))
                    {
                        writer.Write(JsonConvert.SerializeObject(args));
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Cannot hand the arguments to the running instance: {0}", e.Message);
            }
        }

        private static void Listen(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    using (var pipe = new NamedPipeServerStream(s_name, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        pipe.WaitForConnectionAsync(token).Wait(token);
                        string text;
                        using (var reader = new StreamReader(pipe))
                        {
                            text = reader.ReadToEnd();
                        }

                        var args = JsonConvert.DeserializeObject<List<string>>(text) ?? new List<string>();
                        var app = Application.Current as TApplication;
                        app?.Dispatcher.BeginInvoke(new Action(() => app.SignalExternalCommandLineArgsAsync(args)));
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception e)
                {
                    Trace.TraceError("SingleInstance listener: {0}", e.Message);
                }
            }
        }
    }
}
